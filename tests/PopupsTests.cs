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
