// A single-player game played from the title screen as a player would: the host process with a script.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test sends a script to the host process and reads its output. Start presses Escape at the
/// title instead of taking a theme, then confirms a new single-player game. The helpers below turn
/// the printed boards and labels into values the assertions compare.
/// </summary>
public class SinglePlayerTests
{
    const string Start = "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 1\n";
    const string Tutorial = "swipe UP\nswipe LEFT\nswipe DOWN\n"; // the first game's three tutorial moves

    // Arrow-key moves until the board is full (a new building's popup is closed on the way).
    static string Fill(int rounds) => string.Concat(Enumerable.Repeat(
        string.Concat(Enumerable.Repeat("key UpArrow\nkey LeftArrow\n", 6)) + "key DownArrow\nkey RightArrow\ntap CMAchiComponent.btn_ok\ntap CMAchiScoreComponent.btn_ok\nwait 0.5\n", rounds));

    // Each `show`: the board's levels and the view's (a "-" cell is empty), row by row.
    static List<(string board, string view)> Boards(string output)
    {
        // For each "board (" header, the four lines after it are the board rows and the four
        // starting six lines down are the view's, each set joined with "|". The view's "-" becomes
        // "0", so a view row "1 - 2 -" compares equal to a board row "1 0 2 0".
        var l = output.Split('\n');
        var r = new List<(string, string)>();
        for (int i = 0; i < l.Length; i++)
            if (l[i].StartsWith("board ("))
                r.Add((string.Join("|", l.Skip(i + 1).Take(4).Select(s => s.Trim())), string.Join("|", l.Skip(i + 6).Take(4).Select(s => s.Trim().Replace("-", "0")))));
        return r;
    }

    static int Label(string output, string name, int nth = -1)
    {
        var all = Regex.Matches(output, @"\[" + name + @"=(-?\d+)\]");
        // A negative nth counts from the end, so the default -1 reads the last matching label and
        // 0 the first. With three matches, nth -1 picks index 2. The pattern also accepts negative
        // values.
        return int.Parse(all[nth < 0 ? all.Count + nth : nth].Groups[1].Value);
    }

    [Fact]
    public void SwipesMoveAndMergeAsTheViewShowsThemAndScore()
    {
        string output = HostRun.Run(Start + "show\n" + Tutorial + "show\nswipe RIGHT\nkey UpArrow\ntap CMAchiComponent.btn_ok\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        var boards = Boards(output);
        Assert.Equal(3, boards.Count);
        Assert.All(boards, b => Assert.Equal(b.board, b.view));
        // Splitting on spaces and "|" yields one token per cell, so the tokens equal to "1" are
        // the level-1 buildings.
        Assert.Equal(2, boards[0].board.Split(' ', '|').Count(c => c == "1"));  // a new game: two buildings
        Assert.NotEqual(boards[1].board, boards[2].board);
        Assert.True(Label(output, "lbl_score") > 0);
        Assert.Equal(Label(output, "lbl_score"), Label(output, "lbl_hscore"));
    }

    [Fact]
    public void ItemsArePaidAndRefusedWhenTheGemsAreShort()
    {
        // 2000 gems: rewind (1000), remove on the cell the arrow key picks (800), then upgrade (2000) is refused.
        string output = HostRun.Run(Start + Tutorial + "wait 1\nshow\nkey Alpha1\nwait 1\nshow\nkey Alpha2\nkey UpArrow\ntap GameComponent.btn_confirm\nwait 1\nshow\nkey Alpha4\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        // Each show prints lbl_coins once. The last two values stay at 200 because the upgrade is
        // refused.
        Assert.Equal(new[] { 2000, 1000, 200, 200 }, Regex.Matches(output, @"\[lbl_coins=(\d+)\]").Select(m => int.Parse(m.Groups[1].Value)));
        var boards = Boards(output);
        Assert.All(boards, b => Assert.Equal(b.board, b.view));
        Assert.Equal(boards[1].board.Split(' ', '|').Count(c => c != "" && c != "0") - 1, boards[2].board.Split(' ', '|').Count(c => c != "" && c != "0"));
        string popup = output.Split('\n').Single(l => l.StartsWith("screen PopupGemComponent:"));
        Assert.Contains("[lbl_msg=not_enough_gems]", popup);
        // 1800 is the upgrade's 2000 less the 200 left.
        Assert.Contains("[lbl_gem=1800]", popup);
        Assert.Equal(boards[2].board, boards[3].board);
    }

    [Fact]
    public void AFullBoardAsksForTheContinueThenEndsOnTheResult()
    {
        // Fill(40) plays until the board is full and the continue wheel appears. After the spin,
        // UpArrow and confirm place the item won when it needs a cell, and the second Fill(40)
        // fills the board once more.
        string output = HostRun.Run(Start + Tutorial + Fill(40) + "show\ntap WheelComponent.btn\nwait 8\nkey UpArrow\ntap GameComponent.btn_confirm\nwait 1\nshow\n" + Fill(40)
            + "show\ntap PopupComponent.btn_no\nwait 3\ntap GameOverComponent.btn_return\nwait 3\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        string[] shows = output.Split("> show");
        Assert.Contains("UIController views: [Game, Wheel]", shows[1]);
        Assert.Contains("[lbl_title=noMoreMove]", shows[1]);
        Assert.Contains("UIController views: [Game]", shows[2]);            // the continue's item (its cell confirmed if it needs one) made room
        Assert.Contains("[lbl_msg=useItem_beforeGameover]", shows[3]);     // the continue was used: only the end is left
        Assert.Contains("UIController views: [Result]", shows[4]);
        Assert.Equal(Label(shows[3], "lbl_score"), Label(shows[4], "lbl_score"));
    }

    [Fact]
    public void QuittingMidGameSavesAndContinueRestoresTheBoard()
    {
        string data = HostRun.NewDataFolder();
        string first = HostRun.Run(Start + Tutorial + "swipe RIGHT\ntap CMAchiComponent.btn_ok\nwait 1\nshow\nkey Escape\nwait 2\nshow\nquit\n", data);
        string second = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_cont\nwait 2\nshow\nquit\n", data);
        Assert.DoesNotContain("Exception:", first + second);
        Assert.Contains("UIController views: [Start", first.Split("> show")[2]);
        Assert.DoesNotContain("not on screen", second);
        Assert.Contains("UIController views: [Game]", second);
        Assert.Equal(Boards(first)[0], Boards(second)[0]);
        // The first run's first score label belongs to the show before Escape, and the second
        // run's last label to the continued game, so both describe the same saved state.
        Assert.Equal(Label(first, "lbl_score", 0), Label(second, "lbl_score"));
    }

    [Fact]
    public void GemsEarnedAtTheTitleShowWhenTheGameIsContinued()
    {
        // the game left while its gem count still runs; an ad at the title pays 500
        string output = HostRun.Run("wait 3\ntap ThemeComponent2.btnset.btn_select\nwait 5\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 2\n" + Fill(3)
            + "key Escape\nwait 2\ntap TopComponent.btn_ads\nwait 1.1\ntap PopupGemComponent.btn_ok\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_cont\nwait 3\nshow\nquit\n", null, 5);
        // 2500 is the 2000 start plus the title ad's 500, so at least that much means the
        // continued game counts gems earned while it was left.
        Assert.True(Label(output, "lbl_coins") >= 2500);
    }

    [Fact]
    public void TheTutorialReplayedFromTheTitleLeavesTheSavedGame()
    {
        string output = HostRun.Run(Start + Tutorial + Fill(3) + "wait 2\nshow\nkey Escape\nwait 2\nkey Escape\nwait 2\ntap StartComponent.btn_tutorial\nwait 2\n" + Tutorial
            + "wait 1\nkey Escape\nwait 2\ntap StartComponent.btn_sp\nwait 1\ntap StartComponent.btn_sp_cont\nwait 2\nshow\nquit\n");
        var boards = Boards(output);
        // The first show follows the three fills and the second follows the continue after the
        // tutorial replay, so equal boards mean the replay left the saved game as it was.
        Assert.Equal(boards[0], boards[1]);
    }
}
