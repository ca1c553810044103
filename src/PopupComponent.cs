/*
 * Runs a general popup in three layouts. The first Init shows a message with yes/no buttons and
 * can guard them with a wait. InitAD swaps the yes button for an ad button, and the second Init
 * shows a single OK button. Each setup stores the actions for the Enter and back keys in
 * _a_confirm and _a_back, then resets keyboard focus through InitKeyboard. LateUpdate runs those
 * actions, keeps the ad button's look and collider in line with AdsController, and advances
 * f_timer when b_wait is set. It then calls UpdateKeyboard for arrow-key focus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class PopupComponent : GenericMenuViewComponent
{

	public UILabel lbl_msg;
    public UILabel lbl_yes;
    public UILabel lbl_no;
    public UILabel lbl_ok;

    [Space (20)]
    public GameObject go_single;
    public GameObject go_double;
    public GameObject go_ad;
    public GameObject go_yes;

    [Space (20)]
    public GenericMenuViewBtn btn_yes;
    public GenericMenuViewBtn btn_ad;
    public GenericMenuViewBtn btn_no;
    public GenericMenuViewBtn btn_ok;
    public System.Action _a_back;
    public System.Action _a_confirm;

    [Space(20)]
    public UISprite spr_ad;
    public Collider col_ad;

    /// <summary>
    /// When set, LateUpdate grows f_timer, which the wrapped callbacks in the waiting Init compare
    /// against 0.5 s.
    /// </summary>
    [Space (20)]
    public bool b_wait;
    public float f_timer;

    /// <summary>
    /// Set only by InitAD. It makes LateUpdate refresh the ad button every frame.
    /// </summary>
    private bool b_ad;

    private int i_current;
    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    public void InitKeyboard()
    {
        i_current = -1;

        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        // All four buttons are listed whatever the layout. Whether a hidden one can take focus is
        // left to KeyboardMatrix.
        l_btns.Add(btn_no);
        l_btns.Add(btn_ok);
        l_btns.Add(btn_yes);
        l_btns.Add(btn_ad);
        
        l_mats.Add(KeyboardMatrix.Horizontal());
        // btn_no keeps the default matrix, while the other three get SetPriority(1).
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));

        for (int i = 0; i < l_btns.Count; i++)
        {
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    public void UpdateKeyboard()
    {
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
            {
                // Focused button sprites get gamma 1.1 and all others 1.0, based on focus as it
                // stood before this frame's keys.
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f: 1.0f;
            }            
        }

        // Validate's result replaces i_current before arrow keys are read, so a focus it rejects
        // is dropped first.
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);

        if (i_current == -1)
        {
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

            // A focused Enter runs the focused button's own callback rather than _a_confirm.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup))
            { 
                l_btns[i_current].a_callback();
            }
        }
    }

    public void Init (string _msg, string _yes, string _no, System.Action _a_yes, System.Action _a_no = null, bool _wait = false)
    {
        // Alignment is reset because the single-button Init can leave a different value.
        lbl_msg.alignment = NGUIText.Alignment.Center;
        lbl_msg.text = _msg;
        lbl_yes.text = _yes;
        lbl_no.text = _no;
        
        // Shows the double-button layout with yes instead of the ad button.
        go_ad.SetActive(false);
        go_yes.SetActive(true);
        go_double.SetActive(true);
        go_single.SetActive(false);

        if (!_wait)
        {
            btn_yes.SetCallback(_a_yes);
            _a_confirm = _a_yes;

            // Without a no action, both the no button and the back key fall back to
            // UIController.Back.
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
        }
        else
        {
            // In waiting mode, each action is wrapped so calls made before f_timer reaches 0.5 s
            // return without effect. For example, a click after 0.3 s of counted time is dropped.
            btn_yes.SetCallback(() =>
            { 
                if (f_timer < 0.5f)
                {
                    return;
                }
               
                _a_yes();
            });
            _a_confirm = () =>
            { 
                if (f_timer < 0.5f)
                {
                    return;
                }

                _a_yes();
            };
            if (_a_no == null)
            {
                btn_no.SetCallback(() =>
                {
                    if (f_timer < 0.5f)
                    {
                        return;
                    }
               
                    UIController.Instance.Back();
                });

                _a_back = () =>
                { 
                    if (f_timer < 0.5f)
                    {
                        return;
                    }
               
                    UIController.Instance.Back();
                };
            }
            else
            {
                btn_no.SetCallback(() =>
                {
                    if (f_timer < 0.5f)
                    {
                        return;
                    }
               
                    _a_no();
                });
               

                _a_back = () =>
                { 
                    if (f_timer < 0.5f)
                    {
                        return;
                    }

                    _a_no();
                };
            }
        }

        // Clears the ad flag so LateUpdate stops driving the ad button if this component was last
        // set up by InitAD.
        b_ad = false;
        // f_timer restarts here and not on show. InitAD and the single-button Init leave f_timer
        // and b_wait as they were.
        f_timer = 0;
        b_wait = _wait;

        InitKeyboard();
    }

    /// <summary>
    /// The ad button takes the yes action, and Enter runs the same action. No wait guard is
    /// applied.
    /// </summary>
    public void InitAD(string _msg, string _no, System.Action _a_yes, System.Action _a_no)
    {
        lbl_msg.alignment = NGUIText.Alignment.Center;
        lbl_msg.text = _msg;
        lbl_no.text = _no;

        go_ad.SetActive(true);
        go_yes.SetActive(false);
        go_double.SetActive(true);
        go_single.SetActive(false);

        btn_ad.SetCallback(_a_yes);
        btn_no.SetCallback(_a_no);
        _a_confirm = _a_yes;
        _a_back = _a_no;

        b_ad = true;

        InitKeyboard();
    }

    /// <summary>
    /// Single-button layout. Enter and the back key both run the OK action, or UIController.Back
    /// when none is given.
    /// </summary>
    public void Init (string _msg, string _ok, System.Action _a_ok = null, NGUIText.Alignment alignment = NGUIText.Alignment.Center)
    {
        lbl_msg.alignment = alignment;
        lbl_msg.text = _msg;
        lbl_ok.text = _ok;

        go_double.SetActive(false);
        go_single.SetActive(true);

        if (_a_ok == null)
        {
            btn_ok.SetCallback(UIController.Instance.Back);
            _a_confirm = _a_back = UIController.Instance.Back;
        }
        else
        {
            btn_ok.SetCallback(_a_ok);
            _a_confirm = _a_back = _a_ok;
        }

        b_ad = false;

        InitKeyboard();
    }

    public void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }

        // The back key runs _a_back, which holds the no, OK or Back action chosen by the last
        // setup.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.Popup))
        {
            _a_back();
        }

        // Enter runs _a_confirm only while no button has keyboard focus. Otherwise UpdateKeyboard
        // handles it.
        if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup))
        {
            _a_confirm();
        }

        if (b_ad)
        {
            // The ad button looks enabled and takes clicks only when an incentivized ad can be
            // shown and none is loading. The collider follows the same test so the button's look
            // and behaviour agree.
            spr_ad.spriteName = (AdsController.Instance.CanShowIncentivizedAd() && !AdsController.Instance.IsLoadingIncentivizedAd()) ? "btn_gen_3_2_enable" : "btn_gen_3_disable";
        	col_ad.enabled = (AdsController.Instance.CanShowIncentivizedAd() && !AdsController.Instance.IsLoadingIncentivizedAd());
        }

        // f_timer counts only while waiting is on and clicks are allowed.
        if (b_wait && UIController.Instance.CanClick())
        {
            f_timer += Time.deltaTime;
        }

        UpdateKeyboard();
    }

	[ContextMenu("Debug")]
    void d_debug()
    {
	}
}
