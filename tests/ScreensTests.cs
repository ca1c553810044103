// The menu screens run from the title screen as a player would: title, top bar, settings, shop, theme
// picker, gallery and achievements.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test hands HostRun.Run one script of newline-separated commands (wait, tap, key, swipe,
/// show, quit) and checks the text the host prints. Splitting that text on "&gt; show" leaves index
/// 0 as everything before the first show, so shows[1] holds the first show's dump and later indices
/// follow in script order.
/// </summary>
public class ScreensTests
{
    // the first start's free theme: the one shown (US) is taken
    const string Start = "wait 3\ntap ThemeComponent2.btnset.btn_select\nwait 4\n";

    /// <summary>
    /// Builds n rounds of one rewarded ad: tap the top bar's ad button, wait for it, then close the
    /// gem popup. Ads(10) gives the ten ads a5 counts below. At the 500 gems an ad pays in these
    /// tests, Ads(36) brings in 18000.
    /// </summary>
    static string Ads(int n) => string.Concat(Enumerable.Repeat("tap TopComponent.btn_ads\nwait 1.1\ntap PopupGemComponent.btn_ok\nwait 0.3\n", n));
    /// <summary>
    /// Repeats one key press n times with no waits between them. For example, Keys("DownArrow", 3)
    /// gives three DownArrow lines, which step the keyboard focus down a list before Return picks
    /// the entry.
    /// </summary>
    static string Keys(string key, int n) => string.Concat(Enumerable.Repeat("key " + key + "\n", n));

    [Fact]
    public void TopBarHotkeysOpenTheirScreensAndBackFromStartOpensTheQuitScreen()
    {
        // G, S, A and T each open their screen over Start, and Escape closes it again. In the
        // theme picker, select closes the picker itself, so the next Escape lands on Start and
        // opens the quit screen. One more Escape closes that, giving the six shows checked below.
        string output = HostRun.Run(Start + "key G\nwait 1\nshow\nkey Escape\nwait 1\nkey S\nwait 1\nshow\nkey Escape\nwait 1\nkey A\nwait 1\nshow\n"
            + "key Escape\nwait 1\nkey T\nwait 1\nshow\ntap ThemeComponent2.btnset.btn_select\nwait 1\nkey Escape\nwait 1\nshow\nkey Escape\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("UIController views: [Start, Gallery]", shows[1]);
        Assert.Contains("UIController views: [Start, Settings]", shows[2]);
        Assert.Contains("UIController views: [Start, Achievement]", shows[3]);
        Assert.Contains("[lbl_theme=theme_us]", shows[4]);
        Assert.Contains("[lbl_title=selectingTheme]", shows[4]);
        Assert.Contains("UIController views: [Start, CP_Quit]", shows[5]);
        Assert.Contains("UIController views: [Start]", shows[6]);
    }

    [Fact]
    public void TitleArrowKeysStartTheTutorialAndTheSinglePlayerPanelStartsANewGame()
    {
        // One data folder serves both runs, so the second start loads the profile and saved game
        // the first left behind.
        string data = HostRun.NewDataFolder();
        // After the new game is confirmed, the four swipes are the three tutorial moves plus one,
        // and together they earn a score. Then H, three DownArrow presses and Return pick a title
        // button, which the second show checks.
        string first = HostRun.Run(Start + "tap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 1\nswipe UP\nswipe LEFT\nswipe DOWN\nswipe RIGHT\n"
            + "wait 1\nshow\nkey H\nwait 2\n" + Keys("DownArrow", 3) + "key Return\nwait 2\nshow\nquit\n", data);
        // With a saved game, btn_sp opens a panel. Back closes it, so the continue tap that
        // follows finds nothing on screen. Reopening the panel and picking new starts a fresh game
        // scored at zero.
        string second = HostRun.Run("wait 3\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_back\nwait 1\ntap StartComponent.btn_sp_cont\n"
            + "tap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_new\nwait 2\nshow\nquit\n", data);
        Assert.DoesNotContain("Exception:", first + second);
        Assert.Matches(@"\[lbl_score=[1-9]", first.Split("> show")[1]);
        Assert.Contains("UIController views: [Game]", first.Split("> show")[2]);   // the third button down: the tutorial
        Assert.DoesNotContain("btn_sp_back is not on screen", second);             // the saved game opened the panel
        Assert.Contains("tap: StartComponent.btn_sp_cont is not on screen", second); // back closed it
        Assert.DoesNotContain("btn_sp_new is not on screen", second);
        Assert.Contains("[lbl_score=0]", second.Split("> show")[1]);
    }

    [Fact]
    public void TitleLeaderboardShareAndMultiplayerButtons()
    {
        // The three taps run with no wait between them, and each logs its own service call. The
        // five seconds let the multiplayer scene load before the show.
        string output = HostRun.Run(Start + "tap StartComponent.btn_leaderboard\ntap StartComponent.btn_share\ntap StartComponent.btn_mp\nwait 5\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        Assert.Contains("Social - show leaderboard", output);
        Assert.Contains("Share - text: game_name", output);
        Assert.Contains("Displayed, Load MP theme", output);                  // the multiplayer scene comes in
        Assert.Contains("screen MPComponent_Main:", output.Split("> show")[1]);
    }

    [Fact]
    public void TheDailyRewardIsTakenOnceAfterAFinishedGame()
    {
        // a game played to its end (moves until the board is full, twice around the continue wheel)
        string fill = string.Concat(Enumerable.Repeat(Keys("UpArrow", 6).Replace("\n", "\nkey LeftArrow\n") + "key DownArrow\nkey RightArrow\n"
            + "tap CMAchiComponent.btn_ok\ntap CMAchiScoreComponent.btn_ok\nwait 0.5\n", 40));
        // The fill above replaces every newline so that each UpArrow line becomes an UpArrow then
        // LeftArrow pair, the same moves SinglePlayerTests.Fill sends. The script presses D once
        // before any game, then plays one game to its end. It then presses D twice, once on each
        // side of taking the reward.
        string output = HostRun.Run(Start + "key D\nwait 1\nshow\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 1\nswipe UP\nswipe LEFT\nswipe DOWN\n"
            + fill + "tap WheelComponent.btn\nwait 8\n" + fill + "tap PopupComponent.btn_no\nwait 3\ntap GameOverComponent.btn_return\nwait 3\n"
            + "tap ResultComponent.btn_home\nwait 3\nkey D\nwait 1\nshow\ntap UFOGemComponent.btn_ok\nwait 2\nkey D\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("UIController views: [Start]", shows[1]);               // not before a game was played
        Assert.Contains("UIController views: [Start, Daily_Reward]", shows[2]);
        Assert.Contains("[lbl_title=daily_rewards] [lbl_coins=500]", shows[2]);
        Assert.Contains("UIController views: [Start]", shows[3]);               // taken: the button is gone until tomorrow
    }

    [Fact]
    public void RestoreEndsWithNothingRestoredAndRemoveAdsIsRefused()
    {
        // The store refuses remove-ads and Settings stays open. Restore finds no purchases, yet it
        // still shows the restoreSuccess message.
        string output = HostRun.Run(Start + "key S\nwait 1\ntap SettingsComponent.btn_removeads\nwait 2\nshow\ntap SettingsComponent.btn_restore\nwait 2\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("IAP - purchase failed com.example.tilemerge.remove_ads", output);
        Assert.Contains("UIController views: [Start, Settings]", shows[1]);
        Assert.Contains("IAP - restored 0 purchases", output);
        Assert.Contains("[lbl_msg=restoreSuccess]", shows[2]);
    }

    [Fact]
    public void ShopPurchasesAreRefusedAndItsRewardedAdCreditsGems()
    {
        // Escape at the title stands in for taking the free theme. In the shop, opened from a
        // running game with btn_coins, the first Return and the one after eight DownArrows hit the
        // two store products refused below. One UpArrow and Return then pick the rewarded ad,
        // whose popup is the first show.
        string output = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 3\ntap GameComponent.btn_coins\nwait 1\n"
            + "key DownArrow\nkey Return\nwait 4\n" + Keys("DownArrow", 8) + "key Return\nwait 2\n" + Keys("UpArrow", 1) + "key Return\nwait 3\nshow\n"
            + "tap PopupGemComponent.btn_ok\nwait 1\nkey Escape\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("IAP - purchase failed com.example.tilemerge.bundle1: PurchasingUnavailable", output);
        Assert.Contains("IAP - purchase failed com.example.tilemerge.coinpack1: PurchasingUnavailable", output);
        Assert.Contains("UIController views: [Game, IAP, Popup_Gem]", shows[1]);
        Assert.Contains("[lbl_msg=got_gems] [lbl_gem=500]", shows[1]);
        Assert.Contains("[lbl_coins=2500]", shows[2]);
    }

    [Fact]
    public void AThemeIsRefusedWithoutTheGemsThenBoughtWithThemAndItsSceneLoaded()
    {
        // btn_next moves the picker from the owned US theme to RU. Its store button is refused,
        // and its gem button opens the not-enough-gems popup. After 36 ads, the same gem button
        // buys the theme, and select with yes loads its scene. The gallery's first building then
        // carries the RU name.
        string output = HostRun.Run(Start + "key T\nwait 1\ntap ThemeComponent2.btnset.btn_next\nwait 1\ntap ThemeComponent2.btnset.btn_iap\nwait 2\n"
            + "tap ThemeComponent2.btnset.btn_coin\nwait 1\nshow\n"
            + "tap PopupGemComponent.btn_no\nwait 1\nkey Escape\nwait 1\n" + Ads(36) + "key T\nwait 1\ntap ThemeComponent2.btnset.btn_next\nwait 1\n"
            + "tap ThemeComponent2.btnset.btn_coin\nwait 1\nshow\ntap ThemeComponent2.btnset.btn_select\nwait 1\ntap PopupComponent.btn_yes\nwait 4\nshow\n"
            + "key G\nwait 1\nkey DownArrow\nkey Return\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("IAP - purchase failed com.example.tilemerge.theme_ru:", output);   // the store answers unpaid
        Assert.Contains("[lbl_msg=not_enough_gems] [lbl_gem=18000]", shows[1]);
        Assert.Contains("[lbl_theme=theme_ru]", shows[2]);
        Assert.DoesNotContain("lbl_coin=", shows[2]);        // owned: the buy buttons gave way to select
        Assert.Contains("UIController views: [Start]", shows[3]);
        Assert.Contains("[lbl_name=building_name_1_ru]", shows[4]);
    }

    [Fact]
    public void AReachedAchievementIsClaimedAndPaysItsMPCoins()
    {
        // Ten ads complete a5. In the achievements list, 22 DownArrow presses and Return claim it,
        // which resets its progress. The multiplayer top bar then shows the MP coins it paid.
        string output = HostRun.Run(Start + Ads(10) + "key A\nwait 1\nshow\n" + Keys("DownArrow", 22) + "key Return\nwait 2\nshow\nkey Escape\nwait 1\n"
            + "tap StartComponent.btn_mp\nwait 3\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("[lbl_name=a5] [lbl_progress_current=10/10]", shows[1]);  // ten ads watched
        Assert.Contains("[lbl_name=a5] [lbl_progress_current=0/10]", shows[2]);
        Assert.Matches(@"screen MPComponent_Top: \[lbl_coin=\d+\] \[lbl_mpCoin=100\]", shows[3]); // a5's MP coins, paid here while the server is in dry run
    }

    [Fact]
    public void TheGalleryOpensABuildingsDetailThatLeavesTheShopsProducts()
    {
        // DownArrow and RightArrow move the gallery focus to the second building, whose detail
        // opens over the gallery. After that detail is closed and a game started, the shop opened
        // with btn_coins is checked for its product list.
        string output = HostRun.Run(Start + "key G\nwait 1\nkey DownArrow\nkey RightArrow\nkey Return\nwait 1\nshow\ntap GalleryInfoComponent.btn_close\nwait 1\nkey Escape\nwait 1\n"
            + "tap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 3\ntap GameComponent.btn_coins\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("UIController views: [Start, Gallery, Gallery_Info]", shows[1]);
        Assert.Contains("[lbl_name=building_name_2_us]", shows[1]);
        // Each lbl_d label holding a store product ID counts as one row, so ten means no product
        // went missing after the gallery detail was used.
        Assert.Equal(10, Regex.Matches(shows[2], "lbl_d=com.example.tilemerge").Count); // the shop still lists its ten products
    }
}

/// <summary>In-process runs: the game's own state read or set where the screen shows no label for it.</summary>
[Collection("engine")]
public class ScreensSessionTests
{
    /// <summary>
    /// Hands each script line to the session in this same process. Once it returns, the test can
    /// read the game's singletons and scene objects directly.
    /// </summary>
    static void Run(HostSession s, string script)
    {
        foreach (string line in script.Split('\n')) s.Run(line);
    }

    [Fact]
    public void SettingsAndLanguageAreKeptForTheNextStart()
    {
        string data = HostRun.NewDataFolder();
        // This first run, in its own process, flips each settings toggle once, taps the
        // sensitivity slider and nudges it right twice, then picks the fifth language down. The
        // ordinal comparison below matches the Japanese label character for character.
        string first = HostRun.Run("wait 3\nkey Escape\nwait 1\nkey S\nwait 1\ntap SettingsComponent.btn_bgm\ntap SettingsComponent.btn_sfx\ntap SettingsComponent.btn_quality\n"
            + "tap SettingsComponent.btn_notif\ntap SettingsComponent.btn_gpgs\ntap SettingsComponent.sld_sen\nkey RightArrow\nkey RightArrow\ntap SettingsComponent.btn_lang\nwait 1\n"
            + string.Concat(Enumerable.Repeat("key DownArrow\n", 5)) + "key Return\nwait 1\nshow\nquit\n", data); // the fifth language down
        Assert.Contains("[lbl_quality=high] [lbl_lang=日本語]", first, System.StringComparison.Ordinal);
        Assert.Contains("Social - signed in", first);
        // the next start, in this process to read the profile it loaded (NGUI keeps the language of an earlier run here)
        var s = new HostSession(data, 1);
        // Settings is opened only so its quality label can be read. The checks after it read
        // PlayerData, because no label shows those values.
        Run(s, "wait 3\nkey Escape\nwait 1\nkey S\nwait 1");
        Assert.Contains("[lbl_quality=high]", s.Show());
        Assert.Equal("japanese", PlayerData.Instance.s_lang);
        // Each toggle tapped once in the first run reads false after the reload.
        Assert.False(PlayerData.Instance.b_music);
        Assert.False(PlayerData.Instance.b_sfx);
        Assert.False(PlayerData.Instance.b_notif);
        Assert.Equal(0.25f, PlayerData.Instance.f_sen, 3);   // two steps right of the default 0.35: slider 0.375 to 0.625
        HostRun.End(s);
    }

    [Fact]
    public void TheShopsArrowKeysScrollItsList()
    {
        var s = new HostSession(HostRun.NewDataFolder(), 1);
        Run(s, "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 3\ntap GameComponent.btn_coins\nwait 1");
        // The list transform's local position is read before and after six DownArrow presses, and
        // any change means the list scrolled.
        var shop = UnityEngine.Object.FindObjectOfType<ShopComponent>();
        UnityEngine.Vector3 top = shop.scroll_new.transform.localPosition;
        Run(s, "key DownArrow\nkey DownArrow\nkey DownArrow\nkey DownArrow\nkey DownArrow\nkey DownArrow\nwait 2");
        Assert.NotEqual(top, shop.scroll_new.transform.localPosition);   // the list shown moved down to the sixth entry
        HostRun.End(s);
    }

    [Fact]
    public void TheThemeSaleBannerOpensTheThemeItShows()
    {
        var s = new HostSession(HostRun.NewDataFolder(), 1);
        Run(s, "wait 3\ntap ThemeComponent2.btnset.btn_select\nwait 4");
        // The discount list belongs to the shared PriceController singleton. The finally clears it
        // even when an assertion fails, which keeps these sales out of later tests in the engine
        // collection.
        var sales = PriceController.Instance.l_themeDiscounts;
        try
        {
            // two locked themes on sale: the banner shows the first, and opens the picker on it
            foreach (string t in new[] { "UK", "HK" }) sales.Add(new ThemeDiscountInfo { ID = t, f_priceOff_pc = 50, b_forever = true });
            s.Wait(1);
            Assert.Equal("themeflag_uk", UnityEngine.Object.FindObjectOfType<TopComponent>().spr_themeSale.spriteName);
            // Tap returns whether the button could be tapped, so this fails when the banner is not
            // on screen.
            Assert.True(s.Tap("TopComponent.btn_themeSale"));
            s.Wait(1);
            Assert.Contains("[lbl_theme=theme_uk]", s.Show());
            HostRun.End(s);
        }
        finally { sales.Clear(); }
    }
}
