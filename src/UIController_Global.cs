using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;

/// <summary>
/// Menu UI controller for global.
/// </summary>
public class UIController_Global : MonoBehaviour 
{
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static UIController_Global Instance	{ get; private set; }

	/// <summary>
	/// Main UI camera. Controls the main UIAnchors.
	/// </summary>
	public UICamera cam;

	/// <summary>
	/// Banner anchors. Control the banners sizes.
	/// </summary>
	public Transform bannerAnchors;

	/// <summary>
	/// The view controller.
	/// </summary>
	public GenericMenuViewController viewController;

	/// <summary>
	/// Start/Loading screen components.
	/// </summary>
	public StartComponent comp_start;

	/// <summary>
	/// Top banner components.
	/// </summary>
	public TopComponent comp_top;

	/// <summary>
	/// Achievement components.
	/// </summary>
	public AchievementComponent comp_ach;

	/// <summary>
	/// Setting components.
	/// </summary>
	public SettingsComponent comp_setting;

	/// <summary>
	/// Shop components.
	/// </summary>
	public ShopComponent comp_shop;

	/// <summary>
	/// Theme components.
	/// </summary>
	public ThemeComponent2 comp_theme;

	/// <summary>
	/// Popup bundle components.
	/// </summary>
	public PopupPackageComponent comp_popup_bundle;

	/// <summary>
	/// The l_anchors containing all the UIAnchors in a list.
	/// </summary>
	List<UIAnchor> l_anchors;

	/// <summary>
	/// Normal low resolution screenshot of the main game.
	/// Use when FPS is low.
	/// </summary>
	public GameObject go_ss;

	/// <summary>
	/// Background of the start screen.
	/// </summary>
	public GameObject go_startBG;

	/// <summary>
	/// Whether the game start is still pending.
	/// </summary>
	public bool b_pendingStart;

	#region Methods

	#region MP

	/// <summary>
	/// Start MP from title.
	/// </summary>
	public void Title_StartMP()
	{
		//Check internet
		if (!ConnectionTester.Instance.b_hasConnection)
		{
			// Without a connection the online mode is never entered; the player only gets a popup
			// and the attempt is logged.
			AnalyticsController.LogEvent("game_mp_mode_no_internet");
			UIController.Instance.NewPopup(Localization.Get("no_internet"), NGUIText.Alignment.Center);
			return;
		}

		//Check version
		if (!GameUtils.CheckVersion(PlatformSettings.currentPlatform.version, GameSettings.Instance.s_mp_min_ver_Android, GameSettings.Instance.s_mp_min_ver_iOS))
		{
			// The current build version is checked against the per-platform minimum for online
			// play; the popup offers a jump to the store page.
			AnalyticsController.LogEvent("game_mp_mode_ask_update");
			UIController.Instance.NewPopup(Localization.Get("require_update"), Localization.Get("OK"), Localization.Get("cancel"), delegate {
				//Check update function
				Singleton<AppstoreHandler>.Instance.openAppInStore(PlatformSettings.currentPlatform.platformID);
			}
			, null);
			return;
		}

		// The multiplayer scene is loaded on demand the first time, behind a logging-in view;
		// otherwise the theme is switched and the online title flow starts right away.
		if (!ThemeController.Instance.b_hasMP)
		{
			//Adde loading sceene
			UIController.Instance.AddViewOnTop(UIView.Logging_In);
			ThemeController.Instance.AddMPScene(0);
		}
		else
			SwitchMP();
	}

	/// <summary>
	/// Waits one frame so the theme switch done just before can take effect before the title flow
	/// runs.
	/// </summary>
	public IEnumerator _CO_Title_StartMP()
	{
		yield return null;
		UIController.Instance.Title_StartMP();
	}

	public void SwitchMP()
	{
		//Theme with MP
		ThemeController.Instance.SwitchThemeByMode(true);
		StartCoroutine(_CO_Title_StartMP());
	}

	public void Title_Start()
	{
		//Restore the theme to standard if it does not have multi-player mode.
		ThemeController.Instance.SwitchThemeByMode(false);
		StartCoroutine(_CO_Title_Start());
	}

	/// <summary>
	/// Waits one frame so the standard theme is restored before the single-player title flow runs.
	/// </summary>
	public IEnumerator _CO_Title_Start()
	{
		yield return null;
		UIController.Instance.Title_Start();
	}

	#endregion

	/// <summary>
	/// Adds the listeners.
	/// </summary>
	public void addListeners()
	{
		// Every subscription here must have a matching removal in removeListeners, since the
		// events are static and would keep this destroyed object alive.
		ThemeController.OnFinishChangingTheme += _OnThemeChange;
		AchievementController.OnCompletedAchievement += _OnCompletedAchievement;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView += _OnBeginShowView;
		GameController.OnGameStart_LoadFromProgress += _OnInitFromProgress;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedShowView += _OnFinishShow;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedTweening += _onFinishedTweening;
		// OnUpdatedView gets two handlers; both are removed in removeListeners.
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView += _onUpdatedView;
	}

	/// <summary>
	/// Removes the listeners.
	/// </summary>
	public void removeListeners()
	{
		ThemeController.OnFinishChangingTheme -= _OnThemeChange;
		AchievementController.OnCompletedAchievement -= _OnCompletedAchievement;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView -= _OnBeginShowView;
		GameController.OnGameStart_LoadFromProgress -= _OnInitFromProgress;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedShowView -= _OnFinishShow;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedTweening -= _onFinishedTweening;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView -= _onUpdatedView;
	}

	/// <summary>
	/// Callback: Inits the progress.
	/// </summary>
	/// <param name="_prog">Prog.</param>
	void _OnInitFromProgress(Progress _prog)
	{
		go_startBG.SetActive(false);
	}

	void _OnFinishShow(UIView _view)
	{
		// The start background is hidden once the game view or the theme view is fully shown.
		if (_view == UIView.none || _view == UIView.Theme)
		{
			go_startBG.SetActive(false);
		}
	}

	/// <summary>
	/// Callback. Changes when theme is changed.
	/// Plays a new BGM.
	/// </summary>
	void _OnThemeChange()
	{
		AudioSet.playBGM("theme");
	}

	/// <summary>
	/// Callback. Changes when achievement is completed.
	/// Plays a reward SFX.
	/// </summary>
	/// <param name="_s">The s.</param>
	void _OnCompletedAchievement(string _s)
	{
		AudioSet.playSFX("achievement_done");
	}

	void _OnBeginShowView(UIView _v)
	{
	}

	private void _onUpdatedView(UIView _view)
	{
		if (_view == UIView.none)
		{
			//nothing by updating itself
		}
		else if ( _view == UIView.MP_Main || _view == UIView.MP_Char || _view == UIView.MP_Skin)
		{
			// Stops a pending delayed theme music so it cannot override the menu or battle music
			// started next.
			StopCoroutine("_ChangeThemeBGM");
			AudioController.FadeInMusic(AudioSet.getBGM("menu"));
		}
		else if ( _view == UIView.Game_mp)
		{
			StopCoroutine("_ChangeThemeBGM");
			AudioController.FadeInMusic(AudioSet.getBGM("battle"));
		}
	}

	private void _onFinishedTweening()
	{
		// Theme music is faded in only when no menu view is open and the theme switch back to
		// single-player reports true.
		if (UIController.Instance.currentViewEnum == UIView.none && ThemeController.Instance.SwitchThemeByMode(false))
		{
			StartCoroutine("_ChangeThemeBGM");
		}
	}


	/// <summary>
	/// Started and stopped by name, so StopCoroutine with the same string can cancel it; the three
	/// frames let the theme switch settle before the music fades in.
	/// </summary>
	IEnumerator _ChangeThemeBGM()
	{
		yield return null;
		yield return null;
		yield return null;
		AudioController.FadeInMusic(AudioSet.getBGM("theme"));
	}

	#endregion

	#region Updates

	void Awake()
	{
		Instance = this;

		// Clears the tag on the view controller object so that tag lookups do not find it.
		viewController.tag = "Untagged";

		// Anchors include inactive children so ones enabled later still get their camera kept in
		// sync in Update.
		l_anchors = new List<UIAnchor>(cam.GetComponentsInChildren<UIAnchor>(true));

		l_anchors.AddRange(bannerAnchors.GetComponentsInChildren<UIAnchor>(true));

		//Disable Main UI rendering in "Theme" scene
		cam.enabled = false;
		cam.GetComponent<Camera>().enabled = false;

		//Activating the rendering of thr Main UI camera
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += delegate(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1) {
			// The main UI camera renders only while the "loading" scene is the one just loaded;
			// any other scene turns it off.
			cam.GetComponent<Camera>().enabled = arg0.name == "loading";
		};

		// Cleared in Update once no theme scene is still pending, which starts Game_Start exactly
		// once.
		b_pendingStart = true;

		go_ss.SetActive(true);
		go_startBG.SetActive(true);
	}


	void Start()
	{
		addListeners();
		ApplicationChrome.Apply();
	}

	void OnDestroy()
	{
		removeListeners();
		Instance = null;
	}

	void Update()
	{
		#region Rached NGUI rachet

		//Make sure when new UIAnchor are created, it matches with the UICamera
		if (UICamera.eventHandler != null)
		{
			// Rebinds every anchor to the event handler's camera each frame, so anchors follow a
			// camera change.
			for(int i = 0; i < l_anchors.Count; i++)
			{
				if (l_anchors[i].uiCamera != UICamera.eventHandler.cachedCamera)
				{
					l_anchors[i].uiCamera = UICamera.eventHandler.cachedCamera;
				}
			}
		}

		#endregion

		//Pending start after start with a FPS limitation
		if ( b_pendingStart 
			&& !ThemeController.Instance.b_pendingMPScene 
			&& !ThemeController.Instance.b_pendingSPScene
			&& !ThemeController.Instance.b_pendingBothScene)
		{
			// Cleared before starting the coroutine so Update cannot start it a second time.
			b_pendingStart = false;

			StartCoroutine("Game_Start");
		}
	}

	/// <summary>
	/// The empty frames spread the second initialisation stage and game start over separate frames.
	/// </summary>
	IEnumerator Game_Start()
	{
		yield return null;

		yield return null;

		yield return null;

		InitializationController.Instance.Init2ndStage();

		yield return null;

		//Normal start. Remove the main UI.
		float _time = Time.realtimeSinceStartup;
		cam.enabled = false;
		cam.GetComponent<Camera>().enabled = false;

		GameController.Instance.Begin();

		b_pendingStart = false;

		yield return null;

		AudioSet.playBGM("theme", false);

		Debug.Log("Displayed, game start: " + (Time.realtimeSinceStartup - _time));
		// Total time assumes startup began 3 seconds into realtimeSinceStartup.
		Debug.Log("Displayed, total loading time: " + (Time.realtimeSinceStartup - 3f));
	}
		
	[ContextMenu("Debug")]
	void d_debug()
	{
	}

	#endregion
}
