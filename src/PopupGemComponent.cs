/*
 * Runs a popup that shows a gem count in three layouts: yes/no, ad/no, or a single OK. Each setup
 * writes the message and count, then stores the actions for the Enter and back keys in _a_confirm
 * and _a_back. LateUpdate runs those on the keys with no keyboard focus tracking. It also
 * refreshes the ad button while the ad layout is set and counts f_invalidateTimer down.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class PopupGemComponent : GenericMenuViewComponent
{
    public UILabel lbl_msg;
    public UISprite spr_gem;
    public UILabel lbl_gem;
    [Space (20)]
    public UILabel lbl_yes;
    public UILabel lbl_no;
    public UILabel lbl_ok;
    [Space (20)]
    public GameObject go_double;
    public GameObject go_single;
    [Space (20)]
    public GameObject go_AD;
    public GameObject go_Yes;
    [Space (20)]
    public GenericMenuViewBtn btn_yes;
    public GenericMenuViewBtn btn_AD;
    public GenericMenuViewBtn btn_no;
    public GenericMenuViewBtn btn_ok;
    [Space (20)]
    public UISprite spr_ad;
    public Collider col_ad;
    public System.Action _a_back;
    public System.Action _a_confirm;
    [Space (20)]
    public float f_invalidateTimer;

	public bool b_ru;

    /// <summary>
    /// Set only by the ad layout's Init. It makes LateUpdate refresh the ad button.
    /// </summary>
    private bool b_ad;

    public void Init (string _msg, int _coins, string _yes, string _no, System.Action _a_yes, System.Action _a_no = null)
    {
        f_invalidateTimer = 0.0f;

        lbl_msg.text = _msg;
        lbl_gem.text = _coins.ToString();
        spr_gem.spriteName = "icon_gem";
        Ixnonia.Utils.SetSpriteWidthByAspect(spr_gem);
        
        lbl_yes.text = _yes;
        lbl_no.text = _no;

        go_Yes.SetActive(true);
        go_AD.SetActive(false);
        btn_yes.SetCallback(_a_yes);
        _a_confirm = _a_yes;

        // A missing no action falls back to UIController.Back for both the button and the back
        // key.
        if (_a_no == null)
        {
            _a_no = UIController.Instance.Back;
        }
        btn_no.SetCallback(_a_no);
        _a_back = _a_no;

        
        go_double.SetActive(true);
        go_single.SetActive(false);

        b_ad = false;
    }

    /// <summary>
    /// Chosen over the first Init by having a single label string. It shows the ad button in place
    /// of yes, and Enter runs the ad action.
    /// </summary>
    public void Init (string _msg, int _coins, string _no, System.Action _a_AD, System.Action _a_no = null)
    {
		f_invalidateTimer = 0.0f;

        lbl_msg.text = _msg;
        lbl_gem.text = _coins.ToString();
        spr_gem.spriteName = "icon_gem";
        Ixnonia.Utils.SetSpriteWidthByAspect(spr_gem);
        
        lbl_no.text = _no;

        go_Yes.SetActive(false);
        go_AD.SetActive(true);
        btn_AD.SetCallback(_a_AD);
        _a_confirm = _a_AD;

        if (_a_no == null)
        {
            _a_no = UIController.Instance.Back;
        }
        btn_no.SetCallback(_a_no);
        _a_back = _a_no;

        
        go_double.SetActive(true);
        go_single.SetActive(false);

        b_ad = true;
    }

    /// <summary>
    /// OK serves both keys: Enter and back both run _a_ok.
    /// </summary>
    public void InitSingle (string _msg, int _coins, string _ok, System.Action _a_ok)
    {
        f_invalidateTimer = 0.0f;

        lbl_msg.text = _msg;
        lbl_gem.text = _coins.ToString();
        spr_gem.spriteName = "icon_gem";
        Ixnonia.Utils.SetSpriteWidthByAspect(spr_gem);
        
        lbl_ok.text = _ok;
        
        btn_ok.SetCallback(_a_ok);

        go_double.SetActive(false);
        go_single.SetActive(true);
        _a_confirm = _a_back = _a_ok;

        b_ad = false;
    }

    public void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }
		
		if( UIController.Instance.LateUpdate_BackBtn( UIView.Popup_Gem ) )
		{
			_a_back();
		}
		
		// There is no keyboard focus here, so Enter always runs the stored confirm action.
		if( UIController.Instance.LateUpdate_EnterBtn( UIView.Popup_Gem ) )
		{
			_a_confirm();
		}

		if (b_ad)
        {
            // The ad button's look and its collider both depend only on CanShowIncentivizedAd.
            spr_ad.spriteName = AdsController.Instance.CanShowIncentivizedAd() ? "btn_gen_3_2_enable" : "btn_gen_3_disable";
        	col_ad.enabled = AdsController.Instance.CanShowIncentivizedAd();
        }
		
		if (f_invalidateTimer > 0)
        {
			f_invalidateTimer -= Time.deltaTime;
			// Clamps a frame step past zero, for example 0.01 minus 0.016, back to 0.
			f_invalidateTimer = f_invalidateTimer < 0 ? 0 : f_invalidateTimer;
        }
    }
    
	[ContextMenu("Debug")]
    void d_debug()
    {
	}
}
