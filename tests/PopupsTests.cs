using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Linq;
using System.Text;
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
            "tap CMBuyBuildingCell.btn_Click\nwait 1\nkey RightArrow\nwait 1\ntap GameComponent.btn_confirm\nwait 2\nshow\nquit\n");
        string shop = Shown(output, 1), after = Shown(output, 2);
        Assert.Contains("UIController views: [Game, CM_BuyBuilding]", shop);
        Assert.Contains("[lbl_buycost=x20] [lbl_buildlevel=Lv.5] [lbl_buycost=x40] [lbl_buildlevel=Lv.6]", shop);
        Assert.Contains("LogEvent Shop_buy_lv5_0", output);
        int before = int.Parse(System.Text.RegularExpressions.Regex.Match(shop, @"lbl_coins=(\d+)").Groups[1].Value);
        Assert.Contains("lbl_coins=" + (before - 20) + "]", after);
        Assert.Equal(CountFives(shop) + 1, CountFives(after));
    }

    // Level-5 buildings on the board (the model's rows, before the view's).
    static int CountFives(string shown) =>
        shown.Split("board")[1].Split("view")[0].Split(' ', '\n').Count(x => x == "5");

    [Fact]
    public void ContinueWheelOnAFullBoardGivesAnItem()
    {
        string output = HostRun.Run(NewGame + Play(150) + "wait 3\nshow\ntap WheelComponent.btn\ntap WheelComponent.btn_AD\nwait 6\nshow\nquit\n");
        Assert.Contains("LogEvent sp_continue_Show", output);
        Assert.Contains("UIController views: [Game, Wheel]", Shown(output, 1));
        Assert.Contains("[lbl_msg=game_over_ask_ads_for_continue] [lbl_title=noMoreMove]", Shown(output, 1));
        Assert.Contains("UIController views: [Game]", Shown(output, 2));
    }

    [Fact]
    public void NotEnoughGemsAdGrantsAndShowsTheAdReward()
    {
        const string remove = "tap GameComponent.btn_remove.btn\nwait 1\nkey RightArrow\nwait 1\ntap GameComponent.btn_confirm\nwait 2\n";
        string output = HostRun.Run(NewGame + Play(5) + remove + remove + "show\ntap GameComponent.btn_remove.btn\nwait 1\nshow\n" +
            "tap PopupGemComponent.btn_AD\nwait 2\nshow\nquit\n");
        int coins = int.Parse(System.Text.RegularExpressions.Regex.Match(Shown(output, 1), @"lbl_coins=(\d+)").Groups[1].Value);
        Assert.Contains("UIController views: [Game, Popup_Gem]", Shown(output, 2));
        Assert.Contains("[lbl_msg=ask_watch_ads_buy_item] [lbl_gem=" + (800 - coins) + "]", Shown(output, 2));
        // the ad's 500 gems, not the shortfall
        Assert.Contains("[lbl_msg=got_gems] [lbl_gem=500]", Shown(output, 3));
    }
}

/// <summary>
/// The UFO's ad wheel and store offer, reached with the UFO's debug members through reflection: the next
/// rewards are ads until the day's free wheels are spent, then "Show UFO" rolls flyers until one carries an
/// offer. The session runs on its own copies of the game's assemblies (the game keeps static state).
/// </summary>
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
        Assembly host = new Fresh().LoadFromAssemblyName(new AssemblyName("Host"));
        game = host.GetReferencedAssemblies().Where(n => n.Name == "Game").Select(n => AssemblyLoadContext.GetLoadContext(host).LoadFromAssemblyName(n)).First();
        session = Activator.CreateInstance(host.GetType("HostSession"), HostRun.NewDataFolder(), 1);
        foreach (string line in "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 2".Split('\n')) Run(line);
        Call("SetRewardAsAD");
        string wheel = "";
        for (int i = 0; i < 4 && !wheel.Contains("gift_watchAdsToSpin"); i++)
        {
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
}
