using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

/// <summary>
/// MP UIComponent for searching game.
/// </summary>
public class MPComponent_Search : GenericMenuViewComponent 
{
	/// <summary>
	/// The message.
	/// </summary>
	[Space(20)]
	public UILabel lbl_msg;

	/// <summary>
	/// The button to start the game. Host only.
	/// </summary>
	[Space(20)]
	public GenericMenuViewBtn btn_start;

	/// <summary>
	/// The Cancel button.
	/// </summary>
	public GenericMenuViewBtn btn_cancel;

	#region Server information

	/// <summary>
	/// The go_empty containning 4 panels representing empty slots for player filled.
	/// </summary>
	[Space(20)]
	public List<GameObject> go_empty;

	/// <summary>
	/// The go_joined containning 4 panels representing filled slots for player filled.
	/// </summary>
	public List<GameObject> go_joined;

	/// <summary>
	/// The twn_joined containning 4 panels representing animaiton of filled panels for player filled.
	/// </summary>
	public List<UITweenerAnimation> twn_joined;

	/// <summary>
	/// Time since the view started showing; reset again after the show animation finishes.
	/// </summary>
	float f_elaspedTime;

	#endregion

	protected override void OnBeginShow()
	{
		base.OnBeginShow();

		f_elaspedTime = 0;

		//PUN service to start a mathc
		btn_start.SetCallback(delegate {
			PUNConnectionTester.Instance.PUN_Start();
		});

		btn_cancel.SetCallback(delegate {
			PUNConnectionTester.Instance.PUN_Disconnect();
			//Cancelling
			UIController.Instance.MP_CancelSearch();
		});

		for(int i = 0; i < go_empty.Count; i++)
		{
			go_empty[i].SetActive(true);
		}

		for(int i = 0; i < go_joined.Count; i++)
		{
			go_joined[i].SetActive(false);
		}
	}

	protected override void OnFinishShow()
	{
		base.OnFinishShow();

		f_elaspedTime = 0;
	}

	#region Update

	public override void Update()
	{
		base.Update();

		if (!isShowing) return;

		// Start is offered only to the host and only before the match has started.
		if(PUNConnection.Instance.b_isHost && !GameController.Instance.gc_multiplayer.b_started)
		{
			btn_start.gameObject.SetActive(true);
		}
		else
		{
			btn_start.gameObject.SetActive(false);
		}

		//update the UI showing of how many players were joined.
		int _len = GameController.Instance.gc_multiplayer.l_players.Count;

		if (_len > 0)
		{
			lbl_msg.text = string.Format("Waiting Players...({0})", _len);
			// Exactly four slot panels are assumed; each list needs at least four entries.
			for(int i = 0; i < 4; i++)
			{
				if (_len > i)
				{
					go_empty[i].SetActive(false);
					if (!go_joined[i].activeSelf)
					{
						// The join animation plays only when a slot first turns filled, not every
						// frame.
						go_joined[i].SetActive(true);
						twn_joined[i].Play("animation_0", true, true);
					}
				}
				else
				{
					go_empty[i].SetActive(true);
					go_joined[i].SetActive(false);
				}
			}
		}
		else
		{
			lbl_msg.text = string.Format("Waiting Players...");
			for(int i = 0; i < 4; i++)
			{
				go_empty[i].SetActive(true);
				go_joined[i].SetActive(false);
			}
		}

		//Update show button. If busy, allow to cancel the matching.
		f_elaspedTime += Time.deltaTime;
		// Cancel is hidden for the first second of searching.
		if (f_elaspedTime > 1.0f)
		{
			btn_cancel.gameObject.SetActive(true);
		}
		else
		{
			btn_cancel.gameObject.SetActive(false);
		}
	}

	[ContextMenu("Debug")]
	void d_debug()
	{
		
	}

	#endregion
}
