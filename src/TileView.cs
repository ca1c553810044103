/*
 * Renders one board tile: its tile, building and light sprites plus stone, bomb and extra-star
 * overlays. It also animates creation, destruction, merging, moves, swaps and board rotation. A
 * tile belongs to a TileViewController or a TileViewController_Ghost and asks whichever one is set
 * for cell transforms, board size, depth and colours. Update recolours the tile every frame from
 * its controller's selection state and refreshes the bomb charge and timer. The static
 * d_disableUpdate switch freezes Init, colouring, night changes and Update for all tiles, and
 * pooled tiles sort by f_lastUsed through CompareTo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixnonia;
using DG.Tweening;

public class TileView : MonoBehaviour, IComparable {
    private Transform _cachedTransform;
    public SpriteRenderer spr_tile;
    public SpriteRenderer spr_building;
    public SpriteRenderer spr_light;
    public SpriteRenderer spr_tile_white;
    public SpriteRenderer spr_building_white;
    public UI2DSprite sprU2d_building;
    public UI2DSprite sprU2d_light;

    /// <summary>
    /// NGUI widgets that UpdateLogicalDepth stacks in list order, each one depth above the
    /// previous.
    /// </summary>
    [Space(20)]
    public List<UIWidget> l_wids;
    public List<UIWidget> l_wids_level;
    /// <summary>
    /// Last value passed to UpdateLogicalDepth; it is scaled by
    /// GameSettings.Instance.i_indicePerLogicalDepth to get the real depth.
    /// </summary>
    public int i_logicalDepth;

    [Space(20)]
    public GameObject go_level;
    public UILabel lbl_lvl_building;
    public GameObject go_night;

    [Space(20)]
    public UITweenerAnimation anim;
    public TweenTransform twn_move;
    public TweenTransform twn_swap;

    [Space(20)]
    public SpriteRenderer spr_stone_bg;  // stone charge back
    public List<SpriteRenderer> spr_stone_charge;  // stone charge anim
    public UILabel lbl_lvl;              // stone lvl label

    [Space(20)]
    public string uID;
    public SpriteRenderer spr_bomb_bg;   // bomb charge back
    public List<SpriteRenderer> spr_bomb_charge; // bomb charge front
    public Animation anim_bomb;          // bomb charge animation
    public UILabel lbl_bomb_charge;      // bomb that's not Field Bomb
    public UILabel lbl_bomb_timer;       // timer on bomb

    [Space(20)]
    public string ID;
    /// <summary>
    /// Board cell of this tile; DoClockwise sets both to the destination cell as soon as a rotation
    /// starts, before the animation runs.
    /// </summary>
    [Space(20)]
    public int x;
    public int y;
    [Space(20)]
    public bool b_showingNight;
    public bool b_isNight;
    public float f_time_night_start;
    public float f_time_night_end;
    /// <summary>
    /// Tile value passed to GameUtils.GetTileType by UpdateBomb and UpdateSprite; UpdateStoneLevel
    /// writes it.
    /// </summary>
    [Space(20)]
    public int i_lvl;
    [Space(20)]
    public GameObject go_add;
    public List<SpriteRenderer> l_addStar;
    public UILabel lbl_addStar;
    public SpriteRenderer prefab_addStar;
    public UIGrid grid_add_1;
    public UIGrid grid_add_2;
    [Space(20)]
    public TileViewController view_controller;
    public TileViewController_Ghost view_controller_ghost;
    [Space(20)]
    public bool b_inUse;           // is this tileview being used in pool?
    public float f_lastUsed;       // what time was this last used?

    /// <summary>
    /// Shared by all tiles: when set, Init, SetNight, SetColor, UpdateColor and Update return at
    /// once.
    /// </summary>
    public static bool d_disableUpdate;

    /// <summary>
    /// Bomb ID; -1 makes UpdateBomb skip the tile, and UpdateSprite uses it to pick the bomb
    /// sprite.
    /// </summary>
    public int bID = -1;
    public int belong = -1;

    /// <summary>
    /// Theme key used to look up the star sprite and the stone and bomb sprites.
    /// </summary>
    public string s_theme = "US";

    /// <summary>
    /// Reads transform once and then returns the stored reference.
    /// </summary>
    public Transform cachedTransform {
        get {
            if (_cachedTransform == null) {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }
    /// <summary>
    /// Prefers the normal controller over the ghost one; returns null when neither is set.
    /// </summary>
    public Transform trans_tile(int x, int y) {
        if (view_controller != null) {
            return view_controller.trans_tile(x, y);
        }
        if (view_controller_ghost != null) {
            return view_controller_ghost.trans_tile(x, y);
        }
        return null;
    }

    /// <summary>
    /// Puts a reused view back into its fully created state: it stops running tweens, hides the
    /// extra stars, rewinds the destroy animations and jumps the create animations to their end.
    /// </summary>
    public void Init() {
        if (d_disableUpdate) return;

        // DoClockwise tags its sequence with this view as the ID, so this kills any rotation still
        // in progress.
        DOTween.Kill(this);
        if (go_add != null) go_add.SetActive(false);
        if (anim.Contains("DestroyBySkill")) {
            anim.Reset("DestroyBySkill", false);
        }
        if (anim.Contains("CreateBySkill")) {
            anim.Finish("CreateBySkill", true);
        }
        if (anim.Contains("Destroy")) {
            anim.Reset("Destroy", false);
        }
        anim.Finish("Create", true);
        // The white building overlay is shown only outside GameMode.Normal.
        if (spr_building_white != null) Utils.SetActive(spr_building_white.gameObject, GameController.Instance.m_mode != GameMode.Normal);
    }

    /// <summary>
    /// Turns a logical depth into real depth, scaled by
    /// GameSettings.Instance.i_indicePerLogicalDepth. With a scale of 10 and _i = 3, the base is
    /// 30: widgets get 30, 31 and so on; then tile 30, building 31, light 32, stars and white tile
    /// 33, white building 34, bomb back 35, bomb charge 36, stone back 37 and stone charge 38.
    /// Offsets reach +8, so a scale of 8 or less lets a tile's top layers reach the next depth's
    /// base.
    /// </summary>
    public void UpdateLogicalDepth(int _i) {
        i_logicalDepth = _i;
        int _depth = GameSettings.Instance.i_indicePerLogicalDepth * i_logicalDepth;
        for (int a = 0; a < l_wids.Count; a++) {
            l_wids[a].depth = _depth + a;
        }
        if (spr_tile != null) spr_tile.sortingOrder = _depth;
        if (spr_building != null) spr_building.sortingOrder = _depth + 1;
        if (spr_light != null) spr_light.sortingOrder = _depth + 2;
        // Stars get a sorting order only while go_add is active, so stars made by SetAdditional
        // take their depth from a later call of this method.
        if (go_add != null && go_add.activeSelf) {
            for (int a = 0; a < l_addStar.Count; a++) {
                l_addStar[a].sortingOrder = _depth + 3;
            }
        }
        if (spr_tile_white != null) spr_tile_white.sortingOrder = _depth + 3;
        if (spr_building_white != null) spr_building_white.sortingOrder = _depth + 4;

        // extra tile stuffs
        int _tile_extra_depth = GameSettings.Instance.i_indicePerLogicalDepth * 100;
        if (spr_bomb_bg != null) spr_bomb_bg.sortingOrder = _depth + 5;
        for (int a = 0; a < spr_bomb_charge.Count; a++) {
            spr_bomb_charge[a].sortingOrder = _depth + 6;
        }

        if (spr_stone_bg != null) spr_stone_bg.sortingOrder = _depth + 7;
        for (int a = 0; a < spr_stone_charge.Count; a++) {
            spr_stone_charge[a].sortingOrder = _depth + 8;
        }
    }
    /// <summary>
    /// Points the move tween at the two transforms and plays "Move"; passing false plays it
    /// backward.
    /// </summary>
    public void DoMove(Transform _from, Transform _to, float _time, bool _forward = true) {
        twn_move.from = _from;
        twn_move.duration = _time;
        twn_move.to = _to;
        anim.Play("Move", _forward);
    }
    /// <summary>
    /// Sets up the swap tween and plays "Swap". The variant offset is 0.1 per cell of distance,
    /// measured against the gap between cells (0,0) and (0,1): an adjacent swap gives 0.1 and a
    /// swap two cells apart gives 0.2. This expects twn_swap to be a TweenTransformVariant and a
    /// controller that returns both cells.
    /// </summary>
    public void DoSwap(Transform _from, Transform _to, float _time, bool _forward = true) {
        twn_swap.from = _from;
        twn_swap.duration = _time;
        twn_swap.to = _to;
        (twn_swap as TweenTransformVariant).variant_right = 0.1f * Mathf.Abs(Vector3.Distance(_from.position, _to.position) / Vector3.Distance(trans_tile(0, 0).position, trans_tile(0, 1).position));

        anim.Play("Swap", _forward);
    }
    /// <summary>
    /// Animates this tile to its place after the board rotates, as up to two straight legs through
    /// a corner cell. GameUtils.RotateBoard returns the corner, the final cell and a step count.
    /// </summary>
    public void DoClockwise(float _time, bool _reverse = false) {
        DOTween.Kill(this);
        Vector2 _from = new Vector2(x, y);
        Vector2 _first = Vector2.zero;
        Vector2 _final = Vector2.zero;
        int _size = 0;
        // If both controllers are set, the ghost controller's board width wins here, while the
        // transform lookups below use the normal controller.
        if (view_controller != null) _size = view_controller.size_x;
        if (view_controller_ghost != null) _size = view_controller_ghost.size_x;

        int _switch = GameUtils.RotateBoard(_size, x, y, ref _first, ref _final, _reverse);
        // Each leg lasts its longest axis distance divided by the step count and scaled by _time.
        // With a corner 3 cells away, a step count of 3 and _time 0.6, the first leg lasts 0.6 s;
        // a leg of length zero gets no time and is skipped below.
        float _duration_1 = Mathf.Max(Mathf.Abs(_first.x - _from.x), Mathf.Abs(_first.y - _from.y)) / _switch * _time;
        float _duration_2 = Mathf.Max(Mathf.Abs(_first.x - _final.x), Mathf.Abs(_first.y - _final.y)) / _switch * _time;

        Transform _from_pos = null;
        Transform _first_pos = null;
        Transform _final_pos = null;
        if (view_controller != null) {
            _from_pos = view_controller.trans_tile((int) _from.x, (int) _from.y);
            _first_pos = view_controller.trans_tile((int) _first.x, (int) _first.y);
            _final_pos = view_controller.trans_tile((int) _final.x, (int) _final.y);
            // During the move, depth is the final cell's base depth plus the base depth of cell
            // (0,0); the last callback of the sequence puts back the plain final-cell depth.
            UpdateLogicalDepth(view_controller.BaseLogicalDepth((int) _final.x, (int) _final.y) + view_controller.BaseLogicalDepth(0, 0));
        } else {
            _from_pos = view_controller_ghost.trans_tile((int) _from.x, (int) _from.y);
            _first_pos = view_controller_ghost.trans_tile((int) _first.x, (int) _first.y);
            _final_pos = view_controller_ghost.trans_tile((int) _final.x, (int) _final.y);
            UpdateLogicalDepth(view_controller_ghost.BaseLogicalDepth((int) _final.x, (int) _final.y) + view_controller_ghost.BaseLogicalDepth(0, 0));
        }

        this.x = (int) _final.x;
        this.y = (int) _final.y;

        // Calls and waits are chained in one sequence, so the second leg starts only after the
        // first has finished.
        Sequence _seq = DOTween.Sequence().SetId(this);
        if (_duration_1 > 0) {
            _seq.AppendCallback(() => {
                DoMove(_from_pos, _first_pos, _duration_1, true);
            });
            _seq.AppendInterval(_duration_1);
        }
        if (_duration_2 > 0) {
            _seq.AppendCallback(() => {
                DoMove(_first_pos, _final_pos, _duration_2, true);
            });
            _seq.AppendInterval(_duration_2);
        }
        _seq.AppendCallback(() => {
            if (view_controller != null) {
                UpdateLogicalDepth(view_controller.BaseLogicalDepth((int) _final.x, (int) _final.y));
            } else {
                UpdateLogicalDepth(view_controller_ghost.BaseLogicalDepth((int) _final.x, (int) _final.y));
            }
        });
    }
    /// <summary>
    /// Plays the merge animation and returns its length, so callers can wait for it.
    /// </summary>
    public float DoMerged(bool _forward = true) {
        anim.Play("Merged", _forward);
        return anim.Duration("Merged");
    }
    /// <summary>
    /// Returns how long the caller should wait. Going backward with a "Destroy" clip either plays
    /// Destroy after snapping Create to its end, or jumps straight to the destroyed state. In every
    /// other case Destroy is rewound and Create is played forward or backward, or set instantly to
    /// its end or start. Instant cases return 0.01 rather than 0.
    /// </summary>
    public float DoCreate(bool _forward = true, bool _immediate = false) {
        if (!_forward && anim.Contains("Destroy")) {
            if (!_immediate) {
                anim.Finish("Create", true);
                anim.Play("Destroy", true, true);
                return anim.Duration("Destroy");
            } else {
                anim.Reset("Create", false);
                anim.Finish("Destroy", true);
                return 0.01f;
            }
        } else {
            if (!_immediate) {
                if (anim.Contains("Destroy")) anim.Reset("Destroy", false);
                anim.Play("Create", _forward);
                return anim.Duration("Create");
            } else {
                if (_forward) {
                    if (anim.Contains("Destroy")) anim.Reset("Destroy", false);
                    anim.Finish("Create", true);
                    return 0.01f;
                } else {
                    anim.Reset("Create", false);
                    return 0.01f;
                }
            }
        }
    }
    /// <summary>
    /// Rewinds Destroy and Create before playing the skill clip, so it starts from a hidden state;
    /// without that clip, it falls back to a normal animated create.
    /// </summary>
    public float DoCreateBySkill() {
        if (anim.Contains("CreateBySkill")) {
            if (anim.Contains("Destroy")) anim.Reset("Destroy", false);
            anim.Reset("Create", false);
            return anim.Play("CreateBySkill", true, true);
        } else {
            return DoCreate(true);
        }
    }
    /// <summary>
    /// Without a "DestroyBySkill" clip, this falls back to an animated backward create, which plays
    /// "Destroy" when that clip exists.
    /// </summary>
    public float DoDestroyBySkill() {
        if (anim.Contains("DestroyBySkill")) {
            return anim.Play("DestroyBySkill", true, true);
        } else {
            return DoCreate(false);
        }
    }
    /// <summary>
    /// Records the night state and shows or hides the night object to match.
    /// </summary>
    public void SetNight(bool _b) {
        if (d_disableUpdate) return;

        b_showingNight = _b;
        if (go_night != null) go_night.SetActive(_b);
    }
    /// <summary>
    /// Takes only the RGB part of _col and keeps each sprite's own alpha.
    /// </summary>
    public void SetColor(Color _col) {
        if (d_disableUpdate) return;

        if (spr_tile != null) spr_tile.color = new Color(_col.r, _col.g, _col.b, spr_tile.color.a);
        if (spr_building != null) spr_building.color = new Color(_col.r, _col.g, _col.b, spr_building.color.a);
    }
    /// <summary>
    /// Rebuilds the extra-star display for _i stars, capped at 50. Stars 0 to 16 go into the first
    /// grid, 17 to 32 into the second, and 33 to 49 back into the first. Any extra is shown as
    /// text: _i = 60 makes 50 stars and "+10", and _i = 20 puts 17 stars in the first grid and 3 in
    /// the second.
    /// </summary>
    public void SetAdditional(int _i) {
        go_add.SetActive(true);
        NGUITools.DestroyChildren(grid_add_1.transform);
        NGUITools.DestroyChildren(grid_add_2.transform);
        // Old children are destroyed first, and both grids are flagged to lay out their children
        // again.
        grid_add_1.repositionNow = true;
        grid_add_2.repositionNow = true;
        prefab_addStar.gameObject.SetActive(false);
        prefab_addStar.sprite = ResourceController.Instance.d_themes[s_theme].spr_star;
        l_addStar.Clear();
        for (int a = 0; a < _i && a < 50; a++) {
            if (a < 17) {
                l_addStar.Add(Utils.InstantiateTo<SpriteRenderer>(grid_add_1.transform, prefab_addStar, true));
            } else if (a < 33) {
                l_addStar.Add(Utils.InstantiateTo<SpriteRenderer>(grid_add_2.transform, prefab_addStar, true));
            } else {
                l_addStar.Add(Utils.InstantiateTo<SpriteRenderer>(grid_add_1.transform, prefab_addStar, true));
            }
        }
        for (int a = 0; a < l_addStar.Count; a++) {
            l_addStar[a].transform.localScale = new Vector3(100, 100, 100);
        }
        if (_i > 50) {
            lbl_addStar.gameObject.SetActive(true);
            lbl_addStar.text = "+" + (_i - 50);
        } else {
            lbl_addStar.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Picks the tile's colours by priority. The normal look comes first, when levels are shown,
    /// the power selection is closed and the game is not over. Selection highlighting comes next,
    /// then the plain sky colour of the normal controller, then the ghost controller's. With no
    /// controller, no colour changes.
    /// </summary>
    public void UpdateColor() {
        if (d_disableUpdate) return;

        if (view_controller != null && !GameController.Instance.gc_power.b_openedSelection &&
            view_controller.b_showLevel && GameController.Instance.m_state != GameState.GameOver) {
            ShowAsNormal();
        } else if (view_controller != null && view_controller.b_showingSelection) {
            // Cells in the exclude list cannot be picked; they turn gray for the Add power and
            // take the cannot-select colour otherwise.
            if (!view_controller.l_showingSelectionExcludes.Contains(new Vector2(x, y))) {

                // The one or two selected cells get the selected colour with an opaque building;
                // other selectable cells get the sky tile and the selection colour.
                if (view_controller.v2_selected_1.x == x && view_controller.v2_selected_1.y == y ||
                    view_controller.v2_selected_2.x == x && view_controller.v2_selected_2.y == y) {
                    if (spr_tile != null) spr_tile.color = view_controller.color_selected;
                    if (spr_building != null) spr_building.color = new Color(view_controller.color_selected.r, view_controller.color_selected.g, view_controller.color_selected.b, 1);
                    if (spr_light != null) spr_light.color = new Color(1, 1, 1, 1);
                } else {
                    if (spr_tile != null) spr_tile.color = view_controller.color_sky;
                    if (spr_building != null) spr_building.color = view_controller.color_selection;    
                    if (spr_light != null) spr_light.color = new Color(1, 1, 1, view_controller.color_selection.a);
                }
            } else {
                if (view_controller && view_controller.i_showingSelectionType == GC.GC_Power.Type.Add) {
                    ShowAsCannotSelect_Gray();
                } else {
                    ShowAsCannotSelect();
                }
            }
        } else if (view_controller != null) {
            if (spr_tile != null) spr_tile.color = view_controller.color_sky;
            if (spr_building != null) spr_building.color = view_controller.color_sky;
            if (spr_light != null) spr_light.color = Color.white;
        } else if (view_controller_ghost != null) {
            if (spr_tile != null) spr_tile.color = view_controller_ghost.color_sky;
            if (spr_building != null) spr_building.color = view_controller_ghost.color_sky;
            if (spr_light != null) spr_light.color = Color.white;
        }
    }
    /// <summary>
    /// Darkens the building, hides the light and dims the NGUI building; the tile sprite keeps its
    /// colour.
    /// </summary>
    void ShowAsCannotSelect_Gray() {
        // only on add
        if (spr_building != null) spr_building.color = new Color(80 / 255f, 80 / 255f, 80 / 255f);
        if (spr_light != null) spr_light.color = new Color(0, 0, 0, 0);
        if (sprU2d_building != null) sprU2d_building.color = new Color(0, 0, 0, 125 / 255f);
        if (sprU2d_light != null) sprU2d_light.color = new Color(0, 0, 0, 0);
    }
    /// <summary>
    /// Needs view_controller to be set; the building and light sprites are drawn at about 63%
    /// opacity.
    /// </summary>
    internal void ShowAsNormal() {
        if (spr_tile != null) spr_tile.color = view_controller.color_sky;
        if (spr_building != null) spr_building.color = new Color(view_controller.color_sky.r, view_controller.color_sky.g, view_controller.color_sky.b, 0.627451f);
        if (spr_light != null) spr_light.color = new Color(1, 1, 1, 0.627451f);
        if (sprU2d_building != null) sprU2d_building.color = Color.white;
        if (sprU2d_light != null) sprU2d_light.color = new Color(0, 0, 0, 0);
    }
    /// <summary>
    /// Leaves the tile sprite alone and tints only the building and light.
    /// </summary>
    internal void ShowAsCannotSelect() {
        if (spr_building != null) spr_building.color = view_controller.color_cannot_select;
        if (spr_light != null) spr_light.color = view_controller.color_cannot_select;
        if (sprU2d_building != null) sprU2d_building.color = new Color(0, 0, 0, 125 / 255f);
        if (sprU2d_light != null) sprU2d_light.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Shows the negated level over DebugSettings.Instance.i_surv_stone2dia_lvl and turns on that
    /// many charge sprites. With _level -3 and a limit of 5, the label reads "3/5" and the first 3
    /// sprites are on. Unlike UpdateStoneLevel, this does not store the level in i_lvl.
    /// </summary>
    public void SetStoneLevel(int _level) {
        if (lbl_lvl != null) {
            lbl_lvl.text = (-_level).ToString() + "/" + DebugSettings.Instance.i_surv_stone2dia_lvl;
            for (int a = 0; a < spr_stone_charge.Count; a++) {
                spr_stone_charge[a].gameObject.SetActive(-_level > a);
            }
        }
    }
    public void UpdateStoneLevel(int _level) {
        if (lbl_lvl != null) {
            lbl_lvl.text = (-_level).ToString() + "/" + DebugSettings.Instance.i_surv_stone2dia_lvl;
            for (int a = 0; a < spr_stone_charge.Count; a++) {
                spr_stone_charge[a].gameObject.SetActive(-_level > a);
            }
        }
        // Stored so the tile-type checks in UpdateBomb and UpdateSprite see the new value.
        i_lvl = _level;
    }
    /// <summary>
    /// Runs only for bomb tiles with a known bomb ID that the multiplayer controller still has.
    /// </summary>
    public void UpdateBomb() {
        if (GameUtils.GetTileType(i_lvl) != TileType.Bomb || bID == -1 ||
            !GameController.Instance.gc_multiplayer.HasBombByID(bID)) return;

        BombState _bomb = GameController.Instance.gc_multiplayer.GetBombByID(bID);
        // charge object stuff
        for (int a = 0; a < spr_bomb_charge.Count; a++) {
            // Shows 10 - i_charge charge sprites; a charge of 7 leaves the first 3 on.
            spr_bomb_charge[a].gameObject.SetActive(10 - _bomb.i_charge > a);
        }
        // timer stuff
        float _interval = GameController.Instance.gc_surv.GetBombInterval(_bomb.i_bID);
        // Remaining time is the interval minus the time elapsed, clamped at zero; under 10 s it
        // chooses BombAnimation2, otherwise BombAnimation1.
        float _timer = Mathf.Max(0, _interval - _bomb.f_timer);
        if (_timer < 10f) {
            if (anim_bomb.clip.name != "BombAnimation2") anim_bomb.Play("BombAnimation2");
        } else {
            if (anim_bomb.clip.name != "BombAnimation1") anim_bomb.Play("BombAnimation1");
        }
        // Bombs that GameUtils.BombBelongsTo matches to uID are kept still; other bombs keep
        // animating.
        if (GameUtils.BombBelongsTo(bID, uID)) {
            if (anim_bomb.isPlaying) anim_bomb.Stop();
        } else {
            if (!anim_bomb.isPlaying) anim_bomb.Play();
        }
        // Shown with two decimals: an interval of 30 and an elapsed time of 25.5 give "4.50" in
        // red, and 10 s or more shows in green.
        lbl_bomb_timer.text = Mathf.Max(0, (_interval - _bomb.f_timer)).ToString("N2");
        if ((_interval - _bomb.f_timer) < 10f) {
            lbl_bomb_timer.color = Color.red;
        } else {
            lbl_bomb_timer.color = Color.green;
        }

    }
    /// <summary>
    /// Only stone and bomb tiles change sprite here: stones by theme and belong, bombs by theme and
    /// bID.
    /// </summary>
    public void UpdateSprite() {
        if (GameUtils.GetTileType(i_lvl) == TileType.Stone) {
            spr_building.sprite = ResourceController.Instance.GetStoneSprite(s_theme, belong);
        } else if (GameUtils.GetTileType(i_lvl) == TileType.Bomb) {
            spr_building.sprite = ResourceController.Instance.GetBombSprite(s_theme, bID);
        }
    }

    public void addListeners() {
    }
    public void removeListeners() {
    }

    void Awake() {
    }
    // Use this for initialization
    void Start() {
        addListeners();
    }
    void OnDestroy() {
        removeListeners();
    }

    // Update is called once per frame
    void Update() {
        if (d_disableUpdate) return;

        UpdateColor();

        UpdateBomb();
    }

    /// <summary>
    /// Orders views by f_lastUsed, oldest first, so sorting a pool puts the least recently used
    /// view at the front; the argument must be a TileView.
    /// </summary>
    public int CompareTo(object _view) {
        return f_lastUsed.CompareTo((_view as TileView).f_lastUsed);
    }

    [ContextMenu("Debug")]
    void d_debug() {

    }
}
