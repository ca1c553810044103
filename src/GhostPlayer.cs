/*
 * Holds per-ghost player state: an ID, a score, a tile map, tile instances keyed by string, and an
 * event stack list. It also keeps three preallocated pools of move events, event stacks and move
 * arguments. Each pool has its own index counter. The constructor fills each pool with 16 fresh
 * objects, sets every counter to 0, and then initializes the tile map.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GhostPlayer
{
    public string s_ID;
    public int i_score;
    public TileMap tileMap = new TileMap();
    public Dictionary<String, Tile> d_tileInstances = new Dictionary<string, Tile>();
    public List<EventStack> l_stack = new List<EventStack>();

    public List<MoveEvent> pool_mv = new List<MoveEvent>();
    public int pool_mv_index;
    public List<EventStack> pool_stack = new List<EventStack>();
    public int pool_stack_index;
    public List<MoveArg> pool_mvArg = new List<MoveArg>();
    public int pool_mvArg_index;

    public float f_disable_mv;

    public GhostPlayer()
    {
        for (int i = 0; i < 16; ++i)
            pool_mv.Add(new MoveEvent());
        pool_mv_index = 0;

        for (int i = 0; i < 16; ++i)
            pool_stack.Add(new EventStack());
        pool_stack_index = 0;

        for (int i = 0; i < 16; ++i)
            pool_mvArg.Add(new MoveArg());
        pool_mvArg_index = 0;

        tileMap.Init();
    }
}
