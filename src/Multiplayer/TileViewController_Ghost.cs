/*
 * Mirrors one opponent's board with pooled tile views and rebuilds it from scratch, not tile by
 * tile. Every GC_Ghost event for s_playerID clears the dictionary and pools, then redraws each
 * non-empty cell of that player's tile map through CreateTile. Init resets the view and hides the
 * hole and rocket effects. PlayGameOver shrinks and greys the board until ResetGameOver. Events
 * are received only while the component is enabled.
 */
using System.Collections.Generic;
using Ixnonia;
using UnityEngine;

/// <summary>
/// The small board of one opponent in a survival match (ViewController keeps three). It shows the
/// opponent's board in gc_ghost (TileMapOf(s_playerID)) and draws it again whenever that board
/// changes (GC_Ghost's events and packets). Modelled on TileViewController, without the input,
/// selection and move animations of the own board.
/// </summary>
public class TileViewController_Ghost : MonoBehaviour
{
    /// <summary>
    /// There is one pool per tile type. CreateTile chooses among them by GameUtils.GetTileType, and
    /// RemoveAllTiles returns every view to its pool.
    /// </summary>
    public TileViewController.TileViewPool pool_buildings;
    public TileViewController.TileViewPool pool_stones;
    public TileViewController.TileViewPool pool_diamonds;
    public TileViewController.TileViewPool pool_bombs;

    public TweenTransformVariant twn_swap;
    public TweenScale twn_swap_scale;

    public List<Transform> trans_tiles;
    public GameObject go_parent;
    public GameObject go_shadow;
    public UITexture tex_shadow;
    public UITweenerAnimation anim;

    public Color color_sky = Color.white;
    public TileHoleView holeView;
    public TileRocketView rocketView;
    public Material mat_mp;
    public int i_startingDepth;

    public int size_x = 4;
    public int size_y = 4;
    public string s_playerID = string.Empty;

    /// <summary>
    /// Tile views are keyed by tile ID and emptied on each rebuild. A repeated ID keeps only the
    /// last view made for it.
    /// </summary>
    Dictionary<string, TileView> d_tileViews = new Dictionary<string, TileView>();
    bool b_gameover;

    /// <summary>
    /// Same layout as TileViewController.trans_tile: row-major, 16 cells for a 4-wide board, else 5.
    /// </summary>
    public Transform trans_tile(int _x, int _y)
    {
        // The index is row-major. On a 16-cell layout, (2,3) gives 3*4+2 = 14; on a 5-wide layout,
        // (2,3) gives 17.
        if (trans_tiles.Count == 16)
        {
            return trans_tiles[_y * 4 + _x];
        }
        else
        {
            return trans_tiles[_y * 5 + _x];
        }
    }

    public int BaseLogicalDepth(int x, int y)
    {
        // Each row down lowers the depth by 16, and each column right lowers it by 2. So (0,0)
        // gives 54 and (3,3) gives 0, each plus i_startingDepth.
        return 48 - 16 * y + (6 - 2 * x) + i_startingDepth;
    }

    string s_theme
    {
        get
        {
            // Falls back to the local theme when the player is unknown or has no theme set.
            PlayerState _p = GameController.Instance.gc_multiplayer.GetPlayerByID(s_playerID);
            return _p != null && !string.IsNullOrEmpty(_p.s_theme) ? _p.s_theme : ThemeController.Instance.s_theme;
        }
    }

    public void PreparePools()
    {
        pool_buildings.Init();
        pool_stones.Init();
        pool_diamonds.Init();
        pool_bombs.Init();
    }

    public void Init()
    {
        RemoveAllTiles();
        ResetGameOver();
        if (holeView != null) holeView.gameObject.SetActive(false);
        if (rocketView != null) rocketView.gameObject.SetActive(false);
    }

    public void PlayStartAnimation()
    {
        anim.Play("Start");
    }

    public void InitFromPlayer()
    {
        InitFromPlayer(GameController.Instance.gc_tileMap.TileMapOf(s_playerID).ll_tiles);
    }

    public void InitFromPlayer(List<List<Tile>> ll_tiles)
    {
        RemoveAllTiles();
        // The outer list is x and the inner list is y. The height comes from the first column, and
        // an empty map gives a 0×0 board.
        size_x = ll_tiles.Count;
        size_y = size_x > 0 ? ll_tiles[0].Count : 0;
        for (int i = 0; i < size_x; i++)
        {
            for (int j = 0; j < size_y; j++)
            {
                Tile tile = ll_tiles[i][j];
                if (!tile.b_empty)
                {
                    CreateTile(i, j, tile.level, tile.ID, tile.bID, tile.belong);
                }
            }
        }
    }

    public void UpdateShadowColor(Color _c)
    {
        // Only the hue of _c is kept; alpha is fixed at 150/255, about 0.59.
        tex_shadow.color = new Color(_c.r, _c.g, _c.b, 150f / 255f);
    }

    public void PlayGameOver()
    {
        Vector3 localScale = new Vector3(.8f, .8f, .8f);
        go_shadow.transform.localScale = localScale;
        go_parent.transform.localScale = localScale;

        // Lerps from the current shadow colour, so each call moves it a further half way toward
        // grey.
        tex_shadow.color = Color.Lerp(tex_shadow.color, Color.gray, .5f);
        b_gameover = true;
    }

    public void ResetGameOver()
    {
        Vector3 localScale = new Vector3(1f, 1f, 1f);
        go_shadow.transform.localScale = localScale;
        go_parent.transform.localScale = localScale;
        b_gameover = false;
    }

    public void d_hide()
    {
        go_parent.SetActive(false);
    }

    public void PlaySwap(List<List<Tile>> _tiles, Transform _from, float _scale)
    {
        // The tween start points are set before the rebuild and the "Swap" animation, which begins
        // from them.
        twn_swap.from = _from;
        twn_swap_scale.from = new Vector3(_scale, _scale, _scale);
        InitFromPlayer(_tiles);
        anim.Play("Swap");
    }

    void RemoveAllTiles()
    {
        d_tileViews.Clear();
        pool_buildings.ReturnAllToPool();
        pool_stones.ReturnAllToPool();
        pool_diamonds.ReturnAllToPool();
        pool_bombs.ReturnAllToPool();
    }

    TileView CreateTile(int _x, int _y, int _level, string _ID, int _bID, int _belong)
    {
        TileView res = null;
        TileType _type = GameUtils.GetTileType(_level);
        if (_type == TileType.Building) res = pool_buildings.Get();
        else if (_type == TileType.Stone) res = pool_stones.Get();
        else if (_type == TileType.Diamond) res = pool_diamonds.Get();
        else if (_type == TileType.Bomb) res = pool_bombs.Get();
        // Returns null when the level maps to none of the four pooled types or the pool yields
        // nothing. In that case the tile is not drawn.
        if (res == null) return null;

        res.s_theme = s_theme;
        res.Init();
        if (_type == TileType.Building)
        {
            // Levels above the top building level show the surplus. For example, level 18 with
            // i_levels 16 calls SetAdditional(2).
            if (_level > GameSettings.Instance.i_levels) res.SetAdditional(_level - GameSettings.Instance.i_levels);
            res.spr_building.sprite = ResourceController.Instance.GetBuildingSprite(res.s_theme, _level);
            res.spr_light.sprite = ResourceController.Instance.GetBuildingLightSprite(res.s_theme, _level);
            res.spr_building.material = mat_mp;
        }
        else if (_type == TileType.Stone)
        {
            res.SetStoneLevel(_level);
        }
        if (res.spr_tile != null) res.spr_tile.sprite = ResourceController.Instance.GetTileSprite(res.s_theme, _level);

        // Ties the view to this ghost board and the opponent rather than to the player's own board
        // controller.
        res.view_controller = null;
        res.view_controller_ghost = this;
        res.belong = _belong;
        res.bID = _bID;
        res.uID = s_playerID;
        res.anim.StopAll();
        // The view is reparented under the cell before its world position is matched to that cell.
        trans_tile(_x, _y).SetParentAndResetLocalTransform(res.cachedTransform);
        res.cachedTransform.position = trans_tile(_x, _y).position;
        res.ID = _ID;
        res.x = _x;
        res.y = _y;
        res.i_lvl = _level;
        res.SetNight(false);
        res.SetColor(color_sky);
        res.UpdateLogicalDepth(BaseLogicalDepth(_x, _y));
        res.UpdateSprite();
        d_tileViews[_ID] = res;
        return res;
    }

    void Update()
    {
        // During game over the sky colour is half way from white to 0.25 grey, about 0.625 grey.
        // Only CreateTile applies it, so tiles show it after the next rebuild.
        color_sky = b_gameover ? Color.Lerp(Color.white, new Color(.25f, .25f, .25f), .5f) : Color.white;
    }

    #region listeners
    void Refresh(string _ID)
    {
        // Ignores events for other players, for an unset ID, or for a player GC_Ghost does not
        // know.
        if (_ID != s_playerID || string.IsNullOrEmpty(s_playerID) || GameController.Instance.gc_ghost.GetPlayer(_ID) == null) return;
        InitFromPlayer();
    }

    void _onMove(string _ID, MoveEvent _ev) { Refresh(_ID); }
    void _onCreate(string _ID, CreateEvent _ev) { Refresh(_ID); }
    void _onRemove(string _ID, RemoveEvent _ev) { Refresh(_ID); }
    void _onUpgrade(string _ID, UpgradeEvent _ev) { Refresh(_ID); }
    void _onProcessData(string _ID, GhostData _data) { Refresh(_ID); }

    void OnEnable()
    {
        // Subscriptions are paired with the removals in OnDisable, so a disabled board gets no
        // rebuilds.
        GC.GC_Ghost.OnMove += _onMove;
        GC.GC_Ghost.OnCreate += _onCreate;
        GC.GC_Ghost.OnRemove += _onRemove;
        GC.GC_Ghost.OnUpgrade += _onUpgrade;
        GC.GC_Ghost.OnProcessData += _onProcessData;
    }

    void OnDisable()
    {
        GC.GC_Ghost.OnMove -= _onMove;
        GC.GC_Ghost.OnCreate -= _onCreate;
        GC.GC_Ghost.OnRemove -= _onRemove;
        GC.GC_Ghost.OnUpgrade -= _onUpgrade;
        GC.GC_Ghost.OnProcessData -= _onProcessData;
    }
    #endregion
}
