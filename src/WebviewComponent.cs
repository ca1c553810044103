/*
 * Plays a video in a native web view laid over a UI widget: InitVideo stores the video id and
 * wires the close button, and once the view has finished showing, the widget's screen rectangle
 * becomes edge margins for WebViewHandler.OpenVideo.
 */
using UnityEngine;

/// <summary>
/// Webview component for showing the preview video of the skill.
/// </summary>
public class WebviewComponent : GenericMenuViewComponent 
{
	[Space(20)]
	public UIWidget wid_video;

	[Space(20)]
	public GenericMenuViewBtn btn_close;

	[Space(20)]
	public string s_ytID;

	public void InitVideo(string _s)
	{
		s_ytID = _s;

		btn_close.SetCallback(delegate {
			WebViewHandler.CloseWebView();
			UIController_MP.Instance.Char_SkillPreview_Close();
		});
	}

	protected override void OnFinishShow()
	{
		base.OnFinishShow();

		Vector3[] _corners = wid_video.worldCorners;

		float _x1 = UICamera.mainCamera.WorldToScreenPoint(_corners[0]).x;
		float _x2 = UICamera.mainCamera.WorldToScreenPoint(_corners[2]).x;
		float _y1 = UICamera.mainCamera.WorldToScreenPoint(_corners[1]).y;
		float _y2 = UICamera.mainCamera.WorldToScreenPoint(_corners[0]).y;

		// Each margin is a distance from a screen edge plus a 15-pixel inset, e.g. screen width
		// 1080 and _x2 = 980 give _right = 115.
		int _left = (int)_x1 + 15;
		int _right = (int)(Screen.width - _x2) + 15;
		int _down = (int)(Screen.height - _y1) + 15;
		int _up = (int)_y2 + 15;

		WebViewHandler.OpenVideo(s_ytID, _left, _down, _right, _up);
	}

	#region Updates
		
	void LateUpdate()
	{
		if (!isShowing) return;

		// The back key reuses the close callback, so it closes both the web view and the skill
		// preview.
		if (UIController.Instance.LateUpdate_BackBtn(UIView.Webview))
		{
			btn_close.a_callback();
		}
	}

	[ContextMenu("Debug")]
	void d_debug()
	{
		
	}

	#endregion
}
