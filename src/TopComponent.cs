/*
 * Drives the top bar of the menu: which buttons are visible for the current view, the timed
 * theme-sale badge, the rewarded-ad button and keyboard shortcuts. Static events from the view,
 * game, achievement and time controllers are subscribed in addListeners and removed in
 * removeListeners. UpdatedView decides whether to replay the "start" animation before _UpdateView
 * recomputes the mode flags b_sp, b_mp and b_mpMenu. Those flags then gate the per-frame work in
 * Update and the sale scan in UpdateThemeSale, which leaves sale_update and b_pendingIAP for
 * Update to act on.
 */
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class TopComponent : GenericMenuViewComponent
{
	[Space(20)] public GameObject go_gallery;
	public GenericMenuViewBtn btn_gallery;
	public GameObject go_new_building, ps_new_building;
	public GameObject go_settings;
	public GenericMenuViewBtn btn_settings;
	public GameObject go_home;
	public GenericMenuViewBtn btn_home;
	public GameObject go_daily;
	public GenericMenuViewBtn btn_daily;
	public GameObject go_ach, go_ach_notif;
	public GenericMenuViewBtn btn_ach;
	public GameObject ps_ach;
	public GameObject go_theme;
	public GenericMenuViewBtn btn_theme;

	public GameObject go_themeSale;
	public UISprite spr_themeSale;
	public GenericMenuViewBtn btn_themeSale;
	public UILabel lbl_themeSale_price;
	public UILabel lbl_themeSale_timeLeft;

	public UITable uiTable_TopLeft;
	public GenericMenuViewBtn btn_ads;
	
	public static System.Action onAdsBtnShow;

	public UIGrid grid_top;
	/// <summary>
	/// Mode flags rebuilt by each _UpdateView: b_sp for the Game and Start views, b_mp for Game_mp
	/// and MP_Result_Place, b_mpMenu for MP_Main, MP_Char and MP_Skin; at most one is true at a
	/// time.
	/// </summary>
	bool b_sp;
	bool b_mp;
	bool b_mpMenu;
	/// <summary>
	/// Set when a locked theme is on sale but its "_sale" store product is not loaded yet; while
	/// true, Update calls UpdateThemeSale every frame until the product appears.
	/// </summary>
	bool b_pendingIAP;

	/// <summary>
	/// Discount info for the theme shown on the sale badge, or null when no badge is shown; Update
	/// reads its d_to to build the countdown label.
	/// </summary>
	ThemeDiscountInfo sale_update;

	/// <summary>
	/// The view passed to the previous _UpdateView. It starts as Achievement, so the first entry
	/// into Game or Start snaps the discount animation to its end instead of playing it.
	/// </summary>
	UIView lastView = UIView.Achievement;

	protected override void OnBeginShow()
	{
		base.OnBeginShow();

		// The daily button is hidden during the tutorial or when no daily reward is cached; the
		// else-if is simply the opposite case.
		go_new_building.SetActive(PlayerData.AnyUnseenBuilding(ThemeController.Instance.s_theme));
        if (!DailyRewardController.Instance.b_cachedDailyReward || GameController.Instance.b_tutorial)
        {
            go_daily.SetActive(false);
        }
        else if (DailyRewardController.Instance.b_cachedDailyReward && !GameController.Instance.b_tutorial)
        {
            go_daily.SetActive(true);
        }

		InitCallbacks();
	}

	public void InitCallbacks()
	{
		btn_ach.SetCallback(delegate
		{
			UIController.GetInstance().Achievement();
		});
		btn_theme.SetCallback(delegate
		{
			UIController.GetInstance().Title_Theme();
		});
		btn_themeSale.SetCallback(delegate
		{
			UIController.GetInstance().Title_Theme_Sale();
		});
		// The method group binds to the UIController instance that exists when InitCallbacks runs.
		btn_ads.SetCallback(UIController.Instance.Shop_WatchAD);
		btn_daily.SetCallback(delegate 
		{
			UIController.Instance.DailyReward();
		});

		btn_gallery.SetCallback(delegate
		{
			UIController.Instance.AddViewOnTop(UIView.Gallery, false, false);
		});

		btn_settings.SetCallback(delegate
		{
			UIController.Instance.AddViewOnTop(UIView.Settings, false, false);
		});
	}

    public override void addListeners()
    {
        base.addListeners();

		// These are static events, so each += here needs its matching -= in removeListeners, or
		// the events keep this component referenced and calling it after removal.
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView += UpdatedView;
        GameController.OnGameStart_LoadFromProgress += InitFromProgress;
        AchievementController.OnCompletedAchievement += NewAchievement;
        TimeController.OnRefreshed += RefreshedTime;
        GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedTweening += FinishedTweening;
    }

    public override void removeListeners()
    {
        base.removeListeners();

		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView -= UpdatedView;
        GameController.OnGameStart_LoadFromProgress -= InitFromProgress;
        AchievementController.OnCompletedAchievement -= NewAchievement;
        TimeController.OnRefreshed -= RefreshedTime;
        GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedTweening -= FinishedTweening;
    }

    public void NewHighestLevel()
    {
        Utils.PlayPS(ps_new_building);
    }

    void NewAchievement(string _s)
    {
        Utils.PlayPS(ps_ach);
    }

    void UpdatedView(UIView _view)
    {
		bool wasShowing = false;
		// wasShowing is true only when the bar is in the current view, is showing, and the current
		// view belongs to a mode other than the one the flags still record from the last update.
		// Example: from Start (b_sp true) to MP_Main (b_mpMenu false) gives true. Game is not
		// tested here, so moving into Game never replays the animation.
		if(UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("Top") && isShowing)
		{
			if(UIController.Instance.currentViewEnum == UIView.Game_mp || UIController.Instance.currentViewEnum == UIView.MP_Result_Place)
			{
				if(!b_mp)
				{
					wasShowing = true;
				}
			}
			else if(UIController.Instance.currentViewEnum == UIView.Start)
			{
				if(!b_sp)
				{
					wasShowing = true;
				}
			}
			else if(UIController.Instance.currentViewEnum == UIView.MP_Main || UIController.Instance.currentViewEnum == UIView.MP_Char || UIController.Instance.currentViewEnum == UIView.MP_Skin)
			{
				if(!b_mpMenu)
				{
					wasShowing = true;
				}
			}
		}

		if(wasShowing)
		{
			Sequence seq;
			// The update is held back until the "start" tween finishes; its callback then applies
			// the view and plays "start" again, so the bar swaps its buttons between the two
			// plays.
			seq = DOTween.Sequence().SetId("top").Append(anim.DOPlayTweenAnimation("start", false, true, false)).AppendCallback(delegate{
                _UpdateView(_view);
				anim.Play("start", true, true);
            });
		}
		else
		{
			_UpdateView(_view);
		}
    }

    void FinishedTweening()
    {
		// Buttons are rebound after every view tween that ends with the bar in the current view.
		if (UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("Top"))
        {
			InitCallbacks ();
		}
    }

    void _UpdateView(UIView _view)
    {
		// Nothing below runs when the bar is not part of the current view, but lastView is still
		// recorded at the end.
		if (UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("Top"))
		{
			b_sp = false;
			b_mpMenu = false;
			b_mp = false;
			if(UIController.Instance.currentViewEnum == UIView.Game_mp || UIController.Instance.currentViewEnum == UIView.MP_Result_Place)
			{
				b_mp = true;
			}
			else if(UIController.Instance.currentViewEnum == UIView.Game)
			{
				b_sp = true;

				// Coming into Game from Start or Popup plays the discount-in animation and shows
				// the home button at once, with a grid relayout. From any other view the animation
				// jumps straight to its end.
				if (lastView == UIView.Start || lastView == UIView.Popup)
	            {
					anim.Play("DiscountInGame", true, true);

					go_home.SetActive(true);
					grid_top.repositionNow = true;
	            }
				else
				{
					anim.Finish("DiscountInGame", true);
				}
				
			}
			else if(UIController.Instance.currentViewEnum == UIView.Start)
            {
				b_sp = true;

				// The discount-out animation plays only when returning from Game; otherwise it is
				// finished instantly.
				if (lastView == UIView.Game)
                {
					anim.Play("DiscountOutGame", true, true);
                }
				else
				{ 
					anim.Finish("DiscountOutGame", true);
				}
            }
			else if(UIController.Instance.currentViewEnum == UIView.MP_Main || UIController.Instance.currentViewEnum == UIView.MP_Char || UIController.Instance.currentViewEnum == UIView.MP_Skin)
			{
				b_mpMenu = true;
			}

			// Home appears in multiplayer game views and in single-player views other than Start.
			// Gallery and theme appear only in single-player, achievements and settings in
			// single-player and the multiplayer menus. Example: MP_Char sets b_mpMenu, so only
			// achievements and settings stay visible.
			Utils.SetActive(go_home, (b_mp) || (b_sp && UIController.Instance.currentViewEnum != UIView.Start));
			Utils.SetActive(go_gallery, b_sp);
			Utils.SetActive(go_theme, b_sp);
			Utils.SetActive(go_ach, b_sp || b_mpMenu);
			Utils.SetActive(go_settings, b_sp || b_mpMenu);
			// Cancelling first keeps repeated view updates from stacking polling loops. In
			// single-player the ad button is polled at once and then every 5 seconds; otherwise it
			// is hidden.
			CancelInvoke("UpdateAdsBtn");
			if(b_sp)
			{
				InvokeRepeating("UpdateAdsBtn", 0, 5f);
			}
			else
			{
				Utils.SetActive(btn_ads.gameObject, false);
				if(uiTable_TopLeft)
				{
					uiTable_TopLeft.repositionNow = true;
				}
			}

			UpdateThemeSale();
		}

		lastView = _view;
    }

	/// <summary>
	/// Hides the badge, then scans themes in GameSettings order and picks the first locked theme
	/// with an IAP sale. If its "theme_&lt;name&gt;_sale" product is missing, it flags b_pendingIAP
	/// and stops with no badge. Otherwise it shows the flag sprite and localized price and keeps
	/// the discount info. Outside single-player the badge stays hidden.
	/// </summary>
	void UpdateThemeSale()
	{
		b_pendingIAP = false;
		sale_update = null;
		Utils.SetActive(go_themeSale, false);
		if(b_sp)
		{
			for(int i = 0; i < GameSettings.themes.Count; i++)
			{
				string theme = GameSettings.themes[i];
                if (!PlayerData.Instance.IsThemeUnlocked(theme) && PriceController.Instance.IsThemeOnSale_IAP(theme))
                {
                    if (!IAPController.GetInstance().hasStoreKitProductByID("theme_" + theme + "_sale"))
                    {
                        b_pendingIAP = true;
                        break;
                    }

                    spr_themeSale.spriteName = "themeflag_" + theme.ToLower();
                    lbl_themeSale_price.text = IAPController.GetInstance().getStoreKitProductByID("theme_" + theme + "_sale").metadata.localizedPriceString;
                    Utils.SetActive(go_themeSale, true);
					sale_update = PriceController.Instance.GetThemeDiscountInfo_IAP (theme);

					break;
                }
			}
		}

		// The table is laid out again right away, because the badge may have just been shown or
		// hidden.
		uiTable_TopLeft.Reposition();
	}

	void UpdateAdsBtn()
	{
		// The button follows ad availability each poll. onAdsBtnShow fires on every 5-second poll
		// while an ad is available, not just the first time.
		Utils.SetActive(btn_ads.gameObject, AdMediationController.GetInstance().isIncentivizedAdAvailable(""));
		if(onAdsBtnShow != null && AdMediationController.GetInstance().isIncentivizedAdAvailable(""))
		{
			onAdsBtnShow();
		}

		if(uiTable_TopLeft)
		{
			uiTable_TopLeft.repositionNow = true;
		}
	}

	void RefreshedTime()
	{
		// A TimeController refresh rescans sales, but only while the bar is showing.
		if(isShowing)
		{
			UpdateThemeSale();
		}
	}

    void InitFromProgress(Progress _prog)
    {
		// A game started from saved progress snaps the discount-in animation to its end.
		anim.Finish("DiscountInGame", true);
    }

    public override void Awake()
    {
        base.Awake();
		// The badge and ad button start hidden until UpdateThemeSale and UpdateAdsBtn decide their
		// state.
		Utils.SetActive(go_themeSale, false);
		Utils.SetActive(btn_ads.gameObject, false);
		if(uiTable_TopLeft)
		{
			uiTable_TopLeft.repositionNow = true;
		}
    }

    public override void Update()
    {
        base.Update();

        if (isShowing)
        {
			// These indicators are recomputed every frame, so they track controller state without
			// needing events.
			Utils.SetActive(go_daily, b_sp && DailyRewardController.Instance.b_cachedDailyReward && PlayerData.Instance.b_playedOnce);
			Utils.SetActive(go_ach_notif, AchievementController.Instance.b_available);
			Utils.SetActive(go_new_building, PlayerData.AnyUnseenBuilding(ThemeController.Instance.s_theme));

			if(go_themeSale.activeInHierarchy)
			{
				if(sale_update != null)
				{
					// Seconds left equal d_to minus the current time. Example: 90000 s is 25
					// hours, shown as "1 d"; 7200 s gives "2 hr"; 1800 s gives "30 m". Days are
					// truncated toward zero.
					System.TimeSpan diff = System.TimeSpan.FromSeconds(sale_update.d_to - TimeController.Instance.d_currentTime);
					if(diff.TotalHours > 24)
					{
						Utils.Enable(lbl_themeSale_timeLeft, true);
						lbl_themeSale_timeLeft.text = string.Format("・{0} d・", (int)diff.TotalDays);
					}
					else if(diff.Hours > 0)
					{
						Utils.Enable(lbl_themeSale_timeLeft, true);
						lbl_themeSale_timeLeft.text = string.Format("・{0} hr・", diff.Hours);
					}
					else
					{
						Utils.Enable(lbl_themeSale_timeLeft, true);
						lbl_themeSale_timeLeft.text = string.Format("・{0} m・", diff.Minutes);
					}

				// When the sale has ended, the whole view is rebuilt with the current view, which
				// rescans sales and hides or replaces the badge.
				if(diff.TotalSeconds < 0)
					{
						_UpdateView(UIController.Instance.currentViewEnum);
					}
				}
			}
			else if(b_sp)
			{
				for(int i = 0; i < GameSettings.themes.Count; i++)
				{
					string theme = GameSettings.themes[i];
					if (!PlayerData.Instance.IsThemeUnlocked(theme) && PriceController.Instance.IsThemeOnSale_IAP(theme))
					{
						UpdateThemeSale();
						break;
					}
				}
			}

			if(b_pendingIAP)
			{
				UpdateThemeSale();
			}
        }
    }

	/// <summary>
	/// Keyboard shortcuts H, G, S, D, A and T call the matching button's callback. This happens
	/// only after the controller guards pass, while the bar is showing in the current view and that
	/// button's object is active in the hierarchy.
	/// </summary>
	void LateUpdate()
	{
		if (UIController.Instance == null)
		{
			return;
		}

        if (UIController.Instance.viewController == null)
        {
            return;
        }

        if (!isShowing)
        {
            return;
        }

		if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("Top"))
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.H) && go_home.activeInHierarchy)
		{
			btn_home.a_callback();
		}

		if (Input.GetKeyDown(KeyCode.G) && go_gallery.activeInHierarchy)
		{
			btn_gallery.a_callback();
		}

		if (Input.GetKeyDown(KeyCode.S) && go_settings.activeInHierarchy)
		{
			btn_settings.a_callback();
		}

		if (Input.GetKeyDown(KeyCode.D) && go_daily.activeInHierarchy)
		{
			btn_daily.a_callback();
		}

		if (Input.GetKeyDown(KeyCode.A) && go_ach.activeInHierarchy)
		{
			btn_ach.a_callback();
		}

		if (Input.GetKeyDown(KeyCode.T) && go_theme.activeInHierarchy)
		{
			btn_theme.a_callback();
		}
	}

	[ContextMenu("Debug")]
    void d_debug()
    {

    }
}
