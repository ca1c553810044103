using System;
using UnityEngine;

/// <summary>
/// A screen button: NGUI's click plays its sound (s_sfx, else the generic one unless
/// b_dontPlayGenericSfx) and runs a_callback, when the UI controller allows clicks.
/// </summary>
public class GenericMenuViewBtn : MonoBehaviour
{
	public Action a_callback;
	public string s_sfx;
	public bool b_dontPlayGenericSfx;

	public void SetCallback(Action _a)
	{
		a_callback = _a;
	}

	void OnClick()
	{
		if (!enabled)
			return;
		if (UIController.Instance != null && !UIController.Instance.CanClick())
			return;
		if (!string.IsNullOrEmpty(s_sfx))
			AudioSet.playSFX(s_sfx);
		else if (!b_dontPlayGenericSfx)
			AudioSet.playGenericSFX();
		if (a_callback != null)
			a_callback();
	}
}
