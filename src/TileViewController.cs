/*
 * Draws the tile board and turns game events into view changes. Tile views come from one pool per
 * tile type and are tracked in a grid array (tileViews) and in a map from tile ID to view, with a
 * key list kept alongside the map so per-frame loops can walk it by index. Handlers for move,
 * create, remove, upgrade, swap, shuffle and undo events are subscribed in OnEnable and play
 * DOTween sequences tagged "tiles", so StopAllSequences can cancel them together. A move is split
 * in two: the slide starts at once, while merge, removal and spawn effects are parked in one of
 * five reusable buffers and replayed by a countdown slot ticked in Update. Draw order comes from a
 * depth formula based on grid position and move direction, and Update also drives night lights,
 * selection colours, power cell selection and drop indicators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Facebook.Unity;
using Ixnonia;

/// <summary>
/// Scene component that owns every on-board tile view and animation; Start must run the pool Init
/// calls before any tile is taken from a pool.
/// </summary>
public class TileViewController : MonoBehaviour {

    #region Variables

    /// <summary>
    /// Raised with a cell transform and a positive count whenever stone tiles lose levels or are
    /// removed during a move.
    /// </summary>
    public static System.Action<Transform, int> OnStoneReduce;
    /// <summary>
    /// Raised once for every bomb view on the board at the start of each non-rotating move.
    /// </summary>
    public static System.Action<Transform> OnBombReduce;
    /// <summary>
    /// Raised for each merged view with its new level and whether any stone was reduced in the same
    /// move.
    /// </summary>
    public static System.Action<Transform, int, bool> OnMerge;
    /// <summary>
    /// Raised once per move that produced at least one merge; the flag is true when any merged
    /// level has a coin value above zero.
    /// </summary>
    public static System.Action<bool> OnAnyMerge;
    /// <summary>
    /// Raised for each view destroyed by the survival over-level rule just before its destroy
    /// animation plays.
    /// </summary>
    public static System.Action<Transform> OnTileRemovedForSkill;

    [System.Serializable]
    public class IndicatorPool
    {
        public List<ItemDropIndicator> items;
        public Transform parent;

        public int i_index;

        /// <summary>
        /// Hands out items strictly round-robin and keeps no in-use flag, so with 25 items the 26th
        /// call returns item 0 again whether or not it is still shown.
        /// </summary>
        public ItemDropIndicator Get()
        {
            ItemDropIndicator res = items[i_index];
            i_index = (i_index + 1) % items.Count;

            res.gameObject.SetActive(true);
            return res;
        }

        /// <summary>
        /// Only reparents and hides; i_index is not moved back, so the order of Get calls alone
        /// decides which item comes next.
        /// </summary>
        public void Return(ItemDropIndicator _inc)
        {
            parent.SetParentAndResetLocalTransform(_inc.transform);
            _inc.gameObject.SetActive(false);
        }
    }

    [System.Serializable]
    public class TileViewPool
    {
        public List<TileView> items;
        public Transform parent;

        /// <summary>
        /// Sorts with TileView's own ordering first, then takes the first view whose b_inUse flag
        /// is clear; returns null after logging when every view is flagged in use.
        /// </summary>
        public TileView Get()
        {
            items.Sort();

            for (int i = 0; i < items.Count; i++) {
                int k = i;
                TileView item = items[k];
                if (!item.b_inUse) {
                    item.b_inUse = true;
                    item.gameObject.SetActive(true);
                    // A reused view may still be mid-animation from its last use, so its tweens
                    // are stopped before it is handed out.
                    item.anim.StopAll();
                    return item;
                }
            }
            Debug.LogError("All items not in pool: " + parent.name);
            return null;
        }

        /// <summary>
        /// Stamps the release time, which the sort in Get can use, clears the in-use flag and parks
        /// the view hidden under the pool parent.
        /// </summary>
        public void Return(TileView _view)
        {
            _view.f_lastUsed = Time.time;
            _view.b_inUse = false;
            parent.SetParentAndResetLocalTransform(_view.transform);
            _view.gameObject.SetActive(false);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip the entry after a removed null, then
        /// initialises and hides every remaining view as free.
        /// </summary>
        public void Init() {
            for (int i = items.Count - 1; i >= 0; i--) {
                if (items[i] == null) {
                    items.RemoveAt(i);
                }
            }
            for (int i = 0; i < items.Count; i++) {
                items[i].anim.init();
                items[i].Init();
                items[i].gameObject.SetActive(false);
                items[i].b_inUse = false;
            }
        }

        /// <summary>
        /// Hides views already flagged free but still visible, such as ones whose flag was cleared
        /// while an animation was still playing; flagged views are left alone.
        /// </summary>
        public void ReturnUnusedToPool()
        {
            for (int i = 0; i < items.Count; i++) {
                TileView item = items[i];
                if (!item.b_inUse && item.gameObject.activeSelf) {
                    item.gameObject.SetActive(false);
                    item.anim.StopAll();
                }
            }
        }

        /// <summary>
        /// Forces every view free and hidden regardless of its flag; callers clear the ID map and
        /// grid alongside this.
        /// </summary>
        public void ReturnAllToPool()
        {
            for (int i = 0; i < items.Count; i++) {
                TileView item = items[i];
                item.b_inUse = false;
                item.gameObject.SetActive(false);
                item.anim.StopAll();
            }
        }
    }
    [Space(20)]
    public TileViewPool pool_buildings;
    public TileViewPool pool_stones;
    public TileViewPool pool_diamonds;
    public TileViewPool pool_bombs;

    [Space(20)]
    public IndicatorPool pool_tags;
    public IndicatorPool pool_highlight;

    [Space(20)]
    public TweenTransformVariant twn_swap;
    public TweenScale twn_swap_scale;

    /// <summary>
    /// Rotation animation length in seconds, passed to DoClockwise.
    /// </summary>
    public float f_rotTime {
        get {
            return 0.3f;
        }

    }

    /// <summary>
    /// Slide length in seconds; the deferred move cleanup is scheduled exactly this long after a
    /// move starts.
    /// </summary>
    public float f_movTime {
        get {
            return 0.15f;
        }

    }

    /// <summary>
    /// Swap animation length in seconds; swapped views keep a raised depth for this long.
    /// </summary>
    public float f_swpTime {
        get {
            return 0.3f;
        }

    }

    /// <summary>
    /// Delay in seconds that undo waits before replaying reversed slides and swaps.
    /// </summary>
    public float f_spawnTime {
        get {
            return 0.21f;
        }
    }

    [Space(20)]
    public TileView prefab_tile_building;
    public TileView prefab_tile_base;
    public TileSelectorView prefab_tile_selector;
    public TileView prefab_tile_stone;
    public TileView prefab_tile_diamond;
    public TileView prefab_tile_bomb;
    public TileView prefab_tile_indicator;

    

    public Transform parent_indicator_item;
    public ItemDropIndicator prefab_tile_indicator_item;
    public ItemDropIndicator prefab_tile_indicator_tag;
    public ItemDropIndicator prefab_tile_indicator_hightlight;

    [Space(20)]
    public int i_startingDepth;

    /// <summary>
    /// Cell anchors are stored row-major: a 16-entry list is read as 4 wide, any other count as 5
    /// wide, so cell (2,3) is index 14 on a 4x4 board and 17 on a 5x5 board.
    /// </summary>
    public Transform trans_tile(int _x, int _y) {
        if(trans_tiles.Count == 16) {
            return trans_tiles[_y * 4 + _x];
        } else {
            return trans_tiles[_y * 5 + _x];
        }
    }

    /// <summary>
    /// In multiplayer the theme follows the local player's choice, otherwise the global theme; it
    /// picks every sprite fetched for new views.
    /// </summary>
    public string s_theme {
        get {
            return b_mp ? GameController.Instance.gc_multiplayer.selfPlayer.s_theme : ThemeController.Instance.s_theme;
        }
    }

    public List<Transform> trans_tiles;

    [Space(20)]
    public bool b_showLevel;

    [Space(20)]
    public GameObject go_parent;

    public GameObject go_shadow;

    public UITexture tex_shadow;

    [Space(20)]
    public UITweenerAnimation anim;

    [Space(20)]
    public Color color_sky;
    public UIGradientAnimation sky;

    [Space(20)]
    public List<LightSchedule> l_lightSch = new List<LightSchedule>();

    /// <summary>
    /// Night-light window for one tile level; when present, entries are copied in Awake from the
    /// TileLightSchedules component on the sky.
    /// </summary>
    [System.Serializable]
    public class LightSchedule
    {
        public Range_Float range_night_start;
        public Range_Float range_night_end;

        /// <summary>
        /// When set, the level's lights are switched on permanently and the start and end ranges
        /// are ignored.
        /// </summary>
        public bool b_alwaysOn;
        /// <summary>
        /// Probability, compared against Random.value, that lights actually turn on when a night
        /// window starts.
        /// </summary>
        public float f_night_show_chance = 1;
    }

    /// <summary>
    /// Fallback night window for levels outside 1..l_lightSch.Count, used by CreateTile.
    /// </summary>
    public Range_Float range_night_start;

    public Range_Float range_night_end;

    /// <summary>
    /// Next token handed out for l_activeAnimations; each animated event takes one and increments
    /// it.
    /// </summary>
    public int i_activeID;

    /// <summary>
    /// Tokens of animations still running; every handler adds one and a delayed callback removes
    /// it, so a non-empty list means the board is still animating.
    /// </summary>
    public List<int> l_activeAnimations = new List<int>();

    [Space(20)]
    public Color color_selection;

    public Color color_selected;

    public Color color_cannot_select;

    /// <summary>
    /// True while a power's cell selection is open; UpdateSelection only refreshes selectors while
    /// this holds.
    /// </summary>
    public bool b_showingSelection;
    public bool b_showingSelection_2;
    public GC.GC_Power.Type i_showingSelectionType;
    
    /// <summary>
    /// Cells whose selectors are hidden; UpdateSelection refills it through a ref call each frame,
    /// so the reference can change while a selection is open.
    /// </summary>
    public List<Vector2> l_showingSelectionExcludes;
    /// <summary>
    /// (-1,-1) means nothing is selected yet; keyboard navigation then starts from a corner instead
    /// of stepping from a cell.
    /// </summary>
    public Vector2 v2_selected_1;
    public Vector2 v2_selected_2;

    private TileSelectorView currentSelectedView;

    public TweenColor twn_color_selection;

    public TweenColor twn_color_selected;

    [Space(20)]
    public TileHoleView holeView;

    public TileRocketView rocketView;

    public bool b_mp;

    public Material mat_sp;

    public Material mat_mp;

    public int size_x;
    public int size_y;

    /// <summary>
    /// Floor tiles under each cell; created in InitStaticTiles and drawn one depth below the tile
    /// in the same cell.
    /// </summary>
    private TileView[,] tileViews_base = new TileView[5,5];

    /// <summary>
    /// Tile view currently in each cell, or null; rebuilt with board size in InitStaticTiles,
    /// shuffle and rotation.
    /// </summary>
    public TileView[,] tileViews = new TileView[5,5];

    private TileSelectorView[,] tileViews_selector = new TileSelectorView[5,5];

    private TileView[,] tileViews_indicator = new TileView[5,5];

    /// <summary>
    /// Maps tile IDs to views; every add or remove here must be mirrored in _keys_d_tileViews,
    /// since UpdateNight and the depth pass read the map through that list.
    /// </summary>
    private Dictionary<string, TileView> d_tileViews = new Dictionary<string, TileView>();

    private List<string> _keys_d_tileViews = new List<string>();

    private int _i_indicatorID;
    private bool b_gameover;

	#endregion Variables
	
	#region System Methods

    /// <summary>
    /// Hides the board until Active is called, and replaces the inspector light schedules with the
    /// sky's own list when the sky carries one.
    /// </summary>
    void Awake()
    {
        go_parent.SetActive(false);

        if(sky.GetComponent<TileLightSchedules>() != null) {
            List<TileLightSchedule> l1 = sky.GetComponent<TileLightSchedules>().l_lightSch;
            l_lightSch.Clear();
            for(int i = 0; i < l1.Count; i++) {
                l_lightSch.Add(new LightSchedule(){
                    b_alwaysOn = l1[i].b_alwaysOn, 
                    f_night_show_chance = l1[i].f_night_show_chance, 
                    range_night_start = l1[i].range_night_start,
                    range_night_end = l1[i].range_night_end
                });
            }
        }
    }
	
	/// <summary>
	/// Pools are initialised here rather than in Awake, so any tile creation before Start runs
	/// finds views that were never reset.
	/// </summary>
	void Start () {
        pool_buildings.Init();
        pool_bombs.Init();
        pool_diamonds.Init();
        pool_stones.Init();
	}

    /// <summary>
    /// Runs night lights, colours, selection, indicators and the deferred move cleanups every
    /// frame, in that order.
    /// </summary>
    void Update()
    {
        UpdateNight();
        UpdateColor();
        UpdateSelection();
        UpdateIndicators();
        UpdateMovCleanupSchedule();
    }

    /// <summary>
    /// Remembers whether the last depth pass was for a moving board, so indicators that appear
    /// later are layered the same way.
    /// </summary>
    private bool _b_lastLogicalDepthIsMoving;
    private MoveEvent _lastLogicalDepthMove;

    [ContextMenu("Update Depth")]
    public void UpdateLogicalDepth_Static_All()
    {
        _b_lastLogicalDepthIsMoving = false;
        for(int i = 0; i < size_y; i++) {
            for(int k = 0; k < size_x; k++) {
                TileView a = tileViews_base[k, i];
                TileView tileView = tileViews[k, i];
                if(a != null) {
                    a.UpdateLogicalDepth(BaseLogicalDepth(k, i) - 1);
                }
                if(tileView != null) {
                    tileView.UpdateLogicalDepth(BaseLogicalDepth(k, i));
                }
            }
        }
        UpdateLogicalDepth_Indicator_All();
    }

    /// <summary>
    /// Applies direction-aware depths at the start of a slide; tiles use their current cells, which
    /// HandleMoveEvent has not yet updated, and floors get the bare direction formula without
    /// offsets.
    /// </summary>
    public void UpdateLogicalDepth_Moving_All(MoveEvent _mov)
    {
        _b_lastLogicalDepthIsMoving = true;
        _lastLogicalDepthMove = _mov;
        for(int i = 0; i < _keys_d_tileViews.Count; i++) {
            UpdateLogicalDepth_Moving(_mov, d_tileViews[_keys_d_tileViews[i]]);
        }
        for(int i = 0; i < size_y; i++) {
            for(int k = 0; k < size_x; k++) {
                TileView a = tileViews_base[k, i];
                if(a != null) {
                    a.UpdateLogicalDepth(BaseLogicalDepth(_mov.direction, k, i));
                }
            }
        }
        UpdateLogicalDepth_Indicator_All();
    }

    /// <summary>
    /// Adds an offset to the direction-based depth: +1 by default, and for LEFT and DOWN +10 inside
    /// a moved row or column and +11 for merge results, so those draw above neighbours they slide
    /// across. A LEFT move in row 2 for a tile at (1,2) gives 48 - 32 + 4 + 10 = 30 before
    /// i_startingDepth.
    /// </summary>
    public void UpdateLogicalDepth_Moving(MoveEvent _mov, TileView _view, bool _forceIsMerge = false)
    {
        int x = _view.x;
        int y = _view.y;
        int i = 0;
        if(_mov.direction == MoveDirection.LEFT) {
            if(_forceIsMerge) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 9 + 2;
            } else if(_mov.l_movedRow.Contains(y)) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 8 + 2;
            } else {
                i = BaseLogicalDepth(_mov.direction, x, y) + 1;
            }
        }
        // RIGHT and UP moves always use +1; only LEFT and DOWN lift moved lines.
        if(_mov.direction == MoveDirection.RIGHT) {
            i = BaseLogicalDepth(_mov.direction, x, y) + 1;
        }
        if(_mov.direction == MoveDirection.UP) {
            i = BaseLogicalDepth(_mov.direction, x, y) + 1;
        }
        if(_mov.direction == MoveDirection.DOWN) {
            if(_forceIsMerge) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 9 + 2;
            } else if(_mov.l_movedCol.Contains(x)) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 8 + 2;
            } else {
                i = BaseLogicalDepth(_mov.direction, x, y) + 1;
            }
        }
        _view.UpdateLogicalDepth(i);
    }

    /// <summary>
    /// Re-layers both tag and highlight indicator views after any board depth change.
    /// </summary>
    public void UpdateLogicalDepth_Indicator_All()
    {
        for(int i = 0; i < _l_activeIndicatorView.Count; i++) {
            UpdateLogicalDepth_Indicator(_l_activeIndicatorView[i]);
        }
        for(int i = 0; i < _l_activeIndicatorTileView.Count; i++) {
            UpdateLogicalDepth_Indicator(_l_activeIndicatorTileView[i]);
        }
    }

    /// <summary>
    /// Indicators follow the same rule as tiles: the stored moving layout when a slide is in
    /// progress, the static layout otherwise.
    /// </summary>
    public void UpdateLogicalDepth_Indicator(ItemDropIndicator _inc)
    {
        Vector2 v2 = GameUtils.Int2Tile(_inc.tile);
        if(_b_lastLogicalDepthIsMoving) {
            UpdateLogicalDepth_Moving_Indicator(v2, _lastLogicalDepthMove, _inc);
        } else {
            _inc.SetDepth(BaseLogicalDepth((int)v2.x, (int)v2.y), 0);
        }
    }

    /// <summary>
    /// Same offsets as UpdateLogicalDepth_Moving, applied to an indicator via SetDepth with a
    /// secondary value of 0.
    /// </summary>
    public void UpdateLogicalDepth_Moving_Indicator(Vector2 _v2, MoveEvent _mov, ItemDropIndicator _view, bool _forceIsMerge = false)
    {
        int x = (int)_v2.x;
        int y = (int)_v2.y;
        int i = 0;
        if(_mov.direction == MoveDirection.LEFT) {
            if(_forceIsMerge) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 9 + 2;
            } else if(_mov.l_movedRow.Contains(y)) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 8 + 2;
            } else {
                i = BaseLogicalDepth(_mov.direction, x, y) + 1;
            }
        }
        if(_mov.direction == MoveDirection.RIGHT) {
            i = BaseLogicalDepth(_mov.direction, x, y) + 1;
        }
        if(_mov.direction == MoveDirection.UP) {
            i = BaseLogicalDepth(_mov.direction, x, y) + 1;
        }
        if(_mov.direction == MoveDirection.DOWN) {
            if(_forceIsMerge) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 9 + 2;
            } else if(_mov.l_movedCol.Contains(x)) {
                i = BaseLogicalDepth(_mov.direction, x, y) + 8 + 2;
            } else {
                i = BaseLogicalDepth(_mov.direction, x, y) + 1;
            }
        }
        _view.SetDepth(i, 0);
    }

    /// <summary>
    /// Plays one move. The slide and bookkeeping run now; merge, removal, level and spawn effects
    /// are saved into buffer slot _pool_index and played by __handle_mov_1 after f_movTime. A
    /// rotating move goes to HandleRotateEvent with the clockwise flag inverted.
    /// </summary>
    public void HandleMoveEvent(MoveEvent _ev)
    {
        if(_ev.b_rotate) {
            HandleRotateEvent(!_ev.b_rotateClockwise);
        } else {
            UpdateLogicalDepth_Moving_All(_ev);
            // The five buffer lists share one index; clearing them here means the data of the move
            // five moves back in this slot is discarded.
            _l_mov[_pool_index] = _ev;

            List<LevelEventInfo> lvlingInfos = _ls_lvlingInfos[_pool_index];
            lvlingInfos.Clear();

            List<TileView> removingViews = _ls_removingViews[_pool_index];
            removingViews.Clear();

            List<TileView> removingViewsBySkill = _ls_removingViewsBySkill[_pool_index];
            removingViewsBySkill.Clear();

            List<TileView> destroyingViews = _ls_destroyingViews[_pool_index];
            destroyingViews.Clear();

            List<TileView> destroyingViewsBySkill = _ls_destroyingViewsBySkill[_pool_index];
            destroyingViewsBySkill.Clear();

            List<TileView> newViews_merged = _ls_newViews_merged[_pool_index];
            newViews_merged.Clear();

            List<TileView> newViews_created = _ls_newViews_created[_pool_index];
            newViews_created.Clear();

            List<TileView> newViews_createdBySkill = _ls_newViews_createdBySkill[_pool_index];
            newViews_createdBySkill.Clear();

            List<TileView> newViews_created_immediate = _ls_newViews_created_immediate[_pool_index];
            newViews_created_immediate.Clear();

            // Keeps this move's slot index for the deferred cleanup before advancing the ring,
            // e.g. slot 4 wraps to 0.
            int i = _pool_index;
            _pool_index = (_pool_index + 1) % _ls_destroyingViews.Count;
            for(int j = 0; j < size_x; j++) {
                for(int k = 0; k < size_y; k++) {
                    if(tileViews[j, k] != null && GameUtils.GetTileType(tileViews[j, k].i_lvl) == TileType.Bomb && OnBombReduce != null) {
                        OnBombReduce(tileViews[j, k].transform);
                    }
                }
            }
            // The integer overload of Random.Range excludes its upper bound, so indices 0 to 3 are
            // chosen.
            AudioSet.playSFX(_moveSFX[(int)UnityEngine.Random.Range(0, _moveSFX.Length)]);
            for(int l = 0; l < _ev.l_moves.Count; l++) {
                MoveEventInfo m = _ev.l_moves[l];
                // An unknown tile ID is skipped in single player; in multiplayer the whole board
                // is rebuilt from the tile map and the rest of the event is dropped.
                if(!b_mp) {
                    if(!d_tileViews.ContainsKey(m.ID)) {
                        continue;
                    }
                } else if(!d_tileViews.ContainsKey(m.ID)) {
                    Debug.LogError("ID not found: " + m.ID + "\n" + LogIDs() + " " + Time.frameCount);
                    InitFromPlayer(GameController.Instance.gc_tileMap.self_tileMap.ll_tiles);
                    return;
                }
                TileView item = d_tileViews[m.ID];
                if(!m.b_merged) {
                    // Plain slide: the grid cell is cleared before writing the destination so two
                    // views never claim one cell.
                    item.DoMove(trans_tile(m.fromX, m.fromY), trans_tile(m.toX, m.toY), f_movTime, true);
                    tileViews[item.x, item.y] = null;
                    item.x = m.toX;
                    item.y = m.toY;
                    tileViews[item.x, item.y] = item;
                } else {
                    if(!b_mp) {
                        if(!d_tileViews.ContainsKey(m.toID)) {
                            continue;
                        }
                    } else if(!d_tileViews.ContainsKey(m.toID)) {
                        Debug.LogError("ID not found: " + m.toID + "\n" + LogIDs());
                        InitFromPlayer(GameController.Instance.gc_tileMap.self_tileMap.ll_tiles);
                        return;
                    }
                    TileView item2 = d_tileViews[m.toID];
                    tileViews[item.x, item.y] = null;
                    item.x = m.toX;
                    item.y = m.toY;
                    tileViews[item.x, item.y] = item;
                    // Both source IDs leave the map here; a merge result created below reuses
                    // m.ID, so these removals must come before CreateTile or the new entry would
                    // be deleted.
                    d_tileViews.Remove(item.ID);
                    d_tileViews.Remove(item2.ID);
                    _keys_d_tileViews.Remove(item.ID);
                    _keys_d_tileViews.Remove(item2.ID);
                    // In Survival, a merge reaching the building-to-stone level destroys the
                    // target by skill and shows no merged tile, except for one character ID, which
                    // plays a sound and merges normally.
                    if(GameController.Instance.m_mode == GameMode.Survival && m.toLevel >= DebugSettings.Instance.i_surv_building2stone_lvl && GameController.Instance.gc_multiplayer.selfPlayer.s_cID != Chars.catherine) {
                        destroyingViewsBySkill.Add(item2);
                    } else {
                        if(GameController.Instance.m_mode == GameMode.Survival && m.toLevel >= DebugSettings.Instance.i_surv_building2stone_lvl && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.catherine) {
                            AudioSet.playSFX("mp_overlevel6");
                        }
                        destroyingViews.Add(item2);
                        // CreateTile also overwrites the destination grid cell, so the grid points
                        // at the merge result instead of the sliding view.
                        TileView item3 = CreateTile(m.toX, m.toY, m.toLevel, m.ID);
                        item3.gameObject.SetActive(true);
                        // Parked far off screen and revealed by __handle_mov_1 once the slide
                        // finishes.
                        item3.transform.position = new Vector3(10000, 10000, 10000);
                        item3.transform.localScale = Vector3.one;
                        UpdateLogicalDepth_Moving(_ev, item3, true);
                        newViews_merged.Add(item3);
                    }
                    item.DoMove(trans_tile(m.fromX, m.fromY), trans_tile(m.toX, m.toY), f_movTime, true);
                    // Both merged views are flagged free now, so the pool may reuse them before
                    // the cleanup runs; __handle_mov_1 only returns views still flagged free.
                    item.b_inUse = false;
                    item.f_lastUsed = Time.time;
                    item2.b_inUse = false;
                    item2.f_lastUsed = Time.time;
                    destroyingViews.Add(item);
                }
            }
            for(int n = 0; n < _ev.l_creates.Count; n++) {
                CreateEventInfo o = _ev.l_creates[n];
                // Spawned tiles stay hidden until the cleanup; Pass creates appear immediately
                // there, Skill creates use their own animation, all others the normal spawn.
                TileView item4 = CreateTile(o.x, o.y, o.level, o.ID, o.bID, o.belong);
                item4.gameObject.SetActive(false);
                item4.UpdateLogicalDepth(BaseLogicalDepth(_ev.direction, o.x, o.y) + 1);
                if(o.type == CreateType.Pass) {
                    newViews_created_immediate.Add(item4);
                } else if(o.type == CreateType.Skill) {
                    newViews_createdBySkill.Add(item4);
                } else {
                    newViews_created.Add(item4);
                }
            }
            for(int p = 0; p < _ev.l_removes.Count; p++) {
                RemoveEventInfo q = _ev.l_removes[p];
                // Survival removals at or above the over-level threshold are ignored, matching the
                // skill branch of the merge handling.
                if(GameController.Instance.m_mode == GameMode.Survival && q.level >= DebugSettings.Instance.i_surv_building2stone_lvl) {
                    continue;
                }
                TileView item5 = d_tileViews[q.ID];
                // A view already queued for destruction by a merge is not removed a second time.
                if(destroyingViews.Contains(item5) || destroyingViewsBySkill.Contains(item5)) {
                    continue;
                }
                d_tileViews.Remove(q.ID);
                _keys_d_tileViews.Remove(q.ID);
                item5.b_inUse = false;
                item5.f_lastUsed = Time.time;
                if(q.type == RemoveType.Skill) {
                    removingViewsBySkill.Add(item5);
                } else {
                    removingViews.Add(item5);
                }
            }
            for(int r = 0; r < _ev.l_levels.Count; r++) {
                lvlingInfos.Add(_ev.l_levels[r]);
            }
            
            // Raises the frame rate for the animation and takes a token that is released one
            // second after the slide ends.
            Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
            int num = i_activeID++;
            l_activeAnimations.Add(num);
            __handle_mov_1_schedule(f_movTime, i);
            __handle_mov_2_schedule(f_movTime + 1f, num);
        }
    }

    /// <summary>
    /// Claims the first idle slot of l_mov_cleanup_pool (timer at or below zero); when all ten
    /// slots are busy the cleanup is not scheduled.
    /// </summary>
    private void __handle_mov_1_schedule(float _delay, int _pool_index) {
        for(int i = 0; i < l_mov_cleanup_pool.Count; i++) {
            if(l_mov_cleanup_pool[i]._timer <= 0) {
                l_mov_cleanup_pool[i]._timer = _delay;
                l_mov_cleanup_pool[i]._i = _pool_index;
                break;
            }
        }
    }

    /// <summary>
    /// Same slot search for releasing the animation token after the given delay.
    /// </summary>
    private void __handle_mov_2_schedule(float _delay, int _activeID) {
        for(int i = 0; i < l_mov_cleanup_anim.Count; i++) {
            if(l_mov_cleanup_anim[i]._timer <= 0) {
                l_mov_cleanup_anim[i]._timer = _delay;
                l_mov_cleanup_anim[i]._i = _activeID;
                break;
            }
        }
    }

    /// <summary>
    /// Each busy slot counts down by frame time and fires once on the frame its timer crosses zero;
    /// StopAllSequences zeroes every timer, which cancels pending cleanups.
    /// </summary>
    private void UpdateMovCleanupSchedule() {
        for(int i = 0; i < l_mov_cleanup_pool.Count; i++) {
            if(l_mov_cleanup_pool[i]._timer > 0) {
                l_mov_cleanup_pool[i]._timer -= Time.deltaTime;
                if(l_mov_cleanup_pool[i]._timer <= 0) {
                    __handle_mov_1(l_mov_cleanup_pool[i]._i);
                }
            }
        }
        for(int i = 0; i < l_mov_cleanup_anim.Count; i++) {
            if(l_mov_cleanup_anim[i]._timer > 0) {
                l_mov_cleanup_anim[i]._timer -= Time.deltaTime;
                if(l_mov_cleanup_anim[i]._timer <= 0) {
                    __handle_mov_2(l_mov_cleanup_anim[i]._i);
                }
            }
        }
    }

    /// <summary>
    /// Second half of a move, run from the countdown with the slot index saved by HandleMoveEvent;
    /// it restores static depths, frees merged views, animates removals and stone changes, reveals
    /// merge results and spawns.
    /// </summary>
    private void __handle_mov_1(int _pool_index)
    {
        MoveEvent moveEvent = _l_mov[_pool_index];

        List<LevelEventInfo> lvlingInfos = _ls_lvlingInfos[_pool_index];
        List<TileView> removingViews = _ls_removingViews[_pool_index];
        List<TileView> removingViewsBySkill = _ls_removingViewsBySkill[_pool_index];
        List<TileView> destroyingViews = _ls_destroyingViews[_pool_index];
        List<TileView> destroyingViewsBySkill = _ls_destroyingViewsBySkill[_pool_index];
        List<TileView> newViews_merged = _ls_newViews_merged[_pool_index];
        List<TileView> newViews_created = _ls_newViews_created[_pool_index];
        List<TileView> newViews_createdBySkill = _ls_newViews_createdBySkill[_pool_index];
        List<TileView> newViews_created_immediate = _ls_newViews_created_immediate[_pool_index];

        UpdateLogicalDepth_Static_All();
        for(int i = 0; i < destroyingViews.Count; i++) {
            // Skips views the pool has already handed out again since the merge flagged them free.
            if(!destroyingViews[i].b_inUse) {
                ReturnTileToPool(destroyingViews[i]);
            }
        }
        bool handled_stone_merge = false;
        for(int k = 0; k < removingViews.Count; k++) {
            TileView _view = removingViews[k];
            // A removed stone reports its whole count; its level is negated, so a level of -2
            // reports 2.
            if(GameUtils.GetTileType(_view.i_lvl) == TileType.Stone) {
                if(OnStoneReduce != null) {
                    OnStoneReduce(trans_tile(_view.x, _view.y), -_view.i_lvl);
                }
                handled_stone_merge = true;
            }
            Sequence s = DOTween.Sequence().SetId("tiles");
            // Waits for the duration DoCreate returns before pooling the view.
            s.AppendInterval(_view.DoCreate());
            s.AppendCallback(() => {
                ReturnTileToPool(_view);
            });
        }
        for(int k = 0; k < removingViewsBySkill.Count; k++) {
            TileView _view = removingViewsBySkill[k];
            Sequence s = DOTween.Sequence().SetId("tiles");
            s.AppendInterval(_view.DoDestroyBySkill());
            s.AppendCallback(() => {
                ReturnTileToPool(_view);
            });
        }

        for(int k = 0; k < destroyingViewsBySkill.Count; k++) {
            TileView _view = destroyingViewsBySkill[k];
            Sequence s = DOTween.Sequence().SetId("tiles");
            Utils.Callback(OnTileRemovedForSkill, _view.transform);
            s.AppendInterval(_view.DoDestroyBySkill());
            s.AppendCallback(() => {
                ReturnTileToPool(_view);
            });
        }
        // Applies level changes to surviving views; a stone whose negated level drops, say from -3
        // to -1, reports 3 - 1 = 2.
        for(int i = 0; i < lvlingInfos.Count; i++) {
            LevelEventInfo lvlingInfo = lvlingInfos[i];
            if(!d_tileViews.ContainsKey(lvlingInfo.ID)) {
                continue;
            }
            TileView item = d_tileViews[lvlingInfo.ID];
            item.UpdateStoneLevel(lvlingInfo.toLevel);

            if(GameUtils.GetTileType(lvlingInfo.level) == TileType.Stone && -lvlingInfo.level > -lvlingInfo.toLevel) {
                if(OnStoneReduce != null) {
                    OnStoneReduce(item.transform, -lvlingInfo.level - -lvlingInfo.toLevel);
                }
                handled_stone_merge = true;
            }
        }
        
        bool b_diamond_combined = false;
        for(int i = 0; i < newViews_merged.Count; i++) {
            // CreateTile parented the result to its cell, so a zero local position places it on
            // the cell after the off-screen parking.
            newViews_merged[i].gameObject.SetActive(true);
            newViews_merged[i].transform.localPosition = Vector3.zero;
            newViews_merged[i].DoMerged();

            if(OnMerge != null) {
                OnMerge(newViews_merged[i].transform, newViews_merged[i].i_lvl, handled_stone_merge);
            }
            // Levels above i_levels read the coin table at i_levels, e.g. with i_levels 12 a
            // level-15 merge reads l_coins[12].
            if(newViews_merged[i].i_lvl > 0 && GameSettings.Instance.l_coins[Mathf.Min(GameSettings.Instance.i_levels, newViews_merged[i].i_lvl)] > 0) {
                b_diamond_combined = true;
            }
        }
        if(newViews_merged.Count > 0 && OnAnyMerge != null) {
            OnAnyMerge(b_diamond_combined);
        }

        if(newViews_merged.Count > 0) {

            if(moveEvent.b_new) {
                AudioSet.playSFX("new");
            }
            
            // A merge producing the diamond level plays its own sound instead of a random merge
            // sound.
            bool had_diamond = false;
            for(int i = 0; i < newViews_merged.Count; i++) {
                if(newViews_merged[i].i_lvl == GameUtils.TileTypeSpToLvl(TileType.Diamond)) {
                    had_diamond = true;
                    break;
                }
            }
            if(had_diamond) {
                AudioSet.playSFX("mp_diamond");
            } else {
                AudioSet.playSFX(_mergeSFX[(int)UnityEngine.Random.Range(0, _mergeSFX.Length)]);
            }
        }
        for(int i = 0; i < newViews_created.Count; i++) {
            newViews_created[i].gameObject.SetActive(true);
            newViews_created[i].DoCreate(true);
        }
        for(int i = 0; i < newViews_created_immediate.Count; i++) {
            newViews_created_immediate[i].gameObject.SetActive(true);
            newViews_created_immediate[i].DoCreate(true, true);
        }
        for(int i = 0; i < newViews_createdBySkill.Count; i++) {
            newViews_createdBySkill[i].gameObject.SetActive(true);
            newViews_createdBySkill[i].DoCreateBySkill();
        }
    }

    private void __handle_mov_2(int _activeID)
    {
        l_activeAnimations.Remove(_activeID);
    }

    /// <summary>
    /// Spawns tiles outside a move; a view already in a target cell is dropped from the map,
    /// animated out and pooled before the new view takes the cell.
    /// </summary>
    public void HandleCreateEvent(CreateEvent _ev)
    {
        for(int i = 0; i < _ev.l_creates.Count; i++) {
            CreateEventInfo v = _ev.l_creates[i];
            if(tileViews[v.x, v.y] != null) {
                TileView _rmTile = tileViews[v.x, v.y];
                d_tileViews.Remove(_rmTile.ID);
                _keys_d_tileViews.Remove(_rmTile.ID);
                TweenCallback callback = delegate {
                    ReturnTileToPool(_rmTile);
                };
                Sequence s = DOTween.Sequence().SetId("tiles");
                s.AppendInterval(_rmTile.DoCreate());
                s.AppendCallback(callback);
                tileViews[v.x, v.y] = null;
            }
            TileView item = CreateTile(v.x, v.y, v.level, v.ID, v.bID, v.belong);
            // Static depth is used since no slide is in progress.
            item.UpdateLogicalDepth(BaseLogicalDepth(item.x, item.y));
            if(v.type == CreateType.Skill) {
                item.DoCreateBySkill();
            } else {
                item.DoCreate(true, v.type == CreateType.Pass);
            }
        }
        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        // Keeps the board marked as animating for one second.
        DG.Tweening.DOTween.
        Sequence().SetId("tiles").
        AppendInterval(1f).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }

    /// <summary>
    /// Removes tiles outside a move; Pass removals pool at once, others animate first and are
    /// pooled afterwards only if the pool has not handed the view out again meanwhile.
    /// </summary>
    public void HandleRemoveEvent(RemoveEvent _ev)
    {
        for(int i = 0; i < _ev.l_removes.Count; i++) {
            RemoveEventInfo rmvd = _ev.l_removes[i];
            // Survival tiles at or above the over-level threshold are left on the board.
            if(GameController.Instance.m_mode == GameMode.Survival && rmvd.level >= DebugSettings.Instance.i_surv_building2stone_lvl) {
                continue;
            }
            if(!d_tileViews.ContainsKey(rmvd.ID)) {
                Debug.LogError("ID not found: " + rmvd.ID + "\n" + LogIDs());
                continue;
            }
            TileView item = d_tileViews[rmvd.ID];
            d_tileViews.Remove(rmvd.ID);
            _keys_d_tileViews.Remove(rmvd.ID);
            tileViews[rmvd.x, rmvd.y] = null;
            item.b_inUse = false;
            if(rmvd.type == RemoveType.Pass) {
                ReturnTileToPool(item);
            } else {
                Sequence s = DOTween.Sequence().SetId("tiles");
                s.AppendInterval(item.DoCreate());
                s.AppendCallback(() => {
                    if(!item.b_inUse) {
                        ReturnTileToPool(item);
                    }
                });
            }
        }
        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        DG.Tweening.DOTween.
        Sequence().SetId("tiles").
        AppendInterval(1f).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }

    /// <summary>
    /// Replaces each upgraded tile with a new view at the new level; all new views are created
    /// before any old one is returned, so the pool cannot hand an old view straight back while it
    /// still stands for the tile.
    /// </summary>
    public void HandleUpgradeEvent(UpgradeEvent _ev)
    {
        List<TileView> oldViews = new List<TileView>();
        List<TileView> newViews = new List<TileView>();
        for(int i = 0; i < _ev.l_upgrades.Count; i++) {
            UpgradeEventInfo upd = _ev.l_upgrades[i];
            TileView item = d_tileViews[upd.ID];
            // CreateTile overwrites the map entry and grid cell for the same ID, leaving only the
            // local list holding the old view.
            TileView item2 = CreateTile(upd.x, upd.y, upd.toLevel, upd.ID);
            item2.gameObject.SetActive(false);
            item2.UpdateLogicalDepth(item.i_logicalDepth);
            oldViews.Add(item);
            newViews.Add(item2);
        }

        for(int i = 0; i < oldViews.Count; i++) {
            ReturnTileToPool(oldViews[i]);
        }
        for(int i = 0; i < newViews.Count; i++) {
            newViews[i].gameObject.SetActive(true);
            newViews[i].DoMerged(true);
        }
        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        DG.Tweening.DOTween.
        Sequence().SetId("tiles").
        AppendInterval(1f).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }

    /// <summary>
    /// Plays five random visual shuffles, the first after 0.2 s and the rest 0.1 s apart, then
    /// snaps every view to its real cell about 0.7 s in.
    /// </summary>
    public void HandleShuffleEvent(ShuffleEvent _ev)
    {
        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        DG.Tweening.DOTween.
        Sequence().SetId("tiles").
        AppendInterval(.2f).
        AppendCallback(delegate {
            RandomShuffle();
        }).
        AppendInterval(.1f).
        AppendCallback(delegate {
            RandomShuffle();
        }).
        AppendInterval(.1f).
        AppendCallback(delegate {
            RandomShuffle();
        }).
        AppendInterval(.1f).
        AppendCallback(delegate {
            RandomShuffle();
        }).
        AppendInterval(.1f).
        AppendCallback(delegate {
            RandomShuffle();
        }).
        AppendInterval(.1f).
        AppendCallback(delegate {
            _HandleShuffleEvent(_ev);
        }).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }
    /// <summary>
    /// Rebuilds the grid from the tile map's instances; each instance must already have a view
    /// under its ID.
    /// </summary>
    private void _HandleShuffleEvent(ShuffleEvent _ev)
    {
        tileViews = new TileView[size_x, size_y];
        foreach(KeyValuePair<string, Tile> pair in GameController.Instance.gc_tileMap.d_self_tileInstances) {
            Tile tile = pair.Value;
            TileView view = d_tileViews[tile.ID];
            view.transform.position = trans_tile(tile.x, tile.y).position;
            view.x = tile.x;
            view.y = tile.y;

            tileViews[tile.x, tile.y] = view;
        }
        UpdateLogicalDepth_Static_All();
    }

    /// <summary>
    /// Visual-only shuffle: every cell is paired with a random cell and the two views swap places
    /// instantly, without touching the tile map.
    /// </summary>
    private void RandomShuffle()
    {
        int num = 0;
        List<int> list = new List<int>();
        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                list.Add(GameUtils.Tile2Int(i, j));
            }
        }

        List<MoveEventInfo> list2 = new List<MoveEventInfo>();
        // Cell k in scan order is paired with the k-th entry of the shuffled list; pairs are
        // skipped when either cell was already swapped or both are the same cell.
        List<int> list3 = list.Shuffle<int>();
        List<int> list4 = new List<int>();
        num = 0;
        for(int k = 0; k < size_x; k++) {
            for(int l = 0; l < size_y; l++) {
                int num2 = k;
                int i3 = l;
                int index = list3[num];
                num++;
                Vector2 vector = GameUtils.Int2Tile(index);
                int num3 = (int)vector.x;
                int num4 = (int)vector.y;
                if(list4.Contains(GameUtils.Tile2Int(num2, i3))) {
                    continue;
                }
                if(list4.Contains(GameUtils.Tile2Int(num3, num4))) {
                    continue;
                }
                if(num2 == num3 && i3 == num4) {
                    continue;
                }
                TileView tileView = tileViews[num2, i3];
                TileView tileView2 = tileViews[num3, num4];

                // Empty cells take part as null IDs, so a tile can be swapped into an empty cell.
                string from = tileView == null ? null : tileView.ID;
                string to = tileView2 == null ? null : tileView2.ID;
                list2.Add(new MoveEventInfo().InitSwap(from, to, num2, i3, num3, num4));
                list4.Add(GameUtils.Tile2Int(num2, i3));
                list4.Add(GameUtils.Tile2Int(num3, num4));
            }
        }
        for(int i = 0; i < list2.Count; i++) {
            MoveEventInfo move = list2[i];
            TileView fromView = move.ID != null ? d_tileViews[move.ID] : null;
            TileView toView = move.toID != null ? d_tileViews[move.toID] : null;

            if(fromView != null) {
                fromView.transform.position = trans_tile(move.toX, move.toY).position;
                fromView.x = move.toX;
                fromView.y = move.toY;
            }
            if(toView != null) {
                toView.transform.position = trans_tile(move.fromX, move.fromY).position;
                toView.x = move.fromX;
                toView.y = move.fromY;
            }
            // Grid cells are written from the swapped views, including nulls, so empty cells move
            // too.
            tileViews[move.toX, move.toY] = fromView;
            tileViews[move.fromX, move.fromY] = toView;
        }
        UpdateLogicalDepth_Static_All();
    }

    /// <summary>
    /// Swaps pairs of tiles; both views are drawn at the depth of cell (0,0), the highest static
    /// depth, so they pass over every other tile, and static depths return after f_swpTime.
    /// </summary>
    public void HandleSwapEvent(SwapEvent _ev)
    {
        for(int i = 0; i < _ev.l_swaps.Count; i++) {
            MoveEventInfo swap = _ev.l_swaps[i];
            if(!d_tileViews.ContainsKey(swap.ID)) {
                continue;
            }
            TileView item = d_tileViews[swap.ID];
            item.UpdateLogicalDepth(BaseLogicalDepth(0, 0));
            item.DoSwap(trans_tile(swap.fromX, swap.fromY), trans_tile(swap.toX, swap.toY), f_swpTime, true);
            TileView item2 = d_tileViews[swap.toID];
            item2.UpdateLogicalDepth(BaseLogicalDepth(0, 0));
            item2.DoSwap(trans_tile(swap.toX, swap.toY), trans_tile(swap.fromX, swap.fromY), f_swpTime, true);
            // The grid is updated from the old coordinates before x and y are overwritten.
            tileViews[item.x, item.y] = item2;
            tileViews[item2.x, item2.y] = item;
            item.x = swap.toX;
            item.y = swap.toY;
            item2.x = swap.fromX;
            item2.y = swap.fromY;
        }
        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        DOTween.
        Sequence().SetId("tiles").
        AppendInterval(f_swpTime).
        AppendCallback(delegate {
            UpdateLogicalDepth_Static_All();
        }).
        AppendInterval(1f).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }

    /// <summary>
    /// Starts the rotation on every tracked view and rebuilds the grid from each view's x and y as
    /// they stand after DoClockwise.
    /// </summary>
    public void HandleRotateEvent(bool _AC)
    {
        tileViews = new TileView[size_x, size_y];
        foreach(KeyValuePair<string, TileView> d_tileView in d_tileViews) {
            d_tileView.Value.DoClockwise(f_rotTime, _AC);
            tileViews[d_tileView.Value.x, d_tileView.Value.y] = d_tileView.Value;
        }
    }

    /// <summary>
    /// Undoes one event stack: created tiles fade out, slides and merges replay backwards after
    /// f_spawnTime, removals and upgrades are restored, shuffles and swaps are reversed, and depths
    /// follow the reversed slide. Each list is walked from its end to undo in reverse order.
    /// </summary>
    public void HandleReverseEvent(EventStack _stack)
    {
        if(_stack.cre != null) {
            for(int i = _stack.cre.l_creates.Count - 1; i >= 0; i--) {
                CreateEventInfo info = _stack.cre.l_creates[i];
                TileView item = d_tileViews[info.ID];
                tileViews[info.x, info.y] = null;
                Sequence s = DG.Tweening.DOTween.Sequence().SetId("tiles");
                s.AppendInterval(item.DoCreate());
                s.AppendCallback(() => {
                    RemoveTile(info.ID);
                });
            }
        }
        Sequence sequence = DG.Tweening.DOTween.Sequence().SetId("tiles");
        sequence.AppendInterval(f_spawnTime);
        // Undoing a rotation returns right away, so remove, upgrade, shuffle and swap undo and the
        // animation token are skipped for that stack.
        if(_stack.mov != null && _stack.mov.b_inited) {
            if(_stack.mov.b_rotate) {
                HandleRotateEvent(_stack.mov.b_rotateClockwise);
                return;
            }
            // Tiles spawned by the move fade out and leave the map only when their animation ends.
            for(int k = _stack.mov.l_creates.Count - 1; k >= 0; k--) {
                CreateEventInfo info = _stack.mov.l_creates[k];
                TileView _tile = d_tileViews[info.ID];
                tileViews[info.x, info.y] = null;
                Sequence s = DG.Tweening.DOTween.Sequence().SetId("tiles");
                s.AppendInterval(_tile.DoCreate());
                s.AppendCallback(() => {
                    ReturnTileToPool(_tile);
                    d_tileViews.Remove(_tile.ID);
                    _keys_d_tileViews.Remove(_tile.ID);
                });
            }
            for(int l = _stack.mov.l_moves.Count - 1; l >= 0; l--) {
                MoveEventInfo move = _stack.mov.l_moves[l];
                TileView _tile = d_tileViews[move.ID];
                // Grid and coordinates jump back to the source cell at once, while the backward
                // slide starts after f_spawnTime.
                if(!move.b_merged) {
                    TweenCallback callback = delegate {
                        _tile.DoMove(trans_tile(move.fromX, move.fromY), trans_tile(move.toX, move.toY), f_movTime, false);
                    };
                    Sequence s = DOTween.Sequence().SetId("tiles");
                    s.AppendInterval(f_spawnTime);
                    s.AppendCallback(callback);
                    tileViews[_tile.x, _tile.y] = null;
                    _tile.x = move.fromX;
                    _tile.y = move.fromY;
                    tileViews[_tile.x, _tile.y] = _tile;
                } else {
                    // A merge is split into two tiles one level lower, e.g. toLevel 5 gives two
                    // level-4 tiles: one drawn at the destination that slides back to its source,
                    // and one left at the destination. Both reuse the original IDs, replacing the
                    // merged view's map entry.
                    TileView _newtile = CreateTile(move.fromX, move.fromY, move.toLevel - 1, move.ID);
                    _newtile.transform.position = trans_tile(move.toX, move.toY).position;
                    _newtile.gameObject.SetActive(false);
                    UpdateLogicalDepth_Moving(_stack.mov, _newtile, true);
                    TileView _toTile = CreateTile(move.toX, move.toY, move.toLevel - 1, move.toID);
                    _toTile.gameObject.SetActive(false);
                    UpdateLogicalDepth_Moving(_stack.mov, _toTile, true);
                    tileViews[_newtile.x, _newtile.y] = _newtile;
                    tileViews[_toTile.x, _toTile.y] = _toTile;
                    // The merged view plays its reverse animation and is pooled when that ends; it
                    // is held only by this closure.
                    float _removeTime = _tile.DoMerged(false);
                    TweenCallback cb2 = delegate {
                        ReturnTileToPool(_tile);
                    };
                    Sequence s1 = DOTween.Sequence().SetId("tiles");
                    s1.AppendInterval(_removeTime);
                    s1.AppendCallback(cb2);
                    TweenCallback cb3 = delegate {
                        _newtile.gameObject.SetActive(true);
                        _toTile.gameObject.SetActive(true);
                        _newtile.DoMove(trans_tile(move.fromX, move.fromY), trans_tile(move.toX, move.toY), f_movTime, false);
                    };
                    Sequence s2 = DOTween.Sequence().SetId("tiles");
                    s2.AppendInterval(f_spawnTime);
                    s2.AppendCallback(cb3);
                }
            }
        }
        // Removed tiles are recreated at their old cells and levels.
        if(_stack.rmv != null) {
            for(int m = _stack.rmv.l_removes.Count - 1; m >= 0; m--) {
                RemoveEventInfo info = _stack.rmv.l_removes[m];
                TileView item = CreateTile(info.x, info.y, info.level, info.ID);
                item.UpdateLogicalDepth(BaseLogicalDepth(item.x, item.y));
                item.DoCreate(true);
            }
        }
        if(_stack.upg != null) {
            for(int n = _stack.upg.l_upgrades.Count - 1; n >= 0; n--) {
                UpgradeEventInfo info = _stack.upg.l_upgrades[n];
                TileView oldView = d_tileViews[info.ID];
                // An upgrade is undone by creating the tile one level lower and pooling the
                // upgraded view.
                TileView newView = CreateTile(info.x, info.y, info.toLevel - 1, info.ID);
                newView.gameObject.SetActive(false);
                newView.UpdateLogicalDepth(BaseLogicalDepth(info.x, info.y) + 1);
                ReturnTileToPool(oldView);
                newView.gameObject.SetActive(true);
                newView.DoMerged();
            }
        }
        // Shuffle undo snaps each recorded pair back to its from/to cells.
        if(_stack.shf != null) {
            for(int i = _stack.shf.l_moves.Count - 1; i >= 0; i--) {
                MoveEventInfo move = _stack.shf.l_moves[i];
                TileView fromView = move.ID != null ? d_tileViews[move.ID] : null;
                TileView toView = move.toID != null ? d_tileViews[move.toID] : null;

                if(fromView != null) {
                    fromView.transform.position = trans_tile(move.fromX, move.fromY).position;
                    fromView.x = move.fromX; fromView.y = move.fromY;
                }
                if(toView != null) {
                    toView.transform.position = trans_tile(move.toX, move.toY).position;
                    toView.x = move.toX; toView.y = move.toY;
                }
                tileViews[move.fromX, move.fromY] = fromView;
                tileViews[move.toX, move.toY] = toView;
            }
            UpdateLogicalDepth_Static_All();
        }
        // The recorded pair swaps back; the grid is set from current coordinates before they
        // return to the source cells.
        if(_stack.swp != null) {
            for(int o = _stack.swp.l_swaps.Count - 1; o >= 0; o--) {
                MoveEventInfo _move = _stack.swp.l_swaps[o];
                TileView _tile = d_tileViews[_move.ID];
                _tile.UpdateLogicalDepth(BaseLogicalDepth(0, 0));
                TileView _tile2 = d_tileViews[_move.toID];
                _tile2.UpdateLogicalDepth(BaseLogicalDepth(0, 0));
                TweenCallback cb = delegate {
                    _tile.DoSwap(trans_tile(_move.fromX, _move.fromY), trans_tile(_move.toX, _move.toY), f_swpTime, false);
                    _tile2.DoSwap(trans_tile(_move.toX, _move.toY), trans_tile(_move.fromX, _move.fromY), f_swpTime, false);
                };
                Sequence s1 = DOTween.Sequence().SetId("tiles");
                s1.AppendInterval(f_spawnTime);
                s1.AppendCallback(cb);
                tileViews[_tile.x, _tile.y] = _tile2;
                tileViews[_tile2.x, _tile2.y] = _tile;
                _tile.x = _move.fromX;
                _tile.y = _move.fromY;
                _tile2.x = _move.toX;
                _tile2.y = _move.toY;
            }
        }

        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        // After f_spawnTime the board takes the reversed move's sliding depths, and once the slide
        // time passes it returns to static depths and releases the token.
        DOTween.Sequence().SetId("tiles").
        AppendInterval(f_spawnTime).
        AppendCallback(delegate {
            if(_stack.mov != null && _stack.mov.b_inited) {
                UpdateLogicalDepth_Moving_All(_stack.mov);
            }
        }).
        AppendInterval(f_movTime).
        AppendCallback(delegate {
            UpdateLogicalDepth_Static_All();
            l_activeAnimations.Remove(num);
        });
    }

    /// <summary>
    /// Shows the board and shadow hidden in Awake.
    /// </summary>
    public void Active()
    {
        go_parent.SetActive(true);
        go_shadow.SetActive(true);
    }

    /// <summary>
    /// In multiplayer a second animation follows, and on 5x5 boards the extra row and column blink
    /// 0.3 s after it; that sequence has no "tiles" tag, so StopAllSequences does not cancel it.
    /// </summary>
    public void PlayStartAnimation(bool _mp)
    {
        anim.Play("Start");
        if(_mp) {
            float delay = anim.Play("Start_MP") + 0.3f;
            DG.Tweening.DOTween.Sequence().AppendInterval(delay).AppendCallback(delegate {
                if(size_x == 5 && size_y == 5) {
                    AudioSet.playSFX("mp_5x5");
                    PlayBlink5x5();
                }
            });
        }

        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        DG.Tweening.DOTween.
        Sequence().SetId("tiles").
        AppendInterval(anim.Duration("Start") + 1f).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }

    /// <summary>
    /// Shrinks board and shadow to 80% and tints the shadow halfway to gray; b_gameover also
    /// darkens the sky colour and keeps level labels hidden.
    /// </summary>
    public void PlayGameOver()
    {
        Vector3 localScale = new Vector3(.8f, .8f, .8f);
        go_shadow.transform.localScale = localScale;
        go_parent.transform.localScale = localScale;

        tex_shadow.color = Color.Lerp(tex_shadow.color, Color.gray, .5f);
        b_gameover = true;
    }

    /// <summary>
    /// Blinks floor and tile in every cell with x or y equal to 4, the nine cells a 5x5 board adds
    /// to a 4x4 one; the arrays must be at least 5x5.
    /// </summary>
    public void PlayBlink5x5()
    {
        for(int i = 0; i < 5; i++) {
            for(int k = 0; k < 5; k++) {
                if(i == 4 || k == 4) {
                    if(tileViews_base[i,k] != null) {
                        tileViews_base[i, k].anim.Play("Blink");
                    }
                    if(tileViews[i, k] != null) {
                        tileViews[i, k].anim.Play("Blink");
                    }
                }
            }
        }
    }

    public void ResetGameOver()
    {
        Vector3 localScale = new Vector3(1f, 1f, 1f);
        go_shadow.transform.localScale = localScale;
        go_parent.transform.localScale = localScale;
        b_gameover = false;
    }

    /// <summary>
    /// Shakes the board toward the blocked direction, if enabled in debug settings, and holds the
    /// animation token for one second.
    /// </summary>
    public void HandleDidNotMove(MoveDirection _dir)
    {
        if(!DebugSettings.Instance.b_shakeWhenWrong) {
            return;
        }
        if(_dir == MoveDirection.DOWN) {
            anim.Play("ShakeB", true, true);
        } else if(_dir == MoveDirection.UP) {
            anim.Play("ShakeT", true, true);
        } else if(_dir == MoveDirection.LEFT) {
            anim.Play("ShakeL", true, true);
        } else if(_dir == MoveDirection.RIGHT) {
            anim.Play("ShakeR", true, true);
        } 
        AudioSet.playSFX("move_blocked");

        Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
        int num = i_activeID++;
        l_activeAnimations.Add(num);
        DG.Tweening.DOTween.
        Sequence().SetId("tiles").
        AppendInterval(1f).
        AppendCallback(delegate {
            l_activeAnimations.Remove(num);
        });
    }

    #endregion System Methods
	
	#region Public Methods

    /// <summary>
    /// Sets where the swap tween starts and its starting scale, rebuilds the board from the given
    /// tiles, then plays the animation.
    /// </summary>
    public void PlaySwap(List<List<Tile>> _tiles, Transform _from, float _scale)
    {
        twn_swap.from = _from;
        twn_swap_scale.from = new Vector3(_scale, _scale, _scale);
        InitFromPlayer(_tiles);
        anim.Play("Swap");
    }

    /// <summary>
    /// Takes a view from the pool for the level's tile type and dresses it with theme sprites; a
    /// building above i_levels also gets SetAdditional with the excess, e.g. level 14 with i_levels
    /// 12 gives 2.
    /// </summary>
    public TileView GetTileFromPool(int _level)
    {
        TileView view = null;
        if(GameUtils.GetTileType(_level) == TileType.Building) {
            view = pool_buildings.Get();
            view.s_theme = s_theme;
            view.Init();

            if(_level > GameSettings.Instance.i_levels) {
                view.SetAdditional(_level - GameSettings.Instance.i_levels);
            }

            if(view.spr_tile != null) {
                view.spr_tile.sprite = ResourceController.Instance.GetTileSprite(s_theme, _level);
            }
            view.spr_building.sprite = ResourceController.Instance.GetBuildingSprite(s_theme, _level);
            view.spr_light.sprite = ResourceController.Instance.GetBuildingLightSprite(s_theme, _level);

            if(view.spr_tile_white != null) {
                view.spr_tile_white.sprite = ResourceController.Instance.GetTileSprite(s_theme, _level);
            }
            view.spr_building_white.sprite = ResourceController.Instance.GetBuildingSprite(s_theme, _level);

            if(view.spr_tile != null) {
                // Multiplayer and single player use different materials on every sprite.
                view.spr_tile.material = (b_mp ? mat_mp : mat_sp);
            }
            if(view.spr_tile_white != null) {
                view.spr_tile_white.material = (b_mp ? mat_mp : mat_sp);
            }
            view.spr_building.material = view.spr_building_white.material = view.spr_light.material =
            (b_mp ? mat_mp : mat_sp);
        } else if(GameUtils.GetTileType(_level) == TileType.Stone) {
            view = pool_stones.Get();
            view.s_theme = s_theme;
            view.Init();
            view.SetStoneLevel(_level);
            view.spr_tile.sprite = ResourceController.Instance.GetTileSprite(s_theme, _level);
        } else if(GameUtils.GetTileType(_level) == TileType.Diamond) {
            view = pool_diamonds.Get();
            view.s_theme = s_theme;
            view.Init();
            view.spr_tile.sprite = ResourceController.Instance.GetTileSprite(s_theme, _level);
        } else if(GameUtils.GetTileType(_level) == TileType.Bomb) {
            view = pool_bombs.Get();
            view.s_theme = s_theme;
            view.Init();
            view.spr_tile.sprite = ResourceController.Instance.GetTileSprite(s_theme, _level);
        }
        view.view_controller = this;
        view.view_controller_ghost = null;
        return view;
    }

    /// <summary>
    /// Picks the pool from the view's current level type, so a view goes back to the pool matching
    /// its level; a level of none of the four types is not returned anywhere.
    /// </summary>
    public void ReturnTileToPool(TileView _view)
    {
        int lvl = _view.i_lvl;
        if(GameUtils.GetTileType(lvl) == TileType.Building) {
            pool_buildings.Return(_view);
        } else if(GameUtils.GetTileType(lvl) == TileType.Stone) {
            pool_stones.Return(_view);
        } else if(GameUtils.GetTileType(lvl) == TileType.Diamond) {
            pool_diamonds.Return(_view);
        } else if(GameUtils.GetTileType(lvl) == TileType.Bomb) {
            pool_bombs.Return(_view);
        }
    }

    public void ReturnUnusedToPool()
    {
        pool_buildings.ReturnUnusedToPool();
        pool_bombs.ReturnUnusedToPool();
        pool_stones.ReturnUnusedToPool();
        pool_diamonds.ReturnUnusedToPool();
    }

    public void ReturnAllToPool()
    {
        pool_buildings.ReturnAllToPool();
        pool_bombs.ReturnAllToPool();
        pool_stones.ReturnAllToPool();
        pool_diamonds.ReturnAllToPool();
    }

    /// <summary>
    /// Kills every "tiles" tween, drops all animation tokens and idles all countdown slots, so no
    /// pending move cleanup or token release fires afterwards.
    /// </summary>
    public void StopAllSequences()
    {
        l_activeAnimations.Clear();
        DOTween.Kill("tiles");

        for(int i = 0; i < l_mov_cleanup_anim.Count; i++) {
            l_mov_cleanup_anim[i]._timer = 0;
        }
        for(int i = 0; i < l_mov_cleanup_pool.Count; i++) {
            l_mov_cleanup_pool[i]._timer = 0;
        }
    }

    /// <summary>
    /// Clears the grid and ID map and frees every pooled view, leaving the floor and selector
    /// objects in place.
    /// </summary>
    public void RemoveAllTiles()
    {
        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                tileViews[i, j] = null;
            }
        }
        d_tileViews.Clear();
        _keys_d_tileViews.Clear();

        pool_buildings.ReturnAllToPool();
        pool_stones.ReturnAllToPool();
        pool_diamonds.ReturnAllToPool();
        pool_bombs.ReturnAllToPool();
    }
    
    /// <summary>
    /// Takes a pooled view, parents it to the cell and registers it in the grid and map, replacing
    /// any view already held there without returning it; HandleUpgradeEvent and the move merge rely
    /// on this.
    /// </summary>
    public TileView CreateTile(int _x, int _y, int _level, string _ID, int _bID = -1, int _belong = -1)
    {
        TileView res = GetTileFromPool(_level);
        res.belong = _belong;
        res.bID = _bID;
        res.uID = GameController.Instance.gc_multiplayer.s_selfID;
        res.anim.StopAll();
        trans_tile(_x, _y).SetParentAndResetLocalTransform(res.cachedTransform);
        res.cachedTransform.position = trans_tile(_x, _y).position;
        res.ID = _ID;
        res.x = _x;
        res.y = _y;
        res.i_lvl = _level;
        // Levels 1 to l_lightSch.Count use the schedule entry at level - 1, so level 1 reads entry
        // 0; any other level uses the fallback ranges.
        if(_level > 0 && _level <= l_lightSch.Count) {
            res.f_time_night_start = l_lightSch[Mathf.Min(_level - 1, l_lightSch.Count - 1)].range_night_start.Randomize();
            res.f_time_night_end = l_lightSch[Mathf.Min(_level - 1, l_lightSch.Count - 1)].range_night_end.Randomize();
        } else {
            res.f_time_night_start = range_night_start.Randomize();
            res.f_time_night_end = range_night_end.Randomize();
        }
        res.b_isNight = false;
        res.SetNight(false);
        res.SetColor(sky.currentTint);
        tileViews[_x, _y] = res;
        d_tileViews[_ID] = res;
        _keys_d_tileViews.AddIfNotContained(_ID);
        res.go_level.SetActive(b_showLevel);
        if(res.lbl_lvl_building != null) {
            res.lbl_lvl_building.text = _level.ToString();
        }
        res.UpdateSprite();
        return res;
    }

    /// <summary>
    /// Does nothing for an unknown ID; otherwise pools the view, stops its tweens and drops it from
    /// the map, leaving the grid cell untouched.
    /// </summary>
    public void RemoveTile(string _ID)
    {
        if(!d_tileViews.ContainsKey(_ID)) {
            return;
        }
        ReturnTileToPool(d_tileViews[_ID]);
        d_tileViews[_ID].anim.StopAll();
        d_tileViews.Remove(_ID);
        _keys_d_tileViews.Remove(_ID);
    }

    /// <summary>
    /// Destroys the old floor, selector and indicator objects over the old array size, then creates
    /// fresh ones for the current board size; pooled tiles are returned first because they may be
    /// parented under the cell anchors.
    /// </summary>
    public void InitStaticTiles()
    {
        ReturnAllToPool();
        d_tileViews.Clear();
        _keys_d_tileViews.Clear();
        for(int i = 0; i < tileViews_base.GetLength(1); i++) {
            for(int j = 0; j < tileViews_base.GetLength(0); j++) {
                TileView view1 = tileViews_base[j, i];
                if(view1 != null) {
                    Destroy(view1.gameObject);
                }
                TileSelectorView selector = tileViews_selector[j, i];
                if(selector != null) {
                    Destroy(selector.gameObject);
                }
                TileView view2 = tileViews_indicator[j, i];
                if(view2 != null) {
                    Destroy(view2.gameObject);
                }
            }
        }
        // Only the floor and tile arrays are resized; the selector and indicator arrays keep their
        // 5x5 shape.
        tileViews_base = new TileView[size_x, size_y];
        tileViews = new TileView[size_x, size_y];

        Sprite _sprite = ResourceController.Instance.GetTileBaseSprite(s_theme);
        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                TileView view = (TileView)Instantiate(prefab_tile_base);
                view.spr_tile.sprite = _sprite;
                view.spr_tile.material = (b_mp ? mat_mp : mat_sp);
                view.view_controller = this;
                view.x = i;
                view.y = j;
                trans_tile(i, j).SetParentAndResetLocalTransform(view.transform);
                view.transform.position = trans_tile(i, j).position;
                view.name = i + "_" + j;
                tileViews_base[i, j] = view;

                TileSelectorView selector = trans_tile(i, j).InstantiateTo(prefab_tile_selector);
                selector.name = i + "_" + j;
                tileViews_selector[i, j] = selector;
                // Copies of the loop counters are captured so each selector's callback reports its
                // own cell.
                int _x = i;
                int _y = j;
                selector.btn.SetCallback(() => {
                    InputController.Instance.SelectedCell(_x, _y);
                });
                // Selectors draw 8 above the static depth of their cell, above the tile there but
                // below the next row.
                selector.tile.UpdateLogicalDepth(8 + BaseLogicalDepth(_x, _y));

                TileView indicator = trans_tile(i, j).InstantiateTo(prefab_tile_indicator, false);
                indicator.name = i + "_" + j;
                tileViews_indicator[i, j] = indicator;
            }
        }

        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                tileViews_selector[i, j].gameObject.SetActive(false);
            }
        }

        // A board 5 wide is scaled to 80%.
        if(size_x == 5) {
            trans_tile(0, 0).parent.localScale = new Vector3(.8f, .8f, .8f);
        } else {
            trans_tile(0, 0).parent.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Resets for a new game with the tile map's size; sequences and coroutines are stopped before
    /// tiles are cleared so no callback touches a pooled view afterwards.
    /// </summary>
    public void Init(bool _mp = false)
    {
        b_mp = _mp;
        size_x = GameController.Instance.gc_tileMap.self_tileMap.size_x;
        size_y = GameController.Instance.gc_tileMap.self_tileMap.size_y;

        StopAllSequences();
        StopAllCoroutines();
        RemoveAllTiles();
        InitStaticTiles();
        UpdateLogicalDepth_Static_All();
        
        ResetGameOver();

        if(holeView != null) {
            holeView.gameObject.SetActive(false);
        }
        if(rocketView != null) {
            rocketView.gameObject.SetActive(false);
        }

        anim.Finish("Swap", true);
    }

    /// <summary>
    /// Restores a saved single-player board; the saved map is indexed [x][y] and empty tiles are
    /// skipped.
    /// </summary>
    public void InitFromProgress(Progress _progress)
    {
        b_mp = false;
        size_x = _progress.map.size_x;
        size_y = _progress.map.size_y;
        StopAllSequences();
        StopAllCoroutines();
        RemoveAllTiles();
        InitStaticTiles();
        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                Tile tile = _progress.map.ll_tiles[i][j];
                if(!tile.b_empty) {
                    TileView item = CreateTile(i, j, tile.level, tile.ID, tile.bID, tile.belong);
                    item.gameObject.SetActive(true);
                }
            }
        }
        ResetGameOver();
        UpdateLogicalDepth_Static_All();

        if(holeView != null) {
            holeView.gameObject.SetActive(false);
        }
        if(rocketView != null) {
            rocketView.gameObject.SetActive(false);
        }
    }

    public void InitFromPlayer()
    {
        InitFromPlayer(GameController.Instance.gc_tileMap.self_tileMap.ll_tiles);
    }

    /// <summary>
    /// Rebuilds the multiplayer board from the given tiles, indexed [x][y]; an empty list leaves
    /// the board empty, and this is also the recovery path when a move names an unknown ID.
    /// </summary>
    public void InitFromPlayer(List<List<Tile>> ll_tiles)
    {
        b_mp = true;
        size_x = GameController.Instance.gc_tileMap.self_tileMap.size_x;
        size_y = GameController.Instance.gc_tileMap.self_tileMap.size_y;
        StopAllSequences();
        StopAllCoroutines();
        RemoveAllTiles();
        InitStaticTiles();
        if(ll_tiles.Count > 0) {
            for(int i = 0; i < size_x; i++) {
                for(int j = 0; j < size_y; j++) {
                    Tile tile = ll_tiles[i][j];
                    if(!tile.b_empty) {
                        TileView item = CreateTile(i, j, tile.level, tile.ID, tile.bID, tile.belong);
                        item.gameObject.SetActive(true);
                    }
                }
            }
        }
        UpdateLogicalDepth_Static_All();
    }

    /// <summary>
    /// Shows a selector on every cell except the excluded ones, tells the input controller whether
    /// one or two cells are picked, and clears both selections.
    /// </summary>
    public void OpenSelection(List<Vector2> _excludes = null, GC.GC_Power.Type _type = GC.GC_Power.Type.Remove)
    {
        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                tileViews_selector[i, j].gameObject.SetActive(true);
            }
        }
        if(_excludes != null) {
            for(int i = 0; i < _excludes.Count; i++) {
                tileViews_selector[(int)_excludes[i].x, (int)_excludes[i].y].gameObject.SetActive(false);
            }
        }
        b_showingSelection = true;
        i_showingSelectionType = _type;

        if(_type == GC.GC_Power.Type.Swap) {
            InputController.Instance.SelectTwoCells(true);
        } else {
            InputController.Instance.SelectCells(true);
        }

        v2_selected_1 = new Vector2(-1, -1);
        v2_selected_2 = new Vector2(-1, -1);
        l_showingSelectionExcludes = _excludes;
    }

    /// <summary>
    /// Checks for null because the selector array may still be empty if no board was built yet.
    /// </summary>
    public void CloseSelection()
    {
        for(int i = 0; i < size_x; i++) {
            for(int j = 0; j < size_y; j++) {
                if(tileViews_selector[i, j] != null) {
                    tileViews_selector[i, j].gameObject.SetActive(false);
                }
            }
        }
        b_showingSelection = false;

        if(i_showingSelectionType == GC.GC_Power.Type.Swap) {
            InputController.Instance.SelectTwoCells(false);
        } else {
            InputController.Instance.SelectCells(false);
        }
    }

    /// <summary>
    /// In Swap mode both cells are read from the input controller; otherwise only the first
    /// selection is set.
    /// </summary>
    public void Selected(int x, int y)
    {
        if(i_showingSelectionType == GC.GC_Power.Type.Swap) {
            v2_selected_1 = InputController.Instance.v2_selectedCell_1;
            v2_selected_2 = InputController.Instance.v2_selectedCell_2;
        } else {
            v2_selected_1 = new Vector2(x, y);
        }
    }

    /// <summary>
    /// Arrow-key navigation across selectable cells. With nothing selected it takes the first free
    /// cell from a corner: RIGHT starts at (size_x-1,0) going column by column, UP at
    /// (size_x-1,size_y-1) and DOWN at (0,0) going row by row, LEFT at (0,size_y-1) column by
    /// column.
    /// </summary>
    public void Selected_Movement(MoveDirection _dir)
    {
        if(i_showingSelectionType != GC.GC_Power.Type.Swap) {
            if(v2_selected_1 == new Vector2(-1, -1)) {
                bool b_isRight = _dir == MoveDirection.RIGHT || _dir == MoveDirection.UP;
                bool b_isDown = _dir == MoveDirection.LEFT || _dir == MoveDirection.UP;
                bool b_isUp = _dir == MoveDirection.DOWN || _dir == MoveDirection.UP;

                if(b_isUp) {
                    for(int y = 0; y < size_y; y++) {
                        for(int x = 0; x < size_x; x++) {
                            int x1 = b_isRight ? (size_x - 1) - x : x;
                            int y1 = b_isDown ? (size_y - 1) - y : y;

                            if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y1))) {
                                InputController.Instance.SelectedCell(x1, y1);
                                return;
                            }
                        }
                    }
                } else {
                    for(int x = 0; x < size_x; x++) {
                        for(int y = 0; y < size_y; y++) {
                            int x1 = b_isRight ? (size_x - 1) - x : x;
                            int y1 = b_isDown ? (size_y - 1) - y : y;

                            if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y1))) {
                                InputController.Instance.SelectedCell(x1, y1);
                                return;
                            }
                        }
                    }
                }
            } else if(_dir == MoveDirection.UP) {
                // Steps to the next row up and tries cells at growing distance i from the current
                // column, left before right; a side that falls off the board repeats the current
                // column. From (2,1) on a 4-wide board row 2 tries (2,2), then (1,2) and (3,2),
                // then (0,2).
                for(int y = (int)v2_selected_1.y + 1; y < size_y; y++) {
                    for(int i = 0; i <= size_x - 1; i++) {
                        int x1 = ((int)v2_selected_1.x + i) > (size_x - 1) ? (int)v2_selected_1.x : ((int)v2_selected_1.x + i);
                        int x2 = ((int)v2_selected_1.x - i) < (0) ? (int)v2_selected_1.x : ((int)v2_selected_1.x - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x2, y))) {
                            InputController.Instance.SelectedCell(x2, y);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y))) {
                            InputController.Instance.SelectedCell(x1, y);
                            return;
                        }
                    }
                }
            } else if(_dir == MoveDirection.DOWN) {
                // Rows below are searched the same way, but the right-hand cell is tried first.
                for(int y = (int)v2_selected_1.y - 1; y >= 0; y--) {
                    for(int i = 0; i <= size_x - 1; i++) {
                        int x1 = ((int)v2_selected_1.x + i) > (size_x - 1) ? (int)v2_selected_1.x : ((int)v2_selected_1.x + i);
                        int x2 = ((int)v2_selected_1.x - i) < (0) ? (int)v2_selected_1.x : ((int)v2_selected_1.x - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y))) {
                            InputController.Instance.SelectedCell(x1, y);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x2, y))) {
                            InputController.Instance.SelectedCell(x2, y);
                            return;
                        }
                    }
                }
            } else if(_dir == MoveDirection.LEFT) {
                // Columns to the left are searched at growing row distance, lower row first.
                for(int x = (int)v2_selected_1.x - 1; x >= 0; x--) {
                    for(int i = 0; i <= size_y - 1; i++) {
                        int y1 = ((int)v2_selected_1.y + i) > (size_y - 1) ? (int)v2_selected_1.y : ((int)v2_selected_1.y + i);
                        int y2 = ((int)v2_selected_1.y - i) < (0) ? (int)v2_selected_1.y : ((int)v2_selected_1.y - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x, y2))) {
                            InputController.Instance.SelectedCell(x, y2);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x, y1))) {
                            InputController.Instance.SelectedCell(x, y1);
                            return;
                        }
                    }
                }
            } else if(_dir == MoveDirection.RIGHT) {
                // Columns to the right are searched at growing row distance, higher row first.
                for(int x = (int)v2_selected_1.x + 1; x < size_x; x++) {
                    for(int i = 0; i <= size_y - 1; i++) {
                        int y1 = ((int)v2_selected_1.y + i) > (size_y - 1) ? (int)v2_selected_1.y : ((int)v2_selected_1.y + i);
                        int y2 = ((int)v2_selected_1.y - i) < (0) ? (int)v2_selected_1.y : ((int)v2_selected_1.y - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x, y1))) {
                            InputController.Instance.SelectedCell(x, y1);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x, y2))) {
                            InputController.Instance.SelectedCell(x, y2);
                            return;
                        }
                    }
                }
            }
        } else {
            // In Swap mode the same search moves the first pick (key 1) while b_showingSelection_2
            // is false, and the second pick (key 2) from v2_selected_2 otherwise.
            if(!b_showingSelection_2) {
                if(v2_selected_1 == new Vector2(-1, -1)) {
                    bool b_isRight = _dir == MoveDirection.RIGHT || _dir == MoveDirection.UP;
                    bool b_isDown = _dir == MoveDirection.LEFT || _dir == MoveDirection.UP;
                    bool b_isUp = _dir == MoveDirection.DOWN || _dir == MoveDirection.UP;

                    if(b_isUp) {
                        for(int y = 0; y < size_y; y++) {
                            for(int x = 0; x < size_x; x++) {
                                int x1 = b_isRight ? (size_x - 1) - x : x;
                                int y1 = b_isDown ? (size_y - 1) - y : y;

                                if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y1))) {
                                    InputController.Instance.SelectCellByKey(x1, y1, 1);
                                    return;
                                }
                            }
                        }
                    } else {
                        for(int x = 0; x < size_x; x++) {
                            for(int y = 0; y < size_y; y++) {
                                int x1 = b_isRight ? (size_x - 1) - x : x;
                                int y1 = b_isDown ? (size_y - 1) - y : y;

                                if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y1))) {
                                    InputController.Instance.SelectCellByKey(x1, y1, 1);
                                    return;
                                }
                            }
                        }
                    }
                } else if(_dir == MoveDirection.UP) {
                    for(int y = (int)v2_selected_1.y + 1; y < size_y; y++) {
                        for(int i = 0; i <= size_x - 1; i++) {
                            int x1 = ((int)v2_selected_1.x + i) > (size_x - 1) ? (int)v2_selected_1.x : ((int)v2_selected_1.x + i);
                            int x2 = ((int)v2_selected_1.x - i) < (0) ? (int)v2_selected_1.x : ((int)v2_selected_1.x - i);
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x2, y))) {
                                InputController.Instance.SelectCellByKey(x2, y, 1);
                                return;
                            }
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y))) {
                                InputController.Instance.SelectCellByKey(x1, y, 1);
                                return;
                            }
                        }
                    }
                } else if(_dir == MoveDirection.DOWN) {
                    for(int y = (int)v2_selected_1.y - 1; y >= 0; y--) {
                        for(int i = 0; i <= size_x - 1; i++) {
                            int x1 = ((int)v2_selected_1.x + i) > (size_x - 1) ? (int)v2_selected_1.x : ((int)v2_selected_1.x + i);
                            int x2 = ((int)v2_selected_1.x - i) < (0) ? (int)v2_selected_1.x : ((int)v2_selected_1.x - i);
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y))) {
                                InputController.Instance.SelectCellByKey(x1, y, 1);
                                return;
                            }
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x2, y))) {
                                InputController.Instance.SelectCellByKey(x2, y, 1);
                                return;
                            }
                        }
                    }
                } else if(_dir == MoveDirection.LEFT) {
                    for(int x = (int)v2_selected_1.x - 1; x >= 0; x--) {
                        for(int i = 0; i <= size_y - 1; i++) {
                            int y1 = ((int)v2_selected_1.y + i) > (size_y - 1) ? (int)v2_selected_1.y : ((int)v2_selected_1.y + i);
                            int y2 = ((int)v2_selected_1.y - i) < (0) ? (int)v2_selected_1.y : ((int)v2_selected_1.y - i);
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x, y2))) {
                                InputController.Instance.SelectCellByKey(x, y2, 1);
                                return;
                            }
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x, y1))) {
                                InputController.Instance.SelectCellByKey(x, y1, 1);
                                return;
                            }
                        }
                    }
                } else if(_dir == MoveDirection.RIGHT) {
                    for(int x = (int)v2_selected_1.x + 1; x < size_x; x++) {
                        for(int i = 0; i <= size_y - 1; i++) {
                            int y1 = ((int)v2_selected_1.y + i) > (size_y - 1) ? (int)v2_selected_1.y : ((int)v2_selected_1.y + i);
                            int y2 = ((int)v2_selected_1.y - i) < (0) ? (int)v2_selected_1.y : ((int)v2_selected_1.y - i);
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x, y1))) {
                                InputController.Instance.SelectCellByKey(x, y1, 1);
                                return;
                            }
                            if(!l_showingSelectionExcludes.Contains(new Vector2(x, y2))) {
                                InputController.Instance.SelectCellByKey(x, y2, 1);
                                return;
                            }
                        }
                    }
                }
            } else if(v2_selected_2 == new Vector2(-1, -1)) {
                bool b_isRight = _dir == MoveDirection.RIGHT || _dir == MoveDirection.UP;
                bool b_isDown = _dir == MoveDirection.LEFT || _dir == MoveDirection.UP;
                bool b_isUp = _dir == MoveDirection.DOWN || _dir == MoveDirection.UP;

                if(b_isUp) {
                    for(int y = 0; y < size_y; y++) {
                        for(int x = 0; x < size_x; x++) {
                            int x1 = b_isRight ? (size_x - 1) - x : x;
                            int y1 = b_isDown ? (size_y - 1) - y : y;

                            if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y1))) {
                                InputController.Instance.SelectCellByKey(x1, y1, 2);
                                return;
                            }
                        }
                    }
                } else {
                    for(int x = 0; x < size_x; x++) {
                        for(int y = 0; y < size_y; y++) {
                            int x1 = b_isRight ? (size_x - 1) - x : x;
                            int y1 = b_isDown ? (size_y - 1) - y : y;

                            if(!l_showingSelectionExcludes.Contains(new Vector2(x1, y1))) {
                                InputController.Instance.SelectCellByKey(x1, y1, 2);
                                return;
                            }
                        }
                    }
                }
            } else if(_dir == MoveDirection.UP) {
                for(int num5 = (int)v2_selected_2.y + 1; num5 < size_y; num5++) {
                    for(int i = 0; i <= size_x - 1; i++) {
                        int x1 = ((int)v2_selected_2.x + i) > (size_x - 1) ? (int)v2_selected_2.x : ((int)v2_selected_2.x + i);
                        int x2 = ((int)v2_selected_2.x - i) < (0) ? (int)v2_selected_2.x : ((int)v2_selected_2.x - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x2, num5))) {
                            InputController.Instance.SelectCellByKey(x2, num5, 2);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x1, num5))) {
                            InputController.Instance.SelectCellByKey(x1, num5, 2);
                            return;
                        }
                    }
                }
            } else if(_dir == MoveDirection.DOWN) {
                for(int num5 = (int)v2_selected_2.y - 1; num5 >= 0; num5--) {
                    for(int i = 0; i <= size_x - 1; i++) {
                        int x1 = ((int)v2_selected_2.x + i) > (size_x - 1) ? (int)v2_selected_2.x : ((int)v2_selected_2.x + i);
                        int x2 = ((int)v2_selected_2.x - i) < (0) ? (int)v2_selected_2.x : ((int)v2_selected_2.x - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x1, num5))) {
                            InputController.Instance.SelectCellByKey(x1, num5, 2);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(x2, num5))) {
                            InputController.Instance.SelectCellByKey(x2, num5, 2);
                            return;
                        }
                    }
                }
            } else if(_dir == MoveDirection.LEFT) {
                for(int num6 = (int)v2_selected_2.x - 1; num6 >= 0; num6--) {
                    for(int i = 0; i <= size_y - 1; i++) {
                        int y1 = ((int)v2_selected_2.y + i) > (size_y - 1) ? (int)v2_selected_2.y : ((int)v2_selected_2.y + i);
                        int y2 = ((int)v2_selected_2.y - i) < (0) ? (int)v2_selected_2.y : ((int)v2_selected_2.y - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(num6, y2))) {
                            InputController.Instance.SelectCellByKey(num6, y2, 2);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(num6, y1))) {
                            InputController.Instance.SelectCellByKey(num6, y1, 2);
                            return;
                        }
                    }
                }
            } else if(_dir == MoveDirection.RIGHT) {
                for(int num6 = (int)v2_selected_2.x + 1; num6 < size_x; num6++) {
                    for(int i = 0; i <= size_y - 1; i++) {
                        int y1 = ((int)v2_selected_2.y + i) > (size_y - 1) ? (int)v2_selected_2.y : ((int)v2_selected_2.y + i);
                        int y2 = ((int)v2_selected_2.y - i) < (0) ? (int)v2_selected_2.y : ((int)v2_selected_2.y - i);
                        if(!l_showingSelectionExcludes.Contains(new Vector2(num6, y1))) {
                            InputController.Instance.SelectCellByKey(num6, y1, 2);
                            return;
                        }
                        if(!l_showingSelectionExcludes.Contains(new Vector2(num6, y2))) {
                            InputController.Instance.SelectCellByKey(num6, y2, 2);
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Remembers the setting but keeps labels hidden while the game is over.
    /// </summary>
    public void ShowLevel(bool _b)
    {
        b_showLevel = _b;
        _SetLabelActive(_b && !b_gameover);
    }

    /// <summary>
    /// Shows or hides level labels and dims every widget not in a view's level-widget list to alpha
    /// 100/255 while labels are shown, restoring full alpha when hidden.
    /// </summary>
    private void _SetLabelActive(bool _b) {
        foreach(KeyValuePair<string, TileView> pair in d_tileViews) {
            pair.Value.go_level.SetActive(_b);
            if(_b && pair.Value.lbl_lvl_building != null) {
                pair.Value.lbl_lvl_building.text = pair.Value.i_lvl.ToString();
            }
            for(int j = 0; j < pair.Value.l_wids.Count; j++) {
                if(!pair.Value.l_wids_level.Contains(pair.Value.l_wids[j])) {
                    pair.Value.l_wids[j].alpha = _b ? 100f / 255f : 1f;
                }
            }
        }
    }

    /// <summary>
    /// Switches building lights by the sky's position along its tints. Each view has its own random
    /// window; an end value above the tint count wraps the window past the end of the cycle.
    /// </summary>
    public void UpdateNight()
    {
        float n = sky.current;
        for(int i = 0; i < _keys_d_tileViews.Count; i++) {
            TileView item = d_tileViews[_keys_d_tileViews[i]];
            if(item.i_lvl < 0) {
                continue;
            }

            // Levels index the schedule at level - 1, clamped to the last entry.
            if(l_lightSch[Mathf.Min(item.i_lvl - 1, l_lightSch.Count - 1)].b_alwaysOn) {
                if(!item.b_showingNight) {
                    item.SetNight(true);
                }
            } else {
                bool b_isNightStart = n > item.f_time_night_start;
                bool b1 = false;
                // Wrapped window example: with 8 tints, start 6 and end 9, at n = 1.5 the test 9.5
                // > 9 and 1.5 < 6 ends the night; at n = 7 the start has passed and 7 < 6 fails,
                // so it is still night.
                if(item.f_time_night_end > sky.tints.Count) {
                    b1 = (n + sky.tints.Count) > item.f_time_night_end && n < item.f_time_night_start;
                } else {
                    b1 = n > item.f_time_night_end;
                }
                if(b1) {
                    b_isNightStart = false;
                }
                // A night begins once per window, and lights only come on if the roll beats
                // f_night_show_chance.
                if(b_isNightStart && !item.b_isNight) {
                    item.b_isNight = true;
                    if(UnityEngine.Random.value < l_lightSch[Mathf.Min(item.i_lvl - 1, l_lightSch.Count - 1)].f_night_show_chance) {
                        item.SetNight(true);
                    }
                }
                // When a window whose lights were shown ends, lights go off and a new window is
                // rolled; otherwise only the flag is cleared.
                if(b1 && item.b_isNight && item.b_showingNight) {
                    item.SetNight(false);
                    item.f_time_night_start = l_lightSch[Mathf.Min(item.i_lvl - 1, l_lightSch.Count - 1)].range_night_start.Randomize();
                    item.f_time_night_end = l_lightSch[Mathf.Min(item.i_lvl - 1, l_lightSch.Count - 1)].range_night_end.Randomize();
                } else if(b1) {
                    item.b_isNight = false;
                }
            }
        }
    }

    /// <summary>
    /// After game over the sky colour is blended halfway toward a dark gray; selection colours
    /// follow their tweens each frame.
    /// </summary>
    public void UpdateColor()
    {
        if(!b_gameover) {
            color_sky = sky.currentTint;
        } else {
            color_sky = Color.Lerp(sky.currentTint, new Color(.25f, .25f, .25f), .5f);
        }

        color_selection = twn_color_selection.value;
        color_selected = twn_color_selected.value;
    }

    public void UpdateShadowColor(Color _c) {
        // Keeps the given colour but fixes alpha at 150/255.
        tex_shadow.color = new Color(_c.r, _c.g, _c.b, 150f / 255f);
    }

    /// <summary>
    /// Outside Classic mode the excluded cells are recomputed from the tile map every frame for the
    /// open power type, and the first selection is cleared if its cell has become excluded.
    /// </summary>
    public void UpdateSelection()
    {
        if(b_showingSelection && GameController.Instance.m_mode != GameMode.Classic) {
            if(i_showingSelectionType == GC.GC_Power.Type.Remove) {
                GameController.Instance.gc_tileMap.self_tileMap.GetNonBuildings(ref l_showingSelectionExcludes);
            } else if(i_showingSelectionType == GC.GC_Power.Type.Remove_Stone) {
                GameController.Instance.gc_tileMap.self_tileMap.GetNonStone(ref l_showingSelectionExcludes);
            } else if(i_showingSelectionType == GC.GC_Power.Type.Upgrade) {
                GameController.Instance.gc_tileMap.self_tileMap.GetNonUpgradables(ref l_showingSelectionExcludes);
            }

            for(int i = 0; i < size_x; i++) {
                for(int j = 0; j < size_y; j++) {
                    tileViews_selector[i, j].gameObject.SetActive(true);
                }
            }

            if(l_showingSelectionExcludes != null) {
                for(int i = 0; i < l_showingSelectionExcludes.Count; i++) {
                    tileViews_selector[(int)l_showingSelectionExcludes[i].x, (int)l_showingSelectionExcludes[i].y].gameObject.SetActive(false);
                }
            }

            if(l_showingSelectionExcludes != null && l_showingSelectionExcludes.Contains(v2_selected_1)) {
                v2_selected_1 = new Vector2(-1, -1);
            }
        }
    }

    /// <summary>
    /// Subscriptions must stay matched with removeListeners; OnEnable and OnDisable call the pair
    /// so a disabled controller ignores game events.
    /// </summary>
    public void addListeners()
    {
        GameController.OnMove += _onMove;
        GameController.OnRemove += _onRemove;
        GameController.OnUpgrade += _onUpgrade;
        GameController.OnSwap += _onSwap;
        GameController.OnCreate += _onCreate;
        GameController.OnReverse += _onReverse;
        GameController.OnShuffle += _onShuffle;
        GameController.OnOpenSelection += _onOpenSelection;

        InputController.OnCellSelected += _onCellSelected;
        InputController.OnCellSelected_Movement += _onCellSelected_Movement;

        GameController.OnDidNotMove += _onDidNotMove;

        GameController.OnAddIndicator_Pass += _onAddIndicatorPass;

        GameController.OnGameOver += _OnGameOver;
    }

    [ContextMenu("test game over")]
    void _OnGameOver() {
        _SetLabelActive(false);
    }

    public void removeListeners()
    {
        GameController.OnMove -= _onMove;
        GameController.OnRemove -= _onRemove;
        GameController.OnUpgrade -= _onUpgrade;
        GameController.OnSwap -= _onSwap;
        GameController.OnCreate -= _onCreate;
        GameController.OnReverse -= _onReverse;
        GameController.OnShuffle -= _onShuffle;
        GameController.OnOpenSelection -= _onOpenSelection;

        InputController.OnCellSelected -= _onCellSelected;
        InputController.OnCellSelected_Movement -= _onCellSelected_Movement;

        GameController.OnDidNotMove -= _onDidNotMove;

        GameController.OnAddIndicator_Pass -= _onAddIndicatorPass;

        GameController.OnGameOver -= _OnGameOver;
    }

    private void _onMove(MoveEvent _mov)
    {
        HandleMoveEvent(_mov);
    }

    private void _onRemove(RemoveEvent _rmv)
    {
        HandleRemoveEvent(_rmv);
    }

    private void _onUpgrade(UpgradeEvent _upg)
    {
        HandleUpgradeEvent(_upg);
    }

    private void _onSwap(SwapEvent _mv)
    {
        HandleSwapEvent(_mv);
    }

    private void _onCreate(CreateEvent _cre)
    {
        HandleCreateEvent(_cre);
    }

    /// <summary>
    /// Only the first stack in the list is undone.
    /// </summary>
    private void _onReverse(List<EventStack> _ev)
    {
        HandleReverseEvent(_ev[0]);
    }

    private void _onShuffle(ShuffleEvent _ev)
    {
        HandleShuffleEvent(_ev);
    }

    private void _onOpenSelection(List<Vector2> _ex, GC.GC_Power.Type _type)
    {
        OpenSelection(_ex, _type);
    }

    private void _onCellSelected(int x, int y)
    {
        Selected(x, y);
    }

    private void _onCellSelected_Movement(MoveDirection _dir) {
        Selected_Movement(_dir);
    }

    private void _onDidNotMove(MoveDirection _dir)
    {
        HandleDidNotMove(_dir);
    }

    /// <summary>
    /// A pending drop indicator for one tile that counts down; it becomes visible once under two
    /// seconds remain.
    /// </summary>
    [System.Serializable]
    public class Indicator {
        public int ID;
        public int tile;
        public float timer;
        public int level;
        public int bID;
        public int index;
        public IndicatorType type;
    }

    /// <summary>
    /// Every pending indicator; the dictionaries and list below hold only the active ones, indexed
    /// by ID and by tile.
    /// </summary>
    private List<Indicator> _l_indicators = new List<Indicator>();
    private Dictionary<int, Indicator> _d_activeIndicatorsByID = new Dictionary<int, Indicator>();
    private Dictionary<int, List<Indicator>> _d_activeIndicatorsByTile = new Dictionary<int, List<Indicator>>();
    private List<Indicator> _l_activeIndicators = new List<Indicator>();

    /// <summary>
    /// Tag views by indicator ID and one highlight view per tile; both lists mirror their
    /// dictionaries so views can be released while iterating by index.
    /// </summary>
    private Dictionary<int, ItemDropIndicator> _d_activeIndicatorViewByID = new Dictionary<int, ItemDropIndicator>();
    private List<ItemDropIndicator> _l_activeIndicatorView = new List<ItemDropIndicator>();
    private Dictionary<int, ItemDropIndicator> _d_activeIndicatorTileViewByTile = new Dictionary<int, ItemDropIndicator>();
    private List<ItemDropIndicator> _l_activeIndicatorTileView = new List<ItemDropIndicator>();

    /// <summary>
    /// Turns a pass event into a pending indicator with a fresh increasing ID.
    /// </summary>
    private void _onAddIndicatorPass(PassStateSmall _small) {
        Indicator _indicator = new Indicator() {
            ID = _i_indicatorID ++,
            tile = _small.i_tile,
            timer = _small.f_time,
            level = _small.i_lvl,
            bID = _small.i_bID,
            index = _small.i_from,
            type = _small.type
        };
        _l_indicators.Add(_indicator);
    }

    public float f_timer;

    /// <summary>
    /// Each frame counts indicators down, activates them under two seconds and drops them at zero,
    /// then gives every active indicator a stacked tag view and each tile one highlight, and
    /// finally pools views whose indicator is gone. Does nothing without a local player.
    /// </summary>
    public void UpdateIndicators()
    {
        if(GameController.Instance.gc_multiplayer.selfPlayer == null) {
            return;
        }
        // Walks backwards so RemoveAt does not skip entries.
        for(int i = _l_indicators.Count - 1; i >= 0; i--) {
            _l_indicators[i].timer -= Time.deltaTime;
            if(_l_indicators[i].timer <= 0) {
                RemoveFromActiveIndicators(_l_indicators[i]);
                _l_indicators.RemoveAt(i);
            } else if(_l_indicators[i].timer < 2 && !_d_activeIndicatorsByID.ContainsKey(_l_indicators[i].ID)) {
                AddToActiveIndicators(_l_indicators[i]);
            }
        }

        // Checks every tile index up to that of the last cell.
        for(int i = 0; i < GameUtils.Tile2Int(size_x - 1, size_y - 1) + 1; i++) {
            if(_d_activeIndicatorsByTile.ContainsKey(i)) {
                int key = i;
                Vector2 v2 = GameUtils.Int2Tile(key);
                int x = (int)v2.x;
                int y = (int)v2.y;

                List<Indicator> l_inc = _d_activeIndicatorsByTile[key];
                for(int j = 0; j < l_inc.Count; j++) {
                    Indicator _inc = l_inc[j];
                    if(!_d_activeIndicatorViewByID.ContainsKey(_inc.ID)) {
                        ItemDropIndicator _indicatorView = pool_tags.Get();
                        _indicatorView.tile = _inc.tile;
                        _indicatorView.ID = _inc.ID;
                        _indicatorView.SetType(s_theme, _inc.type);
                        _d_activeIndicatorViewByID[_inc.ID] = _indicatorView;
                        _l_activeIndicatorView.Add(_indicatorView);
                        UpdateLogicalDepth_Indicator(_indicatorView);
                    }
                    // Tags on one tile stack by their order j in the tile's list.
                    _d_activeIndicatorViewByID[_inc.ID].SetPosition(trans_tile(x, y), j);

                    // The last indicator of a tile drives the highlight, so the highlight carries
                    // its ID and index and is released when that indicator is no longer active.
                    if(j == l_inc.Count - 1) {
                        if(!_d_activeIndicatorTileViewByTile.ContainsKey(key)) {
                            ItemDropIndicator i_view = pool_highlight.Get();
                            i_view.tile = _inc.tile;
                            _d_activeIndicatorTileViewByTile[key] = i_view;
                            _l_activeIndicatorTileView.Add(i_view);
                            UpdateLogicalDepth_Indicator(i_view);
                        }
                        _d_activeIndicatorTileViewByTile[key].ID = _inc.ID;
                        _d_activeIndicatorTileViewByTile[key].SetPosition(trans_tile(x, y), 0);
                        _d_activeIndicatorTileViewByTile[key].SetIndex(s_theme, _inc.index);
                    }
                }
            }
        }

        for(int i = _l_activeIndicatorView.Count - 1; i >= 0; i--) {
            ItemDropIndicator _inc = _l_activeIndicatorView[i];
            if(!_d_activeIndicatorsByID.ContainsKey(_inc.ID)) {
                pool_tags.Return(_inc);
                _d_activeIndicatorViewByID.Remove(_inc.ID);
                _l_activeIndicatorView.RemoveAt(i);
            }
        }

        for(int i = _l_activeIndicatorTileView.Count - 1; i >= 0; i--) {
            ItemDropIndicator _inc = _l_activeIndicatorTileView[i];
            if(!_d_activeIndicatorsByID.ContainsKey(_inc.ID)) {
                pool_highlight.Return(_inc);
                _d_activeIndicatorTileViewByTile.Remove(_inc.tile);
                _l_activeIndicatorTileView.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Registers an indicator in all three active collections; a tile's list is created on first
    /// use.
    /// </summary>
    private void AddToActiveIndicators(Indicator _inc)
    {
        _l_activeIndicators.Add(_inc);
        if(!_d_activeIndicatorsByTile.ContainsKey(_inc.tile)) {
            _d_activeIndicatorsByTile[_inc.tile] = new List<Indicator>();
        }
        _d_activeIndicatorsByTile[_inc.tile].Add(_inc);
        _d_activeIndicatorsByID[_inc.ID] = _inc;
    }

    /// <summary>
    /// Leaves the tile's list in place even when it becomes empty; an empty list draws nothing.
    /// </summary>
    private void RemoveFromActiveIndicators(Indicator _inc)
    {
        _l_activeIndicators.Remove(_inc);
        if(_d_activeIndicatorsByTile.ContainsKey(_inc.tile)) {
            _d_activeIndicatorsByTile[_inc.tile].Remove(_inc);
        }
        _d_activeIndicatorsByID.Remove(_inc.ID);
    }

	private void OnEnable()
    {
        addListeners();
    }
    
    private void OnDisable()
    {
        removeListeners();
    }

    private void OnDestroy()
    {
    }

    #endregion Public Methods
	
	#region Utilities
    /// <summary>
    /// Worked values with i_startingDepth 0 on a horizontal move: (0,0) gives 54, (3,0) gives 48,
    /// (0,1) gives 38, so each row sits 16 apart and columns 2 apart. UP and DOWN swap x and y,
    /// making columns the major key.
    /// </summary>
    private int BaseLogicalDepth(MoveDirection _dir, int x, int y) {
        // 48 - 16y + (6 - 2 * x)
        if(_dir == MoveDirection.LEFT || _dir == MoveDirection.RIGHT) {
            return 48 - 16 * y + (6 - 2 * x) + i_startingDepth;
        } else {
            return 48 - 16 * x + (6 - 2 * y) + i_startingDepth;
        }
    }

    /// <summary>
    /// Static depth uses the horizontal layout, so lower rows and lower columns draw on top.
    /// </summary>
    public int BaseLogicalDepth(int x, int y)
    {
        return BaseLogicalDepth(MoveDirection.LEFT, x, y);
    }

    /// <summary>
    /// Dumps the grid top row first, one line per row, writing "n" for empty cells and ID_level
    /// otherwise; used in error logs.
    /// </summary>
    public string LogIDs()
    {
        string s = string.Empty;
        for(int y = size_y - 1; y >= 0; y--) {
            for(int x = 0; x < size_x; x++) {
                s += tileViews[x, y] == null ? "n" : tileViews[x, y].ID + "_" + tileViews[x, y].i_lvl;
                s += x == size_x - 1 ? "\n" : ",";
            }
        }
        return s;
    }

    #endregion Utilities

    /// <summary>
    /// Next slot in the ring of five move buffers below; each list set is indexed by the same slot.
    /// </summary>
    private int _pool_index;
    private List<MoveEvent> _l_mov = new List<MoveEvent>(){null, null, null, null, null};
    private List<List<LevelEventInfo>> _ls_lvlingInfos = new List<List<LevelEventInfo>>(){
        new List<LevelEventInfo>(16), 
        new List<LevelEventInfo>(16), 
        new List<LevelEventInfo>(16), 
        new List<LevelEventInfo>(16), 
        new List<LevelEventInfo>(16)
    };
    private List<List<TileView>> _ls_removingViews = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_removingViewsBySkill = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_destroyingViews = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_destroyingViewsBySkill = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_newViews_merged = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_newViews_created = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_newViews_createdBySkill = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };
    private List<List<TileView>> _ls_newViews_created_immediate = new List<List<TileView>>(){
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16), 
        new List<TileView>(16)
    };

    /// <summary>
    /// Countdown slot; a timer at or below zero means idle, and the initial -1 starts every slot
    /// idle.
    /// </summary>
    public class MovCleanUp {
        public int _i;
        public float _timer = -1;
    }

    private string[] _moveSFX = new string[]{"move0", "move1", "move2", "move3"};
    private string[] _mergeSFX = new string[]{"merge0", "merge1", "merge2", "merge3"};

    /// <summary>
    /// Ten countdown slots for deferred move cleanups, each holding a buffer slot index.
    /// </summary>
    public List<MovCleanUp> l_mov_cleanup_pool = new List<MovCleanUp>(){
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp()
    };

    /// <summary>
    /// Ten countdown slots that release animation tokens, each holding a token ID.
    /// </summary>
    public List<MovCleanUp> l_mov_cleanup_anim = new List<MovCleanUp>(){
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp(),
        new MovCleanUp()
    };

    private List<int> _active_indicators = new List<int>();
    private List<int> _active_indicators_index = new List<int>();
    private List<int> _active_indicators_bomb = new List<int>();
    private List<int> _active_indicators_stone = new List<int>();

    [ContextMenu("Fill pools")]
    void d_debug()
    {
        NGUITools.DestroyChildren(pool_buildings.parent);
        pool_buildings.items.Clear();
        for (int i = 0; i < 40; i++ )
        {
            TileView item = (TileView)Instantiate(prefab_tile_building);
            pool_buildings.parent.SetParentAndResetLocalTransform(item.transform);
            pool_buildings.items.Add(item);
        }

        if(pool_stones.parent != null)
        {
            NGUITools.DestroyChildren(pool_stones.parent);
            pool_stones.items.Clear();
            for(int i = 0; i < 40; i++) {
                TileView item = (TileView)Instantiate(prefab_tile_stone);
                pool_stones.parent.SetParentAndResetLocalTransform(item.transform);
                pool_stones.items.Add(item);
            }
        }

        if(pool_diamonds.parent != null) {
            NGUITools.DestroyChildren(pool_diamonds.parent);
            pool_diamonds.items.Clear();
            for(int i = 0; i < 25; i++) {
                TileView item = (TileView)Instantiate(prefab_tile_diamond);
                pool_diamonds.parent.SetParentAndResetLocalTransform(item.transform);
                pool_diamonds.items.Add(item);
            }
        }

        if(pool_bombs.parent != null) {
            NGUITools.DestroyChildren(pool_bombs.parent);
            pool_bombs.items.Clear();
            for(int i = 0; i < 25; i++) {
                TileView item = (TileView)Instantiate(prefab_tile_bomb);
                pool_bombs.parent.SetParentAndResetLocalTransform(item.transform);
                pool_bombs.items.Add(item);
            }
        }
    }

    [ContextMenu("Fill pools indicators")]
    void d_debug2() {
        NGUITools.DestroyChildren(pool_tags.parent);
        pool_tags.items.Clear();
        for(int i = 0; i < 25; i++) {
            ItemDropIndicator item = (ItemDropIndicator)Instantiate(prefab_tile_indicator_tag);
            pool_tags.parent.SetParentAndResetLocalTransform(item.transform);
            pool_tags.items.Add(item);
        }

        NGUITools.DestroyChildren(pool_highlight.parent);
        pool_highlight.items.Clear();
        for(int i = 0; i < 25; i++) {
            ItemDropIndicator item = (ItemDropIndicator)Instantiate(prefab_tile_indicator_hightlight);
            pool_highlight.parent.SetParentAndResetLocalTransform(item.transform);
            pool_highlight.items.Add(item);
        }
    }

    [ContextMenu("Rotate")]
    void d_rotate()
    {
        Sequence s1 = DOTween.Sequence();
        s1.AppendInterval(1f);
        s1.AppendCallback(delegate {
            foreach(KeyValuePair<string, TileView> d_tileView in d_tileViews) {
                d_tileView.Value.DoClockwise(f_movTime, false);
            }
        });
    }

    [ContextMenu("Init static tiles")]
    void d_init()
    {
        InitStaticTiles();
    }

    [ContextMenu("Remove all")]
    void d_rm()
    {
        RemoveAllTiles();
    }

    [ContextMenu("d")]
    public void dd()
    {
        for(int i = 0; i < 5; i++) {
            for(int j = 0; j < 5; j++) {
                if(i == 4 || j == 4) {
                    trans_tile(i, j).GetChild(0).name = "_" + trans_tile(i, j).GetChild(0).name;
                }
            }
        }
    }

    [ContextMenu("debug")]
    public void d_d()
    {
        Sequence s1 = DOTween.Sequence();
        s1.AppendInterval(2f);
        s1.AppendCallback(delegate {
            PlayBlink5x5();
        });
    }
}
