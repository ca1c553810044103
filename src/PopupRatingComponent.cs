/*
 * Runs a two-button rating popup. Init wires yes and no to their buttons and to the Enter and back
 * keys, then resets keyboard focus through InitKeyboard. LateUpdate runs the back action, confirms
 * on Enter only while no button has focus, and then lets UpdateKeyboard highlight and move focus
 * with the arrow keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class PopupRatingComponent : GenericMenuViewComponent
{

    public GenericMenuViewBtn btn_yes;
    public GenericMenuViewBtn btn_no;
    public System.Action _a_back;
    public System.Action _a_confirm;

    /// <summary>
    /// Index into l_btns of the focused button, or -1 for none. l_btns, l_mats and l_sprs share
    /// indices.
    /// </summary>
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

        // Order sets the focus indices: 0 is no and 1 is yes.
        l_btns.Add(btn_no);
        l_btns.Add(btn_yes);
        
        l_mats.Add(KeyboardMatrix.Horizontal());
        l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));

        for (int i = 0; i < l_btns.Count; i++)
        {
            // Passing true also gathers sprites on inactive children, so their highlight is reset
            // too.
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    public void UpdateKeyboard()
    {
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
            {
                // Focused button sprites get gamma 1.1 and all others 1.0, based on focus from
                // before this frame's keys.
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f: 1.0f;
            }            
        }

        // Validate may move or clear focus, and its result replaces i_current before the keys are
        // read.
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

            // A focused Enter runs the focused button's callback instead of _a_confirm.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_Rating))
            { 
                l_btns[i_current].a_callback();
            }
        }
    }

    public void Init (System.Action _a_yes, System.Action _a_no)
    {
        btn_yes.SetCallback(_a_yes);
        btn_no.SetCallback(_a_no);
        _a_confirm = _a_yes;
        // The back key runs the same no action as the no button.
        _a_back = _a_no;

        InitKeyboard();
    }

    public void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }
		
		if( UIController.Instance.LateUpdate_BackBtn( UIView.Popup_Rating ) )
		{
			_a_back();
		}

        // This check runs before UpdateKeyboard, so an unfocused Enter confirms here and a focused
        // one is handled there.
        if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup_Rating))
        {
            _a_confirm();
        }
		
        UpdateKeyboard();
    }
    
	[ContextMenu("Debug")]
    void d_debug()
    {
	}
}
