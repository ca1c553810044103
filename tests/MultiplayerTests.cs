// Multiplayer: the survival match through the program (title, name, match type, character, skin, lobby, match,
// results) on the local Photon stand-in, and the pass and bomb rules of GC_Survival in-process.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GC;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
    // Title -> Multiplayer, then the match type's buttons on the main screen, the character and the skin.
    internal static string ToLobby(string type) =>
        "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_mp\nwait 3\n" + type +
        "wait 2\ntap MPComponent_Char.btn_next\nwait 2\ntap MPComponent_Skin_Btn.btn_select\ntap MPComponent_Skin.btn_next\nwait 1\ntap MPComponent_Skin.btn_tut\nwait 3\nshow\n";

    static string Swipes(int rounds) =>
        string.Concat(Enumerable.Repeat("swipe UP\nswipe RIGHT\nswipe DOWN\nswipe LEFT\nwait 1\n", rounds));

    [Fact]
    public void PublicMatchAgainstThreeAISeatsRunsToTheResultsAndBackToTheTitle()
    {
        string data = HostRun.NewDataFolder();
        string o = HostRun.Run(ToLobby("tap MPComponent_Main.btn_name\ntype \b\b\b\bAlice\nkey Return\nwait 1\ntap MPComponent_Main.btn_public\n") +
            "tap MPComponent_Lobby.btn_join_forceStart\nwait 6\n" + Swipes(25) + "show\nwait 120\nshow\n" +
            "tap MPComponent_Result_Place.btn_next\nwait 6\nshow\ntap MPComponent_Result.btn_public_next\nwait 6\nshow\n" +
            "tap MPComponent_Result_Lvl.btn_next\nwait 6\nshow\ntap MPComponent_Result_Char.btn_home\nwait 3\nshow\nquit\n", data);
        Assert.DoesNotContain("Exception:", o);
        Assert.Contains("screen MPComponent_Lobby: [lbl_name=Alice]", o);
        Assert.Contains("mp_started_game_1", o); // one human, three AI seats
        string surv = Regex.Match(o, "screen MPComponent_Surv:.*").Value;
        Assert.Equal(8, Regex.Matches(surv, "lbl_name=").Count); // a score entry and a status line a seat
        Assert.Matches(@"lbl_score=[1-9]", surv.Substring(surv.IndexOf("lbl_name=", 20)));  // the opponents' boards score
        Assert.Matches(@"\n( +-?\d+)* +-[1-4]\b", o);  // stones on the own board
        Assert.DoesNotContain("lbl_countdown=0.0", o); // no time limit: the countdown is gone once the match runs
        Assert.DoesNotContain("Logging_In", o); // removed once logged in
        Assert.Contains("mp_finished_game", o);
        Assert.Matches(@"screen MPComponent_Result_Place: \[lbl_\w*=[1-4]\]", o);
        Assert.Matches(@"screen MPComponent_Result: \[lbl_reward=\+ 20 MP exp\] \[lbl_place=1\. \] \[lbl_name=\w+\].*\[lbl_place=4\. \]", o);
        Assert.Matches(@"screen MPComponent_Result_Lvl: \[lbl_lvl=\d+\]", o);
        string mpCoins = Regex.Match(o, @"screen MPComponent_Result_Char: \[lbl_coin_gain=\+(\d+)\]").Groups[1].Value;
        Assert.Matches(@"screen MPComponent_Top: \[lbl_coin=\d+\] \[lbl_mpCoin=" + mpCoins + @"\]\n(.*\n)?screen MPComponent_Result_Char:", o); // the MP top bar with the coins earned
        Assert.EndsWith("Start]", Regex.Matches(o, @"UIController views: \[.*\]").Last().Value);
        Assert.Contains("screen StartComponent:", o.Substring(o.LastIndexOf("> show")));
        string again = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_mp\nwait 3\nshow\nquit\n", data); // the next start keeps them
        Assert.Matches(@"screen MPComponent_Top: \[lbl_coin=\d+\] \[lbl_mpCoin=" + mpCoins + @"\]", again);
    }

    [Fact]
    public void TheSkinScreensKeysChooseTheSecondSkinAndEnterWatchesAnAdTowardsIt()
    {
        string o = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_mp\nwait 3\ntap MPComponent_Main.btn_public\nwait 2\ntap MPComponent_Char.btn_next\nwait 2\n" +
            "key RightArrow\nwait 0.5\nkey UpArrow\nwait 0.5\nkey LeftArrow\nwait 0.5\nkey Return\nwait 1\nshow\nkey DownArrow\nwait 0.5\nkey Return\nwait 2\nshow\nquit\n");
        string[] shows = o.Split("> show");
        Assert.DoesNotContain("Exception:", o);
        Assert.Contains("[lbl_char=char_us_1_skin_2] [lbl_AD_remaining=5]", shows[1]); // Go, up to the last skin, left to the second
        Assert.Contains("[lbl_char=char_us_1_skin_2] [lbl_AD_remaining=4]", shows[2]); // down to its ad button: one of five ads watched
    }

    [Fact]
    public void APrivateRoomByHostShowsItsNumberAndStartsWithAISeats()
    {
        string o = HostRun.Run(ToLobby("tap MPComponent_Main.btn_private\nwait 1\ntap MPComponent_Main.btn_host\n") +
            "tap MPComponent_Lobby.btn_start\nwait 8\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", o);
        Assert.Matches(@"screen MPComponent_Lobby: .*\[lbl_room_no=Room # \d{4}\]", o);
        Assert.Contains("mp_host_game1", o);
        Assert.Equal(8, Regex.Matches(Regex.Match(o, "screen MPComponent_Surv:.*").Value, "lbl_name=").Count);
    }

    [Fact]
    public void APublicLobbyAfterAPrivateRoomShowsNoRoomNumberNorStart()
    {
        string o = HostRun.Run(ToLobby("tap MPComponent_Main.btn_private\nwait 1\ntap MPComponent_Main.btn_host\n") +
            "tap MPComponent_Lobby.btn_start\nwait 10\nkey Escape\nwait 1\ntap PopupComponent.btn_yes\nwait 3\ntap StartComponent.btn_mp\nwait 3\n" +
            "tap MPComponent_Main.btn_public\nwait 2\ntap MPComponent_Char.btn_next\nwait 2\ntap MPComponent_Skin.btn_next\nwait 3\nshow\ntap MPComponent_Lobby.btn_start\nquit\n");
        Assert.Matches(@"screen MPComponent_Lobby: \[lbl_name=\w+\]\n", o.Substring(o.LastIndexOf("> show")));
        Assert.Contains("tap: MPComponent_Lobby.btn_start is not on screen", o); // nor the host's start
    }

    [Fact]
    public void ASkillsDemoOpensTheWebViewAndBackClosesIt()
    {
        string o = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_mp\nwait 3\ntap MPComponent_Main.btn_public\nwait 2\n" +
            "tap MPComponent_Char_Skill_Item.btn_details\nwait 1\ntap MPComponent_Char_Skill_Item.btn_demo\nwait 2\nshow\nkey Escape\nwait 2\nshow\nquit\n");
        string[] shows = o.Split("> show");
        Assert.Contains("WebView - open https://www.youtube.com/embed/", shows[0]);
        Assert.Contains("UIController views: [Start, MP_Main, MP_Char, Webview]", shows[1]);
        Assert.Contains("WebView - close", shows[1]);
        Assert.Contains("UIController views: [Start, MP_Main, MP_Char]", shows[2]);
    }

    [Fact]
    public void JoiningAnUnknownRoomIdSaysTheRoomIsNotFound()
    {
        string o = HostRun.Run(ToLobby("tap MPComponent_Main.btn_private\nwait 1\ntap MPComponent_Main.btn_join\n") +
            "type 4242\nshow\ntap MPComponent_Join.btn_confirm\nwait 3\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", o);
        Assert.Contains("screen MPComponent_Join: [lbl_pw=4242]", o);
        Assert.Contains("screen PopupComponent: [lbl_msg=room_not_found]", o);
        Assert.DoesNotContain("MP_Lobby]", o.Substring(o.LastIndexOf("> show")));
    }

    [Fact]
    public void ForfeitMidMatchSpendsEnergyAndReturnsToTheCharacters()
    {
        string o = HostRun.Run(ToLobby("tap MPComponent_Main.btn_public\n") +
            "tap MPComponent_Lobby.btn_join_forceStart\nwait 10\ntap TopComponent.btn_home\nwait 1\nshow\ntap PopupComponent.btn_yes\nwait 3\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", o);
        Assert.Contains("screen PopupComponent: [lbl_msg=ask_quit_game]", o);
        string last = o.Substring(o.LastIndexOf("> show"));
        Assert.Matches(@"UIController views: \[.*MP_Main, MP_Char\]", last);
        Assert.Contains("lbl_char_energy_used_recharge=", last); // one of the three hearts used
    }
}

/// <summary>GC_Survival's passes, bombs and stones on four seats, the own one (index 1) and three AI seats this client runs.</summary>
[Collection("engine")]
public class SurvivalRulesTests : System.IDisposable
{
    readonly HostSession s;
    readonly GameController gc;
    GC_Multiplayer mp => gc.gc_multiplayer;

    public SurvivalRulesTests()
    {
        HostRun.ClearEvents(typeof(GameController), typeof(GC_Ghost), typeof(GC_Survival), typeof(GC_Multiplayer), // no listeners left from another test's scenes
            typeof(GenericMenuViewControllerEnum<UIView, UIBtn>));
        // a public match against three AI seats (its "show" left out: PopupsSessionTests reads the shared console meanwhile)
        s = HostRun.Session(MultiplayerTests.ToLobby("tap MPComponent_Main.btn_public\n").Replace("show\n", "") + "tap MPComponent_Lobby.btn_join_forceStart\nwait 6");
        gc = GameController.Instance;
        mp.s_selfID = "P1";
        mp.l_players = Enumerable.Range(1, 4).Select(i => new PlayerState { s_uID = i == 1 ? "P1" : "AI_" + i, i_index = i, b_AI = i > 1, s_cID = Chars.wolverine, i_cLvl = 1 }).ToList();
        mp.selfPlayer = mp.l_players[0];
        gc.PlaySurvival(4); // the match started afresh on these seats: gc_multiplayer, gc_ghost, gc_surv and the other parts
        ViewController.Instance.tileView_self.enabled = false; // the board view leaves the events: it is not told of the tiles set here
        gc.gc_tileMap.NewBoard(4, 4);
    }

    public void Dispose() => HostRun.End(s);

    TileMap Own => gc.gc_tileMap.self_tileMap;
    int Level(int x, int y) => Own.ll_tiles[x][y].level;
    void Put(int x, int y, int level) => gc.gc_tileMap.AddTile(Own, gc.gc_tileMap.d_self_tileInstances, x, y, level, new List<CreateEventInfo>());

    [Fact]
    public void APassGoesToTheLastSeatWhileClockwiseToTheNextOtherwiseSkippingSeatsOut()
    {
        gc.gc_time.f_time = 0f;  // clockwise for the first half period
        Assert.True(gc.gc_surv.b_clockwise);
        gc.gc_surv.PassStone("P1", 0, 0, 1, 1);
        Assert.Equal("AI_4", mp.room.l_pass.Last().s_to);

        gc.gc_time.f_time = DebugSettings.Instance.f_surv_direction_duration; // the direction has turned
        Assert.False(gc.gc_surv.b_clockwise);
        gc.gc_surv.PassStone("P1", 0, 0, 1, 1);
        Assert.Equal("AI_2", mp.room.l_pass.Last().s_to);

        mp.GetPlayerByIndex(2).b_finished = true;
        gc.gc_surv.PassStone("P1", 0, 0, 1, 1);
        Assert.Equal("AI_3", mp.room.l_pass.Last().s_to);
        Assert.All(mp.room.l_pass, p => Assert.Equal(PassState.Type.Stone, p.type));
    }

    [Fact]
    public void ABombWhoseTimeRunsOutExplodesIntoStonesOnItsNeighbours()
    {
        int bID = mp.NewBombID(2); // thrown by seat 2
        Put(0, 1, 3);   // a building left of the bomb
        Put(1, 2, -2);  // a stone above it
        gc.gc_tileMap.AddBomb(Own, gc.gc_tileMap.d_self_tileInstances, 1, 1, -99, new List<CreateEventInfo>(), bID, CreateType.Pass);
        mp.AddOrUpdateBomb(bID, gc.gc_surv.GetBombInterval(bID), 0);

        gc.gc_surv.UpdateBomb("P1", Own.ll_tiles[1][1], Own, gc.gc_tileMap.d_self_tileInstances);

        Assert.True(Own.ll_tiles[1][1].b_empty);
        Assert.False(mp.HasBombByID(bID));
        Assert.Equal(-1, Level(0, 1));  // the building turned to a stone
        Assert.Equal(-3, Level(1, 2));  // the stone grew
        Assert.Equal(-1, Level(2, 1));
        Assert.Equal(-1, Level(1, 0));
        Assert.Equal(2, Own.ll_tiles[2][1].belong); // the stones are the thrower's
    }

    [Fact]
    public void AMergeIntoTheStoneLevelIsConsumedAndWolverinesSkillPassesAStoneOn()
    {
        gc.SetState(GameState.Playing);
        Put(0, 0, 6); Put(1, 0, 6);  // 6 + 6 -> 7 = i_surv_building2stone_lvl
        Put(3, 3, -2);               // a stone: weakened by the merge (level >= 5), then thrown on by the skill
        Put(2, 2, 1);                // a small building the skill clears
        Assert.True(gc.gc_tileMap.Move("P1", MoveDirection.LEFT));
        Assert.DoesNotContain(Own.ll_tiles.SelectMany(c => c), t => t.level == 7 || t.level < 0);
        Assert.Single(Own.ll_tiles.SelectMany(c => c), t => t.level > 0); // only the new building of the move
        PassState pass = Assert.Single(mp.room.l_pass);
        Assert.Equal(("AI_4", 1, PassState.Type.Stone), (pass.s_to, pass.level, pass.type));
    }

    [Fact]
    public void AChargedBombIsPassedAfterTheMovesEventSoTheBoardViewKeepsStep()
    {
        gc.SetState(GameState.Playing);
        gc.gc_time.f_time = 1f; // bombs charge once the match clock runs
        int bID = mp.NewBombID(2);
        gc.gc_tileMap.AddBomb(Own, gc.gc_tileMap.d_self_tileInstances, 0, 0, -99, new List<CreateEventInfo>(), bID, CreateType.Pass);
        mp.AddOrUpdateBomb(bID, 0, DebugSettings.Instance.i_surv_bomb_pass_swipes - 1); // this move charges it full
        Put(3, 3, 1);
        var events = new List<string>();
        System.Action<MoveEvent> mv = e => events.Add("move");
        System.Action<RemoveEvent> rm = e => events.Add("remove");
        GameController.OnMove += mv; GameController.OnRemove += rm;
        Assert.True(gc.gc_tileMap.Move("P1", MoveDirection.LEFT));
        GameController.OnMove -= mv; GameController.OnRemove -= rm;
        Assert.Equal(new[] { "move", "remove" }, events); // the bomb leaves the board after the move
        Assert.Equal(PassState.Type.Bomb, Assert.Single(mp.room.l_pass).type);
    }

    [Fact]
    public void AMatchScoreLeavesTheSinglePlayerHighScore() // no score card pops up in a match
    {
        int before = PlayerData.Instance.I_hScore;
        gc.gc_score.Add(5000);
        Assert.Equal(before, PlayerData.Instance.I_hScore);
    }

    [Fact]
    public void StonesStackUntilTheyTurnIntoADiamond()
    {
        Put(2, 2, -3);
        gc.gc_surv.AddStone("P1", 2, 2, 1, 2, CreateType.Pass);
        Assert.Equal(-4, Level(2, 2));
        gc.gc_surv.AddStone("P1", 2, 2, 1, 2, CreateType.Pass); // strength 5 = i_surv_stone2dia_lvl
        Assert.Equal(GameUtils.TileTypeSpToLvl(TileType.Diamond), Level(2, 2));
        gc.gc_surv.AddStone("P1", 2, 2, 1, 2, CreateType.Pass);  // a diamond takes no more stones
        Assert.Equal(-98, Level(2, 2));
    }
}
