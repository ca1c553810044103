/*
 * Drives the multiplayer menu flow on top of the shared UIController view stack. It checks
 * connectivity and app version, logs in, and walks the player through the character, skin, lobby,
 * in-game and result screens, routing purchases, rewarded ads and server calls along the way.
 * Selection state (character, skin, match type) and the last ResultData live in public fields that
 * later steps read, so the screens build on each other: the match type set in Main_Next decides
 * how Skin_ToLobby, Surv_Start, Surv_Finish and the exits behave. Server calls go through
 * ClientServerController with a success callback and usually Popup_Error for failures, while a
 * Connecting or Logging_In overlay covers the screen in between. When ClientServerController
 * reports a dry run, success handlers apply the change to PlayerData themselves and save it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using UnityEngine.Purchasing;

using Facebook.Unity;

public class UIController_MP : MonoBehaviour {

    ////////////////////////////////////
	// init references
	ClientServerController m_cs = ClientServerController.Instance;
    ////////////////////////////////////

	public static UIController_MP Instance {
		get;
		private set;
	}

    /// <summary>
    /// Reads UIController.Instance on every access instead of caching it, so it always follows
    /// whichever main controller is current.
    /// </summary>
    public UIController uiMain {
        get { return UIController.Instance; }
    }

	////////////////////////////////////
	// components
	// components
    public MPComponent_Top comp_top;
    /// <summary>
    /// Screen components assigned in the inspector or by the Find ref context menu; each one is
    /// initialised here just before its view is pushed.
    /// </summary>
    public MPComponent_Main comp_main;
    public MPComponent_Char comp_char;
    public MPComponent_Skin comp_skin;
    public MPComponent_Join comp_join;
    public MPComponent_Lobby comp_lobby;
    public MPComponent_Surv comp_surv;
    public MPComponent_Result comp_result;
    public MPComponent_Result_Place comp_result_place;
    public MPComponent_Result_Lvl comp_result_lvl;
    public MPComponent_Result_Char comp_result_char;
    public WebviewComponent comp_web;

	////////////////////////////////////
	// variables
	public string s_lastSelectedChar = string.Empty;
	/// <summary>
	/// Together with s_lastSelectedChar, this holds the current selection. It is written to
	/// PlayerPrefs on changes, but entering the mode reloads both from PlayerData. It falls back to
	/// the character's default skin whenever the character or the skin is locked.
	/// </summary>
	public string s_lastSelectedCharSkin = string.Empty;
	/// <summary>
	/// Match type chosen in Main_Next; Skin_ToLobby, Surv_Start, Surv_Forfeit, Surv_Finish and
	/// Surv_Finish_All branch on it.
	/// </summary>
	public MPType lastSelectedMPType = MPType.Public;
	/// <summary>
	/// Result of the player's last match, taken in Surv_Finish_Coroutine, refreshed by
	/// Surv_Finish_All for non-public matches, and handed to each result screen.
	/// </summary>
	public ResultData lastResultData = new ResultData();
    /// <summary>
    /// Set by Game_Reconnect and cleared by each reconnect outcome; while it is true, Update
    /// advances f_reconnecting.
    /// </summary>
    public bool b_reconnecting = false;
    /// <summary>
    /// Seconds since the current reconnect attempt began; once it reaches 8, Update treats the
    /// attempt as failed.
    /// </summary>
    public float f_reconnecting = 0f;

    ////////////////////////////////////
    // functions

    public void Main_Init() {
        // check wifi
        if (!ConnectionTester.Instance.b_hasConnection) {
            // Without a connection the method stops before touching the view stack, so the current
            // screen stays as it is.
            AnalyticsController.LogEvent("game_mp_mode_no_internet");

            uiMain.NewPopup(Localization.Get("no_internet"), NGUIText.Alignment.Center);

            return;
        }

        // check up to date
        if (!GameUtils.CheckVersion(PlatformSettings.currentPlatform.version, 
                             GameSettings.Instance.s_mp_min_ver_Android, GameSettings.Instance.s_mp_min_ver_iOS)) {
			// The running platform version is compared with per-platform minimums from
			// GameSettings; the cancel action is null, so declining leaves the player where they
			// were.
			AnalyticsController.LogEvent("game_mp_mode_ask_update");

			uiMain.NewPopup(Localization.Get("require_update"), Localization.Get("OK"), Localization.Get("cancel"),
                new System.Action(() => {
                    Singleton<AppstoreHandler>.Instance.openAppInStore(PlatformSettings.currentPlatform.platformID);
            }), null);

            return;
        }

		AnalyticsController.LogEvent("game_mp_mode");

        // From here the stack is rebuilt from Start, discarding any views above it before the
        // multiplayer main screen goes on top.
        uiMain.RemoveAllViews();
        uiMain.AddViewOnTop(UIView.Start, false, false);

        // check login first
        if (!m_cs.b_isLoggedIn) {
            // Logging_In stays over Start until _Main_Init_Success or Popup_Error removes it.
            uiMain.AddViewOnTop(UIView.Logging_In, true, false);

            m_cs.Login(_Main_Init_Success, Popup_Error);
        }
        else {
            _Main_Init_LoggedIn();
        }
    }

    /// <summary>
    /// Login success handler: drops the overlay, loads the saved character and skin from PlayerData
    /// and shows the main screen. Simultaneous tweening lets the overlay's exit and the main view's
    /// entry animate together.
    /// </summary>
    void _Main_Init_Success() {
        uiMain.RemoveAllViews(UIView.Logging_In);

        s_lastSelectedChar = PlayerData.Instance.s_cID;
        s_lastSelectedCharSkin = PlayerData.Instance.s_csID;

        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        comp_main.Init(true);
        uiMain.AddViewOnTop(UIView.MP_Main, true);
    }

    /// <summary>
    /// Public entry into the same logged-in path, for callers that finish loading elsewhere.
    /// </summary>
    public void Main_Init_FinishedLoading() {
        _Main_Init_LoggedIn();
    }
    /// <summary>
    /// Already logged in: the same selection reload and main-screen push as after login, with no
    /// overlay to remove.
    /// </summary>
    void _Main_Init_LoggedIn() {
        s_lastSelectedChar = PlayerData.Instance.s_cID;
        s_lastSelectedCharSkin = PlayerData.Instance.s_csID;

        comp_main.Init(true);
        uiMain.AddViewOnTop(UIView.MP_Main, true);
    }

    /// <summary>
    /// Invalid names are rejected, with a popup only when _popup is true. A valid name is saved
    /// locally first and then sent to the server with no callbacks, so the local change stands
    /// whatever the server replies.
    /// </summary>
    public void Main_ChangeName(string _s, bool _popup) {
        if (!Ixnonia.Utils.NameValidation(_s, 24)) {
            if (_popup) {
                uiMain.NewPopup(Localization.Get("invalid_name"), NGUIText.Alignment.Center);
            }
            return;
        }

        AnalyticsController.LogEvent("mp_clicked_change_name");

        PlayerData.Instance.s_name = _s;
        PlayerData.SaveAndWrite();

        m_cs.SetName(_s, null, null);
    }
    /// <summary>
    /// An empty or locked selection becomes wolverine with its default skin, and both are
    /// persisted. For example, a saved character that is still locked turns into wolverine before
    /// the character screen opens.
    /// </summary>
    public void Main_Next(MPType _type) {
        if (string.IsNullOrEmpty(s_lastSelectedChar) || GameUtils.IsCharLocked(s_lastSelectedChar)) {
            s_lastSelectedChar = Chars.wolverine;
            PlayerPrefs.SetString("s_lastSelectedChar", Chars.wolverine);
            s_lastSelectedCharSkin = GameUtils.DefaultSkin(s_lastSelectedChar);
            PlayerPrefs.SetString("s_lastSelectedCharSkin", GameUtils.DefaultSkin(s_lastSelectedChar));
        }

        lastSelectedMPType = _type;

        // force wolverine if first time
        if (!PlayerPrefs.HasKey("tut_mp_char_done")) {
            // Until the tutorial key exists, wolverine is shown whatever the selection. This
            // override is not written to PlayerPrefs, and the skin is left unchanged.
            s_lastSelectedChar = Chars.wolverine;
        }


        // The character screen is initialised with the final choice before its view is pushed, so
        // it opens on that character.
        comp_char.Init(s_lastSelectedChar);

        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        uiMain.AddViewOnTop(UIView.MP_Char, true);
    }

    /// <summary>
    /// Accepts any ID without a lock check. The skin is not touched here; Char_SkinSelect corrects
    /// it if it no longer fits.
    /// </summary>
    public void Char_SelectChar(string _cID) {
        s_lastSelectedChar = _cID;
        PlayerPrefs.SetString("s_lastSelectedChar", s_lastSelectedChar);
    }

    /// <summary>
    /// Rejects locked or max-level characters and prices the next level from the current one. It
    /// then takes either the store purchase path or the server currency path, and both end in
    /// comp_char.CharLvledUp once the server confirms.
    /// </summary>
    public void Char_LvlUp(string _cID) {
        if (GameUtils.IsCharLocked(_cID)) {
            Debug.LogError("Char Locked");
            return;
        }
        CharData d = PlayerData.Instance.GetCharData(_cID);

        if (d.i_lvl >= GameSettings.Instance.GetCharMaxLvl(d.ID)) {
            Debug.LogError("Char max level");
            return;
        }

        // check is affordable
        PriceData p = PriceController.Instance.GetCharLvlUpPrice(_cID, d.i_lvl);

        // An unaffordable price shows the shortfall popup and stops before any overlay is added.
        if (!GameUtils.IsAffordable(p)) {
            uiMain.NewNotEnoughCurrencyPopup(p);
                return;
        }

        // Whichever callback ends the store purchase removes the Connecting overlay. The first
        // claims the receipt on the server, the second shows purchase_failed, and the third only
        // removes the overlay.
        if (p.type == PriceType.IAP) {
            // use storekit
            uiMain.AddViewOnTop(UIView.Connecting);

			GameUtils.MakePurchase(p, (Product __x, string __r) => {
                _Char_LvlUp_Success_IAP(_cID, __x, __r);
			}, ()=>{
                uiMain.RemoveAllViews(UIView.Connecting);
                uiMain.NewPopup(Localization.Get("purchase_failed"), NGUIText.Alignment.Center);
            }, ()=>{
                uiMain.RemoveAllViews(UIView.Connecting);
            });
        }
        else {
            uiMain.AddViewOnTop(UIView.Connecting);

            // Currency path: the server applies the level-up, and errors go to Popup_Error, which
            // also removes the overlay.
            m_cs.UnlockCharLv(_cID, () => { _Char_LvlUp_Success(p, _cID); }, Popup_Error);
        }
    }


    /// <summary>
    /// Sends the store product and receipt string to the server through ClaimIAP. Only after the
    /// claim succeeds are the analytics event logged and the character screen told.
    /// </summary>
    void _Char_LvlUp_Success_IAP(string _cID, Product _p, string _r) {
        ClientServerController.Instance.ClaimIAP(_p, _r,
            () => {
                AnalyticsController.LogEvent(string.Format("mp_char_level_{0}_{1}", _cID, PlayerData.Instance.GetCharData(_cID).i_lvl));

                uiMain.RemoveAllViews(UIView.Connecting);

                comp_char.CharLvledUp();

            }, Popup_Error);
    }



    /// <summary>
    /// In dry run the level is raised and saved locally first, so the event reads the new level:
    /// going from 3 to 4 logs mp_char_level_&lt;id&gt;_4. MakePurchase is then called with the
    /// price alone, before the overlay is removed.
    /// </summary>
    void _Char_LvlUp_Success(PriceData _price, string _cID) {
        if (m_cs.b_dryRun) {
            PlayerData.Instance.LvlUpChar(_cID);
            PlayerData.SaveAndWrite();
        }

        GameUtils.MakePurchase(_price);

        AnalyticsController.LogEvent(string.Format("mp_char_level_{0}_{1}", _cID, PlayerData.Instance.GetCharData(_cID).i_lvl));

        uiMain.RemoveAllViews(UIView.Connecting);

        comp_char.CharLvledUp();
    }

    /// <summary>
    /// Needs a connection. On iPhone the video opens through the native handler; elsewhere it opens
    /// in the webview component, whose view is pushed on top.
    /// </summary>
    public void Char_SkillPreview(string _ytID) {
        if (!ConnectionTester.Instance.b_hasConnection) {
            uiMain.NewPopup(Localization.Get("no_internet"), NGUIText.Alignment.Center);
            return;
        }

		// use native
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Singleton<NativeWebViewHandler>.Instance.openVideo(_ytID);
		}
		// use webview addon
		else {
			comp_web.InitVideo(_ytID);

            uiMain.AddViewOnTop(UIView.Webview);
		}
    }
    /// <summary>
    /// Closes the webview view opened by Char_SkillPreview.
    /// </summary>
    public void Char_SkillPreview_Close() {
        uiMain.RemoveAllViews(UIView.Webview);
    }

    /// <summary>
    /// Refuses characters locked by game ID for this game and characters already owned. Otherwise
    /// it follows Char_LvlUp with an unlock price and a store or currency path, ending in
    /// comp_char.CharUnlocked.
    /// </summary>
    public void Char_Unlock(string _cID) {
        if (GameSettings.Instance.IsCharLockedByGameID(_cID, GameUtils.GameID()) || !GameUtils.IsCharLocked(_cID)) {
            Debug.LogError("Char unlocked or unavailable");
            return;
        }

        PriceData p = PriceController.Instance.GetCharUnlockPrice(_cID);

        if (!GameUtils.IsAffordable(p)) {
            uiMain.NewNotEnoughCurrencyPopup(p);
            return;
        }

        if (p.type == PriceType.IAP) {
            AnalyticsController.LogEvent(string.Format("_IAP_char_{0}_clicked", _cID));

            // use storekit
            uiMain.AddViewOnTop(UIView.Connecting);

			GameUtils.MakePurchase(p, (Product __x, string __r) => {
                _Char_Unlock_Success_IAP(_cID, __x, __r);
			}, () => {
                uiMain.RemoveAllViews(UIView.Connecting);
                uiMain.NewPopup(Localization.Get("purchase_failed"), NGUIText.Alignment.Center);
            }, () => {
                uiMain.RemoveAllViews(UIView.Connecting);
            });
        }
        else {
            uiMain.AddViewOnTop(UIView.Connecting);

            m_cs.BuyChar(_cID, () => { _Char_Unlock_Success(p, _cID); }, Popup_Error);
        }
    }
    /// <summary>
    /// After the receipt is claimed, the new character becomes the selection and is persisted
    /// before the character screen is notified.
    /// </summary>
    void _Char_Unlock_Success_IAP(string _cID, Product _p, string _r) {
        ClientServerController.Instance.ClaimIAP(_p, _r,
            () => {
                uiMain.RemoveAllViews(UIView.Connecting);

                s_lastSelectedChar = _cID;
                PlayerPrefs.SetString("s_lastSelectedChar", _cID);

                comp_char.CharUnlocked();

                AnalyticsController.LogEvent(string.Format("_IAP_char_{0}", _cID));
                AnalyticsController.LogEvent("mp_iap_char_by_self");
            }, Popup_Error);
    }

	/// <summary>
	/// Currency unlock confirmed: the overlay goes first, then a dry run unlocks and saves locally.
	/// MakePurchase runs with the price alone, and the character is selected and persisted.
	/// </summary>
	void _Char_Unlock_Success(PriceData _price, string _cID) {
        uiMain.RemoveAllViews(UIView.Connecting);

        if (m_cs.b_dryRun) {
            PlayerData.Instance.UnlockChar(_cID);
            PlayerData.SaveAndWrite();
        }

        GameUtils.MakePurchase(_price);

        s_lastSelectedChar = _cID;
        PlayerPrefs.SetString("s_lastSelectedChar", _cID);

        AnalyticsController.LogEvent(string.Format("mp_buy_char_{0}", _cID));
        comp_char.CharUnlocked();
    }

    /// <summary>
    /// Refills only when energy is below the maximum and a rewarded ad can be shown; the server
    /// refill starts from the ad's callback.
    /// </summary>
    public void Char_RefillEnergy(string _cID) {
        if (PlayerData.Instance.GetCharData(_cID).i_energyLeft >= GameSettings.Instance.GetMaxCharEnergy()) {
            Debug.LogError("Already full energy");
            return;
        }

        if (!AdsController.Instance.CanShowIncentivizedAd()) {
            Debug.LogError("Ads not available");
            return;
        }

        AdsController.Instance.ShowIncentivizedAd(() => { _Char_RefillEnergy_Success(_cID); });
    }
    /// <summary>
    /// Connecting is added only after the ad has finished, so it never covers the ad itself.
    /// </summary>
    void _Char_RefillEnergy_Success(string _cID) {
        uiMain.AddViewOnTop(UIView.Connecting);

        AnalyticsController.LogEvent("_ads_refill_energy");
        AnalyticsController.LogEvent("mp_refill_char_page");

        m_cs.RefillEnergy(_cID, () => { _Char_RefillEnergy_Success_Success(_cID); }, Popup_Error);
    }

    /// <summary>
    /// In dry run the energy is filled and saved locally before the character screen refreshes.
    /// </summary>
    void _Char_RefillEnergy_Success_Success(string _cID) {
        if (m_cs.b_dryRun) {
            PlayerData.Instance.FullyRefillCharEnergy(_cID);
            PlayerData.SaveAndWrite();
        }

        uiMain.RemoveAllViews(UIView.Connecting);

        comp_char.CharRefilledEnergyByAd();
    }

    /// <summary>
    /// Opens the store page of the game that the character belongs to.
    /// </summary>
    public void Char_GoToAppStore(string _cID) {
        Application.OpenURL(ResourceController.Instance.GetGameStoreURL(GameSettings.Instance.GetGameIDOfChar(_cID)));
    }

    /// <summary>
    /// Corrects the skin before the skin screen opens. If the character is locked, or the stored
    /// skin is locked for it, the default skin is selected and persisted. For example, a skin left
    /// over from another character falls back to this character's default.
    /// </summary>
    public void Char_SkinSelect() {
        if (GameUtils.IsCharLocked(s_lastSelectedChar) || PlayerData.Instance.IsCharSkinLocked(s_lastSelectedChar, s_lastSelectedCharSkin)) {
            s_lastSelectedCharSkin = GameUtils.DefaultSkin(s_lastSelectedChar);
            PlayerPrefs.SetString("s_lastSelectedCharSkin", GameUtils.DefaultSkin(s_lastSelectedChar));
        }

        comp_skin.Init(lastSelectedMPType, s_lastSelectedChar, s_lastSelectedCharSkin);

        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        uiMain.AddViewOnTop(UIView.MP_Skin, true);
    }

    /// <summary>
    /// Only unlocked skins become the selection; a locked skin is ignored and the previous one
    /// stays.
    /// </summary>
    public void Skin_SelectSkin(string _sID) {
        if (!PlayerData.Instance.IsCharSkinLocked(s_lastSelectedChar, _sID)) {
            s_lastSelectedCharSkin = _sID;
            PlayerPrefs.SetString("s_lastSelectedCharSkin", _sID);
        }
    }
    /// <summary>
    /// Buys a skin for s_lastSelectedChar and stops if the skin is already owned or the character
    /// is locked. _popup only decides which analytics event the store path logs.
    /// </summary>
    public void Skin_Buy(string _sID, bool _popup = false) {
        if (!PlayerData.Instance.IsCharSkinLocked(s_lastSelectedChar, _sID)) {
            Debug.LogError("Already unlocked skin");
            return;
        }

        if (PlayerData.Instance.IsCharLocked(s_lastSelectedChar)) {
            return;
        }

        // check is affordable
        PriceData p = PriceController.Instance.GetCharSkinPrice(s_lastSelectedChar, _sID);

        if (!GameUtils.IsAffordable(p)) {
            uiMain.NewNotEnoughCurrencyPopup(p);
            return;
        }


        if (p.type == PriceType.IAP) {
            // use storekit
            uiMain.AddViewOnTop(UIView.Connecting);

			GameUtils.MakePurchase(p, (Product __x, string __r) => {
                _Skin_Buy_Success_IAP(_sID, __x, __r, _popup);
			}, () => {
				uiMain.RemoveAllViews(UIView.Connecting);
				uiMain.NewPopup(Localization.Get("purchase_failed"), NGUIText.Alignment.Center);
            }, () => {
                uiMain.RemoveAllViews(UIView.Connecting);
            });
        }
        else {
            uiMain.AddViewOnTop(UIView.Connecting);

            m_cs.BuySkin(_sID, () => { _Skin_Buy_Success(p, _sID); }, Popup_Error);
        }
    }

    /// <summary>
    /// After the claim, logs the purchase by origin (popup or self), then selects and persists the
    /// skin and tells the skin screen.
    /// </summary>
    void _Skin_Buy_Success_IAP(string _sID, Product _p, string _r, bool _popup) {
        ClientServerController.Instance.ClaimIAP(_p, _r,
            () => {
                AnalyticsController.LogEvent(string.Format("mp_buy_skin_{0}", _sID));

                if (_popup) {
                    AnalyticsController.LogEvent("mp_buy_skin_popup");
                }
                else {
                    AnalyticsController.LogEvent("mp_buy_skin_by_self");
                }

                uiMain.RemoveAllViews(UIView.Connecting);

                s_lastSelectedCharSkin = _sID;
                PlayerPrefs.SetString("s_lastSelectedCharSkin", _sID);

                comp_skin.UnlockedSkin(s_lastSelectedChar, _sID);

            }, Popup_Error);
    }

	/// <summary>
	/// Same steps as the currency character unlock, applied to a skin of s_lastSelectedChar.
	/// </summary>
	void _Skin_Buy_Success(PriceData _price, string _sID) {
        uiMain.RemoveAllViews(UIView.Connecting);

        if (m_cs.b_dryRun) {
            PlayerData.Instance.UnlockCharSkin(s_lastSelectedChar, _sID);
            PlayerData.SaveAndWrite();
        }

		GameUtils.MakePurchase(_price);

		s_lastSelectedCharSkin = _sID;
		PlayerPrefs.SetString("s_lastSelectedCharSkin", _sID);

		comp_skin.UnlockedSkin(s_lastSelectedChar, _sID);
	}

    /// <summary>
    /// Ad-based skin unlock, for AD prices only. When the stored ad count already meets the
    /// required count, the ad is skipped and the server step runs directly; for example, 3 required
    /// and 3 counted goes straight to _Skin_AD_Success.
    /// </summary>
    public void Skin_AD(string _sID, bool _popup = false) {
        if (!PlayerData.Instance.IsCharSkinLocked(s_lastSelectedChar, _sID)) {
            Debug.LogError("Already unlocked skin");
            return;
        }

        // check affordable
        PriceData p = PriceController.Instance.GetCharSkinPrice(s_lastSelectedChar, _sID);

        if (p.type != PriceType.AD) {
            Debug.LogError("Skin is not unlocked by ads");
            return;
        }

        if (PlayerData.Instance.GetCurrentAdCount(p.s_adKey) >= p.i_adCount) {
            Debug.LogWarning("Skin already unlocked by ad");

            _Skin_AD_Success(p.i_adCount, p.s_adKey, _sID, _popup);
            return;
        }

        // show ad
        if (!AdsController.Instance.CanShowIncentivizedAd()) {
            Debug.LogError("Ads not available");
            return;
        }

        AdsController.Instance.ShowIncentivizedAd(() => { _Skin_AD_Success(p.i_adCount, p.s_adKey, _sID, _popup); });
    }

    /// <summary>
    /// Reports the ad watch for this skin to the server; _total and _aID are carried through so the
    /// next step can compare progress.
    /// </summary>
    void _Skin_AD_Success(int _total, string _aID, string _sID, bool _popup) {
		AnalyticsController.LogEvent("_ads_get_skin");

        if (_popup) {
            AnalyticsController.LogEvent("mp_watch_ads_skin_popup");
        }
        else {
            AnalyticsController.LogEvent("mp_watch_ads_skin_self");
        }

        uiMain.AddViewOnTop(UIView.Connecting);

        m_cs.WatchAdFor(_sID, () => { _Skin_AD_Success_Success(_total, _aID, _sID); }, Popup_Error);
    }

    /// <summary>
    /// Dry run adds one ad locally, clamped to 0.._total, so 3 required with 2 counted becomes 3
    /// and unlocks the skin. The skin is selected when the count reaches _total or the skin is no
    /// longer locked; otherwise the screen only shows progress. The single save at the end covers
    /// both dry-run writes.
    /// </summary>
    void _Skin_AD_Success_Success(int _total, string _aID, string _sID) {
        if (m_cs.b_dryRun) {
            PlayerData.Instance.UpdateAdCount(_aID, Mathf.Clamp(PlayerData.Instance.GetCurrentAdCount(_aID) + 1, 0, _total));
        }

        if (PlayerData.Instance.GetCurrentAdCount(_aID) >= _total || !PlayerData.Instance.IsCharSkinLocked(s_lastSelectedChar, _sID)) {
            if (m_cs.b_dryRun) {
                PlayerData.Instance.UnlockCharSkin(s_lastSelectedChar, _sID);
            }

            s_lastSelectedCharSkin = _sID;
            PlayerPrefs.SetString("s_lastSelectedCharSkin", _sID);

            comp_skin.UnlockedSkin(s_lastSelectedChar, _sID);

            AnalyticsController.LogEvent(string.Format("mp_watch_ads_skin_{0}", _sID));
        }
        else {
            comp_skin.WatchedAd();
        }

        uiMain.RemoveAllViews(UIView.Connecting);

        if (m_cs.b_dryRun) {
            PlayerData.SaveAndWrite();
        }
    }

    /// <summary>
    /// Unlocks a character from the skin screen with the same guards and store path as Char_Unlock,
    /// but notifies comp_skin instead of comp_char.
    /// </summary>
    public void Skin_UnlockChar(string _cID) {
        if (GameSettings.Instance.IsCharLockedByGameID(_cID, GameUtils.GameID()) || !GameUtils.IsCharLocked(_cID)) {
            Debug.LogError("Char unlocked or unavailable");
            return;
        }

        PriceData p = PriceController.Instance.GetCharUnlockPrice(_cID);

        if (!GameUtils.IsAffordable(p)) {
            uiMain.NewNotEnoughCurrencyPopup(p);
            return;
        }

        if (p.type == PriceType.IAP) {
            AnalyticsController.LogEvent(string.Format("_IAP_char_{0}_clicked", _cID));

            // use storekit
            uiMain.AddViewOnTop(UIView.Connecting);

			GameUtils.MakePurchase(p, (Product __x, string __r) => {
                _Skin_UnlockChar_Success_IAP(_cID, __x, __r);
			}, () => {
				uiMain.RemoveAllViews(UIView.Connecting);
    			uiMain.NewPopup(Localization.Get("purchase_failed"), NGUIText.Alignment.Center);
    		}, () => {
                uiMain.RemoveAllViews(UIView.Connecting);
            });
        }
        else {
            // In this branch GameUtils.MakePurchase is called with callbacks, and BuyChar runs
            // from its success callback; the other two callbacks show purchase_failed or just
            // remove the overlay.
            uiMain.AddViewOnTop(UIView.Connecting);

            GameUtils.MakePurchase(p, (Product __x, string __r) => {
                m_cs.BuyChar(_cID, () => {
                    _Skin_UnlockChar_Success(_cID);
                }, Popup_Error);
            }, () => {
                uiMain.RemoveAllViews(UIView.Connecting);
                uiMain.NewPopup(Localization.Get("purchase_failed"), NGUIText.Alignment.Center);
            }, () => {
                uiMain.RemoveAllViews(UIView.Connecting);
            });
        }
    }
    /// <summary>
    /// Claims the receipt, then refreshes the skin screen; the selected character is not changed
    /// here.
    /// </summary>
    void _Skin_UnlockChar_Success_IAP(string _cID, Product _p, string _r) {
        ClientServerController.Instance.ClaimIAP(_p, _r,
            () => {
                uiMain.RemoveAllViews(UIView.Connecting);

                comp_skin.UnlockedChar();

                AnalyticsController.LogEvent(string.Format("_IAP_char_{0}", _cID));
                AnalyticsController.LogEvent("mp_iap_char_popup");
            }, Popup_Error);
    }
    /// <summary>
    /// Dry run unlocks and saves locally; the selection is left as it was.
    /// </summary>
    void _Skin_UnlockChar_Success(string _cID) {
        uiMain.RemoveAllViews(UIView.Connecting);

        if (m_cs.b_dryRun) {
            PlayerData.Instance.UnlockChar(_cID);
            PlayerData.SaveAndWrite();
        }

        AnalyticsController.LogEvent(string.Format("mp_buy_char_{0}", _cID));
        comp_skin.UnlockedChar();
    }


    /// <summary>
    /// Same refill flow as Char_RefillEnergy, refreshing the skin screen when done.
    /// </summary>
    public void Skin_RefillEnergy(string _cID) {
        if (PlayerData.Instance.GetCharData(_cID).i_energyLeft >= GameSettings.Instance.GetMaxCharEnergy()) {
            Debug.LogError("Already full energy");
            return;
        }

        if (!AdsController.Instance.CanShowIncentivizedAd()) {
            Debug.LogError("Ads not available");
            return;
        }

        AdsController.Instance.ShowIncentivizedAd(() => { _Skin_RefillEnergy_Success(_cID); });
    }
    void _Skin_RefillEnergy_Success(string _cID) {
        AnalyticsController.LogEvent("_ads_refill_energy");
        AnalyticsController.LogEvent("mp_refill_skin page");

        uiMain.AddViewOnTop(UIView.Connecting);

        m_cs.RefillEnergy(_cID, () => { _Skin_RefillEnergy_Success_Success(_cID); }, Popup_Error);
    }

    /// <summary>
    /// Dry run fills and saves energy locally before comp_skin refreshes.
    /// </summary>
    void _Skin_RefillEnergy_Success_Success(string _cID) {
        if (m_cs.b_dryRun) {
            PlayerData.Instance.FullyRefillCharEnergy(_cID);
            PlayerData.SaveAndWrite();
        }

        uiMain.RemoveAllViews(UIView.Connecting);

        comp_skin.CharRefilledEnergyByAd();
    }

    /// <summary>
    /// Opens the store page for the game of the currently selected character.
    /// </summary>
    public void Skin_GoToAppStore() {
        Application.OpenURL(ResourceController.Instance.GetGameStoreURL(GameSettings.Instance.GetGameIDOfChar(s_lastSelectedChar)));
    }

    /// <summary>
    /// Gate into the lobby, taken in this order: a locked skin opens an offer popup, and public
    /// matches need energy above 0. Then Join opens the password screen, while Public or Host
    /// starts the PUN connection and shows the lobby at once, with Lobby_Fail as the failure
    /// callback.
    /// </summary>
    public void Skin_ToLobby(string _sID) {
        if (GameUtils.IsCharLocked(s_lastSelectedChar)) {
            Debug.LogError("char is locked");
            return;
        }

        if (PlayerData.Instance.IsCharSkinLocked(s_lastSelectedChar, _sID)) {
            PriceData p = PriceController.Instance.GetCharSkinPrice(s_lastSelectedChar, _sID);

            if (p.type == PriceType.AD) {
                // The popup shows how many ads remain: 3 required and 1 watched shows 2. Accepting
                // runs Skin_AD with _popup true; declining retries the lobby with the stored skin
                // selection.
                uiMain.NewSADPopup(p.i_adCount - PlayerData.Instance.GetCurrentAdCount(p.s_adKey), () => {
                    uiMain.RemoveViewOnTop();
                    Skin_AD(_sID, true);
                }, () => {
                    uiMain.RemoveViewOnTop();
                    Skin_ToLobby(s_lastSelectedCharSkin);
                });
            }
            else {
                // Other prices show the MPCoin amount, or the store's localized price string for
                // the product in s_iap.
                uiMain.NewSkinPopup(p.type == PriceType.MPCoin ? p.i_mpCoin.ToString() : IAPController.GetInstance().getStoreKitProduct(p.s_iap).metadata.localizedPriceString, () => {
                    uiMain.RemoveViewOnTop();
                    Skin_Buy(_sID, true);
                }, () => {
					uiMain.RemoveViewOnTop();
					Skin_ToLobby(s_lastSelectedCharSkin);
				});
            }

            return;
        }

        // Energy is checked only for public matches; 0 or less blocks entry with a popup.
        if (lastSelectedMPType == MPType.Public && PlayerData.Instance.GetCharData(s_lastSelectedChar).i_energyLeft <= 0) {
            uiMain.NewPopup(Localization.Get("no_energy"), NGUIText.Alignment.Center);
            return;
        }
            
        if (lastSelectedMPType == MPType.Join) {
            comp_join.Init();

            uiMain.AddViewOnTop(UIView.MP_Join);
        }
        else {
            if (lastSelectedMPType == MPType.Public) {
                PUNConnectionTester.Instance.PUN_Public(s_lastSelectedChar, s_lastSelectedCharSkin, Lobby_Fail);
            }
            else if (lastSelectedMPType == MPType.Host) {
                PUNConnectionTester.Instance.PUN_PrivateHost(s_lastSelectedChar, s_lastSelectedCharSkin, Lobby_Fail);
            }

            // The lobby gets an empty password for public and host matches.
            comp_lobby.Init(lastSelectedMPType, s_lastSelectedChar, s_lastSelectedCharSkin, string.Empty);

            uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
            uiMain.AddViewOnTop(UIView.MP_Lobby, true);
        }
    }

    /// <summary>
    /// Starts a private join with the entered password and shows the lobby immediately. Lobby_Fail
    /// or Lobby_NotFound removes the lobby if the join does not succeed.
    /// </summary>
    public void Join_Confirm(string _pw) {
        PUNConnectionTester.Instance.PUN_PrivateJoin(_pw, s_lastSelectedChar, s_lastSelectedCharSkin, Lobby_Fail, Lobby_NotFound);


        comp_lobby.Init(lastSelectedMPType, s_lastSelectedChar, s_lastSelectedCharSkin, _pw);

        uiMain.RemoveAllViews(UIView.MP_Join);
        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        uiMain.AddViewOnTop(UIView.MP_Lobby, true);
    }

    // Starts the game, do not call when cancelled
    public void Lobby_Start() {

        // Only asks PUNConnectionTester to start; the game views themselves are pushed in
        // Surv_Start.
        PUNConnectionTester.Instance.PUN_PsuedoStart();
    }

    // Does not start the game, does not call when started
    public void Lobby_Cancel() {
        // Disconnects, then clears both the lobby and the multiplayer game views so nothing of the
        // match stays on the stack.
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        uiMain.RemoveAllViews(UIView.MP_Lobby);
        uiMain.RemoveAllViews(UIView.Game_mp);
    }

    // Does not start the game, does not call when started
    public void Lobby_Fail() {
        // Disconnects and shows connection_error while the lobby is removed.
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.NewPopup(Localization.Get("connection_error"), NGUIText.Alignment.Center);

        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        uiMain.RemoveAllViews(UIView.MP_Lobby);
    }

    // Does not start the game, does not call when started
    public void Lobby_NotFound() {
        // Same as Lobby_Fail, with room_not_found as the message.
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.NewPopup(Localization.Get("room_not_found"), NGUIText.Alignment.Center);

        uiMain.viewController.SetSimultaneousTweeningForNextUpdate();
        uiMain.RemoveAllViews(UIView.MP_Lobby);
    }

    // Multiplayer Game

    // Called when game starts
    public void Surv_Start() {
        // Acts only in Survival mode. A public match registers the battle with the server, using
        // the cached room ID and the player's own character, and logs how many players are human:
        // 4 players with 1 AI logs mp_started_game_3. A host match counts players the same way,
        // and a join match logs one event.
        if (GameController.Instance.m_mode == GameMode.Survival) {
            if (lastSelectedMPType == MPType.Public) {
				m_cs.StartBattle(PUNConnection.Instance.s_cachedRoomID, GameController.Instance.gc_multiplayer.selfPlayer.s_cID);

                AnalyticsController.LogEvent("mp_started_game");

				int _num = 0;
				for (int i = 0; i < GameController.Instance.gc_multiplayer.l_players.Count; i++) {
					if (!GameController.Instance.gc_multiplayer.l_players[i].b_AI) {
						_num += 1;
					}
				}
				AnalyticsController.LogEvent("mp_started_game_" + _num);

            }
			else if (lastSelectedMPType == MPType.Host) {
				AnalyticsController.LogEvent("mp_host_game");

				int _num = 0;
				for (int i = 0; i < GameController.Instance.gc_multiplayer.l_players.Count; i++) {
					if (!GameController.Instance.gc_multiplayer.l_players[i].b_AI) {
						_num += 1;
					}
				}
				AnalyticsController.LogEvent("mp_host_game" + _num);
			}
			else {
				AnalyticsController.LogEvent("mp_join_game");
			}

            // The lobby and any earlier result screen are cleared, then the game view is reset,
            // synced from metadata and pushed.
            uiMain.RemoveAllViews(UIView.MP_Lobby);
            uiMain.RemoveAllViews(UIView.MP_Result);

            comp_surv.Reset();
            comp_surv.SyncViewsFromMeta();
            uiMain.AddViewOnTop(UIView.Game_mp, true);
        }
    }

    // Called when forfeit or disconnected by self
    public void Surv_Forfeit() {
        // Asks before quitting. A public forfeit spends energy, quits, gives up the battle on the
        // server and disconnects. It then rebuilds the stack as Start, MP_Main and MP_Char, so the
        // player lands on character select. Host and Join matches only disconnect and return to
        // Start.
        uiMain.NewPopup(Localization.Get("ask_quit_game"), Localization.Get("yes"), Localization.Get("no"), () => {
            uiMain.RemoveViewOnTop();

            if (lastSelectedMPType == MPType.Public) {
				EnergyController.Instance.UseEnergy(s_lastSelectedChar);
				GameController.Instance.Quit(true);
                m_cs.GiveUpBattle();

                PUNConnectionTester.Instance.PUN_Disconnect();

                uiMain.RemoveAllViews();
                uiMain.AddViewOnTop(UIView.Start, true);
                comp_main.Init(true);
                uiMain.AddViewOnTop(UIView.MP_Main, true);
                comp_char.Init(s_lastSelectedChar);
                uiMain.AddViewOnTop(UIView.MP_Char, true);
            }
			else if (lastSelectedMPType == MPType.Host) {
				PUNConnectionTester.Instance.PUN_Disconnect();

				uiMain.RemoveAllViews();
				uiMain.AddViewOnTop(UIView.Start, true);
            }
            else {
				PUNConnectionTester.Instance.PUN_Disconnect();

                uiMain.RemoveAllViews();
                uiMain.AddViewOnTop(UIView.Start, true);
            }
        }, null);
    }

    // Called when ded by self
    public void Surv_Finish() {
		// Runs the finish handling as a coroutine so that it can wait before computing results.
		StartCoroutine(Surv_Finish_Coroutine());
    }
    public IEnumerator Surv_Finish_Coroutine() {
        // Waits 0.3 seconds of scaled game time before the results are calculated.
        yield return new WaitForSeconds(0.3f);

        // wait for results
        GameController.Instance.gc_multiplayer.CalculateResult();

        // From here lastResultData holds this match's result for all later result screens.
        lastResultData = GameController.Instance.gc_multiplayer.resultData;

        if (lastSelectedMPType == MPType.Public) {
			// Energy is spent only when the player did not win: place 2 or beyond spends it, place
			// 1 keeps it.
			if (lastResultData.i_selfPlace > 1) {
                EnergyController.Instance.UseEnergy(s_lastSelectedChar);
            }

            // Success needs no action. A server error shows a popup whose OK returns to the
            // multiplayer main screen.
            m_cs.CompleteBattle(lastResultData.i_selfPlace, () => {
            }, (i, s) => {
                Popup_Error_Action(i, s, Game_ReturnMPMain);
            });

			AnalyticsController.LogEvent("mp_finished_game");
			AnalyticsController.LogEvent(string.Format("mp_used_char_{0}", lastResultData.s_cID));

			// A level-up during the match is logged with the new level.
			if (lastResultData.i_orgLvl < lastResultData.i_curLvl) {
				AnalyticsController.LogEvent(string.Format("mp_player_level_{0}", lastResultData.i_curLvl));
			}
        }

        // Public matches set AutoClose false on the place screen; other types wait for
        // Surv_Finish_All to turn auto close on.
        comp_result_place.Init(lastResultData.i_selfPlace, lastSelectedMPType == MPType.Public);
        if (lastSelectedMPType == MPType.Public) {
            comp_result_place.AutoClose(false);
        }

        uiMain.AddViewOnTop(UIView.MP_Result_Place);
    }

    // Called when other killed or when timeout
    public void Surv_Finish_All() {
        // For non-public matches, refreshes lastResultData and lets the place screen close by
        // itself; public matches ignore this call.
        if (lastSelectedMPType != MPType.Public) {
            lastResultData = GameController.Instance.gc_multiplayer.resultData;

            comp_result_place.AutoClose(true);
        }
    }

    /// <summary>
    /// Places are written into lastResultData before the result screen reads it, then the place
    /// screen is swapped for the result screen.
    /// </summary>
    public void ResultPlace_Next() {
        GameController.Instance.gc_multiplayer.UpdateResultDataPlaces(lastResultData);
        comp_result.Init(lastSelectedMPType, lastResultData);

        uiMain.RemoveAllViews(UIView.MP_Result_Place);
        uiMain.AddViewOnTop(UIView.MP_Result, true);
    }

    /// <summary>
    /// Pushes the level screen above the result screen, using the same data.
    /// </summary>
    public void Result_ToLvl() {
        comp_result_lvl.Init(lastResultData);

        uiMain.AddViewOnTop(UIView.MP_Result_Lvl, true);
    }

    /// <summary>
    /// Sends a restart vote through the multiplayer game controller.
    /// </summary>
    public void Result_VoteRematch() {
        GameController.Instance.gc_multiplayer.SendVoteRestart();
    }
    /// <summary>
    /// Disconnects and resets the stack to Start.
    /// </summary>
    public void Result_Home() {
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.RemoveAllViews();
        uiMain.AddViewOnTop(UIView.Start);
    }

    /// <summary>
    /// Pushes the character reward screen above the level screen.
    /// </summary>
    public void ResultLvl_ToChar() {
        comp_result_char.Init(lastResultData);

        uiMain.AddViewOnTop(UIView.MP_Result_Char, true);
    }

    /// <summary>
    /// Rewarded ad for the match reward; if no ad is available, it only logs a warning.
    /// </summary>
    public void ResultChar_WatchAds() {
        if (!AdsController.Instance.CanShowIncentivizedAd()) {
            Debug.LogWarning("Ads not available");
            return;
        }

        AdsController.Instance.ShowIncentivizedAd(_ResultChar_WatchAds_Success);
    }

	/// <summary>
	/// After the ad, asks the server to double the reward. Errors remove the overlay and offer a
	/// return to the multiplayer main screen.
	/// </summary>
	void _ResultChar_WatchAds_Success() {
		AnalyticsController.LogEvent("Level_show_video_double");

		uiMain.AddViewOnTop(UIView.Connecting);

        m_cs.DoubleReward(_ResultChar_WatchAds_Success_Success, (i, s) => {
            uiMain.RemoveAllViews(UIView.Connecting);
            Popup_Error_Action(i, s, Game_ReturnMPMain);
        });
	}

	/// <summary>
	/// Dry run applies the ad reward locally to the selected character from lastResultData and
	/// saves; the reward screen is then refreshed with the same data.
	/// </summary>
	void _ResultChar_WatchAds_Success_Success() {
		if (m_cs.b_dryRun) {
			PlayerData.Instance.FinishSurvAd(s_lastSelectedChar, lastResultData);

			PlayerData.SaveAndWrite();
		}

		uiMain.RemoveAllViews(UIView.Connecting);

		comp_result_char.WatchedAds(lastResultData);
	}

    /// <summary>
    /// Disconnects and rebuilds Start, MP_Main and MP_Char so the player can pick again and replay;
    /// the main screen gets true only for public matches.
    /// </summary>
    public void ResultChar_Replay() {
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.RemoveAllViews();

        uiMain.AddViewOnTop(UIView.Start, true);
        comp_main.Init(lastSelectedMPType == MPType.Public);
        uiMain.AddViewOnTop(UIView.MP_Main, true);
        comp_char.Init(s_lastSelectedChar);
        uiMain.AddViewOnTop(UIView.MP_Char, true);
    }
    /// <summary>
    /// Disconnects and resets the stack to Start.
    /// </summary>
    public void ResultChar_Home() {
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.RemoveAllViews();
        uiMain.AddViewOnTop(UIView.Start, true);
    }






    /// <summary>
    /// Disconnects, returns to the multiplayer main screen and shows the disconnected popup on top.
    /// </summary>
    public void Game_Disconnect() {
        PUNConnectionTester.Instance.PUN_Disconnect();
        
        uiMain.RemoveAllViews();

		uiMain.AddViewOnTop(UIView.Start, true);
		comp_main.Init(lastSelectedMPType == MPType.Public);
		uiMain.AddViewOnTop(UIView.MP_Main, true);

		uiMain.NewPopup(Localization.Get("disconnected"), NGUIText.Alignment.Center);
    }

    /// <summary>
    /// Disconnects and rebuilds Start then MP_Main. It serves as the OK action of server error
    /// popups and as the exit after failed or cancelled reconnects.
    /// </summary>
    public void Game_ReturnMPMain() {
        PUNConnectionTester.Instance.PUN_Disconnect();

		uiMain.RemoveAllViews();

		uiMain.AddViewOnTop(UIView.Start, true);
		comp_main.Init(lastSelectedMPType == MPType.Public);
		uiMain.AddViewOnTop(UIView.MP_Main, true);
    }
    /// <summary>
    /// Disconnects and leaves only Start on the stack.
    /// </summary>
    public void Game_ReturnTitle() {
        PUNConnectionTester.Instance.PUN_Disconnect();

        uiMain.RemoveAllViews();

		uiMain.AddViewOnTop(UIView.Start, true);
    }

    /// <summary>
    /// Starts the timeout, asks PUN to disconnect and rejoin room _ID with one callback per
    /// outcome, and covers Start with Logging_In while it waits. Update ends the attempt as failed
    /// after 8 seconds.
    /// </summary>
    public void Game_Reconnect(string _ID) {
        Debug.Log("Attempt Reconnect");

        b_reconnecting = true;
        f_reconnecting = 0f;

        PUNConnectionTester.Instance.PUN_DisconnectAndRejoin(_ID, Game_Reconnect_Success, Game_Reconnect_Fail, Game_Reconnect_Room_Not_Found);

        uiMain.RemoveAllViews();

        uiMain.AddViewOnTop(UIView.Start, true);
        uiMain.AddViewOnTop(UIView.Logging_In, true);
    }
    /// <summary>
    /// Stops the timeout and removes the overlay.
    /// </summary>
    public void Game_Reconnect_Success() {
        Debug.Log("Attempt Reconnect Success");

        b_reconnecting = false;

        uiMain.RemoveAllViews(UIView.Logging_In);

    }
    /// <summary>
    /// The room is gone, so the server give-up check runs before returning to the multiplayer main
    /// screen with a cant_reconnect popup.
    /// </summary>
    public void Game_Reconnect_Room_Not_Found() {
        Debug.LogWarning("Attempt Reconnect Fail, room not found");

        b_reconnecting = false;

        // give up if fail
        ClientServerController.Instance.CheckGiveUp();

        Game_ReturnMPMain();

        uiMain.NewPopup(Localization.Get("cant_reconnect"), NGUIText.Alignment.Center);
    }
    /// <summary>
    /// Offers retry or cancel. Update also reaches this after 8 seconds, which at 60 frames per
    /// second is about 480 frames.
    /// </summary>
    public void Game_Reconnect_Fail() {
        Debug.LogWarning("Attempt Reconnect Fail");

        b_reconnecting = false;

        uiMain.NewPopup(Localization.Get("cant_reconnect"), Localization.Get("reconnect"), Localization.Get("cancel"), 
            Game_Lost_Connection_Retry, Game_Lost_Connection_Cancel);
    }

    /// <summary>
    /// Logging_In goes under the popup, so the game stays covered while the player decides.
    /// </summary>
    public void Game_Lost_Connection() {
        uiMain.AddViewOnTop(UIView.Logging_In, true);

        uiMain.NewPopup(Localization.Get("disconnected"), Localization.Get("reconnect"), Localization.Get("cancel"), Game_Lost_Connection_Retry,
            Game_Lost_Connection_Cancel);
    }
    /// <summary>
    /// Back closes the popup, then a new attempt uses the room ID cached by PUNConnection.
    /// </summary>
    public void Game_Lost_Connection_Retry() {
        uiMain.Back();

        Game_Reconnect(PUNConnection.Instance.s_cachedRoomID);
    }
    /// <summary>
    /// Closes the popup, stops the timeout, runs the give-up check and returns to the multiplayer
    /// main screen.
    /// </summary>
    public void Game_Lost_Connection_Cancel() {
        uiMain.Back();

        b_reconnecting = false;

        // give up if cancel
        ClientServerController.Instance.CheckGiveUp();

        // home
        Game_ReturnMPMain();
    }


    // call connection error popup
    public void Popup_Error(int _code, string _message) {
        // Matches the (code, message) error callback passed to ClientServerController calls. Both
        // overlays are removed so no waiting screen stays under the popup, and the code and
        // message fill the server_error string's placeholders.
        uiMain.RemoveAllViews(UIView.Connecting);
        uiMain.RemoveAllViews(UIView.Logging_In);

        uiMain.NewPopup(string.Format(Localization.Get("server_error"), _code, _message), NGUIText.Alignment.Center);
    }

    // call connection error popup
    public void Popup_Error_Action(int _code, string _message, System.Action _ok = null) {
        // Like Popup_Error, but the popup takes _ok as its confirm action, so error handlers can
        // also send the player elsewhere.
        uiMain.RemoveAllViews(UIView.Connecting);
        uiMain.RemoveAllViews(UIView.Logging_In);

        uiMain.NewPopup(string.Format(Localization.Get("server_error"), _code, _message), _ok);
    }

	/////////////////////////////////////////////
	// listeners
	public void addListeners() {

	}
	public void removeListeners() {

	}

	/////////////////////////////////////////////
	// UNITY CALL BACKS
	private void Awake() {

	}
	private void OnEnable() {
		addListeners();

		// Instance is set on enable rather than in Awake, so it stays null until the first enable
		// and is not cleared on disable.
		Instance = this;
	}
	private void Start() {

	}
	private void OnDisable() {
		removeListeners();
	}
	private void Update() {
        // Reconnect timeout: frame time adds up while an attempt is pending, and at 8 seconds the
        // flag is cleared and the attempt is treated as failed.
        if (b_reconnecting) {
            f_reconnecting += Time.deltaTime;
            if (f_reconnecting >= 8f) {
                b_reconnecting = false;
                Game_Reconnect_Fail();
            }
        }

        // sleep timeout
        if (uiMain.currentViewEnum == UIView.Game_mp || uiMain.currentViewEnum == UIView.MP_Lobby || uiMain.currentViewEnum == UIView.Logging_In) {
            // The screen is kept awake during play, lobby and login, and the system setting
            // applies elsewhere; the inequality checks avoid writing the value every frame.
            if (Screen.sleepTimeout != SleepTimeout.NeverSleep) {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
        }
        else {
            if (Screen.sleepTimeout != SleepTimeout.SystemSetting) {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
        }
    }

    // find reference shortcut
    [ContextMenu("Find ref")]
    private void d_debug() {
        // Editor helper run from the Find ref context menu: fills each component field with the
        // first matching active object in the loaded scenes.
        comp_main = FindObjectOfType<MPComponent_Main>();
        comp_char = FindObjectOfType<MPComponent_Char>();
        comp_join = FindObjectOfType<MPComponent_Join>();
        comp_lobby = FindObjectOfType<MPComponent_Lobby>();
        comp_result = FindObjectOfType<MPComponent_Result>();
        comp_result_char = FindObjectOfType<MPComponent_Result_Char>();
        comp_result_lvl = FindObjectOfType<MPComponent_Result_Lvl>();
        comp_result_place = FindObjectOfType<MPComponent_Result_Place>();
        comp_skin = FindObjectOfType<MPComponent_Skin>();
        comp_surv = FindObjectOfType<MPComponent_Surv>();
        comp_web = FindObjectOfType<WebviewComponent>();
        comp_top = FindObjectOfType<MPComponent_Top>();
    }
}
