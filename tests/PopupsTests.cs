using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The in-game popups, each reached from the title screen through a new single-player game.</summary>
public class PopupsTests
{
    const string NewGame = "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 2\n";

    // Plays n rounds of swipes, closing the level-clear popups the merges bring.
    static string Play(int rounds)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < rounds; i++)
            sb.Append("swipe UP\nswipe LEFT\nswipe UP\nswipe RIGHT\ntap CMAchiComponent.btn_ok\ntap CMAchiScoreComponent.btn_ok\n");
        return sb.ToString();
    }

    // The output from the n-th "> show" on.
    static string Shown(string output, int n) => output.Split("> show").ElementAt(n);

    [Fact]
    public void UfoAppearsAndItsFreeWheelGrantsAReward()
    {
        string output = HostRun.Run(NewGame + "wait 35\ntap GameComponent.btn_ufo\nwait 2\nshow\ntap WheelComponent.btn\nwait 6\nshow\nquit\n");
        Assert.Contains("LogEvent sp_ufo_show", output);
        Assert.Contains("UIController views: [Game, Wheel]", Shown(output, 1));
        Assert.Contains("[lbl_msg=gift_freeSpin]", Shown(output, 1));
        // the first wheel's pick is gems: the wheel closes and the coins grow
        Assert.Contains("UIController views: [Game]", Shown(output, 2));
        Assert.Matches(@"lbl_coins=20[1-9]\d\]", Shown(output, 2));
    }

    [Fact]
    public void BackDeclinesTheItemTheWheelOffers()
    {
        // seed 2: the free wheel lands on Remove and asks whether to use it; Back says no
        string output = HostRun.Run(NewGame + "wait 35\ntap GameComponent.btn_ufo\nwait 2\nkey Return\nwait 6\nkey Escape\nwait 2\nshow\nquit\n", null, 2);
        Assert.Contains("Remove (4)", output);
        Assert.Contains("UIController views: [Game]", Shown(output, 1));
    }

    [Fact]
    public void LevelClearPopupOnANewBuildingGivesItsReward()
    {
        string output = HostRun.Run(NewGame + "swipe UP\nswipe LEFT\nswipe UP\nswipe LEFT\nswipe UP\nswipe LEFT\nwait 1\nshow\ntap CMAchiComponent.btn_ok\nwait 2\nshow\nquit\n");
        Assert.Contains("UIController views: [Game, CM_Achi_Building]", Shown(output, 1));
        Assert.Contains("[lbl_title=Level 1 Cleared]", Shown(output, 1));
        Assert.Contains("[lbl_reward=10]", Shown(output, 1));
        Assert.Contains("UIController views: [Game]", Shown(output, 2));
        Assert.Contains("lbl_coins=2010]", Shown(output, 2));
        Assert.Contains("show AD? : False", output);
    }

    [Fact]
    public void BuildingShopPlacesTheBoughtBuildingAndTakesItsPrice()
    {
        string output = HostRun.Run(NewGame + Play(40) + "wait 3\ntap GameComponent.btn_BuyBuild\nwait 1\nshow\n" +
            "tap CMBuyBuildingCell.btn_Click\nwait 1\nkey RightArrow\nwait 1\ntap GameComponent.btn_confirm\nwait 2\nshow\n" +
            "tap TopComponent.btn_home\nwait 2\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_cont\nwait 2\ntap GameComponent.btn_BuyBuild\nquit\n");
        string shop = Shown(output, 1), after = Shown(output, 2);
        Assert.Contains("UIController views: [Game, CM_BuyBuilding]", shop);
        Assert.Contains("[lbl_buycost=x20] [lbl_buildlevel=Lv.5] [lbl_buycost=x40] [lbl_buildlevel=Lv.6]", shop);
        Assert.Contains("LogEvent Shop_buy_lv5_0", output);
        int before = int.Parse(Regex.Match(shop, @"lbl_coins=(\d+)").Groups[1].Value);
        Assert.Contains("lbl_coins=" + (before - 20) + "]", after);
        Assert.Equal(CountFives(shop) + 1, CountFives(after));
        Assert.Single(Regex.Matches(output.Substring(output.LastIndexOf("btn_sp_cont")), @"LogEvent Shop_icon\b")); // the continued game's button opens the shop once
    }

    // Level-5 buildings on the board (the model's rows, before the view's).
    static int CountFives(string shown) => Levels(shown).Count(x => x == 5);

    [Fact]
    public void ContinueWheelOnAFullBoardGivesAnItem()
    {
        // a new player's first continue is a free spin, which Enter starts without an ad
        string output = HostRun.Run(NewGame + Play(150) + "wait 3\nshow\nkey Return\nwait 6\nshow\nquit\n");
        // on the way, the score mark's level-clear popup was shown and taken
        Assert.Contains("Log: Level_show_score  level : 1  score:1000 show AD? : False", output);
        Assert.Contains("LogEvent sp_continue_Show_free", output);
        Assert.DoesNotContain("sp_continue_clicked", output);
        Assert.Contains("UIController views: [Game, Wheel]", Shown(output, 1));
        Assert.Contains("[lbl_msg=game_over_ask_ads_for_continue] [lbl_title=noMoreMove]", Shown(output, 1));
        Assert.Contains("UIController views: [Game]", Shown(output, 2));
    }

    [Fact]
    public void HeadstartOfferGivesDoubleCoinsAndTheFifthBringsTheBundle()
    {
        // the tutorial game, its free theme, then five new games each offering the headstart (twenty minutes apart: offered again under ten minutes left)
        const string again = "key Escape\nwait 1200\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_new\nwait 1\ntap HeadstartComponent_DC.btn_ok\nwait 3\n";
        string output = HostRun.Run(NewGame + Play(5) + "key Escape\nwait 1\nkey Return\nwait 6\ntap StartComponent.btn_sp\nwait 1\nshow\n" +
            "tap HeadstartComponent_DC.btn_ok\nwait 3\nshow\n" + again + again + again + again + "show\ntap PopupPackageComponent.btn_ok\nwait 2\nquit\n");
        Assert.Contains("UIController views: [Game, Headstart_DC]", Shown(output, 1));
        Assert.Contains("[lbl_msg=headStart_doubleCoin]", Shown(output, 1));
        Assert.Contains("UIController views: [Game]", Shown(output, 2));
        Assert.Contains("[lbl_double_coin=29:5", Shown(output, 2));
        // each headstart counts once: the bundle comes with the fifth (config i_rec_bundle1)
        string before = output.Split("Ask bundle 1")[0];
        Assert.Equal(5, before.Split("Log: sp_hs_gem_clicked").Length - 1);
        Assert.Contains("UIController views: [Game, Popup_Bundle]", Shown(output, 3));
        Assert.Contains("[lbl_desc=bundle1_desc]", Shown(output, 3));
        Assert.Contains("IAP - purchase failed", Shown(output, 3));
    }

    [Fact]
    public void HeadstartUpgradeOfferRaisesABuildingToTheHighestLevel()
    {
        // past building 6: the second new game offers the building headstart
        string output = HostRun.Run(NewGame + Play(40) + "key Escape\nwait 1\nkey Return\nwait 6\ntap StartComponent.btn_sp\nwait 1\n" +
            "tap HeadstartComponent_DC.btn_cancel\nwait 2\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_new\nwait 1\nshow\n" +
            "tap HeadstartComponent_Upgrade.btn_ok\nwait 3\nshow\nquit\n");
        int highest = Regex.Matches(output, @"buildlevel:(\d+)").Select(m => int.Parse(m.Groups[1].Value)).Max();
        Assert.True(highest >= 6);
        Assert.Contains("UIController views: [Game, Headstart_Upgrade]", Shown(output, 1));
        Assert.Equal(0, Levels(Shown(output, 1)).Count(l => l > 2));
        Assert.Contains("UIController views: [Game]", Shown(output, 2));
        Assert.Equal(new[] { highest }, Levels(Shown(output, 2)).Where(l => l > 2));
    }

    // The model board's levels.
    static int[] Levels(string shown) =>
        shown.Split("board")[1].Split("view")[0].Split(' ', '\n').Where(x => x.Length > 0 && x.All(char.IsDigit)).Select(int.Parse).ToArray();

    [Fact]
    public void NotEnoughGemsAdGrantsAndShowsTheAdReward()
    {
        const string remove = "tap GameComponent.btn_remove.btn\nwait 1\nkey RightArrow\nwait 1\ntap GameComponent.btn_confirm\nwait 2\n";
        string output = HostRun.Run(NewGame + Play(5) + remove + remove + "show\ntap GameComponent.btn_remove.btn\nwait 1\nshow\n" +
            "tap PopupGemComponent.btn_AD\nwait 2\nshow\ntap PopupGemComponent.btn_ok\nwait 2\ntap GameComponent.btn_confirm_cancel\nwait 1\n" +
            "tap GameComponent.btn_rewind.btn\nwait 1\ntap PopupGemComponent.btn_AD\nwait 2\nshow\nquit\n");
        int coins = int.Parse(Regex.Match(Shown(output, 1), @"lbl_coins=(\d+)").Groups[1].Value);
        Assert.Contains("UIController views: [Game, Popup_Gem]", Shown(output, 2));
        Assert.Contains("[lbl_msg=ask_watch_ads_buy_item] [lbl_gem=" + (800 - coins) + "]", Shown(output, 2));
        // the ad's 500 gems, not the shortfall
        Assert.Contains("[lbl_msg=got_gems] [lbl_gem=500]", Shown(output, 3));
        // the popup's own double-tap guard runs out: a later shortfall's ad button works again
        Assert.Equal(2, output.Split("Log: no_more_gems_ad").Length - 1);
        Assert.Contains("[lbl_msg=got_gems] [lbl_gem=500]", Shown(output, 4));
    }
}

/// <summary>
/// The UFO's ad wheel and store offer, reached with the UFO's debug members through reflection: the next
/// rewards are ads until the day's free wheels are spent, then "Show UFO" rolls flyers until one carries an
/// offer. The session runs on its own copies of the game's assemblies (the game keeps static state).
/// </summary>
[Collection("engine")] // it captures the console: no other session may print meanwhile
public class PopupsSessionTests
{
    sealed class Fresh : AssemblyLoadContext
    {
        public Fresh() : base("popups", true) { }
        protected override Assembly Load(AssemblyName n)
        {
            string f = Path.Combine(AppContext.BaseDirectory, n.Name + ".dll");
            return n.Name is "Host" or "Game" or "Stubs" && File.Exists(f) ? LoadFromAssemblyPath(f) : null;
        }
    }

    Assembly game;
    object session;

    void NewSession()
    {
        Assembly host = new Fresh().LoadFromAssemblyName(new AssemblyName("Host"));
        game = host.GetReferencedAssemblies().Where(n => n.Name == "Game").Select(n => AssemblyLoadContext.GetLoadContext(host).LoadFromAssemblyName(n)).First();
        session = Activator.CreateInstance(host.GetType("HostSession"), HostRun.NewDataFolder(), 1);
    }

    string Run(string line) => Log(() => session.GetType().GetMethod("Run").Invoke(session, new object[] { line }));
    string Tap(string target) => Run("tap " + target);
    object Ufo() => game.GetType("UfoController").GetProperty("Instance").GetValue(null);
    object Call(string method) => Ufo().GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Ufo(), null);
    bool FlyerShown() => (bool)Ufo().GetType().GetField("go_ufo").GetValue(Ufo()).GetType().GetProperty("activeInHierarchy").GetValue(Ufo().GetType().GetField("go_ufo").GetValue(Ufo()));

    // What the session prints while a runs.
    static string Log(Action a)
    {
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try { a(); }
        finally { Console.SetOut(stdout); }
        return log.ToString();
    }

    [Fact]
    public void UfoAdWheelOnceTheDaysFreeWheelsAreUsedThenAStoreOfferRefused()
    {
        NewSession();
        foreach (string line in "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 2".Split('\n')) Run(line);
        string wheel = "";
        for (int i = 0; i < 4 && !wheel.Contains("gift_watchAdsToSpin"); i++)
        {
            Call("SetRewardAsAD");
            for (int t = 0; t < 140 && !FlyerShown(); t++) Run("wait 1");
            Tap("GameComponent.btn_ufo");
            wheel = Run("show");
            Tap("WheelComponent.btn");
            Run("wait 6");
            Tap("WheelComponent.btn_no");
        }
        Assert.Contains("[lbl_msg=gift_watchAdsToSpin]", wheel);
        string log = Tap("WheelComponent.btn_AD") + Run("wait 8");
        Assert.Contains("LogEvent sp_ufo_ads_clicked", log);
        // the spin after the ad ends on its reward, granted as an ad wheel's
        Assert.Contains("Log: sp_ufo_ads_", log.Split("Log: _ads_ufo")[1]);

        for (int i = 0; i < 200 && !true.Equals(Ufo().GetType().GetField("currentReward").GetValue(Ufo()) is object r ? r.GetType().GetField("b_iap").GetValue(r) : null); i++)
            Call("ShowUFO");
        Tap("GameComponent.btn_ufo");
        string offer = Run("wait 1") + Run("show");
        Assert.Contains("UIController views: [Game, UFO_IAP]", offer);
        Assert.Matches(@"screen UFOIAPComponent: \[lbl_coins=\d+\] \[lbl_price=[^\]]+\] \[lbl_originalPrice=[^\]]+\] \[lbl_discount=", offer);
        log = Tap("UFOIAPComponent.btn_buy") + Run("wait 2") + Tap("UFOIAPComponent.btn_close") + Run("wait 1") + Run("show") + Run("quit");
        Assert.Contains("IAP - purchase com.example.tilemerge.ufo", log, StringComparison.OrdinalIgnoreCase);
        Assert.Contains("UIController views: [Game]", log);
    }

    [Fact]
    public void RatingAskedOnTheTitleOpensTheStorePageOrTheCommentForm()
    {
        NewSession();
        object debug = game.GetType("DebugSettings").GetField("Instance").GetValue(null);
        debug.GetType().GetField("b_alwaysAskRating").SetValue(debug, true);
        string log = "";
        foreach (string line in "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 2\nswipe UP\nkey Escape\nwait 1\nkey Return\nwait 6\ntap StartComponent.btn_sp\nwait 2\nkey Escape\nwait 2\nshow\ntap PopupComponent.btn_yes\nwait 1\nshow\ntap PopupRatingComponent.btn_yes\nwait 1\nshow\ntap StartComponent.btn_sp\nwait 2\nkey Escape\nwait 2\ntap PopupComponent.btn_no\nwait 1\nshow\ntap PopupCommentComponent.toggle_art\ntap PopupCommentComponent.input_comment\ntype more towers\ntap PopupCommentComponent.btn_yes\nwait 1\nshow\nquit".Split('\n'))
            log += Run(line);
        string[] shown = log.Split("> show");
        Assert.Contains("UIController views: [Start, Popup]", shown[1]);
        Assert.Contains("[lbl_msg=ask_like_our_game]", shown[1]);
        Assert.Contains("UIController views: [Start, Popup_Rating]", shown[2]);
        Assert.Contains("OpenURL: market://details?id=", shown[2]);
        Assert.Contains("UIController views: [Start]", shown[3]);
        // asked again and answered no: the comment form, sent with what was picked and typed
        Assert.Contains("UIController views: [Start, Popup_Comment]", shown[4]);
        Assert.Contains("submitComment?gameplay=false&control=false&sound=false&art=true&UI=false&others=false&comment=more+towers", shown[4]);
        Assert.Contains("UIController views: [Start]", shown[5]);
    }

    [Fact]
    public void CharacterEnergyRefillsOutsidePlayOnePerIntervalUpToTheCap()
    {
        NewSession();
        Run("wait 3");
        object player = game.GetType("PlayerData").GetProperty("Instance").GetValue(null);
        object energy = game.GetType("EnergyController").GetProperty("Instance").GetValue(null);
        object wolverine = player.GetType().GetMethod("GetCharData").Invoke(player, new object[] { "c1" }) ?? ((System.Collections.IList)player.GetType().GetField("l_charData").GetValue(player))[0];
        string id = (string)wolverine.GetType().GetField("ID").GetValue(wolverine);
        int Left() => (int)wolverine.GetType().GetField("i_energyLeft").GetValue(wolverine);
        double Refresh() => (double)wolverine.GetType().GetField("d_energyRefresh").GetValue(wolverine);
        for (int i = 0; i < 3; i++) energy.GetType().GetMethod("UseEnergy").Invoke(energy, new object[] { id });
        Run("wait 1");
        Assert.Equal(0, Left());
        // the refill clock started when the full bar was first used: 20 minutes on
        object time = game.GetType("TimeController").GetProperty("Instance").GetValue(null);
        double now = (double)time.GetType().GetProperty("d_currentTime").GetValue(time);
        Assert.InRange(Refresh() - now, 20 * 60 - 5, 20 * 60 + 5);
        // two intervals and a half later: two energy, and the clock keeps the half interval
        wolverine.GetType().GetField("d_energyRefresh").SetValue(wolverine, now - 20 * 60 - 600);
        Run("wait 1");
        Assert.Equal(2, Left());
        Assert.InRange(Refresh() - now, 600 - 5, 600 + 5);
        // a long absence fills the bar and no more
        wolverine.GetType().GetField("d_energyRefresh").SetValue(wolverine, now - 10 * 20 * 60);
        Run("wait 1");
        Assert.Equal(3, Left());
        Run("quit");
    }
}
