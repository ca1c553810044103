/*
 * Subscribes to gameplay and multiplayer events and turns each into effects from the
 * EffectsContainer pools plus named sounds through AudioSet. A player ID becomes a relative board
 * index: 0 is the local board (tileView_self), and other boards are looked up in d_tileView_ghost
 * by ID. When that lookup fails, the visual is skipped but the sound usually still plays.
 * Subscribing happens in OnEnable and unsubscribing in OnDisable, so a disabled controller ignores
 * events. Update drives the per-frame parts of the pools.
 */
using GC;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EffectsController : MonoBehaviour {
    public EffectsContainer eff;
    public ViewController view;
    /// <summary>
    /// Assigned in both OnEnable and Start and never cleared, so it may still refer to a disabled
    /// controller.
    /// </summary>
    public static EffectsController Instance { get; private set; }
    /// <summary>
    /// Static, so setting it suppresses the merge coin effect for every controller.
    /// </summary>
    static public bool d_disableGem = false;
    public int d_b;
    public int d_C;
    public Animator anim;
    public float d_a = 1f;
    /// <summary>
    /// One name is chosen at random per gem merge; Random.Range with int arguments excludes the
    /// upper bound, giving indices 0-3.
    /// </summary>
    string[] _gemSFX = { "gem0", "gem1", "gem2", "gem3" };
    /// <summary>
    /// Every += here has a matching -= in removeListeners. Adding an event to one list without the
    /// other leaves a static event holding this object, or doubles the calls on re-enable. Received
    /// skills arrive through _OnReceiveSkill2.
    /// </summary>
    public void addListeners() {
        TileViewController.OnMerge += _OnMerge;
        TileViewController.OnAnyMerge += _OnAnyMerge;
        TileViewController.OnTileRemovedForSkill += _OnCombine;
        GC_Survival.OnExplodeBomb += _OnExplode;
        TileViewController.OnStoneReduce += _OnStoneReduce;
        TileViewController.OnBombReduce += _OnBombReduce;
        GC_Skill.OnUseSkill += _OnUseSkill;
        GC_Character.OnBeginSkill += _OnBeginSkill;
        GC_Skill.OnFlaskA += _OnFlaskA;
        GC_Skill.OnFlaskB += _OnFlaskB;
        GC_Skill.OnFlaskC += _OnFlaskC;
        GC_Skill.OnReceiveSkill += _OnReceiveSkill2;
        GameController.OnStateChange += _OnStateChange;
    }
    public void removeListeners() {
        TileViewController.OnMerge -= _OnMerge;
        TileViewController.OnAnyMerge -= _OnAnyMerge;
        TileViewController.OnTileRemovedForSkill -= _OnCombine;
        GC_Survival.OnExplodeBomb -= _OnExplode;
        TileViewController.OnStoneReduce -= _OnStoneReduce;
        TileViewController.OnBombReduce -= _OnBombReduce;
        GC_Skill.OnUseSkill -= _OnUseSkill;
        GC_Character.OnBeginSkill -= _OnBeginSkill;
        GC_Skill.OnFlaskA -= _OnFlaskA;
        GC_Skill.OnFlaskB -= _OnFlaskB;
        GC_Skill.OnFlaskC -= _OnFlaskC;
        GC_Skill.OnReceiveSkill -= _OnReceiveSkill2;
        GameController.OnStateChange -= _OnStateChange;
    }
    /// <summary>
    /// The coin effect needs Career mode, a level that awards coins, and d_disableGem off. The
    /// stone-combine effect needs Survival mode, a merge that reduced something, and a level at or
    /// above the DebugSettings threshold.
    /// </summary>
    void _OnMerge (Transform _pos, int _lvl, bool _anyReduce) {
        if(GameSettings.Instance.GetCoins(_lvl) > 0 && (GameController.Instance.m_mode == GameMode.Career) && (!d_disableGem)) {
            eff.coin.Play(_pos.position);
        }
        if(_anyReduce && _lvl >= DebugSettings.Instance.i_surv_building2stone_reduce_lvl && GameController.Instance.m_mode == GameMode.Survival) {
            eff.stoneCombine.Play(_pos);
        }
        if(GameController.Instance.m_mode == GameMode.Survival && _lvl >= DebugSettings.Instance.i_surv_building2stone_lvl &&
            GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.catherine) {
        }
    }
    void _OnAnyMerge (bool _anyGem) {
        if(_anyGem) {
            AudioSet.playSFX(_gemSFX[UnityEngine.Random.Range(0, _gemSFX.Length)]);
        }
    }
    void _OnCombine (Transform _tran) {
        eff.combine.Play(_tran);
    }
    /// <summary>
    /// _tile is a packed index that Int2Tile turns into x and y. _rIndex picks both the board and
    /// the bomb system, so ps_bombs needs an entry per relative index. The sound depends only on
    /// the current view.
    /// </summary>
    void _OnExplode (string _ID, int _rIndex, int _tile) {
        if(_rIndex == 0) {
            eff.bomb.Play(_rIndex, view.tileView_self.trans_tile((int)GameUtils.Int2Tile(_tile).x, (int)GameUtils.Int2Tile(_tile).y).transform.position);
        } else {
            if(view.d_tileView_ghost.ContainsKey(_ID)) {
                eff.bomb.Play(_rIndex, view.d_tileView_ghost[_ID].trans_tile((int)GameUtils.Int2Tile(_tile).x, (int)GameUtils.Int2Tile(_tile).y).transform.position);
            }
        }
        if(UIController.Instance.currentViewEnum == UIView.Game_mp) {
            AudioSet.playSFX("skill_nic_active");
        }
    }
    /// <summary>
    /// Shows the number and plays the combine particles on the same tile.
    /// </summary>
    void _OnStoneReduce (Transform _pos, int _lvl) {
        eff.stoneMinus.Play(_lvl, _pos);
        eff.stoneCombine2.Play(_pos);
    }
    void _OnBombReduce (Transform _pos) {
        eff.stoneCombine2.Play(_pos);
    }
    /// <summary>
    /// Plays only when the local player begins the skill, in the multiplayer game view, and the
    /// character is catwoman.
    /// </summary>
    void _OnBeginSkill (string _uID, string _ID) {
        if(UIController.Instance.currentViewEnum == UIView.Game_mp && _uID == GameController.Instance.gc_multiplayer.s_selfID &&
            _ID == Chars.catwoman) {
            AudioSet.playSFX("skill_ein_active");
        }
    }
    /// <summary>
    /// Every sound here plays only in the multiplayer game view, so calls from other views have no
    /// effect.
    /// </summary>
    void _OnUseSkill (string _uID, string _ID, int _lvl, List<int> _players) {
        if(UIController.Instance.currentViewEnum == UIView.Game_mp) {
            if(_ID == Skill.wolverine) {
                AudioSet.playSFX("skill_wst");
                if(_players.Count > 0) {
                    AudioSet.playSFX("skill_wst_pass");
                }
            } else if(_ID == Skill.flash) {
                AudioSet.playSFX("skill_abr");
            } else if(_ID == Skill.catwoman) {
                AudioSet.playSFX("skill_ein");
            } else if(_ID == Skill.joker) {
                AudioSet.playSFX("skill_nic");
            } else if(_ID == Skill.gagarin) {
                // Rocket speed comes from the caster's character level. Level 1 gives 1/0.75 ≈
                // 1.333, which makes Rocket.Play keep the audio for 12/1.333 = 9 s; level 3 gives
                // 0.667 (18 s); any other level gives 1 (12 s).
                float t_speed = 1f;
                var p = GameController.Instance.gc_multiplayer.GetPlayerByID(_uID);
                var t_lvl = p.i_cLvl;
                if(t_lvl == 1) {
                    t_speed = 1f / 0.75f;
                } else if(t_lvl == 3) {
                    t_speed = 1f / 1.5f;
                }
                eff.rocket.Play(GameController.Instance.gc_surv.b_clockwise, GameUtils.GetRelativeIndex(GameController.Instance.gc_multiplayer.selfPlayer.i_index, GameController.Instance.gc_multiplayer.GetPlayerByID(_uID).i_index), t_speed);
            }
        }
    }
    void _OnReceiveSkill (string _ID, PUNMessage_SKILL _skill) {
        _OnUseSkill(_skill.uID, _skill.ID, _skill.lvl, _skill.players);
    }
    /// <summary>
    /// Remote skill messages go through the same path as local use, so both look and sound the
    /// same.
    /// </summary>
    void _OnReceiveSkill2 (string _uID, string _ID, int _lvl, List<int> _players) {
        _OnUseSkill(_uID, _ID, _lvl, _players);
    }
    /// <summary>
    /// The board comes from the target _to; the factor comes from the sender _from's level (1, 2 or
    /// 3) and is passed to FlaskA as its duration. Any other level keeps 1.
    /// </summary>
    void _OnFlaskA (string _to, int _x, int _y, string _from) {
        var t_index = GameUtils.GetRelativeIndex(GameController.Instance.gc_multiplayer.selfPlayer.i_index, GameController.Instance.gc_multiplayer.GetPlayerByID(_to).i_index);
        var t_lvl = GameController.Instance.gc_multiplayer.GetPlayerByID(_from).i_cLvl;
        var t_factor = 1f;
        if(t_lvl == 1) {
            t_factor = 1f;
        } else if(t_lvl == 2) {
            t_factor = 2f;
        } else if(t_lvl == 3) {
            t_factor = 3f;
        }
        // Collects the 3x3 block around (_x, _y), clipped to the board, without the centre.
        // Example: corner (0,0) keeps (0,1), (1,0) and (1,1), 3 positions; an interior tile keeps
        // 8.
        if(t_index == 0) {
            var _others = new List<Vector3>();
            for(int m=0; m<3; ++m) {
                for(int n=0; n<3; ++n) {
                    var c2 = _x - 1 + m;
                    var r2 = _y - 1 + n;
                    if(0 <= c2 && c2 < view.tileView_self.size_x && 0 <= r2 && r2 < view.tileView_self.size_y) {
                        if(!(c2 == _x && r2 == _y)) {
                            _others.Add(view.tileView_self.trans_tile(c2, r2).transform.position);
                        }
                    }
                }
            }
            eff.flaskA.Play(t_index,
                view.tileView_self.trans_tile(_x, _y).transform.position,
                t_factor,
                _others);
        } else if(view.d_tileView_ghost.ContainsKey(_to)) {
            var _others = new List<Vector3>();
            for(int m=0; m<3; ++m) {
                for(int n=0; n<3; ++n) {
                    var c2 = _x - 1 + m;
                    var r2 = _y - 1 + n;
                    if(0 <= c2 && c2 < view.d_tileView_ghost[_to].size_x && 0 <= r2 && r2 < view.d_tileView_ghost[_to].size_y) {
                        if(!(c2 == _x && r2 == _y)) {
                            _others.Add(view.d_tileView_ghost[_to].trans_tile(c2, r2).transform.position);
                        }
                    }
                }
            }
            eff.flaskA.Play(t_index,
                view.d_tileView_ghost[_to].trans_tile(_x,_y).transform.position,
                t_factor,
                _others);
        }
        // Plays even when no board was found for _to.
        AudioSet.playSFX("mp_flaskcover");
    }
    /// <summary>
    /// _s identifies the board; _type is forwarded to FlaskB.Play.
    /// </summary>
    void _OnFlaskB (string _s, int _x, int _y, int _type) {
        var t_index = GameUtils.GetRelativeIndex(GameController.Instance.gc_multiplayer.selfPlayer.i_index, GameController.Instance.gc_multiplayer.GetPlayerByID(_s).i_index);
        if(t_index == 0) {
            eff.flaskB.Play(t_index, view.tileView_self.trans_tile(_x, _y).transform, _type);
        } else {
            if(view.d_tileView_ghost.ContainsKey(_s)) {
                eff.flaskB.Play(t_index, view.d_tileView_ghost[_s].trans_tile(_x, _y).transform, _type);
            }
        }
        AudioSet.playSFX("mp_flaskexplode");
    }
    /// <summary>
    /// Picks the board the same way as _OnFlaskB and plays the FlaskC effect on the tile's
    /// transform.
    /// </summary>
    void _OnFlaskC (string _s, int _x, int _y, MoveDirection _dir) {
        var t_index = GameUtils.GetRelativeIndex(GameController.Instance.gc_multiplayer.selfPlayer.i_index, GameController.Instance.gc_multiplayer.GetPlayerByID(_s).i_index);
        if(t_index == 0) {
            eff.flaskC.Play(t_index, view.tileView_self.trans_tile(_x, _y).transform);
        } else {
            if(view.d_tileView_ghost.ContainsKey(_s)) {
                eff.flaskC.Play(t_index, view.d_tileView_ghost[_s].trans_tile(_x, _y).transform);
            }
        }
        AudioSet.playSFX("mp_flaskdroplevel");
    }
    /// <summary>
    /// Ignores _from and _to and checks IsPlaying afterwards, so any change to a non-playing state
    /// stops every rocket.
    /// </summary>
    void _OnStateChange (GameState _from, GameState _to)
    {
        if(!GameController.Instance.IsPlaying) {
            eff.rocket.Stop();
        }
    }
    /// <summary>
    /// _i is an absolute player index. It also selects the big-rocket sprite. A missing player
    /// falls back to level 1, which gives speed 1.333.
    /// </summary>
    public void PlayRocketCCW(int _i) {
        float t_speed = 1f;
        var p = GameController.Instance.gc_multiplayer.GetPlayerByIndex(_i);
        var t_lvl = 1;
        if(p != null) {
            t_lvl = p.i_cLvl;
        }
        if(t_lvl == 1) {
            t_speed = 1f / 0.75f;
        }else if(t_lvl == 3) {
            t_speed = 1f / 1.5f;
        }
        eff.rocket.PlayBig(_i, false, t_speed);
    }
    /// <summary>
    /// Same as PlayRocketCCW with clockwise playback.
    /// </summary>
    public void PlayRocketCW(int _i) {
        float t_speed = 1f;
        var p = GameController.Instance.gc_multiplayer.GetPlayerByIndex(_i);
        var t_lvl = 1;
        if( p != null) {
            t_lvl = p.i_cLvl;
        }
        if(t_lvl == 1) {
            t_speed = 1f / 0.75f;
        } else if(t_lvl == 3) {
            t_speed = 1f / 1.5f;
        }
        eff.rocket.PlayBig(_i, true, t_speed);
    }
    /// <summary>
    /// Turns relative slot 1 into an absolute index from the local player's index, which defaults
    /// to 1 when there is no controller or self player. The B and C variants use slots 2 and 3.
    /// </summary>
    public void PlayRocketCCW_A () {
        var t_uIndex = 1;
        if(GameController.Instance != null && GameController.Instance.gc_multiplayer.selfPlayer != null) {
            t_uIndex = GameController.Instance.gc_multiplayer.selfPlayer.i_index;
        }
        PlayRocketCCW(GameUtils.GetIndexFromRelative(t_uIndex, 1));
    }
    public void PlayRocketCW_A () {
        var t_uIndex = 1;
        if(GameController.Instance != null && GameController.Instance.gc_multiplayer.selfPlayer != null) {
            t_uIndex = GameController.Instance.gc_multiplayer.selfPlayer.i_index;
        }
        PlayRocketCW(GameUtils.GetIndexFromRelative(t_uIndex, 1));
    }
    public void PlayRocketCCW_B () {
        var t_uIndex = 1;
        if(GameController.Instance != null && GameController.Instance.gc_multiplayer.selfPlayer != null) {
            t_uIndex = GameController.Instance.gc_multiplayer.selfPlayer.i_index;
        }
        PlayRocketCCW(GameUtils.GetIndexFromRelative(t_uIndex, 2));
    }
    public void PlayRocketCW_B () {
        var t_uIndex = 1;
        if(GameController.Instance != null && GameController.Instance.gc_multiplayer.selfPlayer != null) {
            t_uIndex = GameController.Instance.gc_multiplayer.selfPlayer.i_index;
        }
        PlayRocketCW(GameUtils.GetIndexFromRelative(t_uIndex, 2));
    }
    public void PlayRocketCCW_C () {
        var t_uIndex = 1;
        if(GameController.Instance != null && GameController.Instance.gc_multiplayer.selfPlayer != null) {
            t_uIndex = GameController.Instance.gc_multiplayer.selfPlayer.i_index;
        }
        PlayRocketCCW(GameUtils.GetIndexFromRelative(t_uIndex, 3));
    }
    public void PlayRocketCW_C () {
        var t_uIndex = 1;
        if(GameController.Instance.gc_multiplayer.selfPlayer != null) {
            t_uIndex = GameController.Instance.gc_multiplayer.selfPlayer.i_index;
        }
        PlayRocketCW(GameUtils.GetIndexFromRelative(t_uIndex, 3));
    }
    void Awake() {

    }
    /// <summary>
    /// Coin.Init runs here. Unity calls OnEnable before Start, so the listeners are already
    /// attached when the coin instances are initialised.
    /// </summary>
    void Start() {
        eff.coin.Init();
        Instance = this;
    }
    void OnEnable() {
        addListeners();
        Instance = this;
    }
    void OnDisable() {
        removeListeners();
    }
    void OnDestroy() {
    }
    /// <summary>
    /// Without this, coin instances are never moved back, bloom stops tracking the sky, and the
    /// rocket audio is never switched on or off.
    /// </summary>
    void Update() {
        eff.bloom.Update();
        eff.coin.UpdateCleanup();
        eff.rocket.Update();
    }
    /// <summary>
    /// Stops every rocket from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("Debug")]
    void d_debug ()
    {
        eff.rocket.Stop();
    }
}
