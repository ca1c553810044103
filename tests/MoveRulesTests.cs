// The move and merge rules of a single-player board, through GC_TileMap as GameController joins it.
using System.Collections.Generic;
using System.Linq;
using GC;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so the GameController singleton and its
/// static events are never used by two tests at once.
/// </summary>
[Collection("engine")]
public class MoveRulesTests : System.IDisposable
{
    readonly HostSession s;
    readonly GameController gc;
    /// <summary>
    /// Filled by the handlers added in the constructor; xUnit builds a new instance for each test,
    /// so each test starts with an empty list.
    /// </summary>
    readonly List<MoveEvent> moves = new List<MoveEvent>();
    readonly List<MoveDirection> notMoved = new List<MoveDirection>();

    // A 4x4 game being played, its board given as rows from the top (y = 3) down, x across; 0 is empty.
    public MoveRulesTests()
    {
        // This has to run before the handlers below are added, or handlers left by an earlier test
        // would also fill this test's lists.
        HostRun.ClearEvents(typeof(GameController), typeof(GC_Power)); // no listeners left from another test's scenes
        s = HostRun.Session(HostRun.ToSinglePlayer);
        gc = GameController.Instance;
        ViewController.Instance.tileView_self.enabled = false; // the board view leaves the events: it is not told of the tiles set here
        GameController.OnMove += e => moves.Add(e);
        GameController.OnDidNotMove += d => notMoved.Add(d);
        // Board below writes a 4x4 grid, so the board must be this size before any test places
        // tiles.
        gc.gc_tileMap.NewBoard(4, 4);
        gc.SetState(GameState.Playing);
    }

    public void Dispose() => HostRun.End(s);

    /// <summary>
    /// Expects four rows of four. rows[r] becomes board row y = 3 - r, so rows[3][0] lands on (0,
    /// 0) at the bottom left. Zeros are skipped, so those cells stay empty.
    /// </summary>
    void Board(params int[][] rows)
    {
        for (int r = 0; r < 4; r++)
            for (int x = 0; x < 4; x++)
                if (rows[r][x] != 0) gc.gc_tileMap.AddTile(gc.gc_tileMap.self_tileMap, gc.gc_tileMap.d_self_tileInstances, x, 3 - r, rows[r][x], new List<CreateEventInfo>());
    }

    /// <summary>
    /// ll_tiles is indexed by column x first, then by row y.
    /// </summary>
    int Level(int x, int y) => gc.gc_tileMap.self_tileMap.ll_tiles[x][y].level;
    /// <summary>
    /// Counts the tiles that are not empty across every column.
    /// </summary>
    int Count() => gc.gc_tileMap.self_tileMap.ll_tiles.SelectMany(c => c).Count(t => !t.b_empty);

    [Fact]
    public void SlidesToTheEdgeMergesOncePerSwipeAndSpawnsOne()
    {
        // Row y = 0 holds 1 1 1 1 and row y = 1 holds 2 1 1, which makes 7 tiles in all.
        Board(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 2, 1, 1, 0 }, new[] { 1, 1, 1, 1 });
        Assert.True(gc.gc_tileMap.Move(MoveDirection.LEFT));
        Assert.Equal(new[] { 2, 2 }, new[] { Level(0, 0), Level(1, 0) });   // 1 1 1 1 -> 2 2, not 3
        Assert.Equal(new[] { 2, 2 }, new[] { Level(0, 1), Level(1, 1) });   // 2 1 1 -> 2 2: the new 2 does not merge again
        MoveEvent e = Assert.Single(moves);
        Assert.Equal(3, e.l_moves.Count(m => m.b_merged));
        CreateEventInfo spawn = Assert.Single(e.l_creates);
        Assert.Contains(spawn.level, new[] { 1, 2 });
        // Three merges take 7 tiles down to 4, and the single spawn brings the count to 5.
        Assert.Equal(5, Count());
        Assert.Equal(12, gc.gc_score.score); // three merges into level 2, 4 each
    }

    [Fact]
    public void SlidesTowardsTheDirectionsEdge()
    {
        Board(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 3, 0, 0 });
        gc.gc_tileMap.Move(MoveDirection.UP);
        Assert.Equal(3, Level(1, 3));
        // An emptied cell reads as level 0.
        Assert.Equal(0, Level(1, 0));
    }

    [Fact]
    public void AMoveThatMovesNothingSpawnsNothing()
    {
        // Both tiles already sit on the left edge and have no neighbour in their own row to merge
        // with, so a LEFT move changes nothing.
        Board(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 0, 0, 0 });
        Assert.False(gc.gc_tileMap.Move(MoveDirection.LEFT));
        Assert.Empty(moves);
        Assert.Equal(new[] { MoveDirection.LEFT }, notMoved);
        Assert.Equal(2, Count());
    }

    [Theory]
    [InlineData(3, 3, true)]
    [InlineData(3, 4, false)]
    [InlineData(-2, -5, true)]   // any two stones
    [InlineData(-2, 2, false)]   // stone and building
    [InlineData(-99, -99, false)] // bombs never
    [InlineData(-98, -2, false)] // nothing merges into a diamond
    public void WhatMerges(int last, int moving, bool merges)
    {
        // The two tiles differ in ID and position as well as level, so only the levels decide the
        // result.
        Assert.Equal(merges, GameUtils.IsMergeable(new Tile(0, 0) { ID = "a", level = last }, new Tile(1, 0) { ID = "b", level = moving }));
    }

    /// <summary>
    /// Lists every cell's level column by column, including the 0s of empty cells, so two equal
    /// strings mean the same arrangement.
    /// </summary>
    string Levels() => string.Join(",", gc.gc_tileMap.self_tileMap.ll_tiles.SelectMany(c => c).Select(t => t.level));

    [Fact]
    public void SwapIsPaidAndExchangesTheTwoBuildingsRefusedWhenTheGemsAreShort()
    {
        Board(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 3, 1, 0, 0 });
        PlayerData.Instance.i_coins = 1500;
        Assert.True(gc.gc_power.Swap(false));
        gc.gc_power.FinishSelection2(new Vector2(0, 0), new Vector2(1, 0), GC_Power.Type.Swap, false);
        Assert.Equal(new[] { 1, 3 }, new[] { Level(0, 0), Level(1, 0) });
        // With 1500 coins, one swap is affordable and a second is not, which is why the next Swap
        // call returns false.
        Assert.Equal(1500 - GameSettings.Instance.i_cost_swap, PlayerData.Instance.i_coins);
        Assert.False(gc.gc_power.Swap(false));
        Assert.False(gc.gc_power.b_openedSelection);
    }

    [Fact]
    public void ShuffleKeepsTheBuildingsAndRewindPutsEveryOneBack()
    {
        Board(new[] { 1, 2, 0, 0 }, new[] { 0, 3, 0, 4 }, new[] { 0, 0, 5, 0 }, new[] { 6, 0, 0, 7 });
        string before = Levels();
        gc.Shuffle();
        Assert.NotEqual(before, Levels());
        // Comparing the sorted levels shows the shuffle only rearranged the tiles and kept the
        // same multiset of levels.
        Assert.Equal(before.Split(',').OrderBy(x => x), Levels().Split(',').OrderBy(x => x));
        gc.gc_power.Rewind(true);
        Assert.Equal(before, Levels());
    }

    [Fact]
    public void AFullBoardWithNoMoveAsksForTheContinue()
    {
        // No two neighbouring cells hold equal levels. The 3 in the corner breaks the only pair,
        // which the next test keeps.
        Board(new[] { 1, 2, 1, 2 }, new[] { 2, 1, 2, 1 }, new[] { 1, 2, 1, 2 }, new[] { 2, 1, 2, 3 });
        // Board places tiles without making a move, so Changed is called here to re-check the
        // board for possible moves.
        gc.Changed();
        Assert.Equal(GameState.AskForContinue, gc.m_state);
    }

    [Fact]
    public void AFullBoardWithAMergeLeftGoesOn()
    {
        Board(new[] { 1, 2, 1, 2 }, new[] { 2, 1, 2, 1 }, new[] { 1, 2, 1, 2 }, new[] { 2, 1, 2, 2 });
        gc.Changed();
        Assert.Equal(GameState.Playing, gc.m_state);
    }
}
