/*
 * Runs a feedback popup with six category toggles, a free-text comment and yes/no buttons. Init
 * wires the buttons, the back action and the toggle sounds, then calls InitKeyboard. OnFinishShow
 * zeroes _timer. Each LateUpdate grows _timer while clicks are allowed, and all three actions
 * ignore input until it reaches 0.3 s. LateUpdate sends the back key to btn_no. It sends Enter to
 * btn_yes while no button has keyboard focus, then hands arrow-key focus and focused Enter presses
 * to UpdateKeyboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class PopupCommentComponent : GenericMenuViewComponent
{
    [Serializable]
    public class Form
    {
        public bool b_gameplay;
        public bool b_control;
        public bool b_sound;
        public bool b_art;
        public bool b_ui;
        public bool b_others;
        public string s_comment;
    }

	public UIToggle toggle_gameplay;
    public UIToggle toggle_control;
    public UIToggle toggle_sound;
    public UIToggle toggle_art;
    public UIToggle toggle_ui;
    public UIToggle toggle_others;
    public UIInput input_comment;
    [Space(20)]
    public GenericMenuViewBtn btn_yes;
    public GenericMenuViewBtn btn_no;
    public System.Action _a_back;

    /// <summary>
    /// Seconds of clickable time since the last OnFinishShow; read by the 0.3 s guards in Init's
    /// callbacks.
    /// </summary>
    private float _timer;

    /// <summary>
    /// Index into l_btns of the button that has keyboard focus, or -1 when none has it.
    /// </summary>
    private int i_current;
    /// <summary>
    /// These three lists run in parallel: the same index gives a button, its KeyboardMatrix and its
    /// sprites.
    /// </summary>
    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    public void InitKeyboard()
    {
        i_current = -1;

        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        // btn_yes is the only button that can take keyboard focus. btn_no is reached through the
        // back key instead.
        l_btns.Add(btn_yes);
        
        l_mats.Add(KeyboardMatrix.Horizontal());

        for (int i = 0; i < l_btns.Count; i++)
        {
            // Passing true also collects sprites on inactive children, so they get their highlight
            // reset as well.
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    public void UpdateKeyboard()
    {
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
            {
                // Focused button sprites get gamma 1.1 and all others 1.0. This uses i_current
                // from before this frame's arrow keys, so a focus change shows one frame later.
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f: 1.0f;
            }            
        }

        // Validate may move or clear the focus, so its result replaces i_current before any key is
        // read.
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

            // Once a button has focus, Enter runs that button's callback here, because LateUpdate
            // handles Enter only while i_current is -1.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_Comment))
            { 
                l_btns[i_current].a_callback();
            }
        }
    }

    public void Init(Action<Form> _yes, Action _no)
    {
         btn_yes.SetCallback(() =>
            { 
                // Calls made before 0.3 s of counted time have passed since the popup finished
                // showing are dropped without effect.
                if (_timer < 0.3f)
                {
                    return;
                }
               
				// The comment is sent as empty when the input is blank or still equals the
				// localized text for key "how_improve". Otherwise the typed text is kept.
				Form form = new Form
				{
					b_gameplay = toggle_gameplay.value,
					b_control = toggle_control.value,
					b_sound = toggle_sound.value,
					b_art = toggle_art.value,
					b_ui = toggle_ui.value,
					b_others = toggle_others.value,
					s_comment = string.IsNullOrEmpty(input_comment.value) || input_comment.value == Localization.Get("how_improve") ? string.Empty : input_comment.value
                };

                _yes(form);
            });
        btn_no.SetCallback(() =>
            {
                if (_timer < 0.3f)
                {
                    return;
                }
               
                _no();
            });

        // Guarded the same way as btn_no. LateUpdate handles the back key through btn_no's
        // callback, not through this field.
        _a_back = () =>
            {
                if (_timer < 0.3f)
                {
                    return;
                }

                _no();
            };

        // Each toggle only plays the generic button sound on change. Their values are read when
        // the form is built.
        toggle_gameplay.onChange = Ixnonia.Utils.GetCallback(() =>
            {
                AudioSet.playSFX("sfx_genericBtn");
            });

        toggle_control.onChange = Ixnonia.Utils.GetCallback(() =>
            {
                AudioSet.playSFX("sfx_genericBtn");
            });

        toggle_sound.onChange = Ixnonia.Utils.GetCallback(() =>
            {
                AudioSet.playSFX("sfx_genericBtn");
            });

        toggle_art.onChange = Ixnonia.Utils.GetCallback(() =>
            {
                AudioSet.playSFX("sfx_genericBtn");
            });

        toggle_ui.onChange = Ixnonia.Utils.GetCallback(() =>
            {
                AudioSet.playSFX("sfx_genericBtn");
            });

        toggle_others.onChange = Ixnonia.Utils.GetCallback(() =>
            {
                AudioSet.playSFX("sfx_genericBtn");
            });


        // Rebuilds the focus list and clears focus each time the popup is set up.
        InitKeyboard();
    }

    protected override void OnFinishShow()
    {
        base.OnFinishShow();
        // Restarts the 0.3 s input guard every time a show finishes.
        _timer = 0;
    }

    void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }

        if (isShowing)
		{
			// Time spent while UIController blocks clicks is not counted toward the guard.
			if(UIController.Instance.CanClick())
			{
            	_timer += Time.deltaTime;
			}
		}
        
        // The back key goes through btn_no's callback, so the same 0.3 s guard applies.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.Popup_Comment))
        {
            btn_no.a_callback();
        }

        // Enter confirms directly only while no button has keyboard focus. Otherwise
        // UpdateKeyboard handles it.
        if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_Comment))
        {
            btn_yes.a_callback();
        }

        UpdateKeyboard();
    }

	[ContextMenu("Debug")]
    void d_debug()
    {
	}
}
