/*
 * Runs the building head-start prompt, with the same timer, keyboard and key handling as the
 * double-coin prompt. Init clears the table, adds a fresh copy of the prefab for the given
 * building level as a preview, then sets the ok and cancel actions and the description and resets
 * the timer and keyboard state. A debug context action swaps the child 2D sprites for same-named
 * sprites from _sprs.
 */
using Ixnonia;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeadstartComponent_Upgrade : GenericMenuViewComponent
{
	#region public members
	[Space(20)]
	public UILabel lbl_desc;
	[Space(20)]
	public List<TileView> l_prefabs;
	[Space(20)]
	public UITable table;
	public GenericMenuViewBtn btn_ok;
	public GenericMenuViewBtn btn_cancel;
	public float f_totaltimer = 5f;
	public Action a_ok;
	public Action a_cancel;
	public UISlider sld_timer;
	public float f_timer;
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
		// Only ok is keyboard-selectable; cancel is reached through the back key or the timer.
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
			if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Headstart_Upgrade))
				l_btns[i_current].a_callback.Invoke();
		}
	}
	public void Init(int _buildingLvl, Action _a_ok, Action _a_cancel)
	{
		NGUITools.DestroyChildren(table.transform);
		// Levels are 1-based, so level 1 uses l_prefabs[0]; a level of 0, or one above the list's
		// count, throws.
		TileView view = Instantiate(l_prefabs[_buildingLvl - 1]) as TileView;
		Utils.SetParentAndResetLocalTransform(table.transform, view.transform);
		view.SetNight(false);
		// The preview shows the daytime look, and the TileView component is disabled so it does
		// not run its own updates.
		view.enabled = false;
		table.repositionNow = true;
		a_ok = _a_ok;
		a_cancel = _a_cancel;
		btn_ok.SetCallback(a_ok);
		btn_cancel.SetCallback(a_cancel);
		sld_timer.gameObject.SetActive(false);
		sld_timer.value = 1f;
		// The name key is built from the level and the lowercased theme, for example
		// building_name_3_ followed by the theme; the format receives the name as {0} and the
		// level as {1}.
		lbl_desc.text = string.Format(Localization.Get("headStart_building"), Localization.Get("building_name_"+_buildingLvl+"_"+ThemeController.Instance.s_theme.ToLower()), _buildingLvl);
		b_timer = false;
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
			// With a 5 s total, after 4 s the slider reads 0.2; the countdown stops at zero, so
			// cancel fires once per showing.
			f_timer -= Time.deltaTime;
			sld_timer.value = f_timer / f_totaltimer;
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

		if (UIController.Instance.LateUpdate_BackBtn(UIView.Headstart_Upgrade))
		{
			a_cancel.Callback();
		}
		// This runs before UpdateKeyboard, so Enter with nothing selected accepts directly.
		if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Headstart_Upgrade))
		{
			a_ok.Callback();
		}
		UpdateKeyboard();
	}
	#endregion

	#region debug
	public List<Sprite> _sprs = new List<Sprite>();

	[ContextMenu("Convert all")]
	public void d_debu2g()
	{
		// Inactive children are included; sprites with no sprite2D or with no same-named entry in
		// _sprs are skipped, and each replaced sprite is resized to its pixel-perfect size.
		UI2DSprite[] sprs = transform.GetComponentsInChildren<UI2DSprite>(true);
		for (int i = 0; i < sprs.Length; i++)
		{
			UI2DSprite _spr = sprs[i];
			if (_spr.sprite2D == null)
				continue;
			Sprite spr = _sprs.Find((__x => __x.name == _spr.sprite2D.name));
			if(spr == null)
				continue;
			_spr.sprite2D = spr;
			_spr.MakePixelPerfect();
		}

	}
		#endregion
	}
