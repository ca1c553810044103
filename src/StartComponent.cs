/*
 * Runs the title screen, which holds two panels: the title panel (go_title) and the single-player
 * panel (go_sp). ShowCont switches between them with DOTween sequences tagged "SP". OnBeginShow
 * binds every button callback, resets the screen to the title panel and builds three parallel
 * lists: buttons, navigation matrices and sprites. Each frame, LateUpdate handles the back key and
 * moves a keyboard highlight across those lists. It also runs the highlighted button when Enter is
 * pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Ixnonia;

public class StartComponent : GenericMenuViewComponent
{
	[Space (20)]
	public GameObject go_title;

	public GenericMenuViewBtn btn_sp;
	public GenericMenuViewBtn btn_mp;

	[Space (20)]
	public GameObject go_sp;
	public GenericMenuViewBtn btn_sp_new;
	public GenericMenuViewBtn btn_sp_back;
	public GenericMenuViewBtn btn_sp_cont;

	[Space (20)]
	public GenericMenuViewBtn btn_tutorial;
	public GenericMenuViewBtn btn_leaderboard;
	public GenericMenuViewBtn btn_share;

	[Space (20)]
	public GenericMenuViewBtn btn_theme;

	[Space (20)]
	public UILabel lbl_ver;

	int i_coins;
	[Space (20)]
	public float f_nonGemAutoUpdateInterval;

	/// <summary>
	/// Holds the state being shown or animated to. btn_sp responds only while this is false, and
	/// btn_sp_new and btn_sp_cont only while it is true. It also decides what the back key does.
	/// </summary>
	public bool b_showingCont;

	/// <summary>
	/// Index into l_btns of the button highlighted by the keyboard, where -1 means none.
	/// OnBeginShow resets it to -1 each time the screen opens.
	/// </summary>
	int i_current;
	/// <summary>
	/// These three lists run in parallel: entry i of l_mats and of l_sprs belongs to l_btns[i], so
	/// the order in which OnBeginShow adds them must stay the same across all three.
	/// </summary>
	List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn> ();
	List<KeyboardMatrix> l_mats = new List<KeyboardMatrix> ();
	List<List<UISprite>> l_sprs = new List<List<UISprite>> ();

	public void ShowCont (bool _b)
	{
		b_showingCont = _b;

		// Both panels are turned on first so the closing panel and the opening panel can animate
		// together. The callback at the end of the sequence then turns off whichever panel ended
		// up hidden.
		go_sp.SetActive (true);
		go_title.SetActive (true);
		if (_b)
		{
			// Stops the clips for the opposite direction and rewinds the clips about to play.
			// Killing any running "SP" sequence keeps two transitions from running over each other
			// when the screen is switched quickly.
			anim.Stop ("StartClose");
			anim.Stop ("TitleStartOpen");
			anim.Reset("TitleStartClose", false);
			anim.Reset("StartOpen", false);

			DOTween.Kill ("SP", false);
			DOTween.Sequence ().SetId ("SP")
				.Append (DOTweenUtil.DOPlayTweenAnimation (anim, "TitleStartClose", true, true))
				.Append (DOTweenUtil.DOPlayTweenAnimation (anim, "StartOpen", true, true))
				.AppendCallback(()=>{ go_title.SetActive(false); });
		}
		else
		{
			anim.Stop ("TitleStartClose");
			anim.Stop ("StartOpen");
			anim.Reset("StartClose", false);
			anim.Reset("TitleStartOpen", false);

			DOTween.Kill ("SP", false);
			DOTween.Sequence ().SetId ("SP")
				.Append (DOTweenUtil.DOPlayTweenAnimation (anim, "StartClose", true, true))
				.Append (DOTweenUtil.DOPlayTweenAnimation (anim, "TitleStartOpen", true, true))
				.AppendCallback(()=>{ go_sp.SetActive(false); });

		}
	}

	protected override void OnBeginShow ()
	{
		base.OnBeginShow ();

		btn_sp.SetCallback (()=>{
			if (!b_showingCont)
			{
				UIController_Global.Instance.Title_Start ();

				// Indices 6 and 7 are the matrices for btn_leaderboard and btn_share. Here their
				// up offsets change from the values set in OnBeginShow (-2 and -3) to -3 and -4,
				// and btn_sp_back sets them back.
				l_mats[6].SetUp(-3);
				l_mats[7].SetUp(-4);
			}
		});

		btn_mp.SetCallback (UIController_Global.Instance.Title_StartMP);

		btn_sp_cont.SetCallback (() => { 
			if (b_showingCont) 
			{
				UIController.Instance.Title_Continue (); 
			} 
		});
		btn_sp_new.SetCallback (() => { 
			if (b_showingCont) 
			{
				Progress _p = GameController.Instance.gc_save.progress;
				if (_p != null)
				{
					// Before a new game replaces the saved progress, the score of that progress is
					// sent to analytics.
					AnalyticsController.LogEvent(GameUtils.FormatScoreForReport(_p.i_score));
					Debug.Log("@dev Report -sg_game_score_" + _p.i_score);
				}

				UIController.Instance.Title_New();
			} 
		});
		btn_sp_back.SetCallback (() => { 
			ShowCont (false);

			l_mats[6].SetUp(-2);
			l_mats[7].SetUp(-3);
		});

		i_coins = PlayerData.Instance.i_coins;

		btn_leaderboard.SetCallback (SocialController.Instance.ShowLeaderboard);
		btn_share.SetCallback (ShareController.Instance.ShareText);
		btn_tutorial.SetCallback (UIController.Instance.Title_Tutorial);
		lbl_ver.text = "v" + PlatformSettings.currentPlatform.version;

		btn_theme.SetCallback (UIController.Instance.Title_Theme);

		// Each show starts on the title panel, whatever state the screen was in when it was last
		// hidden.
		go_title.SetActive (true);
		go_sp.SetActive (false);
		b_showingCont = false;

		DOTween.Kill ("SP", false);
		anim.Stop ("TitleStartClose");
		anim.Play ("TitleStartOpen", true, true);


		l_btns.Clear ();
		l_btns.Add (btn_sp_back);
		l_btns.Add (btn_sp);
		l_btns.Add (btn_sp_new);
		l_btns.Add (btn_sp_cont);
		l_btns.Add (btn_mp);
		l_btns.Add (btn_tutorial);
		l_btns.Add (btn_leaderboard);
		l_btns.Add (btn_share);

		l_mats.Clear ();
		l_mats.Add (KeyboardMatrix.Both ().SetDown (5));
		l_mats.Add (KeyboardMatrix.Vertical ().SetPriority (1));
		l_mats.Add (KeyboardMatrix.Vertical ().SetLeft (-2).SetPriority (1));
		l_mats.Add (KeyboardMatrix.Vertical ().SetLeft (-3));

		l_mats.Add (KeyboardMatrix.Vertical ());
		l_mats.Add (KeyboardMatrix.Both ().SetLeft (-5).SetDown (0));
		l_mats.Add (KeyboardMatrix.Horizontal ().SetUp (-2));
		l_mats.Add (KeyboardMatrix.Horizontal ().SetUp (-3));

		l_sprs.Clear ();
		// Passing true also collects sprites on inactive children, so the highlight covers each
		// button's whole hierarchy.
		for (int i = 0; i < l_btns.Count; i++) 
		{
			l_sprs.Add (new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite> (true)));
		}
		i_current = -1;
	}

	public override void Update ()
	{
		base.Update ();
	}

	protected override void OnBeginHide ()
	{
		base.OnBeginHide ();

		DOTween.Kill ("SP", false);
		if (b_showingCont)
		{
			go_title.SetActive (false);
			anim.Stop ("StartOpen");
			anim.Play ("StartClose", true, true);
		}
		else
		{
			go_sp.SetActive (false);
			anim.Stop ("TitleStartOpen");
			anim.Play ("TitleStartClose", true, true);
		}
	}

	void LateUpdate ()
	{
		if (!isShowing)
			return;

		// On the title panel the back key quits. On the single-player panel it returns to the
		// title.
		if (UIController.Instance.LateUpdate_BackBtn (UIView.Start))
		{
			if (!b_showingCont)
			{
				UIController.Instance.Quit();
			}
			else
			{
				ShowCont(false);
			}
		}


		// The interval only counts down. Once it reaches zero, i_coins follows PlayerData every
		// frame the value changes.
		if (f_nonGemAutoUpdateInterval > 0) 
			f_nonGemAutoUpdateInterval -= Time.deltaTime;

		if (f_nonGemAutoUpdateInterval <= 0 && i_coins != PlayerData.Instance.i_coins)
		{
			i_coins = PlayerData.Instance.i_coins;
		}

		//keyboard control
		if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains(UIView.Start.ToString()))
			return;

		//highlight current button
		for (int i = 0; i < l_sprs.Count; i++)
		{
			for (int j = 0; j < l_sprs[i].Count; j++)
			{
				// Every sprite of the highlighted button gets gamma 1.1 and all others get 1. When
				// i_current is -1, nothing is highlighted.
				l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1f;
			}
		}

		//any animation playing? we don't update.
		for (int i = 0; i < anim.l_animations.Count; i++) 
		{
			// Navigation is skipped while any clip is playing, so arrow and Enter keys have no
			// effect during panel transitions. The highlight pass above still runs.
			if (anim.l_animations[i].IsPlaying())
				return;
		}


		// If Validate returns -1, nothing is selected, and the first arrow press picks a button
		// through KeyboardMatrix.Any.
		i_current = KeyboardMatrix.Validate (i_current, l_btns, l_mats);
		if (i_current == -1)
		{
			if (Input.GetKeyDown (KeyCode.LeftArrow)  ||
				Input.GetKeyDown (KeyCode.RightArrow) ||
				Input.GetKeyDown (KeyCode.UpArrow)    ||
				Input.GetKeyDown (KeyCode.DownArrow)  
				)
			{
				i_current = KeyboardMatrix.Any (l_btns, l_mats);
			}
		}
		else
		{
			// If several arrows are pressed in one frame, they are applied in the order up, down,
			// left, right, each starting from the previous result.
			if (Input.GetKeyDown (KeyCode.UpArrow))
			{
				i_current = KeyboardMatrix.Up (i_current, l_btns, l_mats);
			} 
			if (Input.GetKeyDown (KeyCode.DownArrow))
			{
				i_current = KeyboardMatrix.Down (i_current, l_btns, l_mats);
			}
			
			if (Input.GetKeyDown (KeyCode.LeftArrow))
			{
				i_current = KeyboardMatrix.Left (i_current, l_btns, l_mats);
			}
			if (Input.GetKeyDown (KeyCode.RightArrow))
			{
				i_current = KeyboardMatrix.Right (i_current, l_btns, l_mats);
			}

			if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Start))
			{
				l_btns[i_current].a_callback();
			}
		}

	}

	public override void addListeners ()
	{
		base.addListeners ();
	}

	public override void removeListeners()
	{
		base.removeListeners ();

	}

	[ContextMenu ("Debug")]
	void d_debug ()
	{
		
	}
}
