/*
 * The run tests start the host process with a script and read its log for the start-up order, the
 * profile kept over two starts and the sky's progress through a game. The rule tests instead open
 * one session per test in this process, at the title of a first start. They then call the price,
 * achievement and daily UFO controllers directly, checking results no screen label shows. Dispose
 * ends each session, and the engine collection keeps these tests from running alongside others
 * that use the same singletons.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The start-up chain, the profile kept across starts and the sky, through the program as it runs.
public class ServicesRunTests
{
    /// <summary>
    /// Each expected line is searched ordinally from just past the end of the previous match, so
    /// the lines must appear in the given order and may not overlap. For output "a b a", ("b", "a")
    /// passes, but ("a", "a", "a") fails at the third search, which starts after the last a.
    /// </summary>
    static void InOrder(string output, params string[] lines)
    {
        int at = 0;
        foreach (string l in lines)
        {
            int i = output.IndexOf(l, at, StringComparison.Ordinal);
            Assert.True(i >= 0, "missing or out of order: " + l + "\n" + output);
            at = i + l.Length;
        }
    }

    [Fact]
    public void StartUpChainRunsEachStepInOrderToTheTitle()
    {
        string output = HostRun.Run("wait 3\nkey Escape\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        InOrder(output, "Debug Log: True", "[FB] Init", "New Save", "Remote config defaults: adType, adMediationProfile, cpData, customData",
            "Remote config failed", "advertisingId", "Displayed, Load start", "Displayed, Load theme",
            "Time - device clock", "Achievements - counting", "IAP - initialized", "HandleBannerAdLoaded", "UIController views: [Start]");
    }

    [Fact]
    public void SecondStartReadsTheProfileAndCountersTheFirstSaved()
    {
        string data = HostRun.NewDataFolder();
        string first = HostRun.Run("wait 3\nkey Escape\nwait 6\ntap TopComponent.btn_ads\nwait 3\ntap PopupGemComponent.btn_ok\nwait 1\n" +
            "tap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 2\nshow\nquit\n", data);
        Assert.Contains("[lbl_coins=2500]", first); // 2000 to start, 500 for the rewarded ad
        string second = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap TopComponent.btn_ach\nwait 2\nshow\nkey Escape\nwait 1\n" +
            "tap StartComponent.btn_sp\nwait 2\nshow\nquit\n", data);
        Assert.DoesNotContain("New Save", second);
        // The second start reads the counters the first start saved, which is why the one ad
        // watched then shows as a5's 1/10.
        Assert.Contains("Achievements - counting, 3 counters saved", second);
        Assert.Contains("[lbl_name=a5] [lbl_progress_current=1/10]", second);
        Assert.Contains("[lbl_coins=2500]", second);
    }

    [Fact]
    public void SkyTimeOfDayAndNightLightsAdvanceDuringAGame()
    {
        // The four shows come 1, 49, 91 and 131 seconds into the game. Each prints one environment
        // line, from which the regex captures the sky value, time of day, season and lit count.
        string output = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\n" +
            "wait 1\nshow\nwait 48\nshow\nwait 42\nshow\nwait 40\nshow\nquit\n");
        var env = Regex.Matches(output, @"environment: sky=([\d.]+) time=(\w+) season=(\w+)\S* weather=\w+ lit=(\d+)").Cast<Match>().ToList();
        Assert.Equal(4, env.Count);
        Assert.Equal(new[] { "Morning", "Dusk", "Night", "Morning" }, env.Select(m => m.Groups[2].Value));
        Assert.True(float.Parse(env[1].Groups[1].Value) > float.Parse(env[0].Groups[1].Value));
        Assert.True(int.Parse(env[2].Groups[4].Value) > 0);    // the buildings light up at night
        Assert.Equal("0", env[3].Groups[4].Value);             // and go dark the next morning,
        Assert.NotEqual(env[2].Groups[3].Value, env[3].Groups[3].Value); // when the season moves on
    }
}

// Rules the services rest on, in-process against the game's classes.
[Collection("engine")]
public class ServicesRuleTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own session. The profile
    /// the controllers change is the one that session created.
    /// </summary>
    readonly HostSession s = HostRun.Session("wait 3\nkey Escape\nwait 1"); // a first start, at the title: the program's new profile

    public void Dispose() => HostRun.End(s);

    static PlayerData NewProfile() => PlayerData.Instance;

    [Fact]
    public void SalesCutPricesOnlyWhileRunning()
    {
        PlayerData p = NewProfile();
        double now = TimeController.Instance.d_currentTime;
        string c = Chars.flash;
        int full = PriceController.Instance.GetCharLvlUpPrice(c, 2).i_mpCoin;
        p.l_sales.Add(new SaleData { ID = c + "_lv", type = SaleType.Discount, f_discount_off_percent = 40, d_startTime = now - 10, d_endTime = now + 100 });
        PriceData cut = PriceController.Instance.GetCharLvlUpPrice(c, 2);
        Assert.True(cut.b_discount);
        // A 40 percent discount leaves 0.6 of the price, and the int cast truncates it: a full
        // price of 333 gives 199.8, which becomes 199. Sale IDs are the character plus "_lv" for
        // level-up prices and "_buy" for the unlock price.
        Assert.Equal((int)(full * 0.6f), cut.i_mpCoin);
        p.l_sales[0].d_endTime = now - 1; // over
        Assert.False(PriceController.Instance.GetCharLvlUpPrice(c, 2).b_discount);
        p.l_sales.Add(new SaleData { ID = c + "_buy", type = SaleType.MPCoin, i_mpCoin = 123, d_startTime = now - 10, d_endTime = now + 100 });
        PriceData unlock = PriceController.Instance.GetCharUnlockPrice(c);
        Assert.Equal(PriceType.MPCoin, unlock.type);
        Assert.Equal(123, unlock.i_mpCoin);
    }

    [Fact]
    public void AchievementIsReachedOnceClaimedAndCountsAgain()
    {
        PlayerData p = NewProfile();
        AchievementController a = AchievementController.Instance;
        string k = AchievementController.s_cont;
        int req = a.GetProfile(k).i_req, coins = p.i_coins;
        // Brings the counter to one below the requirement, whatever it held. With a requirement of
        // 10 and 3 counted, this adds 6 to reach 9. The next Add reaches 10 and fires the event
        // once. The one after makes 11 without firing it again, so the reset keeps 1.
        a.Add(k, req - 1 - a.GetCurrent(k));
        int reached = 0;
        Action<string> on = s => { if (s == k) reached++; };
        AchievementController.OnCompletedAchievement += on;
        a.Add(k, 1);
        a.Add(k, 1);
        AchievementController.OnCompletedAchievement -= on;
        Assert.Equal(1, reached);
        Assert.True(a.HasCompleted(k) && a.b_available && !a.RequiresConnection(k));
        a.GetRewardAndReset(k, false);
        Assert.Equal(coins + a.GetProfile(k).i_coin, p.i_coins);
        Assert.Equal(1, a.GetCurrent(k)); // the step past the requirement is kept
        Assert.False(a.HasCompleted(k));
        Assert.True(a.RequiresConnection("a7"));
    }

    [Fact]
    public void DailyUfoRefillsWhenItsTimePasses()
    {
        PlayerData p = NewProfile();
        DailyUfoController d = DailyRewardController.Instance;
        // A refill time one second in the past makes the check report a refill due.
        // RefreshUfoStatus then sets the count to the configured free number and moves the time to
        // the next reward hour. After that, a second check reports none, and one free use takes
        // the count down by one.
        p.d_dailyUfoTime = TimeController.Instance.d_currentTime - 1;
        d.CheckDailyUfo();
        Assert.True(d.b_cachedDailyUfo);
        d.RefreshUfoStatus();
        Assert.Equal(GameSettingsController.Instance.settings.config.i_ufo_free, d.GetDailyUfoCount());
        DateTime next = Ixnonia.Utils.UnixTimeStampToDateTime_Local(p.d_dailyUfoTime);
        Assert.Equal(d.i_rewardHour, next.Hour);
        Assert.InRange((next - TimeController.Instance.currentTime).TotalHours, 0, 24);
        d.CheckDailyUfo();
        Assert.False(d.b_cachedDailyUfo);
        Assert.True(GameSettings.Instance.FreeUFO(true));
        Assert.Equal(GameSettingsController.Instance.settings.config.i_ufo_free - 1, d.GetDailyUfoCount());
        UnityEngine.Object.DestroyImmediate(d.gameObject);
    }
}
