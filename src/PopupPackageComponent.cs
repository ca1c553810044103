/*
 * Shows an in-app purchase bundle offer looked up by ID. Init fills the poster, title art,
 * description, localized price and discount badge, wires cancel and buy, and builds the two-button
 * keyboard focus list. LateUpdate runs the back and Enter actions, highlights the focused button
 * and moves focus with the arrow keys. Unlike the other popups, it does this inline rather than
 * through separate keyboard methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class PopupPackageComponent : GenericMenuViewComponent
{
    public UITexture        tex_poster;
    public UITexture        tex_poster_title;
    public UISprite         spr_poster_title;
    [Space (20)]
    public UILabel          lbl_no;
    public UILabel          lbl_ok;
    public GenericMenuViewBtn           btn_no;
    public GenericMenuViewBtn           btn_ok;
    [Space (20)]
    public UILabel          lbl_desc;
    [Space (20)]
    public GameObject       go_discount;
    public UILabel          lbl_discount;
    public System.Action _a_back;
    public System.Action _a_confirm;

    /// <summary>
    /// Index into l_btns of the focused button, or -1 when none has focus. The three lists below
    /// share indices.
    /// </summary>
    private int i_current;
    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    public void Init (string _ID, System.Action _a_yes, System.Action _a_no = null)
    {
        ResourceController.IAPBundleEntry m_bundle = ResourceController.Instance.GetBundle(_ID);
        // An unknown ID returns before anything is set, so labels, callbacks and focus lists keep
        // their earlier values.
        if (m_bundle == null)
        {
            return;
        }

        tex_poster.mainTexture = m_bundle.tex_poster;
        tex_poster_title.mainTexture = Resources.Load<Texture>(string.Format("IAP/{0}",m_bundle.s_poster_title_path));
		
		// When the widget exists, its texture is loaded from Resources under "IAP/" plus the
		// bundle's poster path.
		if(tex_poster) {
			tex_poster.mainTexture = Resources.Load("IAP/" + m_bundle.s_tex_poster_path, typeof(Texture2D)) as Texture2D;
		}
		else {
			Debug.LogWarning("tex_poster is null ");
		}
        
		if(tex_poster_title) {
			// The title path gets a suffix for the current localization language. MakePixelPerfect
			// then sizes the widget to the loaded texture.
			tex_poster_title.mainTexture = Resources.Load("IAP/" + m_bundle.s_poster_title + Ixnonia.Utils.LangToSuffix(Localization.language), typeof(Texture2D)) as Texture2D;
			tex_poster_title.MakePixelPerfect();
		}
		else {
			Debug.LogWarning("tex_poster_title is null");
		}
        

        Ixnonia.Utils.SetActive(lbl_desc.gameObject, true);
        lbl_desc.text = Localization.Get(m_bundle.s_poster_desc);
        
        lbl_no.text = Localization.Get ("cancel");
        // The OK label shows the store's localized price for the same product ID, not a localized
        // string.
        lbl_ok.text = IAPController.GetInstance().getStoreKitProductByID(_ID).metadata.localizedPriceString;
        
        // Without a no action, both cancel and the back key fall back to UIController.Back.
        if (_a_no == null)
        {
            btn_no.SetCallback(UIController.Instance.Back);
            _a_back = UIController.Instance.Back;
        }
        else
        {
            btn_no.SetCallback(_a_no);
            _a_back = _a_no;
        }
        _a_confirm = _a_yes;
        btn_ok.SetCallback(_a_yes);

        InAppPurchaseInfo m_info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(_ID);
        
        // The discount badge shows only for a positive percentage, and the value is truncated. For
        // example, 33.7 shows as "-33%".
        if (m_info.f_percent_off > 0)
        {
            Ixnonia.Utils.SetActive(go_discount, true);
            lbl_discount.text = string.Format("-{0}%", (int)m_info.f_percent_off);
        }
        else
        {
            Ixnonia.Utils.SetActive(go_discount, false);
        }

        // Focus is reset on every successful Init, so a reused popup starts with nothing
        // highlighted.
        i_current = -1;

        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        l_btns.Add(btn_no);
        l_btns.Add(btn_ok);
        
        l_mats.Add(KeyboardMatrix.Horizontal());
        // btn_no keeps the default matrix and btn_ok gets SetPriority(1).
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));

        for (int i = 0; i < l_btns.Count; i++)
        {
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    public void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }

        if (UIController.Instance.LateUpdate_BackBtn(UIView.Popup_Bundle))
        {
            _a_back();
        }

        // Enter buys directly only while no button has focus. A focused Enter is handled further
        // down.
        if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_Bundle))
        {
            _a_confirm();
        }

        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
            {
                // Focused button sprites get gamma 1.1 and all others 1.0, using focus from before
                // this frame's arrow keys.
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f: 1.0f;
            }            
        }

        // Validate's result replaces i_current before the keys are read.
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);

        if (i_current == -1)
        {
            // With nothing focused, any arrow key asks KeyboardMatrix.Any for a starting button.
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow)
            || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
            }

            // A focused Enter runs that button's own callback, either cancel or buy.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_Bundle))
            { 
                l_btns[i_current].a_callback();
            }
        }
    }

	[ContextMenu("Debug")]
    void d_debug()
    {
	}
}
