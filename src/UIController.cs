/*
 * Runs the single-player screen stack of a tile and building game: button handlers, game events
 * and store callbacks become views pushed with AddViewOnTop and popped with RemoveViewOnTop or
 * RemoveAllViews from the inherited menu controller. Power-up buttons check cost and board state,
 * then either run the power, offer a rewarded ad that tops up gems, or send the player to the
 * shop. Purchases keep a Connecting overlay up until a callback fires. Store offers are timed by
 * counters and timestamps kept on PlayerData.Instance and written with SaveAndWrite, while UFO
 * reward wheels are built from seeded picks whose seeds also live on PlayerData. OnEnable sets the
 * static Instance and subscribes to game, IAP and achievement events, and OnDisable removes the
 * same handlers; GameController state changes decide which view is pushed next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Ixnonia;

public class UIController : GenericMenuViewControllerEnum<UIView, UIBtn>
{
	/// <summary>
	/// Assigned in OnEnable, not Awake, so it reads null until this component is first enabled and
	/// then points at whichever instance was enabled last.
	/// </summary>
	public static UIController Instance { get; private set; }

	public static UIController GetInstance () {
		return Instance;
	}

	/// <summary>
	/// Scene references set in the inspector; the Space attributes only add gaps to the inspector
	/// layout and do not change behaviour.
	/// </summary>
	public TileViewController tileView;
	[Space(20f)]
	public GameComponent comp_game;
	public WheelComponent comp_wheel;
	public GalleryInfoComponent comp_gallery_info;
	[Space(10f)]
	public PopupComponent comp_popup;
	public PopupGemComponent comp_popup_gem;
	/// <summary>
	/// The daily reward popup and the UFO gem popup share the UFOGemComponent type but are separate
	/// objects, so each keeps its own lbl_coins used as a trail start point.
	/// </summary>
	public UFOGemComponent comp_daily_reward;
	public UFOGemComponent comp_ufo_gem;
	public UFOIAPComponent comp_ufo_iap;
	public PopupRatingComponent comp_popup_rating;
	public PopupCommentComponent comp_popup_comment;
	public MPComponent_Surv comp_surv;
	public MPComponent_Top comp_mp_top;
	public MPComponent_Popup comp_popup_mp;
	public HeadstartComponent_Upgrade comp_headstart_up;
	public HeadstartComponent_DC comp_headstart_dc;
	[Space(20f)]
	public TrailVFX trail_gem;
	public TrailVFX trail_coin;
	public TrailVFX trail_new_building;
	[Space(20f)]
	public StatusBarHidden statusBar;
	/// <summary>
	/// Rewritten on every Update from Escape and CanClick, then cleared by LateUpdate_BackBtn when
	/// the top view takes it, so only one view can react to a single press.
	/// </summary>
	public bool b_pressedBack;
	public bool b_pressedEnter;

	List<UIView> l_hideBannerViews = new List<UIView>(){
		UIView.MP_Top, UIView.MP_Main, UIView.MP_Char, UIView.MP_Lobby, UIView.MP_Result_Place,
		UIView.MP_Result, UIView.MP_Result_Char, UIView.MP_Result_Lvl, UIView.MP_Skin, UIView.MP_Join,
		UIView.Webview, UIView.Connecting, UIView.Logging_In, UIView.MP_WinBonus, UIView.Achievement,
		UIView.Popup_MP, UIView.Game_mp, UIView.Theme, UIView.IAP};

	#region global view
    /// <summary>
    /// These getters read UIController_Global.Instance on every access, so they always return the
    /// components of whichever global controller is current rather than a cached copy.
    /// </summary>
    public TopComponent comp_top {
        get {
            return UIController_Global.Instance.comp_top;
        }
    }
    public StartComponent comp_start {
        get {
            return UIController_Global.Instance.comp_start;
        }
    }
    public ShopComponent comp_IAP {
        get {
            return UIController_Global.Instance.comp_shop;
        }
    }
    public ThemeComponent2 comp_theme {
        get {
            return UIController_Global.Instance.comp_theme;
        }
    }
    public PopupPackageComponent comp_popup_bundle {
        get {
            return UIController_Global.Instance.comp_popup_bundle;
        }
    }
    public AchievementComponent comp_ach {
        get {
            return UIController_Global.Instance.comp_ach;
        }
    }
    /// <summary>
    /// Can be null when no multiplayer controller exists; the survival handlers further down check
    /// it before calling into it.
    /// </summary>
    public UIController_MP uiMP {
        get {
            return UIController_MP.Instance;
        }
    }

	/// <summary>
	/// Armed each time the game enters Playing and cleared when the like popup is shown, so the
	/// rating prompt can appear at most once per return to the Start view.
	/// </summary>
	bool b_readyAskForRating;
	bool b_choosingChar;
	/// <summary>
	/// Set by _onInitAsNew and consumed in _onFinishedShowView once the Game view has finished
	/// showing, so the headstart offer waits until the board is visible.
	/// </summary>
	bool b_pendingHeadstart;

	/// <summary>
	/// Registers each view component of the global controller with this controller's
	/// viewController, so that views such as Start, Theme and the shop can be pushed on this stack.
	/// With no global controller present it does nothing; OnEnable calls it on every enable.
	/// </summary>
	public void RefreshGlobalComponents () {
		if(UIController_Global.Instance == null)
			return;
		for(int i = 0; i < UIController_Global.Instance.viewController.l_allMenuViewComponents.Count; i++) {
			viewController.SetMenuViewActive(UIController_Global.Instance.viewController.l_allMenuViewComponents[i]);
		}
    }

	// if true, update IAP info after game
	bool b_rec_bundle;

	#endregion
	#region ingame
	/// <summary>
	/// Ignored while GameController refuses input; during the tutorial it shows the cannot-use
	/// popup instead, otherwise it plays the click sound and opens the building shop.
	/// </summary>
	[ContextMenu("open buy build UI")]
	internal void Game_BuyBuild () {
		if(!GameController.Instance.AllowInput())
			return;
		if(comp_game.b_showTutorial) {
			NewCannotUsePopup ();
			return;
		}
		AudioSet.playGenericSFX ();
		CMShopBuildingController.Instance.ShowBuyBuildingUI ();
	}
	/// <summary>
	/// The Connecting overlay stays up across two asynchronous steps: the store restore here and
	/// the server update in Restore_Success. Only the failure callback of the store step removes it
	/// directly.
	/// </summary>
	public void Settings_Restore() {
		AddViewOnTop (UIView.Connecting, false, false);
		IAPController.GetInstance ().restoreCompletedTransactions(new System.Action(Restore_Success), () => {
			RemoveAllViews (UIView.Connecting);
			NewPopup(Localization.Get("restoreFail"), NGUIText.Alignment.Center);
		});
	}
	/// <summary>
	/// Sends the restored purchases to the server. On success it clears the overlay, sets
	/// b_rec_bundle to false so no bundle offer fires on the way back, returns to the title, then
	/// reports success; on server failure it only clears the overlay and reports failure.
	/// </summary>
	void Restore_Success() {
		ClientServerController.Instance.RestorePurchases (IAPController.GetInstance().l_restoredPurchases, () => {
			
			RemoveAllViews (UIView.Connecting);
			// update bundle
			b_rec_bundle = false;
			// restart game
			Game_ReturnTitle();
			// Must come after Game_ReturnTitle, which empties the whole stack; opened earlier,
			// this popup would be removed at once.
			NewPopup(Localization.Get("restoreSuccess"), NGUIText.Alignment.Center);
		}, (__code, __msg) => {
			
			RemoveAllViews (UIView.Connecting);
			NewPopup(Localization.Get("restoreFail"), NGUIText.Alignment.Center);
		});
    }
	/// <summary>
	/// Logs the settings click, then runs the same purchase flow as the no-ads button in
	/// Setting_Buy_NoAds.
	/// </summary>
	public void Settings_RemoveAds() {
		AnalyticsController.LogEvent("noads_setting_click");
		Debug.Log ("@devlog Remove Ads Report-noads_setting_click");
        Setting_Buy_NoAds ();
	}
	
	/// <summary>
	/// On Android the write-permission question is asked only while the PlayerPrefs key
	/// permission_write is missing. Both answers reach Title_Start_Permission, which stores 1 or 0
	/// under that key, so the question is never repeated. Other platforms go straight to
	/// Title_Start_Start.
	/// </summary>
	public void Title_Start () {
		if(Application.platform == RuntimePlatform.Android && !PlayerPrefs.HasKey("permission_write")) {
			NewPopup (Localization.Get("ask_permission"), Localization.Get("ask_permission_yes"), Localization.Get("ask_permission_no"), 
				Title_Start_Get_Permissions, delegate {
					Title_Start_Permission(false);
				});
			return;
        }
        Title_Start_Start();
    } 
	/// <summary>
	/// The callback is subscribed before the request so the answer cannot arrive unheard;
	/// Title_Start_Permission unsubscribes itself.
	/// </summary>
	public void Title_Start_Get_Permissions () {
		AndroidPermissions.PermissionRequestCallback += Title_Start_Permission;
		AndroidPermissions.GrantPermission(AndroidPermissions.AndroidPermission.WRITE_EXTERNAL_STORAGE);
	}
	/// <summary>
	/// Unsubscribing first keeps a later permission request from re-entering the start flow. The
	/// popup stack is cleared before starting, so the permission dialog does not stay under the
	/// game.
	/// </summary>
	public void Title_Start_Permission (bool _b) {
		AndroidPermissions.PermissionRequestCallback -= Title_Start_Permission;
		PlayerPrefs.SetInt ("permission_write", _b?1:0);
		RemoveAllViews(UIView.Popup);
        Title_Start_Start();
    }
    /// <summary>
    /// With no save, a new game starts at once, in tutorial mode until PlayerData records that the
    /// tutorial was shown. With a save, the Start component opens its continue panel and the player
    /// chooses Title_New or Title_Continue from there.
    /// </summary>
    public void Title_Start_Start()
    {
       
        if(!GameController.Instance.gc_save.b_hasSave) {
			comp_game.Init(!PlayerData.Instance.b_showedTutorial, false, false);
			GameController.Instance.Play(!PlayerData.Instance.b_showedTutorial);
		}else {
            comp_start.ShowCont (true);
		}

		AnalyticsController.LogEvent("game_single_mode");
	}
	/// <summary>
	/// Wipes the saved progress with Reset(true), then starts like a first launch: tutorial only
	/// when it has not been shown yet.
	/// </summary>
	public void Title_New () {
		GameController.Instance.Reset (true);
		comp_game.Init(!PlayerData.Instance.b_showedTutorial, false, false);
		GameController.Instance.Play(!PlayerData.Instance.b_showedTutorial);
		
		AnalyticsController.LogEvent("game_single_mode");
	}
	public void Title_Continue() {
        
        // All three Init flags are false here, the same call _onInitFromProgress makes when a
        // saved game loads.
        comp_game.Init(false, false, false);
		GameController.Instance.Play(false);
	}
	public void Title_Tutorial () {
		// Forces the tutorial even when PlayerData says it was already shown, for a player who
		// asks to replay it.
		comp_game.Init(true, true, false);
		GameController.Instance.Play(true);
	}
	public void Title_Theme () {
		comp_theme.Init();
		AddViewOnTop(UIView.Theme, true, false);
	}
	/// <summary>
	/// Opens the theme view on the first locked theme that has an IAP sale, in GameSettings.themes
	/// order; when none qualifies it opens on the "US" entry.
	/// </summary>
	public void Title_Theme_Sale () {
		string s = "US";
		for(int i = 0; i < GameSettings.themes.Count; i++) {
			if(!PlayerData.Instance.IsThemeUnlocked(GameSettings.themes[i]) && PriceController.Instance.IsThemeOnSale_IAP(GameSettings.themes[i])){
				s = GameSettings.themes[i];
				break;
			}
		}
		comp_theme.Init(s);
		AddViewOnTop(UIView.Theme, true, false);
	}
	/// <summary>
	/// Decides whether to offer bundle2 or bundle3 after a game or on return to the title. It stops
	/// when IAP is not ready or when the player owns any one of the six listed products.
	/// </summary>
	public void Title_Recommend_Bundle () {
		if(!IAPController.GetInstance().b_inited)
			return;
		// don't reommend if already owned
		if(PlayerData.Instance.b_bundle2 || PlayerData.Instance.b_bundle3 ||
			PlayerData.Instance.b_headstartBuilding || PlayerData.Instance.b_doubleGem ||
			PlayerData.Instance.b_freeItemTwoTimes || PlayerData.Instance.b_freeItemFiveTimes)
			return;

		// update stuffs first
		bool b1 = false;
		// b1 selects bundle2: a purchase was made since the last check, or the player has bought
		// before and d_rec_bundle2_bundle3 is still 0, meaning no offer was ever stamped.
		if(PlayerData.Instance.b_justBoughtIAP || 
			(PlayerData.Instance.b_boughtIAP && PlayerData.Instance.d_rec_bundle2_bundle3 == 0)) {
			b1 = true;
		}
		// Elapsed days are seconds converted with TimeSpan; for example a difference of 259200
		// seconds gives 3.0 days, which meets an i_rec_bundle2_day of 3.
		if((System.TimeSpan.FromSeconds(TimeController.Instance.d_currentTime - PlayerData.Instance.d_rec_bundle2_bundle3_real).TotalDays >= GameSettings.Instance.config.i_rec_bundle2_day)){
			b1 = true;
		}

		bool b2 = false;
		// b2 selects bundle3 on the same triggers, with its own day threshold, but only while the
		// player does not own every theme.
		if(!PlayerData.Instance.b_allTheme) {
			if(PlayerData.Instance.b_justBoughtIAP || 
				(PlayerData.Instance.b_boughtIAP && PlayerData.Instance.d_rec_bundle2_bundle3 == 0)) {
				b2 = true;
			}
		}
		if(!PlayerData.Instance.b_allTheme){
			if((System.TimeSpan.FromSeconds(TimeController.Instance.d_currentTime - PlayerData.Instance.d_rec_bundle2_bundle3_real).TotalDays >= GameSettings.Instance.config.i_rec_bundle3_day)){
				b2 = true;
			}
		}

		// Either trigger stamps the current time and clears b_justBoughtIAP before any popup, so
		// the same purchase or interval cannot trigger a second offer.
		if (b1 || b2) {
			PlayerData.Instance.d_rec_bundle2_bundle3 = TimeController.Instance.d_currentTime;
			PlayerData.Instance.b_justBoughtIAP = false;
			PlayerData.SaveAndWrite ();
		}
            
		// bundle3 wins when both fire. Example: thresholds of 3 and 5 days, 4 days elapsed, not
		// all themes owned and no new purchase gives b1 true and b2 false, so bundle2 is offered.
		if (b2) {
			Debug.Log ("Ask bundle 3");
			comp_popup_bundle.Init ("bundle3", delegate {
				GameUtils.MakePurchase(new PriceData{
					s_iapID = "bundle3"
				}, delegate {
					RemoveAllViews(UIView.Popup_Bundle);
				});
			});
			AddViewOnTop (UIView.Popup_Bundle);
		} else if (b1) {
			Debug.Log ("Ask bundle 2");
			comp_popup_bundle.Init ("bundle2", delegate {
				GameUtils.MakePurchase(new PriceData{
					s_iapID = "bundle2"
				}, delegate {
					RemoveAllViews(UIView.Popup_Bundle);
				});
			});
			AddViewOnTop (UIView.Popup_Bundle);
		}
	}
	/// <summary>
	/// Picking the active theme just closes the view. Any other theme asks for confirmation first,
	/// because the change resets progress.
	/// </summary>
	public void Theme_Change(string _t) {
		if (_t == ThemeController.Instance.s_theme) {
			Back ();
			return;
		}
		NewPopup (Localization.Get ("resetProgressWarning"), Localization.Get ("yes"), Localization.Get ("no"), delegate {
			RemoveAllViews (UIView.Popup);
			// Checks the menu stack for an entry whose view string is Game before the Theme view
			// is removed; the result tells ChangeThemeAfter whether the theme was opened from a
			// game.
			bool b = viewController.l_menuStack.Find ((GenericMenuViewStack __x) => {
				return __x.view == UIView.Game.ToString ();
			}) != null;
			AudioSet.playSFX ("change_theme");
			RemoveAllViews (UIView.Theme);
			AddViewOnTop (UIView.Theme_Loading_Game);
			ThemeController.Instance.ChangeThemeAfter (_t, 2f, b);
		});
	}
	/// <summary>
	/// Clearing b_pendingTheme stops _onStateChange from reopening the free theme picker on the
	/// next Start. The theme loads after the same 2-second delay as a paid change.
	/// </summary>
	public void Theme_UnlockFree (string _t) {
		PlayerData.Instance.UnlockTheme (_t);
		PlayerData.Instance.b_pendingTheme = false;
		RemoveAllViews (UIView.Theme);
		AddViewOnTop (UIView.Theme_Loading_Game);
		ThemeController.Instance.ChangeThemeAfter (_t, 2f, false);
	}
	/// <summary>
	/// The product id is "theme_" plus the theme name, with "_sale" appended while an IAP sale
	/// runs; for theme X on sale that is "theme_X_sale". Unlike Theme_Buy_Coin this method does not
	/// call UnlockTheme itself.
	/// </summary>
	public void Theme_Buy_IAP (string _t) {
		string s = "theme_" + _t;
		if(PriceController.Instance.IsThemeOnSale_IAP(_t)){
			s += "_sale";
		}
		PriceData priceData = new PriceData{
			type = PriceType.IAP,
			s_iapID = s
        };
		AddViewOnTop (UIView.Connecting);
		// Each of the three callbacks passed to MakePurchase removes the Connecting overlay, so
		// the overlay closes whichever outcome is reported.
		GameUtils.MakePurchase (priceData, delegate {
			PlayerData.SaveAndWrite();
			comp_theme.BoughtTheme ();
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		});
	}
	public void Theme_Buy_Coin (string _t) {
		PriceData data = new PriceData{
			type = PriceType.Coin,
			i_coin = GameSettings.Instance.i_cost_theme
		};
		if(PriceController.Instance.IsThemeOnSale_Coin(_t)){
			// f_priceOff_pc is a percentage. For example a cost of 1000 at 50 percent off gives
			// 1000 * (1 - 0.5) = 500; the int cast truncates, so any fractional coin is dropped.
			data.i_coin = (int)(data.i_coin * (1-PriceController.Instance.GetThemeDiscountInfo_Coin(_t).f_priceOff_pc * 0.01f));
		}
		// Affordability is checked before the overlay goes up, so a short balance only shows the
		// shortfall popup and nothing has to be closed afterwards.
		if (!GameUtils.IsAffordable (data)) {
			NewNotEnoughCurrencyPopup (data);
			return;
		}

		AddViewOnTop (UIView.Connecting);
		GameUtils.MakePurchase (data, delegate {
			PlayerData.Instance.UnlockTheme (_t);
			PlayerData.SaveAndWrite();
			comp_theme.BoughtTheme ();
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		});
	}
    public void Theme_Buy_All () {
		PriceData priceData = new PriceData{
	    	type = PriceType.IAP,
	    	s_iapID = "theme_ALL"
        };
		AddViewOnTop (UIView.Connecting);
		GameUtils.MakePurchase (priceData, delegate {
			PlayerData.SaveAndWrite();
			comp_theme.BoughtTheme ();
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		});
	}
	/// <summary>
	/// The "remove_ads" id is matched again in _onPurchaseSuccess, which removes the banner and
	/// logs the paid event.
	/// </summary>
	public void Setting_Buy_NoAds () {
		
		PriceData priceData = new PriceData{
			type = PriceType.IAP,
			s_iapID = "remove_ads"
		};
		AddViewOnTop (UIView.Connecting);
		GameUtils.MakePurchase (priceData, delegate {
			PlayerData.SaveAndWrite();
			comp_theme.BoughtTheme ();
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		});
	}
	/// <summary>
	/// Called once per new normal game after the Game view has shown. Owners of the headstart
	/// product get a free building upgrade first; then, if a rewarded ad can be shown, one
	/// ad-funded offer may follow.
	/// </summary>
	public void Game_Headstart () {
		// show upgrade if available
		int bldg = PlayerData.Instance.GetCurrentHighestLevel (ThemeController.Instance.s_theme);
		// Random.Range with int arguments excludes its maximum, hence bldg+1. For example, highest
		// level 15 gives a level from 12 to 15, and anything up to 12 stays unchanged.
		if(bldg > 12){
			bldg = UnityEngine.Random.Range(12, bldg+1);
		}
		if (PlayerData.Instance.GetCurrentHighestLevel (ThemeController.Instance.s_theme) >= 6 &&
			PlayerData.Instance.b_headstartBuilding) {
			Game_Headstart_Upgrade_Execute (bldg);
		}

		// check timer for ads
		if(!AdsController.Instance.CanShowIncentivizedAd())
			return;
		// request dc else upgrade
		bool b_request_dc = !PlayerDataController.Instance.IsDoubleCoin () ||
			PlayerDataController.Instance.GetDoubleCoinTimeLeft ().TotalMinutes < 10;
		// The double-coin offer is wanted when no double coin is active or fewer than 10 minutes
		// remain, and never for owners of doubleGem.
		b_request_dc = b_request_dc && !PlayerData.Instance.b_doubleGem;
		bool b_request_upgrade = PlayerData.Instance.GetCurrentHighestLevel (ThemeController.Instance.s_theme) >= 6 &&
			!PlayerData.Instance.b_headstartBuilding;
		// When both offers qualify, a coin flip picks one. Only one headstart popup is shown per
		// game.
		if (b_request_dc && b_request_upgrade) {
			if (UnityEngine.Random.value < 0.5f) {
				Game_Headstart_DC ();	
			} else {
				Game_Headstart_Upgrade ();	
			}
        }else if(b_request_dc) {
			Game_Headstart_DC();
		}else if(b_request_upgrade) {
			Game_Headstart_Upgrade();
		}
	}
	/// <summary>
	/// The DC popup's accept button plays a rewarded ad. After the ad, the view is popped and, once
	/// its tween ends, d_doubleCoin is set to now plus i_headstart_dc_min minutes; with 30 minutes
	/// that is now + 1800 seconds. The end time is replaced, not extended. Declining only pops the
	/// view.
	/// </summary>
	public void Game_Headstart_DC () {
		AnalyticsController.LogEvent ("sp_hs_gem_show");
		comp_headstart_dc.Init (delegate {
			AnalyticsController.LogEvent ("sp_hs_gem_clicked");
			AdsController.Instance.ShowIncentivizedAd (delegate {
				RemoveViewOnTop ();
				viewController.OnTweenCompletion (delegate {
					PlayerData.Instance.d_doubleCoin = TimeController.Instance.d_currentTime + GameSettings.Instance.i_headstart_dc_min * 60;
					// update top
					comp_game.UpdateDCoin ();
					// update bundle
					Game_Headstart_Recommend(true, false);
				});
            });
		}, RemoveViewOnTop);
		AddViewOnTop (UIView.Headstart_DC);
	}
	/// <summary>
	/// The building level is chosen once, when the popup opens, and captured by the delegate, so
	/// the level shown in the popup is the one granted after the ad.
	/// </summary>
	public void Game_Headstart_Upgrade () {
		AnalyticsController.LogEvent ("sp_hs_building_show");
		int bldg = PlayerData.Instance.GetCurrentHighestLevel (ThemeController.Instance.s_theme);
		if(bldg > 12){
			bldg = UnityEngine.Random.Range(12, bldg+1);
		}
		comp_headstart_up.Init (bldg, delegate {
			AnalyticsController.LogEvent ("sp_hs_building_clicked");
			AdsController.Instance.ShowIncentivizedAd (delegate {
				RemoveViewOnTop ();
				viewController.OnTweenCompletion (delegate {
					Game_Headstart_Upgrade_Execute(bldg);
					// update bundle
					Game_Headstart_Recommend(false, true);
				});
            });
		}, RemoveViewOnTop);
		AddViewOnTop (UIView.Headstart_Upgrade);
	}
	/// <summary>
	/// Collects every building position on the board, picks one uniformly and upgrades it to the
	/// given level in place.
	/// </summary>
	public void Game_Headstart_Upgrade_Execute (int _buildingLvl) {
		List<Vector2> l = new List<Vector2> ();
		GameController.Instance.gc_tileMap.self_tileMap.GetBuildings (ref l);
		Vector2 pos = l [UnityEngine.Random.Range (0, l.Count)];
		GameController.Instance.Upgrade ((int)pos.x, (int)pos.y, _buildingLvl);
		AudioSet.playSFX ("upgrade");
	}
	/// <summary>
	/// Counts accepted headstart ads and schedules related offers in two phases. In the first, once
	/// i_rec_bundle1 headstarts have accumulated, bundle1 is offered. In the second, for 3 days,
	/// doubleGem or headstartBuilding is offered once its own counter is reached. Then it returns
	/// to the first phase.
	/// </summary>
	public void Game_Headstart_Recommend(bool _dc, bool _upgrade) {
		if(!IAPController.GetInstance().b_inited)
			return;
		// Owning either product ends all of this: counters and flags are cleared so no headstart
		// offer is made again.
		if(PlayerData.Instance.b_headstartBuilding || PlayerData.Instance.b_doubleGem) {
			PlayerData.Instance.i_headstart = 0;
			PlayerData.Instance.i_headstart_dc = 0;
			PlayerData.Instance.i_headstart_b = 0;
			PlayerData.Instance.b_rec_bundle1 = false;
			PlayerData.Instance.b_rec_bundle1_else_doublegem = false;
            PlayerData.Instance.b_rec_bundle1_else_headstart = false;
            return;
		}
		if(_dc) {
			PlayerData.Instance.i_headstart_dc++;
        }
		if(_upgrade) {
			PlayerData.Instance.i_headstart_b++;
        }
		// i_headstart counts both kinds; i_headstart_dc and i_headstart_b count each kind
		// separately for the second phase.
		PlayerData.Instance.i_headstart++;
		// show else product
		if (PlayerData.Instance.b_rec_bundle1_else_headstart || PlayerData.Instance.b_rec_bundle1_else_doublegem) {
			// After 3 days in the second phase both flags are dropped without an offer, and the
			// reset below returns the player to the first phase.
			if(System.TimeSpan.FromSeconds(TimeController.Instance.d_currentTime - PlayerData.Instance.d_rec_bundle1_else_real).TotalDays >= 3){
				Debug.Log ("Ask bundle 1 else expired after 3 days");

				PlayerData.Instance.b_rec_bundle1_else_doublegem = false;
                PlayerData.Instance.b_rec_bundle1_else_headstart = false;
                
            } else if (PlayerData.Instance.i_headstart_dc >= GameSettings.Instance.config.i_rec_doubleGem) {
				// Only one offer per call: the double-gem check runs first, and headstartBuilding
				// is considered only when it does not fire.
				PlayerData.Instance.i_headstart_dc = 0;
				Debug.Log ("Ask double gem");
				comp_popup_bundle.Init ("doubleGem", delegate {
					GameUtils.MakePurchase(new PriceData{
						s_iapID = "doubleGem"
					}, delegate {
						RemoveAllViews(UIView.Popup_Bundle);
					});
				});
				AddViewOnTop (UIView.Popup_Bundle);
                PlayerData.Instance.b_rec_bundle1_else_doublegem = false;

            }  else if (PlayerData.Instance.i_headstart_b >= GameSettings.Instance.config.i_rec_headstartBuilding) {
				PlayerData.Instance.i_headstart_b = 0;
				Debug.Log ("Ask headstart");
				comp_popup_bundle.Init ("headstartBuilding", delegate {
					GameUtils.MakePurchase(new PriceData{
						s_iapID = "headstartBuilding"
					}, delegate {
						RemoveAllViews(UIView.Popup_Bundle);
					});
				});
				AddViewOnTop (UIView.Popup_Bundle);
                PlayerData.Instance.b_rec_bundle1_else_headstart = false;
            }
            // Once neither second-phase flag is set, whether because both were offered or because
            // the window expired, all counters restart and b_rec_bundle1 returns to the first
            // phase.
            if (!PlayerData.Instance.b_rec_bundle1_else_doublegem && !PlayerData.Instance.b_rec_bundle1_else_headstart)
            {
                PlayerData.Instance.i_headstart = 0;
                PlayerData.Instance.i_headstart_dc = 0;
                PlayerData.Instance.i_headstart_b = 0;
                PlayerData.Instance.b_rec_bundle1 = true;

            }
        } else {
			PlayerData.Instance.b_rec_bundle1 = true;
            // show first
            if (PlayerData.Instance.i_headstart >= GameSettings.Instance.config.i_rec_bundle1) {
				PlayerData.Instance.i_headstart = 0;
				PlayerData.Instance.i_headstart_dc = 0;
				PlayerData.Instance.i_headstart_b = 0;
				Debug.Log ("Ask bundle 1");
				comp_popup_bundle.Init ("bundle1", delegate {
					GameUtils.MakePurchase(new PriceData{
						s_iapID = "bundle1"
					}, delegate {
						RemoveAllViews(UIView.Popup_Bundle);
					});
				});
				AddViewOnTop (UIView.Popup_Bundle);
				PlayerData.Instance.b_rec_bundle1 = false;
				PlayerData.Instance.b_rec_bundle1_else_doublegem = true;
				PlayerData.Instance.b_rec_bundle1_else_headstart = true;
				PlayerData.Instance.d_rec_bundle1_else = TimeController.Instance.d_currentTime;
            }
        }
		
	}

	/// <summary>
	/// Runs after every paid power use through _onUsedItemPaid. Players who own freeItemFiveTimes
	/// have counters and flags cleared and get no offers.
	/// </summary>
	public void Game_Item_Recommend() {
		if (!IAPController.GetInstance ().b_inited)
			return;
        if (PlayerData.Instance.b_freeItemFiveTimes) {
			// already has max
			PlayerData.Instance.i_item_used = 0;
			PlayerData.Instance.b_rec_freeItemTwoTimesUpgrade = false;
			PlayerData.Instance.b_rec_freeItemFiveTimes = false;
			PlayerData.Instance.b_rec_freeItemTwoTimes = false;
			return;
        }
        // One counter, i_item_used, serves all three offers and is reset whenever an offer is
        // shown.
        PlayerData.Instance.i_item_used++;

        // Without freeItemTwoTimes the offers alternate: the x2 sale first, then the x5 offer,
        // then x2 again, each offer flipping the two flags. Example: thresholds 5 and 8 give the
        // x2 sale on the 5th paid use and the x5 offer 8 uses after that.
        if (!PlayerData.Instance.b_freeItemTwoTimes) {
            if (PlayerData.Instance.b_rec_freeItemFiveTimes) {
	            if (PlayerData.Instance.i_item_used >= GameSettings.Instance.config.i_rec_freeItemFiveTimes) {
					PlayerData.Instance.i_item_used = 0;
					Debug.Log ("Ask free item x5");
					comp_popup_bundle.Init ("freeItemFiveTimes", delegate {
						GameUtils.MakePurchase(new PriceData{
							s_iapID = "freeItemFiveTimes"
						}, delegate {
							RemoveAllViews(UIView.Popup_Bundle);
							comp_game.UpdatePower();
						});
					});
					AddViewOnTop (UIView.Popup_Bundle);
					PlayerData.Instance.b_rec_freeItemFiveTimes = false;
					PlayerData.Instance.b_rec_freeItemTwoTimes = true;
	            }
            } else {
				PlayerData.Instance.b_rec_freeItemTwoTimes = true;
	            if (PlayerData.Instance.i_item_used >= GameSettings.Instance.config.i_rec_freeItemTwoTimes) {
					PlayerData.Instance.i_item_used = 0;
					Debug.Log ("Ask free item x2");
					comp_popup_bundle.Init ("freeItemTwoTimesSale", delegate {
						GameUtils.MakePurchase(new PriceData{
							s_iapID = "freeItemTwoTimesSale"
						}, delegate {
							RemoveAllViews(UIView.Popup_Bundle);
							comp_game.UpdatePower();
						});
					});
					AddViewOnTop (UIView.Popup_Bundle);
					PlayerData.Instance.b_rec_freeItemTwoTimes = false;
					PlayerData.Instance.b_rec_freeItemFiveTimes = true;
	            }

            }
        } else {

			// Owners of freeItemTwoTimes see only the upgrade offer, which repeats every
			// i_rec_freeItemTwoTimesUpgrade paid uses.
			PlayerData.Instance.b_rec_freeItemFiveTimes = false;
			PlayerData.Instance.b_rec_freeItemTwoTimes = false;
			PlayerData.Instance.b_rec_freeItemTwoTimesUpgrade = true;
            if (PlayerData.Instance.i_item_used >= GameSettings.Instance.config.i_rec_freeItemTwoTimesUpgrade) {
				PlayerData.Instance.i_item_used = 0;
				Debug.Log ("Ask free item x2 upgrade");
				comp_popup_bundle.Init ("freeItemTwoTimesUpgradeSale", delegate {
					GameUtils.MakePurchase(new PriceData{
						s_iapID = "freeItemTwoTimesUpgradeSale"
					}, delegate {
						RemoveAllViews(UIView.Popup_Bundle);
						comp_game.UpdatePower();
					});
				});
				AddViewOnTop (UIView.Popup_Bundle);
            }
        }
	}
	/// <summary>
	/// Returns only when the Game view is not on top and the game is also not Playing; either
	/// condition alone lets the click through. The click is counted and the UFO timer restarted
	/// before the reward check, so even a click with no reward restarts the timer.
	/// </summary>
	public void Game_UFO () {
		if (currentViewEnum != UIView.Game && GameController.Instance.m_state != GameState.Playing) {
			return;
		}
		// Analytics
		if (GameSettings.Instance.FreeUFO (false)) {
			AnalyticsController.LogEvent ("sp_ufo_click_tutorial");
		} else {
			AnalyticsController.LogEvent ("sp_ufo_click");
		}
		PlayerData.Instance.i_ufo_clicked++;
		AchievementController.Instance.Add (AchievementController.s_ufo, 1);
		// save if pending
		GameController.Instance.SaveIfPending ();
		// restart timer
		UfoController.Instance.Restart ();
		// When no reward is available the method stops here, and b_ufoOnce stays as it was.
		if (!UfoController.Instance.CanShowReward ()) {
			return;
		}

		if(!UfoController.Instance.currentReward.b_ad && !UfoController.Instance.currentReward.b_iap){
			// free
			Game_UFOWheel_Free();
		}else if(UfoController.Instance.currentReward.b_iap) {
			// The IAP reward needs both its own product and the s_iap_original product from the
			// store, plus a discount from getExtraInfo; the popup receives all of them.
			var info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID (UfoController.Instance.currentReward.s_iap);
			var originalInfo = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID (UfoController.Instance.currentReward.s_iap_original);
			var prod = IAPController.GetInstance ().getStoreKitProduct (info.productIdentifier);
			var origProd = IAPController.GetInstance ().getStoreKitProduct (originalInfo.productIdentifier);
			float discount = IAPController.GetInstance ().getExtraInfo(UfoController.Instance.currentReward.s_iap).f_discount;
            // A missing product or a zero discount turns the IAP reward into a free wheel; this
            // early return also skips setting b_ufoOnce below.
            if (prod == null || origProd == null || discount == 0){
				Game_UFOWheel_Free();
				return;
			}else{
				NewUFOIAPPopup(info, prod, origProd, discount);
			}
		}else if(UfoController.Instance.currentReward.b_ad){
			// callback for watch ads stuffs
			Game_UFOWheel_AD ();

		} else {
			Game_UFOWheel_Free();
		}
		PlayerData.Instance.b_ufoOnce = true;
	}
	public void Game_ReturnAfterTutorial () {
		GameController.Instance.QuitTutorial ();
	}
	/// <summary>
	/// The PUN disconnect runs whether or not a multiplayer session exists, then the stack is
	/// emptied and Start is pushed alone.
	/// </summary>
	public void Game_ReturnTitle () {
		// disconnect if mp

		PUNConnectionTester.Instance.PUN_Disconnect ();

        // open back title
        RemoveAllViews();
		AddViewOnTop (UIView.Start, true, false);
	}
	/// <summary>
	/// Game_Home and Game_SaveAndHome both just save and leave solo play.
	/// </summary>
	public void Game_Home () {
		// Save and quit
		GameController.Instance.SaveAndQuitSolo ();
	}
	public void Game_SaveAndHome() {
		GameController.Instance.SaveAndQuitSolo();
    }
	/// <summary>
	/// Set to 1 second when an ad is requested and counted down to 0 in Update, so repeated taps
	/// within that second do not request a second ad.
	/// </summary>
	float f_game_continue_invalidateTimer;
	public void Game_Clicked_Continue() {
		AnalyticsController.LogEvent ("continue_yes");
        // Without an available ad the continue is granted directly, without the debounce.
        if (AdsController.Instance.CanShowIncentivizedAd())
        {
            if (f_game_continue_invalidateTimer > 0)
                return;
            
            f_game_continue_invalidateTimer = 1f;

            AdsController.Instance.ShowIncentivizedAd(Game_Clicked_Continue_Finish_Log);
        }else {
            Game_Clicked_Continue_Finish ();
        }
    }
    void Game_Clicked_Continue_Finish_Log()
    {
        AnalyticsController.LogEvent("continue_get");
        Game_Clicked_Continue_Finish();
    }
	/// <summary>
	/// gc_continue.Continue fills the power list and its chances and returns the index the wheel
	/// must land on. When the wheel finishes, it is popped and the power at that index is used for
	/// free after the pop tween, so the effect plays on the visible board.
	/// </summary>
	void Game_Clicked_Continue_Finish () {
		RemoveAllViews(UIView.Popup);
		List<UFOReward> l_powers = new List<UFOReward>();
		List<float> l_chances = new List<float> ();
		int i = GameController.Instance.gc_continue.Continue (l_powers, l_chances);
		comp_wheel.Init (l_powers, l_chances, i, delegate {
			// Exec callback
			RemoveViewOnTop();
			viewController.OnTweenCompletion(delegate {
				comp_game.UsePowerForFree(l_powers [i], false);
			});
		}, 1f);
		AddViewOnTop (UIView.Wheel);
    }
    /// <summary>
    /// Same preparation as Game_Clicked_Continue_Finish, but InitContinue takes three callbacks.
    /// The finish callback counts and marks the continue and grants the power. The spin callback
    /// plays a rewarded ad and then starts the wheel. The decline callback pops the wheel and falls
    /// back to the game-over popup.
    /// </summary>
    public void Game_Continue () {
		// Prepare
		List<UFOReward> l_powers = new List<UFOReward>();
		List<float> l_chances = new List<float> ();
		int i = GameController.Instance.gc_continue.Continue (l_powers, l_chances);
		comp_wheel.InitContinue (l_powers, l_chances, i, delegate {
			// Exec callback
			PlayerData.Instance.i_cont_used ++;
			RemoveViewOnTop();
            GameController.Instance.UsedContinue();
            viewController.OnTweenCompletion(delegate {
                comp_game.UsePowerForFree(l_powers[i], false);
			});
            AchievementController.Instance.Add(AchievementController.s_cont, 1, true);
            AchievementController.Instance.WatchedAdsForSP();
		}, delegate {
			AnalyticsController.LogEvent("sp_continue_clicked");
			AdsController.Instance.ShowIncentivizedAd(delegate { 
				AnalyticsController.LogEvent("_ads_continue");
				comp_wheel.StartWheel();
			});
		}, delegate {
			RemoveViewOnTop();
			NewGameOverPopup();
		}, 1f, GameSettings.Instance.FreeContinue());
		AddViewOnTop (UIView.Wheel);
	}
	/// <summary>
	/// When the player can pay but rewind is not possible, the cannot-use popup is shown. When the
	/// player cannot pay and one ad reward would cover the cost, an ad offer is made with the
	/// shortfall, and Game_Rewind is passed as the callback so the whole check runs again with the
	/// new balance. Example: cost 100, coins 60 and i_adsReward 50 give 110 &gt;= 100, so the ad
	/// popup asks for 40.
	/// </summary>
	public void Game_Rewind () {
		if(!GameController.Instance.AllowInput())
			return;
		if(comp_game.b_showTutorial) {
			NewCannotUsePopup ();
			return;
		}
		// Exec
		if (!GameController.Instance.gc_power.b_canRewind(false) && GameController.Instance.gc_power.Afford_Rewind()) {
			AudioSet.playGenericSFX ();
			NewCannotUsePopup();
		}else if (GameController.Instance.gc_power.Afford_Rewind ()) {
			if (GameController.Instance.gc_power.b_canRewind (false)) {
				comp_game.Rewind ();
			} else {
				AudioSet.playGenericSFX ();
				NewCannotUsePopup();
			}
		} else {
			AudioSet.playGenericSFX ();
			if (PlayerData.Instance.i_coins + GameSettings.Instance.i_adsReward >= GameController.Instance.gc_power.Cost_Rewind () && AdsController.Instance.CanShowIncentivizedAd ()) {
				NewNotEnoughGemADPopup (GameController.Instance.gc_power.Cost_Rewind () - PlayerData.Instance.i_coins, Game_Rewind);
			} else {
				NewNotEnoughGemPopup (GameController.Instance.gc_power.Cost_Rewind () - PlayerData.Instance.i_coins);
			}
		}
	}
	/// <summary>
	/// Same decision chain as Game_Rewind, except that the click sound plays once before any check
	/// rather than on each failing branch.
	/// </summary>
	public void Game_Remove () {
		if(!GameController.Instance.AllowInput())
			return;
		if(comp_game.b_showTutorial) {
			NewCannotUsePopup ();
			return;
		}
		AudioSet.playGenericSFX ();
		// Exec
		if (!GameController.Instance.gc_power.b_canRemove(false) && GameController.Instance.gc_power.Afford_Remove()) {
			NewCannotUsePopup ();
			return;
		}
		if (GameController.Instance.gc_power.Afford_Remove ()) {
			if (GameController.Instance.gc_power.b_canRemove (false)) {
				comp_game.Remove (true);
			} else {
				NewCannotUsePopup();
			}
		} else if (PlayerData.Instance.i_coins + GameSettings.Instance.i_adsReward >= GameController.Instance.gc_power.Cost_Remove() && AdsController.Instance.CanShowIncentivizedAd()) {
			NewNotEnoughGemADPopup (GameController.Instance.gc_power.Cost_Remove () - PlayerData.Instance.i_coins, Game_Remove);
		} else {
			NewNotEnoughGemPopup (GameController.Instance.gc_power.Cost_Remove () - PlayerData.Instance.i_coins);
		}
	}
	/// <summary>
	/// Same decision chain as Game_Rewind for the second remove power.
	/// </summary>
	public void Game_Remove2 () {
        if (!GameController.Instance.AllowInput())
            return;
		if(comp_game.b_showTutorial) {
			NewCannotUsePopup ();
			return;
		}
		// Exec
		if (!GameController.Instance.gc_power.b_canRemove2(false) && GameController.Instance.gc_power.Afford_Remove2()) {
			AudioSet.playGenericSFX ();
			NewCannotUsePopup();
		}else if (GameController.Instance.gc_power.Afford_Remove2 ()) {
			if (GameController.Instance.gc_power.b_canRemove2 (false)) {
				comp_game.Remove2 ();
			} else {
				AudioSet.playGenericSFX ();
				NewCannotUsePopup ();
			}
		} else {
			AudioSet.playGenericSFX ();
			if (PlayerData.Instance.i_coins + GameSettings.Instance.i_adsReward >= GameController.Instance.gc_power.Cost_Remove2 () && AdsController.Instance.CanShowIncentivizedAd ()) {
				NewNotEnoughGemADPopup (GameController.Instance.gc_power.Cost_Remove2 () - PlayerData.Instance.i_coins, Game_Remove2);
			} else {
				NewNotEnoughGemPopup (GameController.Instance.gc_power.Cost_Remove2 () - PlayerData.Instance.i_coins);
			}
		}
	}
	/// <summary>
	/// Same decision chain as Game_Remove for the upgrade power.
	/// </summary>
	public void Game_Upgrade () {
		if(!GameController.Instance.AllowInput())
			return;
		if(comp_game.b_showTutorial) {
			NewCannotUsePopup ();
			return;
		}
		AudioSet.playGenericSFX ();
		// Exec
		if (!GameController.Instance.gc_power.b_canUpgrade(false) && GameController.Instance.gc_power.Afford_Upgrade()) {
			NewCannotUsePopup ();
			return;
		}
		if (GameController.Instance.gc_power.Afford_Upgrade ()) {
			if (GameController.Instance.gc_power.b_canUpgrade (false)) {
				comp_game.Upgrade(true);
			} else {
				NewCannotUsePopup();
			}
		} else if (PlayerData.Instance.i_coins + GameSettings.Instance.i_adsReward >= GameController.Instance.gc_power.Cost_Upgrade() && AdsController.Instance.CanShowIncentivizedAd()) {
			NewNotEnoughGemADPopup (GameController.Instance.gc_power.Cost_Upgrade () - PlayerData.Instance.i_coins, Game_Upgrade);
		} else {
			NewNotEnoughGemPopup (GameController.Instance.gc_power.Cost_Upgrade () - PlayerData.Instance.i_coins);
		}
	}
	/// <summary>
	/// Subscribed to PlayerData.OnNewHighestLevel. It uses the game component's own animation when
	/// one is assigned and otherwise updates the top bar at once.
	/// </summary>
	public void Game_New_Building_Notif () {
		if (comp_game.anim_new_building != null)
			comp_game.New_Building_Notif ();
		else
			comp_top.NewHighestLevel ();
	}
	public void Game_New_Building_Trail () {
		// The top bar's NewHighestLevel waits for the trail's Duration, so the update lands when
		// the particles arrive.
		trail_new_building.Play (comp_game.spr_new_building.transform.position, comp_top.ps_new_building.transform.position);
		DOTween.Sequence ()
			.AppendInterval (trail_new_building.Duration ())
			.AppendCallback (delegate {
				comp_top.NewHighestLevel ();
			});
	}
	/// <summary>
	/// Gallery is pushed first so that closing Gallery_Info leaves the gallery underneath.
	/// </summary>
	public void Game_New_Building (int _level) {
		AddViewOnTop (UIView.Gallery);
		comp_gallery_info.Init (_level);
		AddViewOnTop (UIView.Gallery_Info, true, false);
	}
	
	public void Result_Home () {
		GameController.Instance.Reset (true);
	}
	// no more match with seed number :( (Cannot retry game with seed number)
	public void Result_Retry () {
		GameController.Instance.Reset (true);
		GameController.Instance.Play (false);
	}
	#endregion
	#region ingame MP
	// MainMenu
	public void Title_StartMP () {
		// The third Init flag is true only on this multiplayer path; from here UIController_MP
		// drives the menus.
		comp_game.Init(false, false, true);
		UIController_MP.Instance.Main_Init ();
	}
	public void Title_ReturnMP () {
		RemoveAllViews(UIView.MP_Start);
	}
	// Ready
	public void MP_StartSearch () {
		AddViewOnTop (UIView.MP_Search);
	}
	public void MP_CancelSearch () {
		RemoveAllViews (UIView.MP_Search);
	}
	// IngameMP
	public void GameMP_Home () {
		NewAskForGameQuitPopup ();
	}
	/// <summary>
	/// Unlike single-player removal, there is no ad offer and no cannot-use popup. An affordable
	/// but impossible removal returns silently, and only a short balance shows the gem popup. The
	/// balance is compared directly with Cost_Remove.
	/// </summary>
	public void GameMP_Remove () {
		// Exec
        if (!GameController.Instance.AllowInput())
            return;
			AudioSet.playGenericSFX ();
		if (!GameController.Instance.gc_power.b_canRemove(false) && PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Remove()) {
			return;
		}
        if (PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Remove()) {
			if (GameController.Instance.gc_power.b_canRemove (false)) {
				comp_game.Remove_MP ();
			}
		} else {
			NewNotEnoughGemPopup (GameController.Instance.gc_power.Cost_Remove () - PlayerData.Instance.i_coins);
		}
	}
	/// <summary>
	/// Same rules as GameMP_Remove, applied to removing stones.
	/// </summary>
	public void GameMP_Remove_Stone () {
		// Exec
        if (!GameController.Instance.AllowInput())
            return;
			AudioSet.playGenericSFX ();
		if (!GameController.Instance.gc_power.b_canRemoveStone(false) && PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Remove_Stone()) {
			return;
		}
        if (PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Remove_Stone()) {
			if (GameController.Instance.gc_power.b_canRemoveStone (false)) {
				comp_game.RemoveStone_MP ();
			}
		} else {
			NewNotEnoughGemPopup (GameController.Instance.gc_power.Cost_Remove_Stone () - PlayerData.Instance.i_coins);
		}
	}
	public void ResultMP_Home () {
		RemoveAllViews (UIView.Surv_Result);
		PUNConnectionTester.Instance.PUN_Disconnect ();
	}
	#endregion
	/// <summary>
	/// Debounce for the shop's watch-ad button: set to 1 second on a request and counted down in
	/// Update.
	/// </summary>
	float f_shop_watchAd_invalidateTimer;
	public void Shop_WatchAD () {
        if (f_shop_watchAd_invalidateTimer > 0) 
            return;
        
        f_shop_watchAd_invalidateTimer = 1f;
		// ANALYTICS
		AnalyticsController.LogEvent ("sp_shop_ads_clicked");
		AdsController.Instance.ShowIncentivizedAd (Shop_WatchAD_Finish);
	}
	/// <summary>
	/// HaltGemUpdate freezes the coin label before the reward is added, so the label does not jump
	/// ahead. When the popup is confirmed, DOGemTrail replaces the freeze with the trail's
	/// duration, and the label catches up as the gems arrive.
	/// </summary>
	void Shop_WatchAD_Finish() {
		// ANALYTICS
		AnalyticsController.LogEvent ("_ads_shop");
		
			HaltGemUpdate ();
			PlayerData.Instance.i_coins += GameSettings.Instance.i_adsReward;
			PlayerData.SaveAndWrite ();
		NewGemPopup (GameSettings.Instance.i_adsReward, Localization.Get("got_gems"), Localization.Get("confirm"), 
			delegate {
				RemoveAllViews(UIView.Popup_Gem);
				DOGemTrail(comp_popup_gem.btn_ok.transform.position);
			}
		);
        AchievementController.Instance.WatchedAdsForSP();

	}
    public void Shop_IAP(string _id)
    {
        AddViewOnTop(UIView.Connecting);
        GameUtils.MakePurchase(new PriceData
        {
            s_iap = _id
        }, delegate
        {
            RemoveAllViews(UIView.Connecting);
        }, delegate
        {
            RemoveAllViews(UIView.Connecting);
        }, delegate
        {
            RemoveAllViews(UIView.Connecting);
        });
    }
    /// <summary>
    /// Same flow as Shop_IAP, but a successful purchase also refreshes the shop so owned bundles
    /// update.
    /// </summary>
    public void Shop_IAP_Bundle(string _id)
    {
		AddViewOnTop (UIView.Connecting);
		GameUtils.MakePurchase (new PriceData {
			s_iap = _id
		}, delegate {
			RemoveAllViews (UIView.Connecting);
			comp_IAP.Refresh ();
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		}, delegate {
			RemoveAllViews (UIView.Connecting);
		});
	}
	// For ios restore
	public void Shop_IAP_Bundle_routine(string _id) {
		// Waits 3 seconds in a coroutine and then runs the normal bundle purchase; the coroutine
		// stops if this component is disabled first.
		StartCoroutine (_SIBR (_id));
	}
	IEnumerator _SIBR(string _id) {
		yield return new WaitForSeconds(3f);
		Shop_IAP_Bundle(_id);
	}
	#region back button
	public void Back () {
		RemoveViewOnTop ();
	}

	/// <summary>
	/// Asks the view controller to run its next transition tweens together, then pops the top view.
	/// </summary>
	public void Back_Simu () {
		viewController.SetSimultaneousTweeningForNextUpdate ();
		RemoveViewOnTop ();
	}

	// List of back btn callback for different views
	protected override void onClicked (UIBtn _btn) {
		// The base handler runs first; a Back button then pops the top view, and other buttons get
		// only the base behaviour.
		base.onClicked (_btn);
		switch (_btn) {
		case UIBtn.Back:
			RemoveViewOnTop ();
			break;
		}
	}

	public void Quit () {
		NewAskForQuitPopup ();
	}
	/// <summary>
	/// Shows the popup only when DailyRewardController has a cached reward ready. Owners of the
	/// triple bonus get three times i_dailyReward, so 20 becomes 60.
	/// </summary>
	public void DailyReward () {
		if (DailyRewardController.Instance.b_cachedDailyReward) {
			if (PlayerData.Instance.b_tripleDaily) {
				NewDailyRewardPopup (GameSettings.Instance.i_dailyReward * 3);
			} else {
				NewDailyRewardPopup (GameSettings.Instance.i_dailyReward);
			}
		}
	}
	#endregion

    #region view bind function
    protected override void Awake () {
		base.Awake ();
        // Players past the tutorial get one bundle check queued for the first time the Game or
        // Start view finishes showing after load.
        if(PlayerData.Instance.b_showedTutorial)
            b_rec_bundle = true;
	}
	void OnEnable () {
		// Instance is assigned before listeners are added, so handlers that go through
		// UIController.Instance already find this object.
		Instance = this;

		RefreshGlobalComponents ();
		addGameListeners();
	}

	/// <summary>
	/// Must mirror addGameListeners exactly; a handler left subscribed would run once more for each
	/// re-enable.
	/// </summary>
	void OnDisable () {
		removeGameListeners();
	}
	protected override void Start () {
		base.Start ();
		
		// reset if having notification
		string s = NotificationController.Instance.detectAndCancelAllNotification ();
		if (s != null) {
			AnalyticsController.LogEvent (s);
		}
		// l_static_stacks is static, so view stacks stored there outlive this instance and are
		// restored into the new view controller here.
		if (l_static_stacks.Count > 0) {
			viewController.UpdateStacks (l_static_stacks);
		}
    }
	
	protected override void OnDestroy () {
		base.OnDestroy ();
	}
	protected override void Update () {
		base.Update ();
		// The flags are rebuilt every frame, so a press that no view takes in the same frame is
		// lost rather than carried over.
		if (Input.GetKeyDown (KeyCode.Escape) && CanClick()) {
			b_pressedBack = true;
		} else {
			b_pressedBack = false;
		}
		// Input.inputString holds the characters typed this frame; it equals "\n" only when a
		// newline is the only one.
		if (Input.inputString == "\n" && CanClick()) {
			b_pressedEnter = true;
		} else {
			b_pressedEnter = false;
		}
		// check mp stuffs
		if (b_choosingChar) {
			if (!GameController.Instance.gc_time.CanSelectChar ()) {
				b_choosingChar = false;
				RemoveAllViews (UIView.Surv_Char);
			}
		}
        // Both debounce timers count down by frame time and clamp at 0, so a value just below zero
        // cannot keep a button blocked.
        if (f_shop_watchAd_invalidateTimer > 0)
        {
            f_shop_watchAd_invalidateTimer -= Time.deltaTime;
            f_shop_watchAd_invalidateTimer = f_shop_watchAd_invalidateTimer < 0 ? 0 : f_shop_watchAd_invalidateTimer;
        }
        if (f_game_continue_invalidateTimer > 0)
        {
            f_game_continue_invalidateTimer -= Time.deltaTime;
            f_game_continue_invalidateTimer = f_game_continue_invalidateTimer < 0 ? 0 : f_game_continue_invalidateTimer;
        }
    }
	/// <summary>
	/// Used as the second AddViewOnTop argument whenever a popup opens, so a popup opened over
	/// another popup is pushed differently from one opened over a full screen.
	/// </summary>
	private bool HasPopupAtTop() {
		return currentViewEnum == UIView.Popup_MP
		|| currentViewEnum == UIView.Popup
		|| currentViewEnum == UIView.Popup_Comment
		|| currentViewEnum == UIView.Popup_Gem
		|| currentViewEnum == UIView.Popup_Rating
		|| currentViewEnum == UIView.UFO_Gem
		|| currentViewEnum == UIView.CP_Quit
		|| currentViewEnum == UIView.Daily_Reward
		|| currentViewEnum == UIView.UFO_IAP;
	}
	/// <summary>
	/// Input is refused while any menu tween is running or any incentivized or interstitial ad is
	/// on screen.
	/// </summary>
	public override bool CanClick() {
		return viewController.l_menuTweens.Count == 0
			&& !AdsController.Instance.b_showingAds_inc
			&& !AdsController.Instance.b_showingAds_int;
	}
	/// <summary>
	/// Returns true only for the view currently on top, and clears the flag so no other view in the
	/// same frame sees the same Escape press.
	/// </summary>
	public bool LateUpdate_BackBtn(UIView _view) {
		if (currentViewEnum == _view && b_pressedBack) {
			b_pressedBack = false;
			return true;
		}
		return false;
	}
	public bool LateUpdate_EnterBtn(UIView _view) {
		if (currentViewEnum == _view && b_pressedEnter) {
			b_pressedEnter = false;
			return true;
		}
		return false;
	}
    #endregion
	#region popup events
	/// <summary>
	/// All popup helpers share one comp_popup instance, so opening a new popup re-initialises the
	/// same object with new text and actions.
	/// </summary>
	public void NewPopup (string _s, NGUIText.Alignment alignment = NGUIText.Alignment.Center) {
		comp_popup.Init (_s, Localization.Get ("OK"), null, alignment);
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	public void NewPopup(string _s, System.Action _ok) {
		comp_popup.Init (_s, Localization.Get ("OK"), _ok);
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	public void NewPopup(string _s, string _yes, string _no, System.Action _a_yes, System.Action _a_no = null) {
		comp_popup.Init (_s, _yes, _no, _a_yes, _a_no);
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	public void NewSkinPopup (string _cost, System.Action _a_yes, System.Action _a_no) {
		comp_popup_mp.InitSkin (_cost, _a_yes, _a_no);
		AddViewOnTop (UIView.Popup_MP, HasPopupAtTop (), false);
	}
	public void NewSADPopup (int _left, System.Action _a_yes, System.Action _a_no) {
		comp_popup_mp.InitSAD (_left, _a_yes, _a_no);
		AddViewOnTop (UIView.Popup_MP, HasPopupAtTop (), false);
	}
	public void NewNotEnoughCurrencyPopup (PriceData _price) {
		// && binds tighter than ||, so the multiplayer branch fires when the price type is MPCoin,
		// or when a positive MP price exceeds the MP balance. The coin branch works the same way.
		// A price matching neither shows nothing.
		if (_price.type == PriceType.MPCoin || _price.i_mpCoin > 0 && _price.i_mpCoin > PlayerData.Instance.i_mpCoins) {
			comp_popup.Init (Localization.Get ("not_enough_coins"), Localization.Get ("OK"), null, NGUIText.Alignment.Center);
			AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
		} else if (_price.type == PriceType.Coin || _price.i_coin > 0 && _price.i_coin > PlayerData.Instance.i_coins) {
			// The shortfall is the price minus the balance; for example a price of 500 against 320
			// coins asks for 180.
			NewNotEnoughGemPopup (_price.i_coin - PlayerData.Instance.i_coins);
		}
	}
	// Ask popup
	public void NewAskForLikePopup () {
		// Yes leads to the rating popup and No to the comment form; the popup just answered is
		// popped first.
		AnalyticsController.LogEvent ("ask_like_show");
		comp_popup.Init (Localization.Get("ask_like_our_game"), Localization.Get ("yes"), Localization.Get ("no"), delegate {
			RemoveViewOnTop();
			NewAskForRatingPopup ();
		}, delegate {
			RemoveViewOnTop();
			NewAskForCommentPopup ();
		}, true);
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	// Ask for rating popup
	public void NewAskForRatingPopup () {
		// Agreeing marks the rating as asked and opens the Android market link for this bundle ID.
		// Later records the time, so _OnViewShowedStart can ask again after at least a day.
		AnalyticsController.LogEvent ("ask_rating_show");
		comp_popup_rating.Init(delegate {
			AnalyticsController.LogEvent ("ask_rating_yes");
			PlayerData.Instance.b_askedRating = true;
			PlayerData.SaveAndWrite ();
			Application.OpenURL("market://details?id=" + PlatformSettings.GetCurrentPlatformInfo().bundleID);
			RemoveViewOnTop();
        }, delegate {
            PlayerData.Instance.b_askedRating = true;
            PlayerData.Instance.b_ratingLater = true;
            PlayerData.Instance.d_askForRatingTime = Ixnonia.Utils.DateTimeToUnixTimestamp (TimeController.Instance.currentTime);
            PlayerData.SaveAndWrite();
			RemoveViewOnTop();
        });
		AddViewOnTop (UIView.Popup_Rating, HasPopupAtTop (), false);
	}
	// Ask for comment popup
	public void NewAskForCommentPopup () {
		// Sending builds a GET query from the six checkbox booleans, the escaped comment and
		// language, the app version, device model and bundle ID. The BestHTTP request is not
		// awaited: the view closes at once and the response is only logged.
		comp_popup_comment.Init (delegate (PopupCommentComponent.Form _form) {
			AnalyticsController.LogEvent ("ask_comment_send");
			PlayerData.Instance.b_askedRating = true;
			PlayerData.SaveAndWrite ();
			string s = string.Format("https://feedback.example/submitComment?gameplay={0}&control={1}&sound={2}&art={3}&UI={4}&others={5}&comment={6}&lang={7}&v={8}&d={9}&b={10}",
				_form.b_gameplay?"true":"false",
				_form.b_control?"true":"false",
				_form.b_sound?"true":"false",
				_form.b_art?"true":"false",
				_form.b_ui?"true":"false",
				_form.b_others?"true":"false",
				WWW.EscapeURL(_form.s_comment),
				WWW.EscapeURL(Localization.language),
				PlatformSettings.currentPlatform.version,
				SystemInfo.deviceModel,
				PlatformSettings.currentPlatform.bundleID);
			Debug.Log("URL: " + s);
			new BestHTTP.HTTPRequest (new System.Uri (s), (__req, __res) => {
				if(__res != null) {
					Debug.Log ("Submitted comment: " + __res.DataAsText);
				} else {
					Debug.Log ("Submitted comment: no response");
				}
			}).Send ();
			RemoveViewOnTop ();
		}, delegate {
			PlayerData.Instance.b_askedRating = true;
			PlayerData.SaveAndWrite ();
			RemoveViewOnTop ();
		});
		AddViewOnTop (UIView.Popup_Comment, HasPopupAtTop (), false);
	}
	// Ask quit
	public void NewAskForQuitPopup () {
		// A game in progress is saved before the quit confirmation appears, so the progress is
		// kept even if the app is then closed.
		if(GameController.Instance.m_state == GameState.Playing){
			GameController.Instance.ForceSave ();
		}
		AddViewOnTop (UIView.CP_Quit);
	}
	public void NewAskForGameQuitPopup () {
		// Only a Yes action is given; the popup's No action is left at its default.
		comp_popup.Init (Localization.Get ("ask_quit_game"), Localization.Get ("yes"), Localization.Get ("no"), delegate {
			RemoveViewOnTop();
			GameController.Instance.Quit(true);
		});
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	// Feedback
	public void NewCannotUsePopup () {
		comp_popup.Init (Localization.Get ("cannot_use"), Localization.Get ("OK"), null, NGUIText.Alignment.Center);
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	public void NewNotEnoughGemPopup (int _gem) {
		// Choosing to buy replaces this popup with the IAP shop view rather than stacking the shop
		// over it.
		comp_popup_gem.Init (Localization.Get("not_enough_gems"), _gem, Localization.Get ("ask_buy"), Localization.Get ("cancel"), delegate {
			RemoveViewOnTop ();
			AddViewOnTop (UIView.IAP);
		}, null);
		AddViewOnTop (UIView.Popup_Gem, HasPopupAtTop (), false);
	}
	/// <summary>
	/// Offers one ad's worth of gems toward a short balance. The popup's own f_invalidateTimer
	/// blocks taps for 1 second. After the ad, i_adsReward is added and saved, and a gem popup is
	/// shown. Confirming it plays the trail and invokes _callback, which must not be null; callers
	/// pass the power handler, so the purchase is retried with the new balance.
	/// </summary>
	public void NewNotEnoughGemADPopup (int _gem, System.Action _callback) {
		// show popop
		AnalyticsController.LogEvent ("no_more_gems");
		comp_popup_gem.Init (Localization.Get ("ask_watch_ads_buy_item"), _gem, Localization.Get ("cancel"), delegate {
			// invalidate
			if (comp_popup_gem.f_invalidateTimer > 0)
				return;
			comp_popup_gem.f_invalidateTimer = 1f;
			AnalyticsController.LogEvent ("no_more_gems_ad");
			AdsController.Instance.ShowIncentivizedAd (delegate {
				AnalyticsController.LogEvent ("no_more_gems_get");
				PlayerData.Instance.i_coins += GameSettings.Instance.i_adsReward;
                PlayerData.SaveAndWrite();
				HaltGemUpdate();
				NewGemPopup (GameSettings.Instance.i_adsReward, Localization.Get ("got_gems"), Localization.Get ("confirm"), delegate {
					RemoveAllViews(UIView.Popup_Gem);
					DOGemTrail(comp_popup_gem.btn_ok.transform.position);
					// continue
					_callback.Invoke();
				});
                AchievementController.Instance.WatchedAdsForSP();
			});
		}, null);
		AddViewOnTop (UIView.Popup_Gem, HasPopupAtTop (), false);
	}
	// UFO Default popup for x gem having UFO
	public void NewUFOGemADPopup (int _gem) {
		// When no ad can be shown, analytics records whether one is still loading, and a fixed
		// no-ads gem amount is given through the plain popup instead.
		if (AdsController.Instance.CanShowIncentivizedAd ()) {
			AnalyticsController.LogEvent ("ufo_" + _gem + "_show");
			comp_ufo_gem.Init (Localization.Get ("time_bonus"), _gem,
				delegate {
					RemoveViewOnTop ();
				},
                delegate
                {
                    if (comp_ufo_gem.f_invalidateTimer > 0)
                        return;
                    comp_ufo_gem.f_invalidateTimer = 1f;
                    AnalyticsController.LogEvent("ufo_" + _gem + "_click");
					AdsController.Instance.ShowIncentivizedAd(delegate { 
						AnalyticsController.LogEvent ("ufo_" + _gem + "_get");
						// Gems are saved as soon as the ad completes. The buttons are disabled and
						// the view is held for 0.3 seconds before it closes and the trail starts.
						PlayerData.Instance.i_coins += _gem;
                        PlayerData.SaveAndWrite();
						comp_ufo_gem.EnableBtns (false);
						HaltGemUpdate();
						DOTween.Sequence ()
							.AppendInterval (0.3f)
							.AppendCallback (delegate {
								RemoveViewOnTop ();
								DOGemTrail (comp_ufo_gem.lbl_coins.transform.position);
							});
                        AchievementController.Instance.WatchedAdsForSP();
                    });
				}, 
				true);
			AddViewOnTop (UIView.UFO_Gem, HasPopupAtTop (), false);
		} else {
			if (AdsController.Instance.IsLoadingIncentivizedAd ()) {
				AnalyticsController.LogEvent ("ufo_dl_ads");
			} else {
				AnalyticsController.LogEvent ("ufo_no_ads");
			}
			NewUFOGemPopup (GameSettings.Instance.i_ufoGemReward_noAds);
		}
	}
	/// <summary>
	/// Gems are added only when the player presses the button, not when the popup opens.
	/// </summary>
	public void NewUFOGemPopup (int _gem) {
		AnalyticsController.LogEvent ("ufo_" + _gem + "_show");
		comp_ufo_gem.Init (Localization.Get ("time_bonus"), _gem, Localization.Get ("cool"),
			delegate {
				PlayerData.Instance.i_coins += _gem;
                PlayerData.SaveAndWrite();
				RemoveViewOnTop ();
				DOGemTrail (comp_ufo_gem.lbl_coins.transform.position);
			});
		AddViewOnTop (UIView.UFO_Gem, HasPopupAtTop (), false);
	}
	// UFO IAP popup
	public void NewUFOIAPPopup (InAppPurchaseInfo _info, UnityEngine.Purchasing.Product _prod, UnityEngine.Purchasing.Product _orgProd, float _discount) {
		// The analytics key uses the last character of the product ID; an ID ending in "2" logs
		// "ufo_iap2_show".
		AnalyticsController.LogEvent ("ufo_iap" + _info.ID[_info.ID.Length-1] + "_show");
		comp_ufo_iap.Init (_info, _prod, _orgProd, _discount, delegate {
			// s_pendingUFOIAP lets _onPurchaseSuccess tell this purchase apart from shop
			// purchases; no callbacks go to purchaseProduct, so success arrives only through
			// IAPController.OnPurchaseSuccess.
			s_pendingUFOIAP = _info.productIdentifier;
			IAPController.GetInstance().purchaseProduct(s_pendingUFOIAP, 1, null, null, null, null);
		});
		AddViewOnTop (UIView.UFO_IAP, HasPopupAtTop (), false);
	}
    // UFO wheel popup
    [Space(100f)]
    public string s_pendingUFOIAP = string.Empty;
    
    List<UFOReward> l_reward_AD = new List<UFOReward>(){
        UFOReward.gem_1500, UFOReward.gem_1000, UFOReward.gem_2000, 
        UFOReward.Renew, UFOReward.Upgrade, UFOReward.Swap, UFOReward.gem2_10m, UFOReward.gem2_30m};
    List<float> l_reward_AD_chance = new List<float>(){
        1,1,1, 
        0.5f, 0.5f, 0.3f, 0.3f, 0.1f};
    List<float> l_reward_AD_chance_sp = new List<float>(){ 0.1f, 0.7f, 0.7f};
    /// <summary>
    /// Seeded item weights, matched to l_reward_AD by index; gem entries carry 0 because gem
    /// rewards are chosen separately.
    /// </summary>
    List<int> l_reward_AD_chance_real = new List<int>() { 0, 0, 0, 4, 5,2,3, 1};
    /// <summary>
    /// Weights paired in order with the labels "Coin" and "Item" in GetUFOWheelReward.
    /// </summary>
    List<int> l_reward_AD_chance_type = new List<int>() {  3, 2};
    List<UFOReward> l_reward_free = new List<UFOReward>(){
            UFOReward.gem_30, UFOReward.gem_40, UFOReward.gem_50, 
            UFOReward.Remove, UFOReward.Rewind, UFOReward.Renew, UFOReward.Upgrade, UFOReward.Swap, UFOReward.gem2_3m, UFOReward.gem2_10m};
	    List<float> l_reward_free_chance = new List<float> (){1,1,1,
			0.5f, 0.5f, 0.2f, 0.1f, 0.05f, 0.2f, 0.05f};
    /// <summary>
    /// Seeded item weights, matched to l_reward_free by index.
    /// </summary>
    List<int> l_reward_free_chance_real = new List<int>(){0,0,0,4 ,4,3,2,2,2, 1};
    List<int> l_reward_free_chance_type  = new List<int>(){ 4, 1 };
    /// <summary>
    /// Builds the ad-funded UFO wheel. Outside the tutorial, the seeds are advanced and saved only
    /// after the ad finishes, so declining leaves the same outcome waiting for the next UFO. In the
    /// tutorial they advance at once and the wheel spins free.
    /// </summary>
    public void Game_UFOWheel_AD () {
        // check if new tutorial
        bool tutorial = GameSettings.Instance.FreeUFO (true);
		if (AdsController.Instance.CanShowIncentivizedAd ()) {
			AnalyticsController.LogEvent ("sp_ufo_ads");
			// get reward
            List<UFOReward> rewards = null;
            int index = 0;
            // With the ad reward list the wheel gets five slots, the three gem rewards plus two
            // others, which matches the five equal 0.2 weights passed to the wheel.
            bool isCoin = GetUFOWheelReward(l_reward_AD, l_reward_AD_chance_type, l_reward_AD_chance_real, ref PlayerData.Instance.seed_AD_type, ref PlayerData.Instance.pos_AD_type,ref PlayerData.Instance.seed_AD,  ref PlayerData.Instance.pos_AD, out rewards, out index);
            // do not need to ask
            if (!tutorial) {
                comp_wheel.InitAD(rewards, new List<float>() { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f }, index, delegate
                {
                    // close wheel
                    UFOWheel_Finish(rewards[index], true);
                }, delegate
                {
                    AnalyticsController.LogEvent("sp_ufo_ads_clicked");
                    AdsController.Instance.ShowIncentivizedAd(delegate
                    {
                        AnalyticsController.LogEvent("_ads_ufo");
                        comp_wheel.StartWheel();
                        Utils.AdvanceRandom(ref PlayerData.Instance.seed_AD_type, ref PlayerData.Instance.pos_AD_type, l_reward_AD_chance_type);
                        // The item seed moves only when an item was drawn, because a coin result
                        // takes its gem from the unseeded Random and leaves that seed unused.
                        if (!isCoin)
                        {
                            Utils.AdvanceRandom(ref PlayerData.Instance.seed_AD, ref PlayerData.Instance.pos_AD, l_reward_AD_chance_real);
                        }
                        PlayerData.SaveAndWrite();
                        
                    });
                }, RemoveViewOnTop, 0.75f);
            }
            else
            {
                Utils.AdvanceRandom(ref PlayerData.Instance.seed_AD_type, ref PlayerData.Instance.pos_AD_type, l_reward_AD_chance_type);
                if (!isCoin)
                {
                    Utils.AdvanceRandom(ref PlayerData.Instance.seed_AD, ref PlayerData.Instance.pos_AD, l_reward_AD_chance_real);
                }
                PlayerData.SaveAndWrite();
                comp_wheel.Init(rewards, new List<float>() { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f }, index, delegate
                {
                    // close wheel
                    UFOWheel_Finish(rewards[index], false, true);
                }, 0.75f);
            } 
			AddViewOnTop (UIView.Wheel);
		} else {
			if (AdsController.Instance.IsLoadingIncentivizedAd ()) {
				AnalyticsController.LogEvent ("sp_ufo_dl_Ads");
			} else {
				AnalyticsController.LogEvent ("sp_ufo_no_Ads");
			}
			Game_UFOWheel_Free ();
		}
		
	}
	/// <summary>
	/// Seeds are advanced and saved before the wheel appears, so closing and reopening the game
	/// cannot reroll a free spin.
	/// </summary>
	public void Game_UFOWheel_Free () {
        // check if new tutorial
        bool tutorial = GameSettings.Instance.FreeUFO(false);
		AnalyticsController.LogEvent ("sp_ufo_normal");
        // get reward
        List<UFOReward> rewards = null;
        int index = 0;
        // show original or go sale content
        bool isCoin = GetUFOWheelReward(l_reward_free, l_reward_free_chance_type, l_reward_free_chance_real, ref PlayerData.Instance.seed_free_type, ref PlayerData.Instance.pos_free_type, ref PlayerData.Instance.seed_free, ref PlayerData.Instance.pos_free, out rewards, out index);
        Utils.AdvanceRandom (ref PlayerData.Instance.seed_free_type, ref PlayerData.Instance.pos_free_type, l_reward_free_chance_type);
        if (!isCoin)
        {
            Utils.AdvanceRandom(ref PlayerData.Instance.seed_free, ref PlayerData.Instance.pos_free, l_reward_free_chance_real);
        }
        PlayerData.SaveAndWrite ();
        comp_wheel.Init(rewards, new List<float>() { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f }, index, delegate
        {
            // close wheel
            UFOWheel_Finish(rewards[index], false, tutorial);
		}, 0.75f);
		AddViewOnTop (UIView.Wheel);
	}
    
    // use more outputs ; seeded stuff getting messy
    public bool GetUFOWheelReward(List<UFOReward> _rewardsTypes, List<int> _rewardTypeChances, List<int> _rewardChances, ref int _seed_type, ref int _pos_type, ref int _seed, ref int _pos, out List<UFOReward> _rewards, out int _index)
    {
        // Splits the rewards into a gem group and an item group. A seeded pick over "Coin" and
        // "Item" decides the winner's group. A coin result takes one gem uniformly from the
        // unseeded Random and fills the wheel with every gem plus two items. An item result draws
        // from the seeded item weights, retrying while the board cannot use that power. The list
        // is shuffled and the winner's slot returned.
        List<UFORewardChance> l_chances = new List<UFORewardChance>();
        for (int i = 0; i < _rewardsTypes.Count; i++)
        {
            UFORewardChance u = new UFORewardChance()
            {
                reward = _rewardsTypes[i],
                chance_real = _rewardChances[i]
            };
            l_chances.Add(u);
        }
        List<UFORewardChance> l_reward = new List<UFORewardChance>();
        List<UFORewardChance> l_reward_gem = new List<UFORewardChance>();
        List<UFORewardChance> l_reward_gem_out = new List<UFORewardChance>();
        UFORewardChance l_reward_powers = null;
      
        for (int i = 0; i < l_chances.Count; i++)
        {
            if (l_chances[i].reward == UFOReward.coin 
                || l_chances[i].reward == UFOReward.gem_40 
                || l_chances[i].reward == UFOReward.gem_50
				|| l_chances[i].reward == UFOReward.gem_1000
				|| l_chances[i].reward == UFOReward.gem_1500
				|| l_chances[i].reward == UFOReward.gem_2000
                )
            {
                l_reward_gem.Add(l_chances[i]);
                l_reward_gem_out.Add(l_chances[i]);
            }else
            {
                l_reward.Add(l_chances[i]);
            }
        }

        bool b_isCoin = false;
        List<string> l_s_types = new List<string>(){"Coin", "Item"};
        Debug.Log("Determine Coin / Item: ");
        // Both seeded sequences are logged before picking, so the upcoming choices can be read
        // from the log.
        Utils.LogListFromSeed(_seed_type, _pos_type, _rewardTypeChances, l_s_types);
        Debug.Log("Determine Item: ");
        Utils.LogListFromSeed(_seed, _pos, l_reward.ConvertAll(__x => __x.chance_real), l_reward);
        string s_Rewardtype = Utils.PickFromListFromSeed (ref _seed_type, ref _pos_type, _rewardTypeChances, l_s_types);
        if (s_Rewardtype == "Coin")
        {
            // Get Coins
            l_reward_powers = l_reward_gem[Random.Range(0, l_reward_gem.Count)];
            Utils.PickFromList(l_reward, 2, ref l_reward_gem_out);
            b_isCoin = true;
        }else {
            // Get Items
            bool again = true;
            while (again)
            {
                again = false;
                l_reward_powers =Utils.PickFromListFromSeed(ref _seed, ref _pos, l_reward.ConvertAll(__x => __x.chance_real), l_reward);
                // Each power is redrawn while the matching gc_power check, called with true, says
                // it cannot apply now; for example Renew is checked with b_canRemove2.
                if (l_reward_powers.reward == UFOReward.Remove && !GameController.Instance.gc_power.b_canRemove(true))
                {
                    again = true;
                }
                else if (l_reward_powers.reward == UFOReward.Renew && !GameController.Instance.gc_power.b_canRemove2(true))
                {
                    again = true;
                }
                else if (l_reward_powers.reward == UFOReward.Rewind && !GameController.Instance.gc_power.b_canRewind(true))
                {
                    again = true;
                }
                else if (l_reward_powers.reward == UFOReward.Shuffle && !GameController.Instance.gc_power.b_canShuffle(true))
                {
                    again = true;
                }
                else if (l_reward_powers.reward == UFOReward.Swap && !GameController.Instance.gc_power.b_canSwap(true))
                {
                    again = true;
                }
                else if (l_reward_powers.reward == UFOReward.Upgrade && !GameController.Instance.gc_power.b_canUpgrade(true))
                {
                    again = true;
                }
                if (again)
                {
                    // A retry advances the seed and position before the next draw, so the loop
                    // moves through the seeded sequence instead of redrawing the same entry.
                    Utils.AdvanceRandom(ref _seed, ref _pos, _rewardChances);
                    Debug.Log("Retry Determine Item: ");
                    Utils.LogListFromSeed(_seed, _pos, l_reward.ConvertAll(__x => __x.chance_real), l_reward);
                }
            }
            // remove self
            l_reward.Remove(l_reward_powers);
            // The winner is removed from the item pool first, so the filler item drawn next is
            // always a different reward.
            l_reward_gem_out.Add(l_reward_powers);
            l_reward_gem_out.Add(l_reward[Random.Range(0, l_reward.Count)]);
        }
        // Shuffling puts the winner in a varying slot; its index is looked up afterwards, so the
        // wheel still knows where to stop.
        GenericUtils.Shuffle(l_reward_gem_out);
        _index = l_reward_gem_out.IndexOf(l_reward_powers);
        _rewards = l_reward_gem_out.ConvertAll (__x => __x.reward);
        return b_isCoin;
    }
    /// <summary>
    /// Clears the wheel callbacks first, so a finished spin cannot fire them again. Powers go
    /// through an ask panel and are used free after the wheel's pop tween. Gems are added and
    /// saved, then the wheel stays open for the trail's duration. Timed double coins extend
    /// d_doubleCoin. Anything else just closes.
    /// </summary>
    public void UFOWheel_Finish(UFOReward _reward, bool _isAD, bool _tutorial = false) {
        if (!_tutorial)
        {
            if (_isAD)
            {
                AnalyticsController.LogEvent("sp_ufo_ads_" + _reward.ToString().ToLower());
            }
            else
            {
                AnalyticsController.LogEvent("sp_ufo_nor_" + _reward.ToString().ToLower());
            }
        }
        // close wheel
        comp_wheel.RemoveCallbacks();

        if (_reward == UFOReward.Remove || _reward == UFOReward.Renew || _reward == UFOReward.Rewind
            || _reward == UFOReward.Shuffle || _reward == UFOReward.Swap || _reward == UFOReward.Upgrade)
        {
            comp_wheel.ShowAskPanel(delegate
            {
                RemoveViewOnTop();
                viewController.OnTweenCompletion(delegate
                {
                    comp_game.UsePowerForFree(_reward, true);
                });
            },
                    delegate
                    {
                        RemoveViewOnTop();
                    }
            );
        }else if(_reward == UFOReward.coin
                || _reward == UFOReward.gem_40
                || _reward == UFOReward.gem_50
                || _reward == UFOReward.gem_1000
                || _reward == UFOReward.gem_1500
                || _reward == UFOReward.gem_2000
                )
        {
            int i_gem_reward = 0;
            switch (_reward)
            {
                case UFOReward.gem_30:
                    i_gem_reward = 30;
                    break;
                case UFOReward.gem_40:
                    i_gem_reward = 40;
                    break;
                case UFOReward.gem_50:
                    i_gem_reward = 50;
                    break;
				case UFOReward.gem_1000:
					i_gem_reward = 1000;
					break;
				case UFOReward.gem_1500:
					i_gem_reward = 1500;
					break;
				case UFOReward.gem_2000:
					i_gem_reward = 2000;
					break;
            }

            PlayerData.Instance.i_coins += i_gem_reward;
            PlayerData.SaveAndWrite();
            DOGemTrail(comp_wheel.wheel.tex_base_reward.transform.position);
            // close wheel
            DOTween.Sequence()
                .AppendInterval(trail_gem.Duration())
                .AppendCallback(RemoveViewOnTop);
        }else if(_reward == UFOReward.gem2_3m
                || _reward == UFOReward.gem2_10m
                || _reward == UFOReward.gem2_30m)
        {
            // The reward ends at now plus its minutes. It only replaces d_doubleCoin when later;
            // for example an active bonus ending at now+600 is not shortened by gem2_3m's now+180,
            // but the wheel still closes.
            double d_length = TimeController.Instance.d_currentTime;
            switch(_reward)
            {
                case UFOReward.gem2_3m:
                    d_length += 60 * 3;
                    break;
                case UFOReward.gem2_10m:
                    d_length += 60 * 10;
                    break;
                case UFOReward.gem2_30m:
                    d_length += 60 * 30;
                    break;
            }
            if(d_length > PlayerData.Instance.d_doubleCoin)
            {
                PlayerData.Instance.d_doubleCoin = d_length;
                viewController.OnTweenCompletion(delegate
                {
                    comp_game.UpdateDCoin();
                });
                PlayerData.SaveAndWrite();
            }
            // close wheel
            RemoveViewOnTop();
        }else
        {
            RemoveViewOnTop();
        }
    }
    // Game Over popup
    public void NewAskForContinuePopup () {
		// Continuing goes through Game_Clicked_Continue and its ad; cancelling pops the popup and
		// finishes the game.
		comp_popup.InitAD (Localization.Get ("game_over_ask_ads_for_continue"), Localization.Get ("cancel"), Game_Clicked_Continue,
			delegate {
				RemoveViewOnTop ();
				GameController.Instance.Finish ();
			});
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	/// <summary>
	/// Shown when no continue is offered. Use resumes play so the player can spend an owned item;
	/// Ignore finishes the game.
	/// </summary>
	public void NewGameOverPopup () {
		comp_popup.Init (Localization.Get ("useItem_beforeGameover"), Localization.Get ("use"), Localization.Get ("ignore"), delegate {
            RemoveViewOnTop();
			GameController.Instance.ResumeFromGameOver();
		}, delegate {
            RemoveViewOnTop();
			GameController.Instance.Finish ();
		});
		AddViewOnTop (UIView.Popup, HasPopupAtTop (), false);
	}
	// Daily stuffs
	public void NewDailyRewardPopup (int _gem) {
		// The next claim time is stored before the reward is refreshed and saved; SetNotifications
		// later reads d_dailyReward to schedule the reminder.
		comp_daily_reward.Init (Localization.Get ("daily_rewards"), _gem, Localization.Get("confirm"), delegate {
			RemoveViewOnTop ();
			PlayerData.Instance.i_coins += _gem;
			PlayerData.Instance.d_dailyReward = DailyRewardController.Instance.GetNextDailyRewardTime ();
			DailyRewardController.Instance.RefreshDailyReward ();
            PlayerData.SaveAndWrite();
			DOGemTrail (comp_daily_reward.lbl_coins.transform.position);

		});
		AddViewOnTop (UIView.Daily_Reward, HasPopupAtTop (), false);
	}

	/// <summary>
	/// Only displays the amount; every caller adds the gems itself.
	/// </summary>
	public void NewGemPopup (int _gem, string _msg, string _ok, System.Action _callback) {
		comp_popup_gem.InitSingle (_msg, _gem, _ok, _callback);
		AddViewOnTop (UIView.Popup_Gem, HasPopupAtTop (), false);
    }

    #endregion
    #region menu stuffs
   
    /// <summary>
    /// Static so that stacks stored here survive this controller being destroyed and are restored
    /// in Start.
    /// </summary>
    public static List<GenericMenuViewStack> l_static_stacks = new List<GenericMenuViewStack> ();
    #endregion
    #region game action events
    /// <summary>
    /// Every subscription here has a matching removal in removeGameListeners; adding one without
    /// the other leaves a handler running on a disabled controller.
    /// </summary>
    void addGameListeners () {
		GameController.OnStateChange += _onStateChange;
		GameController.OnGameStart_New += _onInitAsNew;
		GameController.OnGameStart_LoadFromProgress += _onInitFromProgress;
		PlayerData.OnNewHighestLevel += Game_New_Building_Notif;
		OnFinishedShowView += _onFinishedShowView;
		OnAddedView += _onAddedView;
		IAPController.OnPurchaseSuccess += _onPurchaseSuccess;
		GC.GC_Power.OnUsedPowerPaid += _onUsedItemPaid;
		GameController.OnGameStart_RestartSurv += _onRestartSurv;
		GC.GC_Multiplayer.OnSelfFinish += _onSurvFinish;
		GC.GC_Multiplayer.OnAllFinish += _onSurvFinishAll;
        // CM ACHIEMENT EVENTS
        CMGameAchievementController.OnNewBuilding += _OnCMAchievementBuild;
        CMGameAchievementController.OnNewScore += _OnCMAchievementScore;
	}
	
	void removeGameListeners () {
		GameController.OnStateChange -= _onStateChange;
		GameController.OnGameStart_New -= _onInitAsNew;
		GameController.OnGameStart_LoadFromProgress -= _onInitFromProgress;
		PlayerData.OnNewHighestLevel -= Game_New_Building_Notif;
		OnFinishedShowView -= _onFinishedShowView;
		OnAddedView -= _onAddedView;
		IAPController.OnPurchaseSuccess -= _onPurchaseSuccess;
		GC.GC_Power.OnUsedPowerPaid -= _onUsedItemPaid;
		GameController.OnGameStart_RestartSurv -= _onRestartSurv;
		GC.GC_Multiplayer.OnSelfFinish -= _onSurvFinish;
		GC.GC_Multiplayer.OnAllFinish -= _onSurvFinishAll;
        // CM ACHIEMENT EVENTS
        CMGameAchievementController.OnNewBuilding -= _OnCMAchievementBuild;
        CMGameAchievementController.OnNewScore -= _OnCMAchievementScore;
    }

    // NEW CM ACHIEMENT EVENTS
    void _OnCMAchievementScore(int level, int score, int rewardNum, int rate)
    {
        // The building card has priority: a score card is not shown while the building card is
        // visible, and the building handler closes any open score card.
        var comp = GetViewComponent(UIView.CM_Achi_Building.ToString());
        if (comp != null && comp.isShowing) return;

        AddViewOnTop(UIView.CM_Achi_Score);
        var comp2 = GetViewComponent(UIView.CM_Achi_Score.ToString());
        if (comp2)
        {
            CMAchiScoreComponent component = comp2 as CMAchiScoreComponent;
            System.Action cb = () =>
            {
                // The plain claim grants rewardNum; the boosted claim grants rewardNum * rate, so
                // 50 at rate 3 gives 150.
                PlayerData.Instance.i_coins += rewardNum;
                PlayerData.SaveAndWrite();
                AnalyticsController.LogEvent("Level_click_gems");
                InfocController.Instance.ReportCardClick("1");
                RemoveAllViews(UIView.CM_Achi_Score);
                AudioSet.playSFX("sfx_genericBtn");
            };

            System.Action cb2 =()=>
            {
                PlayerData.Instance.i_coins += rewardNum * rate;

                ShowAnylytics(rate,"show");

                // Card reports use "1" for the plain claim and for the rate "2" when it is 2,
                // otherwise "3".
                InfocController.Instance.ReportCardClick(rate == 2 ? "2" : "3");
                PlayerData.SaveAndWrite();
                RemoveAllViews(UIView.CM_Achi_Score);
                AudioSet.playSFX("sfx_genericBtn");
            };
            AudioSet.playSFX("achievement_done");
            component.Init(level, score, rewardNum, rate, cb, cb2);

            // report analittic
            InfocController.Instance.ReportCardShow("2", rate == 2 ? "2" : "3");
        }
    }
    /// <summary>
    /// Replaces any score card with the building card. The boosted claim here only pays and closes;
    /// its analytics go through a separate third callback, cb3, handed to CMAchiComponent.
    /// </summary>
    void _OnCMAchievementBuild(int level, int buildlevel, int rewardNum, int rate)
    {
        var comp = GetViewComponent(UIView.CM_Achi_Score.ToString());
        if (comp != null && comp.isShowing) RemoveAllViews(UIView.CM_Achi_Score);
        AddViewOnTop(UIView.CM_Achi_Building);
        var comp2 = GetViewComponent(UIView.CM_Achi_Building.ToString());
        if (comp2)
        {
            CMAchiComponent component = comp2 as CMAchiComponent;
            System.Action cb = () =>
            {
                PlayerData.Instance.i_coins += rewardNum;
                PlayerData.SaveAndWrite();
                AnalyticsController.LogEvent("Level_click_gems");
                InfocController.Instance.ReportCardClick("1");
                RemoveAllViews(UIView.CM_Achi_Building);
                AudioSet.playSFX("sfx_genericBtn");
            };
            System.Action cb2 = () =>
            {
                PlayerData.Instance.i_coins += rewardNum * rate;
                PlayerData.SaveAndWrite();
                RemoveAllViews(UIView.CM_Achi_Building);
                AudioSet.playSFX("sfx_genericBtn");
            };
            System.Action cb3 = () =>
            {
                ShowAnylytics(rate, "click");
                InfocController.Instance.ReportCardClick(rate == 2 ? "2" : "3");
            };
            AudioSet.playSFX("achievement_done");
            component.Init(level, buildlevel, rewardNum, rate, cb, cb2, cb3);

            // report analittic
            InfocController.Instance.ReportCardShow("1", rate == 2 ? "2" : "3");
        }
    }

    /// <summary>
    /// Only rates 2 and 3 are logged; rate 3 with "click" logs "Level_click_video_triple", and any
    /// other rate logs nothing.
    /// </summary>
    private void ShowAnylytics(int rate, string type)
    {
        if (rate == 2)
        {
            AnalyticsController.LogEvent($"Level_{type}_video_double");
        }
        else if(rate ==3)
        {
            AnalyticsController.LogEvent($"Level_{type}_video_triple");
        }
    }
    #region event

    /// <summary>
    /// The power type is ignored; every paid use advances the same item-offer counter.
    /// </summary>
    void _onUsedItemPaid(GC.GC_Power.Type _type) {
        Game_Item_Recommend();
    }
	/// <summary>
	/// A new game after the tutorial is over, in normal mode and not itself a tutorial, queues a
	/// headstart offer for when the Game view finishes showing.
	/// </summary>
	void _onInitAsNew () {
		if(!comp_game.b_backAfterTutorial && GameController.Instance.m_mode == GameMode.Normal) {
			AnalyticsController.LogEvent ("sp_new_game");
		}
        if (PlayerData.Instance.b_showedTutorial && GameController.Instance.m_mode == GameMode.Normal && !GameController.Instance.b_tutorial) {
            b_pendingHeadstart = true;
        }
	}
	// state is changed when nothing is new or loaded
	void _onStateChange (GameState _from, GameState _to) {
		// Entering Start rebuilds the stack around the Start view and opens the free theme picker
		// if one is still owed. An interstitial is tried only after 100 seconds since app start,
		// so a quick first visit to the title shows none.
		if (_to == GameState.Start) {
			RemoveAllViews ();
			AddViewOnTop (UIView.Start);
			if (PlayerData.Instance.b_pendingTheme) {
				comp_theme.InitAsFree ();
				AddViewOnTop (UIView.Theme, true, false);
			}
			if(UnityEngine.Time.realtimeSinceStartup > 100) {
				Debug.Log("Show ads: " + UnityEngine.Time.realtimeSinceStartup);
				Instance.showInterestitialAds();
			}
		}

		// Entering Playing arms the rating prompt and pushes the Game view; survival mode hands
		// the view to the multiplayer controller instead.
		if (_to == GameState.Playing) {
			b_readyAskForRating = true;
			RemoveAllViews();
			if (GameController.Instance.m_mode == GameMode.Normal) {
				AddViewOnTop (UIView.Game);	
			} else if (GameController.Instance.m_mode == GameMode.Survival && uiMP != null) {
				uiMP.Surv_Start ();
			}
		}

		if (_to == GameState.GameOver) {
			comp_game.ResetState ();
			RemoveAllViews();
			AddViewOnTop(UIView.GameOver);
		}
		// default game over anim for SP
		if (_to == GameState.AskForContinue) {
			// check for continue
			DOTween.Sequence ()
				.AppendInterval (1)
				.AppendCallback (delegate {
					// Runs 1 second after the AskForContinue state. A free unused continue opens
					// the wheel directly. Otherwise only the first continue is offered, unless the
					// debug flag is set, and the offer needs a free continue or an available ad.
					// Any other case shows the game-over popup.
					if (!GameController.Instance.gc_continue.b_used && GameSettings.Instance.FreeContinue ()) {
						AnalyticsController.LogEvent ("sp_continue_Show_free");
						Game_Continue ();
					} else if (!GameController.Instance.gc_continue.b_used || DebugSettings.Instance.b_alwaysContinue) {
						// only show first continue
						// Analytics
						if (AdsController.Instance.CanShowIncentivizedAd ()) {
							if (GameSettings.Instance.FreeContinue ()) {
								AnalyticsController.LogEvent ("sp_continue_Show_free");
							} else {
								AnalyticsController.LogEvent ("sp_continue_Show");
							}
						} else {
							if (AdsController.Instance.IsLoadingIncentivizedAd ()) {
								AnalyticsController.LogEvent ("sp_continue_dl_Ads");
							} else {
								AnalyticsController.LogEvent ("sp_continue_no_Ads");
							}
						}
						// Show
                        if (GameSettings.Instance.FreeContinue () || AdsController.Instance.CanShowIncentivizedAd())
                        {
							Game_Continue();
						} else {
                            Debug.LogWarning("Showing game over because no Ads available yet");
							NewGameOverPopup();
						}
					} else {
						NewGameOverPopup();
					}
				});
		}

	}
	void _onInitFromProgress (Progress _prog) {
		// A loaded save always initialises the game view without tutorial or multiplayer flags.
		comp_game.Init (false, false, false);
	}
	/// <summary>
	/// View-specific work runs before the bundle check, so on the Game view a headstart popup can
	/// open before a bundle offer is stacked above it.
	/// </summary>
	void _onFinishedShowView (UIView _view) {
		if (_view == UIView.Start) {
			_OnViewShowedStart ();
		} else if (_view == UIView.Result) {
            _OnViewShowedResult();
        }else if(_view == UIView.Game) {
            if (b_pendingHeadstart) {
                b_pendingHeadstart = false;
                Game_Headstart();
            }
        }
        // update bundle after going back to title or after game
        if (b_rec_bundle) {
            if (_view == UIView.Game || _view == UIView.Start) {
                b_rec_bundle = false;
                Title_Recommend_Bundle();
            }
        }
    }
	public void _OnViewShowedStart () {
		if (b_readyAskForRating) {
			// The like popup appears when it has never been asked and either the watched-ad count
			// or the completed games this version reaches its threshold; for example with a game
			// threshold of 5, the fifth completed game brings it up on Start.
			if (DebugSettings.Instance.b_alwaysAskRating || !PlayerData.Instance.b_askedRating && (PlayerData.Instance.i_watchedAds >= GameSettings.Instance.i_adsAskRating || PlayerData.Instance.i_completedGamesThisVersion >= GameSettings.Instance.i_gamesAskRating)) {
				b_readyAskForRating = false;
				NewAskForLikePopup ();
                return;
			}
			// After a Later answer, the prompt returns on Start once at least a day has passed
			// since d_askForRatingTime.
			if(PlayerData.Instance.b_ratingLater) {
				if(DebugSettings.Instance.b_alwasyAskRating_later || (TimeController.Instance.currentTime - Ixnonia.Utils.UnixTimeStampToDateTime_Local(PlayerData.Instance.d_askForRatingTime)).TotalDays >= 1)
                {
                    b_readyAskForRating = false;
                    PlayerData.Instance.b_ratingLater = false;
                    NewAskForLikePopup();
                    return;
				}
			}
		}
	}
    private void _OnViewShowedResult()
    {
        // Every result counts one game; an interstitial follows when the ad interval has passed or
        // at least 3 games have been counted, unless the ad-free period is active.
        AdsController.Instance.i_games++;
        if (!GameSettings.Instance.NoInterAds())
        {
			if (AdsController.Instance.f_lastAdsInterval > GameSettings.Instance.f_adsInterval || AdsController.Instance.i_games >= 3)
			{
				AdsController.Instance.ShowInterstitialAd();
                AchievementController.Instance.WatchedAdsForSP();
            }
        }
    }
    public void showInterestitialAds()
    {

        if (!GameSettings.Instance.NoInterAds())
        {
			AdsController.Instance.ShowInterstitialAd();
        }
        else
        {
            Debug.Log("Still in ad-free period");
        }
    }
    /// <summary>
    /// Start and Result hide the board and its shadow; GameOver hides only the shadow, so the final
    /// board stays visible.
    /// </summary>
    void _onAddedView (UIView _view) {
		if (_view == UIView.Start) {
			// Remove bg and parent obj if start game
			tileView.go_parent.SetActive (false);
			tileView.go_shadow.SetActive (false);
			AnalyticsController.LogEvent ("game_start_game");
		} else if (_view == UIView.GameOver) {
			tileView.go_shadow.SetActive (false);
		} else if (_view == UIView.Result) {
			tileView.go_parent.SetActive (false);
			tileView.go_shadow.SetActive (false);
		}
	}
	void _onPurchaseSuccess (InAppPurchaseInfo _info, bool _restore) {
		// Restores do not set the bought flags, so only a new purchase can trigger the
		// purchase-based bundle offer in Title_Recommend_Bundle.
		if (!_restore) {
			PlayerData.Instance.b_boughtIAP = true;
            PlayerData.Instance.b_justBoughtIAP = true;
        }
        PlayerData.SaveAndWrite ();
		// A pending UFO purchase gets its own analytics and closes both the UFO popup and the gem
		// popup on confirm. s_pendingUFOIAP is then set to null, not to an empty string.
		if (s_pendingUFOIAP == _info.productIdentifier) {
			// show congrat
			AnalyticsController.LogEvent ("ufo_iap" + s_pendingUFOIAP[s_pendingUFOIAP.Length-1] + "_buy");
			s_pendingUFOIAP = null;
			HaltGemUpdate ();
			NewGemPopup (_info.amount, Localization.Get("got_gems"), Localization.Get ("confirm"), delegate {
				RemoveAllViews(UIView.UFO_IAP);
				RemoveAllViews(UIView.Popup_Gem);
				DOGemTrail(comp_popup_gem.btn_ok.transform.position);
			});
		} else if(_info.amount > 0) {
			HaltGemUpdate ();
			NewGemPopup (_info.amount, Localization.Get ("got_gems"), Localization.Get ("confirm"), delegate {
				RemoveAllViews(UIView.Popup_Gem);
				DOGemTrail(comp_popup_gem.btn_ok.transform.position);
			});
		}

		// call server to update IAP
		ClientServerController.Instance.ProcessIAP (_info);
        // refresh top update
        if (_info.ID.StartsWith ("freeItem") && comp_game.isShowing) {
            comp_game.UpdatePower ();
        }
		if (_info.ID.Equals ("remove_ads")) {
			AnalyticsController.LogEvent ("noads_setting_pay_succ");
			BannerViewController._Instance.RemoveBanner ();
			Debug.Log ("@devlog Report -noads_setting_pay_succ");
		}
	}
    void OnApplicationPause(bool _b)
    {
        // Resuming cancels pending notifications and reapplies the status-bar chrome; pausing
        // schedules them again, so reminders exist only while the app is in the background.
        if(!_b)
        {
            string s = NotificationController.Instance.detectAndCancelAllNotification();
            if(s != null)
            {
                AnalyticsController.LogEvent(s);
            }
            ApplicationChrome.Apply();
        }
        if(_b)
        {
            SetNotifications();
        }
    }
    void OnApplicationQuit () {
		//Check if started
		if (currentViewEnum == UIView.Start && !GameController.Instance.b_played) {
			AnalyticsController.LogEvent ("game_quit_without_play");
		}
		SetNotifications ();
	}
	void _onRestartSurv () {
		RemoveAllViews (UIView.MP_Result);
	}
	void _onSurvFinish () {
		if(uiMP != null) {
			uiMP.Surv_Finish();
		}
	}
	void _onSurvFinishAll () {
		if(uiMP != null) {
			uiMP.Surv_Finish_All();
		}
	}
#endregion
    #endregion
    #region placeholders
    [ContextMenu("Find ref")]
	void d_debug () {
		comp_surv = FindObjectOfType<MPComponent_Surv> ();
		comp_mp_top = FindObjectOfType<MPComponent_Top> ();
		comp_popup_mp = FindObjectOfType<MPComponent_Popup> ();
		comp_headstart_dc = FindObjectOfType<HeadstartComponent_DC> ();
		comp_headstart_up = FindObjectOfType<HeadstartComponent_Upgrade> ();
	}
	[ContextMenu("d")]
	public void d () {
		// Editor menu action that pushes and immediately removes the Connecting overlay.
		AddViewOnTop(UIView.Connecting);
		RemoveAllViews(UIView.Connecting);
    }
    [ContextMenu("recommend x5 item")]
    public void r5i() {
		// These editor menu actions open each offer popup directly, with the same purchase
		// callbacks as the scheduled offers, but without touching any counter or flag.
		comp_popup_bundle.Init ("freeItemFiveTimes", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "freeItemFiveTimes"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
				comp_game.UpdatePower();
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
    }
	[ContextMenu("recommend x2 item upgrade")]
	public void r2iu() {
		comp_popup_bundle.Init ("freeItemTwoTimesUpgradeSale", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "freeItemTwoTimesUpgradeSale"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
				comp_game.UpdatePower();
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	[ContextMenu("recommend x2 item")]
	public void r2i() {
		comp_popup_bundle.Init ("freeItemTwoTimesSale", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "freeItemTwoTimesSale"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
				comp_game.UpdatePower();
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	[ContextMenu("recommend bundle 1")]
	public void rb1() {
		comp_popup_bundle.Init ("bundle1", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "bundle1"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	[ContextMenu("recommend bundle 2")]
	public void rb2() {
		comp_popup_bundle.Init ("bundle2", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "bundle2"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	[ContextMenu("recommend bundle 3")]
	public void rb3() {
		comp_popup_bundle.Init ("bundle3", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "bundle3"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	[ContextMenu("recommend headstart")]
	public void rh() {
		comp_popup_bundle.Init ("headstartBuilding", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "headstartBuilding"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	[ContextMenu("recommend double gem")]
	public void rd() {
		comp_popup_bundle.Init ("doubleGem", delegate {
			GameUtils.MakePurchase(new PriceData{
				s_iapID = "doubleGem"
			}, delegate {
				RemoveAllViews(UIView.Popup_Bundle);
			});
		});
		AddViewOnTop (UIView.Popup_Bundle);
	}
	#region trails
	/// <summary>
	/// float.MaxValue stops the coin labels from refreshing on their own until DOGemTrail replaces
	/// it with the trail's duration.
	/// </summary>
	public void HaltGemUpdate () {
		// halt game
		if (comp_game.isShowing) {
			comp_game.f_nonGemAutoUpdateInterval = float.MaxValue;
		}
		// halt mp
		if (comp_mp_top != null && comp_mp_top.isShowing) {
			comp_mp_top.f_nonGemAutoUpdateInterval = float.MaxValue;
		}
	}
	public void DOGemTrail (Vector3 _from) {
		ParticleSystem.MainModule main = trail_gem.ps [0].main;
		// The particle colour is set from the active theme before each play, so a theme change is
		// picked up on the next trail.
		main.startColor = new ParticleSystem.MinMaxGradient(ResourceController.Instance.GetGemTrailColor(ThemeController.Instance.s_theme));
		// game
		if (comp_game.isShowing) {
			// halt
			comp_game.f_nonGemAutoUpdateInterval = trail_gem.Duration ();
			trail_gem.Play(_from, comp_game.lbl_coins.transform.position);
		}
		// mp
		if (comp_mp_top != null && comp_mp_top.isShowing) {
			// halt
			comp_mp_top.f_nonGemAutoUpdateInterval = trail_gem.Duration ();
			trail_gem.Play(_from, comp_mp_top.lbl_coin.transform.position);
		}
	}
	/// <summary>
	/// Only the multiplayer top bar shows MP coins, so without it no trail plays.
	/// </summary>
	public void DOCoinTrail (Vector3 _from) {
		if (comp_mp_top != null && comp_mp_top.isShowing) {
			comp_mp_top.f_nonGemAutoUpdateInterval = trail_coin.Duration ();
			trail_coin.Play(_from, comp_mp_top.lbl_mpCoin.transform.position);
		}
	}
	#endregion
	
	/// <summary>
	/// Schedules local reminders when the app pauses or quits. The daily reminder needs
	/// notifications enabled and a future claim time. The 7, 15 and 30 day reminders are set in
	/// every case. Energy and win-bonus reminders depend on character and win data.
	/// </summary>
	public void SetNotifications () {
		// Daily reward
		bool notifiable = PlayerData.Instance.b_notif;
		if (notifiable) {
			NotificationController.Instance.registerNotification ();
			double remainingSec = PlayerData.Instance.d_dailyReward - Utils.DateTimeToUnixTimestamp (TimeController.Instance.currentTime);
			if (remainingSec > 0) {
				NotificationController.Instance.setNotification ((int)remainingSec, Localization.Get("game_name"), Localization.Get("daily_notification"), "notif_daily_reward", 2);
			}
		}
		
		// 7 Days
		NotificationController.Instance.setNotification (604800, Localization.Get("game_name"), Localization.Get("long_time_no_login_notification"), "notif_7days", 3);
		// 15 Days
		NotificationController.Instance.setNotification (1296000, Localization.Get("game_name"), Localization.Get("long_time_no_login_notification"), "notif_15days", 4);
		// 30 Days
		NotificationController.Instance.setNotification (2592000, Localization.Get("game_name"), Localization.Get("long_time_no_login_notification"), "notif_30days", 5);
		// Mp Energy
		float f_mp_energy = 0;
		for(int i = 0; i < PlayerData.Instance.l_charData.Count; i++) {
			CharData c = PlayerData.Instance.l_charData[i];
            if (!c.b_locked && c.i_energyLeft < GameSettings.Instance.GetMaxCharEnergy())
            {
                // Time to full energy is the wait for the next refresh plus one refresh period for
                // each further missing point; for example a max of 5, 2 left, 300 seconds to the
                // next refresh and 600 per point give 300 + 2 * 600 = 1500 seconds. The longest
                // wait over all unlocked characters is used.
                f_mp_energy = Mathf.Max(f_mp_energy, (float)(c.d_energyRefresh - TimeController.Instance.d_currentTime)
                    + (GameSettings.Instance.GetMaxCharEnergy() - c.i_energyLeft - 1) * GameSettings.Instance.GetCharEnergyRefreshTime());
            }
		}
		if (f_mp_energy > 0) {
			// The energy and win-bonus reminders are never set sooner than 15 minutes.
			f_mp_energy = Mathf.Max (15 * 60, f_mp_energy);
			NotificationController.Instance.setNotification((int)f_mp_energy, Localization.Get("game_name"), Localization.Get("notification_energyFull"), "notif_full_energy", 6);
		}
		// Win bonus
		if (PlayerData.Instance.d_firstWin > TimeController.Instance.d_currentTime) {
			float f_win_bonus = Mathf.Max (15 * 60, (float)(PlayerData.Instance.d_firstWin - TimeController.Instance.d_currentTime));
			NotificationController.Instance.setNotification((int)f_win_bonus, Localization.Get("game_name"), Localization.Get("notification_winBonus"), "notif_win_bonus", 7);
		}
	}
	public void Achievement () {
		AddViewOnTop (UIView.Achievement);
	}
	/// <summary>
	/// Only completed achievements can be claimed. Those that need no connection are paid locally;
	/// the others need a connection, go through the server with the expected gem total, and on
	/// error show the multiplayer error popup.
	/// </summary>
	public void Ach_Claim (string _s) {
		if (AchievementController.Instance.HasCompleted (_s)) {
			if (!AchievementController.Instance.RequiresConnection (_s)) {
				Ach_Claim_Success(_s, true);
			} else {
				if (!ConnectionTester.Instance.b_hasConnection) {
					NewPopup(Localization.Get("no_internet"), NGUIText.Alignment.Center);
					return;
				}
				AddViewOnTop (UIView.Connecting);
				ClientServerController.Instance.ClaimAchievement(_s, AchievementController.Instance.GetExpectedGemsAfter(_s), delegate { 
					Ach_Claim_Success (_s, false);
				}, (code, msg) => {
					UIController_MP.Instance.Popup_Error(code, msg);
				});
			}
		}
	}
	public void Ach_Claim_Success (string _s, bool _local) {
		// The full local reward and reset are used for local claims, dry runs or logged-out
		// players; a server-confirmed claim applies only the local part.
		if (_local || ClientServerController.Instance.b_dryRun || !ClientServerController.Instance.b_isLoggedIn) {
			AchievementController.Instance.GetRewardAndReset(_s, false);
		} else
			AchievementController.Instance.GetLocalRewardOnly (_s);
		AnalyticsController.LogEvent (string.Format("rewarded_achievement_{0}", _s));
		RemoveAllViews(UIView.Connecting);
		comp_ach.ClaimedAchievement (_s);
		// Trails play only for the currencies this achievement actually grants, gems and MP coins
		// checked separately.
		if (AchievementController.Instance.GetProfile (_s).i_coin > 0) {
			DOGemTrail(comp_ach.TrailPosition(_s));
		}
		if (AchievementController.Instance.GetProfile (_s).i_mpCoin > 0) {
			DOCoinTrail(comp_ach.TrailPosition(_s));
		}
		AudioSet.playSFX ("achievement_claim");
	}
    #endregion
	#region debug and view helpers
	/// <summary>
	/// Leaves the current screens for _view alone on the stack. b_saveData writes the game in
	/// progress first; b_destroyLevel sends the board's tiles back to their pools.
	/// </summary>
	public void SwitchView (UIView _view, bool b_saveData, bool b_destroyLevel) {
		if (b_saveData)
			GameController.Instance.ForceSave ();
		if (b_destroyLevel)
			tileView.RemoveAllTiles ();
		RemoveAllViews ();
		AddViewOnTop (_view);
	}
	/// <summary>
	/// Asked when Escape closes the about view: true when Settings is to come back (it is not on
	/// top already). The Escape press is used up, so the returning Settings does not close on it.
	/// </summary>
	public bool checkSettingsCondationsBeforeEscape () {
		b_pressedBack = false;
		return currentViewEnum != UIView.Settings;
	}
	/// <summary>
	/// IMGUI panel of GUIDebugTools: each achievement with its count and requirement.
	/// </summary>
	public void AchivementDebug (GUILayoutOption[] op) {
		GUILayout.BeginVertical (op);
		// Lists achievements in AchievementController.l_order, each with its current count over
		// its requirement.
		for (int i = 0; i < AchievementController.l_order.Length; i++) {
			string _s = AchievementController.l_order[i];
			GUILayout.Label (_s + ": " + AchievementController.Instance.GetCurrent (_s) + "/" + AchievementController.Instance.GetProfile (_s).i_req);
		}
		GUILayout.EndVertical ();
	}
	#endregion
}
