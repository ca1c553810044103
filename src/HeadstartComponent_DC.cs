/*
 * Runs the double-coin head-start prompt. Init must be called before showing; it stores the ok and
 * cancel actions, resets the timer slider and message, and builds the keyboard list. While the
 * prompt is showing, Update counts f_timer down and calls cancel when it runs out. LateUpdate maps
 * the back key to cancel, and maps Enter to ok or to the selected button.
 */
using Ixnonia;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeadstartComponent_DC : GenericMenuViewComponent
{
	#region public members
	public GenericMenuViewBtn btn_ok;
	public GenericMenuViewBtn btn_cancel;
	public float f_totaltimer = 5f;
	public Action a_ok;
	public Action a_cancel;
	public UISlider sld_timer;
	public float f_timer;

	public UILabel lbl_msg;
	#endregion
	#region private members
	public bool b_timer = false;
	int i_current;
	List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
	List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
	List<List<UISprite>> l_sprs = new List<List<UISprite>>();
	#endregion

	#region init
	public void InitKeyboard()
	{
		// Only the ok button is keyboard-selectable; cancel is reached through the back key or the
		// timer running out.
		i_current = -1;
		l_btns.Clear();
		l_mats.Clear();
		l_sprs.Clear();
		l_btns.Add(btn_ok);
		l_mats.Add(KeyboardMatrix.Horizontal());
		for (int i = 0; i < l_btns.Count; i++)
			l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
	}
	#endregion
	#region public api
	public void UpdateKeyboard()
	{
		for (int i = 0; i < l_sprs.Count; i++)
			for (int j = 0; j < l_sprs[i].Count; j++)
				l_sprs[i][j].gammaCorrection = (i == i_current ? 1.1f : 1f);
		i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
		if (i_current == -1)
		{
			if (Input.GetKeyDown(KeyCode.RightArrow)
			|| Input.GetKeyDown(KeyCode.LeftArrow)
			|| Input.GetKeyDown(KeyCode.UpArrow)
			|| Input.GetKeyDown(KeyCode.DownArrow))
				i_current = KeyboardMatrix.Any(l_btns, l_mats);
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.UpArrow))
				i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
			if (Input.GetKeyDown(KeyCode.DownArrow))
				i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
			if (Input.GetKeyDown(KeyCode.LeftArrow))
				i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
			if (Input.GetKeyDown(KeyCode.RightArrow))
				i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
			if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Headstart_DC))
				l_btns[i_current].a_callback.Invoke();
		}
	}
	public void Init(Action _a_ok, Action _a_cancel)
	{
		a_ok = _a_ok;
		a_cancel = _a_cancel;
		btn_ok.SetCallback(a_ok);
		btn_cancel.SetCallback(a_cancel);
		sld_timer.gameObject.SetActive(false);
		sld_timer.value = 1f;
		// The countdown stays off after Init until something sets b_timer to true.
		b_timer = false;
		lbl_msg.text = string.Format(Localization.Get("headStart_doubleCoin"), GameSettings.Instance.i_headstart_dc_min);
		InitKeyboard();
	}
	public void StopTimer()
	{
		b_timer = false;
	}
	#endregion

	#region tween
	protected override void OnBeginShow()
	{
		base.OnBeginShow();
		// The timer refills on every showing, so a fresh countdown starts from the full
		// f_totaltimer.
		f_timer = f_totaltimer;
	}

	public override void Update()
	{
		base.Update();
		if (isShowing && hasFinishedShowing
			&& f_timer > 0f
			&& b_timer
			&& UIController.Instance.CanClick()
			)
		{
			// With the default 5 s total, after 2 s f_timer is 3 and the slider shows 0.6.
			f_timer -= Time.deltaTime;
			sld_timer.value = f_timer / f_totaltimer;
			// Once f_timer reaches zero, the f_timer > 0 check stops further ticks, so cancel
			// fires only once per showing.
			if (f_timer <= 0f)
			{
				a_cancel.Callback();
			}
		}
	}
	#endregion

	#region LATE UPDATE
	public void LateUpdate()
	{
		if (!isShowing) return;

		if (UIController.Instance.LateUpdate_BackBtn(UIView.Headstart_DC))
		{
			a_cancel.Callback();
		}
		// This check runs before UpdateKeyboard, so Enter with nothing selected accepts the offer
		// directly.
		if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Headstart_DC))
		{
			a_ok.Callback();
		}
		UpdateKeyboard();
	}
	#endregion
}
