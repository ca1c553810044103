/*
 * Shows a multiplayer confirm popup in one of two forms: watch an ad for a skin, or buy a skin.
 * Confirm and cancel go to actions supplied by the caller. InitSAD or InitSkin fills the labels,
 * wires btn_ad or btn_skin together with btn_no, stores the two actions for the back and enter
 * keys, and then calls InitKeyboard. While the popup shows, LateUpdate handles those shortcuts and
 * then runs UpdateKeyboard for highlight and arrow navigation.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class MPComponent_Popup : GenericMenuViewComponent
{
    public UILabel lbl_title;
    public UILabel lbl_price;
    public UILabel lbl_sad;

    public GameObject go_skin;
    public GameObject go_sad;

    public GenericMenuViewBtn btn_ad;
    public GenericMenuViewBtn btn_skin;
    public GenericMenuViewBtn btn_no;

    /// <summary>
    /// Kept so the back and enter keys can run the same actions the buttons were given.
    /// </summary>
    private Action a_ok;
    private Action a_no;

    /// <summary>
    /// Index into l_btns of the highlighted button, or -1 for none.
    /// </summary>
    int i_current;
    System.Collections.Generic.List<GenericMenuViewBtn> l_btns = new System.Collections.Generic.List<GenericMenuViewBtn>();
    System.Collections.Generic.List<KeyboardMatrix> l_mats = new System.Collections.Generic.List<KeyboardMatrix>();
    System.Collections.Generic.List<System.Collections.Generic.List<UISprite>> l_sprs = new System.Collections.Generic.List<System.Collections.Generic.List<UISprite>>();

    /// <summary>
    /// Rebuilds the navigation lists from scratch. Only btn_skin and btn_ad take part; cancelling
    /// is left to btn_no and the back key.
    /// </summary>
    public void InitKeyboard()
    {
        i_current = -1;
        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        l_btns.Add(btn_skin);
        l_btns.Add(btn_ad);
        
        // Each entry belongs to the button at the same index in l_btns.
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));
        
        for (int i = 0; i < l_btns.Count; i++)
        {
            // Passing true collects sprites under inactive objects as well.
            l_sprs.Add(new System.Collections.Generic.List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    /// <summary>
    /// Called every frame from LateUpdate. It paints the highlight using the index from the
    /// previous frame, then validates and moves it.
    /// </summary>
    public void UpdateKeyboard()
    {
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int k = 0; k < l_sprs[i].Count; k++)
            {
                l_sprs[i][k].gammaCorrection = i == i_current ? 1.1f : 1f;
            }
        }

        // When no button is highlighted, any arrow key lets KeyboardMatrix.Any choose one.
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        if (i_current == -1)
        {
            if
            (
                Input.GetKeyDown(KeyCode.LeftArrow) ||
                Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.UpArrow) ||
                Input.GetKeyDown(KeyCode.DownArrow)
            )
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

            // Enter runs the highlighted button's callback, the same one given to InitSAD or
            // InitSkin.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_MP))
            {
                l_btns[i_current].a_callback();
            }
        }
    }

    /// <summary>
    /// _left is shown unformatted in lbl_sad; for example, 3 shows as "3".
    /// </summary>
    public void InitSAD(int _left, Action _a_ok, Action _a_no)
    {
        lbl_title.text = Localization.Get("skinWatchAdPopup");
        go_sad.SetActive(true);
        go_skin.SetActive(false);

        lbl_sad.text = "" + _left;

        // In this form btn_ad is the confirm button and btn_skin keeps whatever callback it had
        // before.
        btn_ad.SetCallback(_a_ok);
        btn_no.SetCallback(_a_no);

        a_ok = _a_ok;
        a_no = _a_no;

        btn_ad.s_sfx = "mp_confirm_btn";
        btn_no.s_sfx = "mp_reject_btn";

        // Called after the callbacks are set, so navigation starts with no highlight.
        InitKeyboard();
    }

    /// <summary>
    /// _cost is shown exactly as passed, so any currency formatting is up to the caller.
    /// </summary>
    public void InitSkin(string _cost, Action _a_ok, Action _a_no)
    {
        lbl_title.text = Localization.Get("buySkinPopup");
        lbl_price.text = _cost;
        go_sad.SetActive(false);
        go_skin.SetActive(true);

        btn_skin.SetCallback(_a_ok);
        btn_no.SetCallback(_a_no);

        a_ok = _a_ok;
        a_no = _a_no;

        btn_skin.s_sfx = "mp_confirm_btn";
        btn_no.s_sfx = "mp_reject_btn";

        InitKeyboard();
    }

    public void LateUpdate()
    {
        if(!isShowing)
        {
            return;
        }

        // Back and enter run the stored cancel and confirm actions, even when no button is
        // highlighted.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.Popup_MP))
        {
            Ixnonia.Utils.Callback(a_no);
        }

        if (UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_MP))
        {
            Ixnonia.Utils.Callback(a_ok);
        }

        UpdateKeyboard();
    }
}
