/*
 * Runs the settings screen. OnBeginShow wires toggles for music, sound, notifications, social
 * sign-in and graphics quality, plus a sensitivity slider, language, restore and remove-ads
 * buttons, and a five-press reset. Callbacks save PlayerData where needed and call UpdateState to
 * redraw controls from current settings. Each wired button is appended to l_btns with a vertical
 * KeyboardMatrix, and the sprites are collected at the end, giving parallel lists that LateUpdate
 * uses for arrow-key focus, highlighting and Enter. Purchase events reach _onPurchaseSuccess,
 * which switches the remove-ads row to its bought state.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

public class SettingsComponent : GenericMenuViewComponent
{
    public GenericMenuViewBtn btn_bgm;
    public GenericMenuViewBtn btn_sfx;
    public GenericMenuViewBtn btn_notif;
    public GameObject go_gpgs;
    public GenericMenuViewBtn btn_gpgs;

    [Space(20)]
    public UISprite spr_bgm;
    public UISprite spr_sfx;
    public UISprite spr_notif;
    public UISprite spr_gpgs;
    public UISlider sld_sen;

    [Space(20)]
    public GenericMenuViewBtn btn_quality;
    public UILabel lbl_quality;

    [Space(20)]
    public GenericMenuViewBtn btn_lang;
    public UILabel lbl_lang;

    [Space(20)]
    public UILabel lbl_ver;
    [Space(20)]
    public GenericMenuViewBtn btn_close;

    [Space(20)]
    public GameObject go_restore;
    public GenericMenuViewBtn btn_restore;

    [Space(20)]
    public GameObject go_removeads;
    public GenericMenuViewBtn btn_removeads;
    public UILabel lbl_removeads;
    public GameObject go_removeads_bought;

    [Space(20)]
    public GenericMenuViewBtn btn_reset;

    /// <summary>
    /// Holds the frame number of the last quality toggle, so a repeat call within that frame is
    /// ignored.
    /// </summary>
    public int frame_quality;

    /// <summary>
    /// Counts presses on the reset button since this view was last shown.
    /// </summary>
    private int i_reset_count;

    private int i_current = -1;

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        l_btns.Clear();
        l_sprs.Clear();
        i_current = -1;

        // Close uses the same UIController.Back as the hardware back handling in LateUpdate.
        btn_close.SetCallback(UIController.Instance.Back);

        btn_bgm.SetCallback(() => {

            AudioController.ToggleMusic();
            PlayerData.SaveAndWrite();

            UpdateState();
        });

        // Append order sets the focus order: bgm, sfx, notif, gpgs, lang, quality, restore, remove
        // ads (only if not bought), then close.
        l_btns.Add(btn_bgm);
        l_mats.Add(KeyboardMatrix.Vertical());


        btn_sfx.SetCallback(() => {

            AudioController.ToggleSFX();

            UpdateState();
        });

        l_btns.Add(btn_sfx);
        l_mats.Add(KeyboardMatrix.Vertical());


        btn_notif.SetCallback(() => {

            PlayerData.Instance.b_notif = !PlayerData.Instance.b_notif;
            PlayerData.SaveAndWrite();

            UpdateState();

            // Notifications are registered again only when switching on.
            if (PlayerData.Instance.b_notif)
                NotificationController.Instance.registerNotification();
        });

        l_btns.Add(btn_notif);
        l_mats.Add(KeyboardMatrix.Vertical());


        sld_sen.onChange = Utils.GetCallback(()=>{
            // The slider's 0 to 1 range maps inversely onto sensitivity 0.5 to 0.1. For example,
            // 0.25 gives 0.4, and UpdateState applies the inverse.
            float value = Mathf.Lerp(0.5f, 0.1f, sld_sen.value);
            PlayerData.Instance.f_sen = value;
            PlayerData.SaveAndWrite();

            UpdateState();
        });


        go_gpgs.gameObject.SetActive(true);

        btn_gpgs.SetCallback(() => {

            if (SocialController.Instance.b_authenicated)
            {
                SocialController.Instance.SignOut();
                UpdateState();
            }
            else
            {
                // Sign-in completes asynchronously, so this callback redraws once the result is
                // known, while the UpdateState below redraws immediately.
                SocialController.Instance.SignIn((__b) => {
                    UpdateState();
                });
            }

            UpdateState();
        });

        l_btns.Add(btn_gpgs);
        l_mats.Add(KeyboardMatrix.Vertical());


        btn_lang.SetCallback(() => {
            UIController.Instance.AddViewOnTop(UIView.Settings_Language, true, false);
        });

        lbl_lang.text = Utils.LangToLabel(Localization.language);

        l_btns.Add(btn_lang);
        l_mats.Add(KeyboardMatrix.Vertical());


        btn_quality.SetCallback(()=>{

            // A second call within the same frame is ignored, such as one from both Enter checks
            // in LateUpdate, which would otherwise flip quality back.
            if (frame_quality == Time.frameCount)
                return;

            frame_quality = Time.frameCount;

            AudioSet.playGenericSFX();

            PlayerData.Instance.b_quality = !PlayerData.Instance.b_quality;
            PlayerData.SaveAndWrite();

            UpdateState();
        });

        l_btns.Add(btn_quality);
        l_mats.Add(KeyboardMatrix.Vertical());


        UpdateState();

        // text
        lbl_ver.text = "v" + PlatformSettings.currentPlatform.version;

        // Restore is shown only once IAP is initialized, and LateUpdate rechecks this every frame.
        go_restore.SetActive(IAPController.GetInstance().b_inited);
        btn_restore.SetCallback(UIController.Instance.Settings_Restore);
        l_btns.Add(btn_restore);
        l_mats.Add(KeyboardMatrix.Vertical());

        // When remove ads is not bought, this also appends its button to the navigation lists,
        // placing it between restore and close.
        refreshRemoveAdsState(PlayerData.Instance.b_remove_ads);


        i_reset_count = 0;
        // Reset is not added to l_btns, so it never gets keyboard focus.
        btn_reset.SetCallback(Reset);

        // layer0
        l_btns.Add(btn_close);
        l_mats.Add(KeyboardMatrix.Vertical());

        // Sprites are collected last so that index i matches l_btns[i].
        for (int i = 0; i < l_btns.Count; i++)
        {
            l_sprs.Add(l_btns[i].GetComponentInChildren<UISprite>());
        }
    }

    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<UISprite> l_sprs = new List<UISprite>();


    #region add removeList
    public override void addListeners()
    {
        Debug.Log("@dev -SC -addListeners");
        IAPController.OnPurchaseSuccess += _onPurchaseSuccess;
    }

    public override void removeListeners()
    {
        Debug.Log("@dev -SC -removeListeners");
        IAPController.OnPurchaseSuccess -= _onPurchaseSuccess;
    }

    /// <summary>
    /// When remove_ads is true, the buy button is hidden and the bought marker shown. Only the
    /// not-bought path adds the button to navigation and fills the price label, and if the store
    /// product is missing the label keeps its existing text.
    /// </summary>
    private void refreshRemoveAdsState(bool remove_ads)
    {
        go_removeads.SetActive(IAPController.GetInstance().b_inited);
        btn_removeads.gameObject.SetActive(!remove_ads);
        go_removeads_bought.SetActive(remove_ads);

        if (!remove_ads)
        {
            btn_removeads.SetCallback(UIController.Instance.Settings_RemoveAds);
            l_btns.Add(btn_removeads);
            l_mats.Add(KeyboardMatrix.Vertical());

            InAppPurchaseInfo inAppPurchaseInfo = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID("remove_ads");
            UnityEngine.Purchasing.Product storeKitProduct = IAPController.GetInstance().getStoreKitProductByID(inAppPurchaseInfo.ID);
            if (storeKitProduct != null)
            {
                lbl_removeads.text = storeKitProduct.metadata.localizedPriceString;
            }
        }
    }

    /// <summary>
    /// Only the "remove_ads" product ID is handled, and both new purchases and restores refresh the
    /// row.
    /// </summary>
    private void _onPurchaseSuccess(InAppPurchaseInfo _info, bool _restore)
    {
        if (_info.ID.Equals("remove_ads"))
        {
            Debug.Log("@dev -SC -_onPurchaseSuccess _info.ID: " + _info.ID);

            refreshRemoveAdsState(true);
        }
    }


    #endregion


    /// <summary>
    /// Needs five calls. The counter resets after firing and on each show, and the fifth press
    /// wipes gallery and progress, disconnects, and replaces all views with the Start view.
    /// </summary>
    private void Reset()
    {
        i_reset_count++;
        if (i_reset_count >= 5)
        {

            i_reset_count = 0;

            PlayerDataController.Instance.ResetGallery();
            GameController.Instance.gc_save.ResetProgress();

            PUNConnectionTester.Instance.PUN_Disconnect();
            UIController.Instance.RemoveAllViews();
            UIController.Instance.AddViewOnTop(UIView.Start, true, false);
        }
    }

    private void LateUpdate()
    {
        if (!isShowing)
            return;

        if (UIController.Instance == null)
            return;


        if (UIController.Instance.LateUpdate_BackBtn(UIView.Settings))
        {
            UIController.Instance.Back();
        }

        // Rechecked each frame because IAP may finish initializing while the view is open.
        go_restore.SetActive(IAPController.GetInstance().b_inited);

        for (int i = 0; i < l_sprs.Count; i++)
            l_sprs[i].gammaCorrection = (i_current == i) ? 1.05f : 1f;

        // Enter is checked here with the focus from before navigation, and again after navigation.
        // A button may therefore run twice in one frame, which the quality toggle guards against.
        if (UIController.Instance.LateUpdate_EnterBtn(UIView.Settings))
        {
            if (i_current >= 0)
                l_btns[i_current].a_callback();
        }

        // key
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        if (i_current == -1)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
            }

            if (i_current >= 0)
            {
                if (UIController.Instance.LateUpdate_EnterBtn(UIView.Settings))
                {
                    l_btns[i_current].a_callback();
                }
            }
        }
    }

    public void UpdateState()
    {
        spr_bgm.spriteName = AudioController.IsMusicOn ? "toggle_on" : "toggle_off";
        spr_sfx.spriteName = AudioController.IsSoundOn ? "toggle_on" : "toggle_off";
        spr_notif.spriteName = PlayerData.Instance.b_notif ? "toggle_on" : "toggle_off";

        // This is the inverse of the slider mapping: sensitivity 0.3 gives (0.5 - 0.3) / 0.4 =
        // 0.5.
        sld_sen.value = (0.5f - PlayerData.Instance.f_sen) / 0.4f;

        spr_gpgs.spriteName = SocialController.Instance.b_authenicated ? "toggle_on" : "toggle_off";

        lbl_quality.text = PlayerData.Instance.b_quality ? Localization.Get("high") : Localization.Get("normal");
    }

    /// <summary>
    /// Maps language names to sprite names, and unknown names give null.
    /// </summary>
    public string GetLangSprName(string _lang)
    {
        switch (_lang)
        {
            case "english":
                return "language_eng";
            case "t.chinese":
                return "language_hk";
            case "s.chinese":
                return "language_ch";
            case "indonesian":
                return "language_ind";
            case "japanese":
                return "language_jpn";
            case "korean":
                return "language_kr";
            case "brazilian portuguese":
                return "language_brz";
            case "russian":
                return "language_ru";
            case "thai":
                return "language_thai";	
        }

        return null;
    }

    #region DEBUG
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion
}
