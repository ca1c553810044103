/*
 * Drives the game-over menu. When the menu is shown, it wires the share-screenshot and return
 * buttons and builds three parallel lists, so index i in l_btns, l_mats and l_sprs always
 * describes the same button. While the menu is showing, each LateUpdate handles the back key,
 * highlights the selected button and moves the selection with the arrow keys through
 * KeyboardMatrix.
 */
using Ixnonia;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameOverComponent : GenericMenuViewComponent
{
	#region public members
	public GenericMenuViewBtn btn_return;
	public GenericMenuViewBtn btn_shareScreenshot;
	#endregion
	#region private members
	int i_current;
	/// <summary>
	/// Index 0 is the share button and index 1 is the return button, and this order must match
	/// across all three lists.
	/// </summary>
	List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
	List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
	List<UISprite> l_sprs = new List<UISprite>();
	#endregion

	#region init
	protected override void OnBeginShow()
	{
		base.OnBeginShow();
		btn_return.SetCallback(() =>
		{
			// Returning switches to the Result view without saving data and destroys the level;
			// the back key in LateUpdate takes the same path.
			UIController.Instance.SwitchView(UIView.Result, b_saveData:false, b_destroyLevel: true);
		});
		btn_shareScreenshot.SetCallback(ShareController.Instance.ShareScreenshot);

		l_btns.Clear();
		l_btns.Add(btn_shareScreenshot);
		l_btns.Add(btn_return);

		l_mats.Clear();
		l_mats.Add(KeyboardMatrix.Horizontal());
		l_mats.Add(KeyboardMatrix.Horizontal());

		l_sprs.Clear();
		l_sprs.Add(btn_shareScreenshot.GetComponentInChildren<UISprite>());
		l_sprs.Add(btn_return.GetComponentInChildren<UISprite>());
	}
	#endregion

	#region LATE UPDATE
	public void LateUpdate()
	{
		if (!isShowing) return;

		if (UIController.Instance.LateUpdate_BackBtn(UIView.GameOver))
		{
			UIController.Instance.SwitchView(UIView.Result, b_saveData: false, b_destroyLevel: true);
		}

		// The highlight uses the index left by the previous frame, before Validate and the arrow
		// keys change it; 1.1 marks the selected button and 1 the other.
		for (int i = 0; i < l_sprs.Count; i++)
			l_sprs[i].gammaCorrection = (i == i_current ? 1.1f : 1f);
		i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
		// A value of -1 means no button is selected: the first arrow press only picks one through
		// Any, and Enter does nothing until a button is selected.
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
			if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.GameOver))
			{
				l_btns[i_current].a_callback.Invoke();
			}
		}
	}
	#endregion

	#region debug
	[ContextMenu("Debug")]
	void d_debug()
	{
	}
	#endregion
}
