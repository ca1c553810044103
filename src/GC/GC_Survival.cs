/*
 * Runs survival mode: timed stone drops, passes between players, bomb timers and explosions, and
 * buildings spawned on idle boards. Pass* methods build a network message, send it through
 * gc_multiplayer and also apply it locally through the matching Receive* method, which queues a
 * PassState in room.l_pass. Update advances each queued pass and resolves it once its timer
 * reaches f_surv_pass_duration. Changes to boards this client is authoritative for are usually
 * written to gc_ghostWriter as WriteToSync, then WriteToEvent, then FinishWrite. Each change is
 * announced through GameController events for the local player and GC_Ghost events for anyone
 * else. Stones are stored as negative tile levels, so a level of -3 is a stone with 3 hit points.
 */
using GC;
using System;
using System.Collections.Generic;
using Ixnonia;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using System.Linq;

namespace GC
{
    /// <summary>
    /// Hooks survival rules into the _Abs lifecycle through Init and Update; everything else is
    /// called from Update, from move handling or from received network messages, and reaches shared
    /// game state through m_gc.
    /// </summary>
    [System.Serializable]
    public class GC_Survival : _Abs
    {
        /// <summary>
        /// Raised by each Receive* method right after its PassState is queued, so listeners see
        /// passes to every player, not only the local one.
        /// </summary>
        public static Action<PassState> OnReceivePass;
        /// <summary>
        /// Arguments are the target player's ID, that player's index relative to the local player
        /// (from GameUtils.GetRelativeIndex), and the exploded cell packed by GameUtils.Tile2Int.
        /// </summary>
        public static Action<string, int, int> OnExplodeBomb;

        /// <summary>
        /// Seconds left until the next stone drop. It starts at float.MaxValue, so nothing drops
        /// before Init sets it to 0. After that the first drop fires on the first frame past
        /// f_surv_drop_start.
        /// </summary>
        public float f_timer_dropStone = float.MaxValue;
        /// <summary>
        /// Length of the interval most recently started, assigned at the same moment as
        /// f_timer_dropStone.
        /// </summary>
        public float f_timer_dropStone_total = 1;
        /// <summary>
        /// Next slot handed out by get_lvl_info; it wraps to 0 after the last slot.
        /// </summary>
        private int _pool_lvl_info_index = 0;
        /// <summary>
        /// Filled with 128 preallocated entries by Init. Entries are handed out in rotation, so one
        /// comes back to a caller after 128 further requests and must not be kept beyond that.
        /// </summary>
        private List<LevelEventInfo> _pool_lvl_info = new List<LevelEventInfo>();
        /// <summary>
        /// Next slot handed out by get_rm_info; it wraps in the same way over the 64 remove
        /// entries.
        /// </summary>
        private int _pool_rm_info_index = 0;
        private List<RemoveEventInfo> _pool_rm_info = new List<RemoveEventInfo>();

        /// <summary>
        /// Scratch list refilled by GetEmpties during each idle check in Update, instead of
        /// allocating a new list each time.
        /// </summary>
        public List<Vector2> _l_emptyTiles = new List<Vector2>();

        /// <summary>
        /// Decides the pass direction: true sends to GetLastPlayer, false to GetNextPlayer. It
        /// flips whenever f_time divided by f_surv_direction_duration rounds to a value of
        /// different parity. The same rule is used by every Pass* method and by GetNextPlayer.
        /// </summary>
        public bool b_clockwise
        {
            get  { return Utils.RoundToInt(m_gc.gc_time.f_time / DebugSettings.Instance.f_surv_direction_duration) % 2 == 0 ? true : false; }
        }

        /// <summary>
        /// Returns the next pooled LevelEventInfo for the caller to re-Init. Before Init has filled
        /// the pool the list is empty and indexing it throws.
        /// </summary>
        public LevelEventInfo get_lvl_info()
        {
            LevelEventInfo _r = _pool_lvl_info[_pool_lvl_info_index];

            // Ring-buffer advance: with 128 entries, index 127 is followed by 0.
            _pool_lvl_info_index = (_pool_lvl_info_index + 1) % _pool_lvl_info.Count;

            return _r;
        }

        /// <summary>
        /// Same rotation as get_lvl_info over the 64 RemoveEventInfo entries. Callers such as
        /// UpdateStoneFromMerges call Init on the returned entry before storing it.
        /// </summary>
        public RemoveEventInfo get_rm_info()
        {
            RemoveEventInfo _r = _pool_rm_info[_pool_rm_info_index];

            _pool_rm_info_index = (_pool_rm_info_index + 1) % _pool_rm_info.Count;

            return _r;
        }

        /// <summary>
        /// Only builds the start message holding the given time; sending it is left to the caller.
        /// </summary>
        public PUNMessage_SRV_START StartAsHost(float _time)
        {
            PUNMessage_SRV_START _res = new PUNMessage_SRV_START()
            {
                time = _time,
            };

            return _res;
        }

        /// <summary>
        /// Puts survival state back to a fresh match: drop timer, both event pools, the first self
        /// drop cell, and the early indicator flag.
        /// </summary>
        public override void Init()
        {
            // Zero rather than a positive interval, so the first drop happens as soon as
            // f_surv_drop_start is passed.
            f_timer_dropStone = 0;

            // Clearing before refilling keeps the pool sizes at exactly 128 and 64 however often
            // Init runs.
            _pool_lvl_info.Clear();
            for (int i = 0; i < 128; i++)
            {
                _pool_lvl_info.Add(new LevelEventInfo());
            }
            _pool_lvl_info_index = 0;

            _pool_rm_info.Clear();
            for (int i = 0; i < 64; i++)
            {
                _pool_rm_info.Add(new RemoveEventInfo());
            }
            _pool_rm_info_index = 0;

            _l_emptyTiles.Clear();

            // Random.Range with int arguments excludes the upper bound, so the first cell is in
            // 0..3. Later picks use the tile map size instead.
            _addStone_self_x = UnityEngine.Random.Range(0, 4);
            _addStone_self_y = UnityEngine.Random.Range(0, 4);
            // Re-arms the one-time indicator shown just before the first drop.
            b_calledFirstStoneIndicator = false;
        }

        /// <summary>
        /// A restart is a plain re-initialisation; nothing else is reset here.
        /// </summary>
        public void Restart()
        {
            Init();
        }

        /// <summary>
        /// Cell on the local player's board where the next timed stone will land. It is chosen one
        /// drop ahead so the indicator can show the spot before the stone arrives.
        /// </summary>
        public int _addStone_self_x;
        public int _addStone_self_y;

        /// <summary>
        /// Set once the advance indicator for the first drop has been raised; cleared by Init.
        /// </summary>
        public bool b_calledFirstStoneIndicator = false;

        /// <summary>
        /// Per-frame survival step, in order: stone drops, resolving passes that have arrived, bomb
        /// timers, then idle building spawns. It does nothing outside Survival mode.
        /// </summary>
        public override void Update()
        {
            if (m_gc.m_mode == GameMode.Survival)
            {
                // Once the match is finished no drops, passes, bombs or idle spawns are processed.
                if (m_gc.gc_multiplayer.b_finished) return;

                // Fires once, during the 10 seconds before the first drop. For example, with drop
                // start 60 and f_time 50.1 it shows a countdown of 9.9 at the cell already picked
                // by Init.
                if (b_calledFirstStoneIndicator == false && m_gc.gc_time.f_time + 10 > DebugSettings.Instance.f_surv_drop_start)
                {
                    b_calledFirstStoneIndicator = true;
                    // The stone level is passed negated, matching the negative encoding stones use
                    // on the board.
                    if (GameController.OnAddIndicator_Pass != null) GameController.OnAddIndicator_Pass(new PassStateSmall(DebugSettings.Instance.f_surv_drop_start - m_gc.gc_time.f_time, GameUtils.Tile2Int(_addStone_self_x, _addStone_self_y), -DebugSettings.Instance.i_surv_stone_init_lvl, 0, -1, IndicatorType.Stone));
                }

                // Drops start only after f_surv_drop_start; before that the timer is left
                // untouched.
                if (m_gc.gc_time.f_time > DebugSettings.Instance.f_surv_drop_start)
                {
                    if (f_timer_dropStone <= 0)
                    {
                        // The drop rate grows with time since the drops started, and the
                        // truncation makes it grow in whole steps. For example, a base of 4 per
                        // minute plus 2 per minute after 90 seconds gives 4 + (int)(2*90/60) = 7
                        // drops per minute, so the interval is 60/7 seconds. The same interval is
                        // applied to every player.
                        f_timer_dropStone_total = f_timer_dropStone = 60 / (DebugSettings.Instance.f_surv_drop_freq_per_min + (int)(DebugSettings.Instance.f_surv_drop_freq_inc_per_min * (float)(m_gc.gc_time.f_time - DebugSettings.Instance.f_surv_drop_start) / 60));

                        // Only boards this client is authoritative for receive drops here; other
                        // boards get their stones from whoever owns them.
                        List<string> _allPlayers = m_gc.gc_multiplayer.GetAuthoritativePlayerIDs();
                        for (int i = 0; i < _allPlayers.Count; i++)
                        {
                            PlayerState _inner = m_gc.gc_multiplayer.GetPlayerByID(_allPlayers[i]);

                            if (_inner.b_finished) continue;

                            // The local player gets the stone at the cell announced in advance.
                            // Right after, the next cell is picked and announced with the full new
                            // interval as its countdown.
                            if (m_gc.gc_multiplayer.IsSelf(_allPlayers[i]))
                            {
                                AddStone(_allPlayers[i], _addStone_self_x, _addStone_self_y, DebugSettings.Instance.i_surv_stone_init_lvl, _inner.i_index, CreateType.Normal);
                                _addStone_self_x = UnityEngine.Random.Range(0, m_gc.gc_tileMap.self_tileMap.size_x);
                                _addStone_self_y = UnityEngine.Random.Range(0, m_gc.gc_tileMap.self_tileMap.size_y);

                                if (GameController.OnAddIndicator_Pass != null) GameController.OnAddIndicator_Pass(new PassStateSmall(f_timer_dropStone, GameUtils.Tile2Int(_addStone_self_x, _addStone_self_y), -DebugSettings.Instance.i_surv_stone_init_lvl, 0, -1, IndicatorType.Stone));
                            }
                            else
                            {
                                // Other authoritative boards get a fresh random cell with no
                                // indicator. The bounds come from that player's own tile map.
                                AddStone(_allPlayers[i], UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_inner.s_uID).size_x), UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_inner.s_uID).size_y), DebugSettings.Instance.i_surv_stone_init_lvl, _inner.i_index, CreateType.Normal);
                            }
                        }
                    }
                    // Decremented after the check, so a freshly set interval is counted down from
                    // this frame. A timer that goes negative fires on the next frame.
                    f_timer_dropStone -= Time.deltaTime;
                }

                // Walks backwards because arrived passes are removed with RemoveAt inside the
                // loop; walking forwards would skip the entry after each removal.
                for (int i = m_gc.gc_multiplayer.room.l_pass.Count - 1; i >= 0; i--)
                {
                    PassState _pass = m_gc.gc_multiplayer.room.l_pass[i];

                    // Each pass starts from the transit time already spent when it was received
                    // (see the Receive* methods), so delayed messages land sooner.
                    _pass.timer += Time.deltaTime;

                    if (_pass.timer >= DebugSettings.Instance.f_surv_pass_duration)
                    {
                        if (_pass.type == PassState.Type.Bomb)
                        {
                            // A bomb that exploded or was removed while in flight has no state
                            // left, and then nothing lands.
                            if (_pass.s_bID != -1 && m_gc.gc_multiplayer.HasBombByID(_pass.s_bID))
                            {
                                // The bomb lands carrying its current timer from gc_multiplayer,
                                // so its countdown continues instead of restarting.
                                AddBomb(_pass.s_to, _pass.x_to, _pass.y_to, _pass.s_bID, m_gc.gc_multiplayer.GetBombByID(_pass.s_bID).f_timer, CreateType.Pass);
                            }
                        }
                        else if (_pass.type == PassState.Type.Stone)
                        {
                            // Goes through AddStone, so a landing stone can merge with an existing
                            // stone, turn into a diamond, or set off a bomb on the target cell.
                            AddStone(_pass.s_to, _pass.x_to, _pass.y_to, _pass.level, _pass.belong, CreateType.Pass);
                        }
                        else if (_pass.type == PassState.Type.Flask_A)
                        {
                            // Flask A is applied entirely by gc_skill; no event is raised here.
                            m_gc.gc_skill.ApplyFlaskA(_pass.s_to, _pass.x_to, _pass.y_to, _pass.s_from);
                        }
                        else if (_pass.type == PassState.Type.Flask_B)
                        {
                            // Removals made by ApplyFlaskB are gathered into one RemoveEvent and
                            // shown on the local board or on the target's ghost board.
                            List<RemoveEventInfo> _removes = new List<RemoveEventInfo>();

                            m_gc.gc_skill.ApplyFlaskB(_pass.s_to, m_gc.gc_tileMap.TileMapOf(_pass.s_to), m_gc.gc_tileMap.TileInstanceOf(_pass.s_to), _removes, _pass.x_to, _pass.y_to, _pass.i_stype);

                            RemoveEvent _re = new RemoveEvent()
                            {
                                l_removes = _removes,
                            };

                            if (m_gc.gc_multiplayer.IsSelf(_pass.s_to))
                            {
                                if (GameController.OnRemove != null) GameController.OnRemove(_re);
                            }
                            else
                            {
                                if (GC_Ghost.OnRemove != null) GC_Ghost.OnRemove(_pass.s_to, _re);
                            }
                        }
                        else if (_pass.type == PassState.Type.Flask_C)
                        {
                            // Same as Flask B, except the collected changes are upgrades and go
                            // out as an UpgradeEvent.
                            List<UpgradeEventInfo> _upgrades = new List<UpgradeEventInfo>();

                            m_gc.gc_skill.ApplyFlaskC(_pass.s_to, m_gc.gc_tileMap.TileMapOf(_pass.s_to), m_gc.gc_tileMap.TileInstanceOf(_pass.s_to), _upgrades, _pass.x_to, _pass.y_to, _pass.i_stype, _pass.s_from);

                            UpgradeEvent _ev = new UpgradeEvent()
                            {
                                l_upgrades = _upgrades,
                            };

                            if (m_gc.gc_multiplayer.IsSelf(_pass.s_to))
                            {
                                if (GameController.OnUpgrade != null) GameController.OnUpgrade(_ev);
                            }
                            else
                            {
                                if (GC_Ghost.OnUpgrade != null) GC_Ghost.OnUpgrade(_pass.s_to, _ev);
                            }
                        }

                        // Every arrived pass is removed, including types that matched none of the
                        // branches above.
                        m_gc.gc_multiplayer.room.l_pass.RemoveAt(i);
                    }
                }

                // Bomb timers and idle spawns only run once match time is positive.
                if (m_gc.gc_time.f_time > 0)
                {
                    // Covers every unfinished player, not only authoritative ones, so bombs on
                    // ghost boards also tick and explode locally.
                    for (int i = 0; i < m_gc.gc_multiplayer.l_players.Count; i++)
                    {
                        string _playerID = m_gc.gc_multiplayer.l_players[i].s_uID;

                        if (m_gc.gc_multiplayer.GetPlayerByID(_playerID).b_finished) continue;

                        for (int x = 0; x < m_gc.gc_tileMap.TileMapOf(_playerID).size_x; x++)
                        {
                            for (int y = 0; y < m_gc.gc_tileMap.TileMapOf(_playerID).size_y; y++)
                            {
                                // Scans each cell for a bomb tile; the number of UpdateBomb calls
                                // per frame therefore equals the number of bombs on the board.
                                Tile _tile = m_gc.gc_tileMap.TileMapOf(_playerID).ll_tiles[x][y];
                                if (_tile.b_empty == false && GameUtils.GetTileType(_tile.level) == TileType.Bomb)
                                {
                                    UpdateBomb(_playerID, _tile, m_gc.gc_tileMap.TileMapOf(_playerID), m_gc.gc_tileMap.TileInstanceOf(_playerID));
                                }
                            }
                        }
                    }

                    // Idle spawns happen only while input is allowed.
                    if (m_gc.gc_time.AllowInput())
                    {
                        List<string> _allPlayers = m_gc.gc_multiplayer.GetAuthoritativePlayerIDs();
                        for (int i = 0; i < _allPlayers.Count; i++)
                        {
                            PlayerState _inner = m_gc.gc_multiplayer.GetPlayerByID(_allPlayers[i]);

                            if (_inner.b_finished) continue;

                            // Accumulates while the player makes no move; UpdateStoneFromMerges
                            // resets it to 0 on every move.
                            _inner.f_idleTimer += Time.deltaTime;
                            if (_inner.f_idleTimer >= DebugSettings.Instance.f_surv_idle2building)
                            {
                                // Reset timer
                                _inner.f_idleTimer = 0;

                                // Check is it already to finish
                                m_gc.gc_tileMap.TileMapOf(_inner.s_uID).GetEmpties(ref _l_emptyTiles);
                                // Too few empty cells to place the required buildings ends that
                                // player's game. For example, with a count of 2 and only one empty
                                // cell, SendFinish is called. The early return also skips the
                                // other players for this frame.
                                if (_l_emptyTiles.Count < DebugSettings.Instance.i_surv_idle2building_count)
                                {
                                    m_gc.gc_multiplayer.SendFinish(_inner.s_uID, false);

                                    return;
                                }


                                // Opens a ghost record before the board changes, so WriteToEvent
                                // and FinishWrite below record this spawn.
                                m_gc.gc_ghostWriter.WriteToSync();
                                List<CreateEventInfo> _creates = new List<CreateEventInfo>();

                                List<Vector2> _chosen = new List<Vector2>();
                                // Fills _chosen from the empty cells, asking for
                                // i_surv_idle2building_count of them.
                                Utils.PickFromList(_l_emptyTiles, DebugSettings.Instance.i_surv_idle2building_count, ref _chosen);

                                for (int j = 0; j < _chosen.Count; j++)
                                {
                                    // Each building is level 2 with probability f_genLvl2Chance,
                                    // otherwise level 1. The -1 passes no owner, unlike stones,
                                    // which carry a belong index.
                                    m_gc.gc_tileMap.AddTile(m_gc.gc_tileMap.TileMapOf(_inner.s_uID), m_gc.gc_tileMap.TileInstanceOf(_inner.s_uID), (int)_chosen[j].x, (int)_chosen[j].y, UnityEngine.Random.value < GameSettings.Instance.f_genLvl2Chance ? 2 : 1, _creates, CreateType.Normal, -1);
                                }

                                CreateEvent _ev = new CreateEvent()
                                {
                                    l_creates = _creates,
                                };

                                // The local player's view is updated through GameController; any
                                // other player's view through GC_Ghost.
                                if (m_gc.gc_multiplayer.IsSelf(_inner.s_uID))
                                {
                                    if (GameController.OnCreate != null) GameController.OnCreate(_ev);
                                }
                                else
                                {
                                    if (GC_Ghost.OnCreate != null) GC_Ghost.OnCreate(_inner.s_uID, _ev);
                                }
                                // Records the creates under the idle player's ID, then closes the
                                // write.
                                m_gc.gc_ghostWriter.WriteToEvent(new GhostEvent()
                                {
                                    cr = _ev,
                                }, _inner.s_uID);

                                m_gc.gc_ghostWriter.FinishWrite(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a move's merges. It resets the idle timer and consumes or weakens stones (the
        /// bombs are charged after the move's event, in UpdateStoneFromMergesAfter). Removes and level
        /// changes go into _mvArg, not into separate events.
        /// </summary>
        public void UpdateStoneFromMerges(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, MoveArg _mvArg, string _playerID)
        {
            // Merges only affect stones in Survival mode.
            if (m_gc.m_mode != GameMode.Survival) return;

            // Any move counts as activity, which postpones the next idle spawn in Update.
            if (m_gc.gc_multiplayer.HasPlayerByID(_playerID)) m_gc.gc_multiplayer.GetPlayerByID(_playerID).f_idleTimer = 0;

            int _extra = 0;
            // Number of merges in this move that reached i_surv_building2stone_reduce_lvl. Every
            // stone on the board loses that many hit points below.
            int _lv2count = 0;

            for (int j = 0; j < _mvArg._moves.Count; j++)
            {
                // Moves without a merge never affect stones.
                if (!_mvArg._moves[j].b_merged) continue;

                if (_mvArg._moves[j].toLevel > 0)
                {
                    _extra++;
                    if (_mvArg._moves[j].toLevel >= DebugSettings.Instance.i_surv_building2stone_reduce_lvl) _lv2count++;

                    // A merge producing exactly i_surv_building2stone_lvl is consumed: it is
                    // listed as a Consume removal and its tile instance is dropped, except for
                    // players whose character is Chars.catherine.
                    if (_mvArg._moves[j].toLevel == DebugSettings.Instance.i_surv_building2stone_lvl && m_gc.gc_multiplayer.GetPlayerByID(_playerID).s_cID != Chars.catherine)
                    {
                        _mvArg._removes.Add(get_rm_info().Init(_mvArg._moves[j].ID, _mvArg._moves[j].toX, _mvArg._moves[j].toY, _mvArg._moves[j].toLevel, RemoveType.Consume));
                        m_gc.gc_tileMap.RemoveTileInstance(_tileMap, _d_tileInstances, _mvArg._moves[j].ID);
                    }
                }
            }

            // The full board scan only runs when at least one qualifying merge happened.
            if(_lv2count > 0)
            {
                for (int i = 0; i < _tileMap.size_x; i++)
                {
                    for (int j = 0; j < _tileMap.size_y; j++)
                    {
                        Tile _tile = _tileMap.ll_tiles[i][j];
                        if (_tile.b_empty == false && GameUtils.GetTileType(_tile.level) == TileType.Stone)
                        {
                            // Stone hit points are minus the level. For example, a stone at -3
                            // after two qualifying merges gets 3 - 2 = 1 hit point and becomes -1.
                            // A stone at -2 would reach 0 and be removed.
                            int _newLevel = -_tile.level - _lv2count;

                            if (_newLevel <= 0)
                            {
                                // Stones that run out of hit points are recorded with their old
                                // level as Normal removals and taken off the board in the same
                                // pass.
                                _mvArg._removes.Add(get_rm_info().Init(_tile.ID, _tile.x, _tile.y, _tile.level, RemoveType.Normal));
                                m_gc.gc_tileMap.RemoveTileInstance(_tileMap, _d_tileInstances, _tile.ID);

                                continue;
                            }

                            int _oldLevel = _tile.level;
                            _tile.level = -_newLevel;
                            // The level change goes into _mvArg via a pooled entry holding the
                            // tile ID, the old level and the new negative level.
                            _mvArg._levels.Add(get_lvl_info().Init(_tile.ID, _oldLevel, _tile.level));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the move's event has been produced. Each move on an authoritative board adds
        /// one charge to every registered bomb on that board.
        /// </summary>
        public void UpdateStoneFromMergesAfter(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, MoveArg _mvArg, string _playerID)
        {
            // If bomb exist, add bomb charge
            if (m_gc.gc_multiplayer.IsAuthoritative(_playerID)
                && m_gc.gc_time.f_time > 0
                && _tileMap.HasLevel(GameUtils.TileTypeSpToLvl(TileType.Bomb)))
            {
                // The scan only happens when the map holds a bomb level, the player is
                // authoritative here, and match time has started.
                for (int x = 0; x < _tileMap.size_x; x++)
                {
                    for (int y = 0; y < _tileMap.size_y; y++)
                    {
                        Tile _tile = _tileMap.ll_tiles[x][y];
                        if (_tile.b_empty == false && GameUtils.GetTileType(_tile.level) == TileType.Bomb && m_gc.gc_multiplayer.HasBombByID(_tile.bID))
                        {
                            BombState _bstate = m_gc.gc_multiplayer.GetBombByID(_tile.bID);

                            // AddBomb starts a player's own bomb at i_cLvl + 2 charges, which
                            // means fewer moves before it leaves. For example, with a threshold of
                            // 5 and i_cLvl 1, it starts at 3 and is passed on the second move.
                            _bstate.i_charge++;
                            if (_bstate.i_charge >= DebugSettings.Instance.i_surv_bomb_pass_swipes)
                            {
                                // Charge is zeroed before passing; PassBomb also zeroes it in the
                                // stored state.
                                _bstate.i_charge = 0;

                                PassBomb(_playerID, _tile.bID, _tile.x, _tile.y);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a flask to the neighbour in the current direction, at a random cell on the
        /// receiver's board. The flask type and sub-type are carried through unchanged.
        /// </summary>
        public void PassFlask(string _from, int _x_from, int _y_from, int _type, int _stype)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_from)) return;

            PlayerState _playerFrom = m_gc.gc_multiplayer.GetPlayerByID(_from);
            PlayerState _playerTo = b_clockwise ? m_gc.gc_multiplayer.GetLastPlayer(_playerFrom) : m_gc.gc_multiplayer.GetNextPlayer(_playerFrom);
            // There is no pass when no other player is found, or when the lookup comes back to the
            // sender (only one player left).
            if (_playerTo == _playerFrom || _playerTo == null) return;

            PUNMessage_SRV_PASS_FLASK _flask = new PUNMessage_SRV_PASS_FLASK()
            {
                time = m_gc.gc_time.f_time,
                i_from = _playerFrom.i_index,
                i_to = _playerTo.i_index,
                x_from = _x_from,
                y_from = _y_from,
                x_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_x),
                y_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_y),
                i_type = _type,
                i_stype = _stype
            };

            // The sender applies its own pass by calling ReceivePassFlask directly after sending
            // it.
            m_gc.gc_multiplayer.SendPassFlask(_flask);
            ReceivePassFlask(_flask);
        }

        /// <summary>
        /// Works like PassFlask but carries a stone level and the index of the player it belongs
        /// to, which AddStone later stores on the placed stone.
        /// </summary>
        public void PassStone(string _from, int _x_from, int _y_from, int _level, int _belong)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_from)) return;

            PlayerState _playerFrom = m_gc.gc_multiplayer.GetPlayerByID(_from);
            PlayerState _playerTo = b_clockwise ? m_gc.gc_multiplayer.GetLastPlayer(_playerFrom) : m_gc.gc_multiplayer.GetNextPlayer(_playerFrom);
            // Guard against passing to oneself or to nobody, as in PassFlask.
            if (_playerTo == _playerFrom || _playerTo == null) return;

            PUNMessage_SRV_PASS_STONE _stone = new PUNMessage_SRV_PASS_STONE()
            {
                time = m_gc.gc_time.f_time,
                i_from = _playerFrom.i_index,
                i_to = _playerTo.i_index,
                x_from = _x_from,
                y_from = _y_from,
                x_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_x),
                y_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_y),
                level = _level,
                belong = _belong,
            };

            m_gc.gc_multiplayer.SendPassStone(_stone);
            // Queued locally right away, so the sender also sees the pass in flight.
            ReceivePassStone(_stone);
        }

        // From all players's perspective
        public void PassStoneToAll(string _from, int _x_from, int _y_from, int _stoneHP, IndicatorType _type = IndicatorType.Blackhole)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_from)) return;

            PlayerState _playerFrom = m_gc.gc_multiplayer.GetPlayerByID(_from);

            for (int i = 0; i < m_gc.gc_multiplayer.l_players.Count; i++)
            {
                PlayerState _playerTo = m_gc.gc_multiplayer.l_players[i];

                // Finished players and the sender are skipped; everyone else gets a separate
                // message and a separate local pass entry.
                if (_playerTo.b_finished) continue;

                if (_playerTo == _playerFrom) continue;

                PUNMessage_SRV_PASS_STONE _stone = new PUNMessage_SRV_PASS_STONE()
                {
                    time = m_gc.gc_time.f_time,
                    i_from = _playerFrom.i_index,
                    i_to = _playerTo.i_index,
                    x_from = _x_from,
                    y_from = _y_from,
                    x_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_x),
                    y_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_y),
                    level = _stoneHP,
                    belong = _playerFrom.i_index,
                    type = IndicatorType.Blackhole
                };

                m_gc.gc_multiplayer.SendPassStone(_stone);
                ReceivePassStone(_stone);
            }
        }

        /// <summary>
        /// Places a stone of _stoneLevel hit points at a cell. It merges into an existing stone,
        /// turns into a diamond, or explodes a bomb, depending on what the cell holds. With _arg
        /// set, the creates are appended to that move's arg instead of raising their own event.
        /// </summary>
        public void AddStone(string _to, int _x, int _y, int _stoneLevel, int _stoneBelong, CreateType _type, MoveArg _arg = null)
        {
            TileMap _tileMap = m_gc.gc_tileMap.TileMapOf(_to);
            Dictionary<string, Tile> _d_tileInstances = m_gc.gc_tileMap.TileInstanceOf(_to);

            // Authoritative boards are changed in the main tile map and recorded for ghosts.
            // Otherwise the change goes into the local ghost copy only.
            if (m_gc.gc_multiplayer.IsAuthoritative(_to))
            {
                int _originLevel = _tileMap.ll_tiles[_x][_y].level;

                bool _b_addStone = false;
                bool _b_addDia = false;

                // If originLevel is diamond, do nothing
                if (GameUtils.GetTileType(_originLevel) == TileType.Diamond) return;
                else if (GameUtils.GetTileType(_originLevel) == TileType.Stone)
                {
                    // Hit points add up. For example, an existing -3 stone plus an incoming 2
                    // gives 5; with i_surv_stone2dia_lvl at 5 the cell becomes a diamond, and at 6
                    // it stays a stone at -5.
                    _stoneLevel += Mathf.Abs(_tileMap.ll_tiles[_x][_y].level);

                    if (Mathf.Abs(_stoneLevel) >= DebugSettings.Instance.i_surv_stone2dia_lvl)
                    {
                        _b_addDia = true;
                    }
                    else
                    {
                        _b_addStone = true;
                    }
                }
                else if (GameUtils.GetTileType(_originLevel) == TileType.Bomb)
                {
                    // A stone landing on a bomb sets it off, and the stone itself is not placed.
                    ExplodeBomb(_to, _tileMap, _d_tileInstances, _x, _y);
                }
                else
                {
                    // Any other cell content, including an empty cell, gets a fresh stone.
                    _b_addStone = true;
                }

                if (_b_addStone || _b_addDia)
                {
                    // A standalone drop opens its own ghost record; inside a move the caller's
                    // record is used instead.
                    if (_arg == null) m_gc.gc_ghostWriter.WriteToSync(_to);

                    List<CreateEventInfo> _creates = new List<CreateEventInfo>();
                    if (_b_addStone)
                    {
                        // Stored as a negative level together with the owner index _stoneBelong.
                        m_gc.gc_tileMap.AddTile(_tileMap, _d_tileInstances, _x, _y, -_stoneLevel, _creates, _type, _stoneBelong);
                    }
                    else if (_b_addDia)
                    {
                        m_gc.gc_tileMap.AddTile(_tileMap, _d_tileInstances, _x, _y, GameUtils.TileTypeSpToLvl(TileType.Diamond), _creates, _type);
                    }

                    if (_arg == null)
                    {
                        CreateEvent _ev = new CreateEvent()
                        {
                            l_creates = _creates,
                        };

                        if (m_gc.gc_multiplayer.IsSelf(_to)  && _arg == null)
                        {
                            if (GameController.OnCreate != null) GameController.OnCreate(_ev);
                        }
                        else
                        {
                            if (GC_Ghost.OnCreate != null) GC_Ghost.OnCreate(_to, _ev);
                        }

                        m_gc.gc_ghostWriter.WriteToEvent(new GhostEvent()
                        {
                            cr = _ev,
                        });

                        m_gc.gc_ghostWriter.FinishWrite(false, _to);
                    }
                    else
                    {
                        // Inside a move the creates travel with that move's event, so no separate
                        // event or ghost write happens here.
                        _arg._creates.AddRange(_creates);
                    }
                }
            }
            else
            {
                // The cell content is read from TileMapOf(_to), but the tile is added to the ghost
                // copy from gc_ghost, always as CreateType.Pass.
                int _originLevel = _tileMap.ll_tiles[_x][_y].level;

                bool _b_addStone = false;
                bool _b_addDia = false;

                // If originLevel is diamond, do nothing
                if (GameUtils.GetTileType(_originLevel) == TileType.Diamond) return;
                else if (GameUtils.GetTileType(_originLevel) == TileType.Stone)
                {
                    _stoneLevel += Mathf.Abs(_tileMap.ll_tiles[_x][_y].level);

                    if (Mathf.Abs(_stoneLevel) >= DebugSettings.Instance.i_surv_stone2dia_lvl)
                    {
                        _b_addDia = true;
                    }
                    else
                    {
                        _b_addStone = true;
                    }
                }
                else if (GameUtils.GetTileType(_originLevel) == TileType.Bomb)
                {
                    ExplodeBomb(_to, _tileMap, _d_tileInstances, _x, _y);
                }
                else
                {
                    _b_addStone = true;
                }

                if (_b_addStone || _b_addDia)
                {
                    List<CreateEventInfo> _creates = new List<CreateEventInfo>();

                    GhostPlayer _player = m_gc.gc_ghost.GetPlayer(_to);
                    // Without a ghost copy for this player, nothing is placed and the AI timer is
                    // not reset.
                    if (_player == null) return;

                    if (_b_addStone)
                    {
                        m_gc.gc_tileMap.AddTile(_player.tileMap, _player.d_tileInstances, _x, _y, -_stoneLevel, _creates, CreateType.Pass, _stoneBelong);
                    }
                    else if (_b_addDia)
                    {
                        m_gc.gc_tileMap.AddTile(_player.tileMap, _player.d_tileInstances, _x, _y, GameUtils.TileTypeSpToLvl(TileType.Diamond), _creates, CreateType.Pass);
                    }

                    if (_arg == null)
                    {
                        CreateEvent _ev = new CreateEvent()
                        {
                            l_creates = _creates,
                        };

                        if (GC_Ghost.OnCreate != null) GC_Ghost.OnCreate(_to, _ev);

                    }
                    else
                    {
                        _arg._creates.AddRange(_creates);
                    }
                }
            }

            // Any stone or bomb change on a board restarts that player's AI timer.
            m_gc.gc_ai.ResetTimer(_to);
        }

        /// <summary>
        /// Registers or updates the bomb's state and then places it on the target cell. A diamond
        /// on that cell instead sets off an explosion there.
        /// </summary>
        public void AddBomb(string _to, int _x, int _y, int _bID, float _timer, CreateType _type)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_to)) return;

            // Charge starts at 0. When the bomb belongs to the receiving player it is raised to
            // i_cLvl + 2 (for example, 4 at level 2), which brings its next pass closer.
            m_gc.gc_multiplayer.AddOrUpdateBomb(_bID, _timer, 0);
            if (GameUtils.BombBelongsTo(_bID, m_gc.gc_multiplayer.GetPlayerByID(_to).i_index))
            {
                int _skillLvl = m_gc.gc_multiplayer.GetPlayerByID(_to).i_cLvl;
                int _charge = _skillLvl + 2;
                m_gc.gc_multiplayer.AddOrUpdateBomb(_bID, _timer, _charge);
            }
            TileMap _tileMap = m_gc.gc_tileMap.TileMapOf(_to);
            Dictionary<string, Tile> _d_tileInstances = m_gc.gc_tileMap.TileInstanceOf(_to);

            if (m_gc.gc_multiplayer.IsAuthoritative(_to))
            {
                int _originLevel = _tileMap.ll_tiles[_x][_y].level;

                bool _b_destroyBomb = false;

                // A diamond cell triggers ExplodeBomb at that cell, and the bomb itself is not
                // placed.
                if (GameUtils.GetTileType(_originLevel) == TileType.Diamond)
                {
                    ExplodeBomb(_to, _tileMap, _d_tileInstances, _x, _y);
                }
                else if (GameUtils.GetTileType(_originLevel) == TileType.Stone)
                {
                    // For stone, bomb or any other cell content, the flag is set and the bomb is
                    // placed via gc_tileMap.AddBomb.
                    _b_destroyBomb = true;
                }
                else if (GameUtils.GetTileType(_originLevel) == TileType.Bomb)
                {
                    _b_destroyBomb = true;
                }
                else
                {
                    _b_destroyBomb = true;
                }

                if (_b_destroyBomb)
                {
                    // Authoritative placement is bracketed by the ghost writer calls, as for
                    // stones.
                    m_gc.gc_ghostWriter.WriteToSync(_to);

                    List<CreateEventInfo> _creates = new List<CreateEventInfo>();

                    m_gc.gc_tileMap.AddBomb(m_gc.gc_tileMap.TileMapOf(_to), m_gc.gc_tileMap.TileInstanceOf(_to), _x, _y, GameUtils.TileTypeSpToLvl(TileType.Bomb), _creates, _bID, _type);

                    CreateEvent _ev = new CreateEvent()
                    {
                        l_creates = _creates,
                    };

                    if (m_gc.gc_multiplayer.IsSelf(_to))
                    {
                        if (GameController.OnCreate != null) GameController.OnCreate(_ev);
                    }
                    else
                    {
                        if (GC_Ghost.OnCreate != null) GC_Ghost.OnCreate(_to, _ev);
                    }

                    m_gc.gc_ghostWriter.WriteToEvent(new GhostEvent()
                    {
                        cr = _ev,
                    }, _to);

                    m_gc.gc_ghostWriter.FinishWrite(false, _to);
                }
            }
            else
            {
                int _originLevel = _tileMap.ll_tiles[_x][_y].level;

                bool _b_destroyBomb = false;

                if (GameUtils.GetTileType(_originLevel) == TileType.Diamond)
                {
                    ExplodeBomb(_to, _tileMap, _d_tileInstances, _x, _y);
                }
                else if (GameUtils.GetTileType(_originLevel) == TileType.Stone)
                {
                    _b_destroyBomb = true;   
                }
                else if (GameUtils.GetTileType(_originLevel) == TileType.Bomb)
                {
                    _b_destroyBomb = true;
                }
                else
                {
                    _b_destroyBomb = true;
                }

                if (_b_destroyBomb)
                {
                    List<CreateEventInfo> _creates = new List<CreateEventInfo>();

                    GhostPlayer _player = m_gc.gc_ghost.GetPlayer(_to);
                    // Ghost placement needs the local ghost copy; without it nothing is placed and
                    // the AI timer reset is skipped.
                    if (_player == null) return;

                    m_gc.gc_tileMap.AddBomb(_player.tileMap, _player.d_tileInstances, _x, _y, GameUtils.TileTypeSpToLvl(TileType.Bomb), _creates, _bID, _type);

                    CreateEvent _ev = new CreateEvent()
                    {
                        l_creates = _creates,
                    };

                    if (GC_Ghost.OnCreate != null) GC_Ghost.OnCreate(_to, _ev);
                }
            }

            m_gc.gc_ai.ResetTimer(_to);
        }

        /// <summary>
        /// Registers the bomb ID with timer 0 and charge 0 before passing, because PassBomb returns
        /// early for unknown bomb IDs.
        /// </summary>
        public void PassNewBomb(string _from, int _bID, int _x_from, int _y_from)
        {
            m_gc.gc_multiplayer.AddOrUpdateBomb(_bID, 0, 0);
            PassBomb(_from, _bID, _x_from, _y_from, true);
        }

        /// <summary>
        /// Sends a bomb to the neighbour in the current direction. Its timer travels in the
        /// message, and its stored charge is reset to 0.
        /// </summary>
        public void PassBomb(string _from, int _bID, int _x_from, int _y_from, bool _new = false)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_from)) return;

            PlayerState _playerFrom = m_gc.gc_multiplayer.GetPlayerByID(_from);
            PlayerState _playerTo = b_clockwise ? m_gc.gc_multiplayer.GetLastPlayer(_playerFrom) : m_gc.gc_multiplayer.GetNextPlayer(_playerFrom);
            if (_playerTo == _playerFrom || _playerTo == null) return;

            // A bomb that already exploded has no state and is not passed.
            if (!m_gc.gc_multiplayer.HasBombByID(_bID)) return;

            BombState _bomb = m_gc.gc_multiplayer.GetBombByID(_bID);
            // Keeps the timer but zeroes the charge, so swipes on the next board start counting
            // from 0.
            m_gc.gc_multiplayer.AddOrUpdateBomb(_bID, _bomb.f_timer, 0);

            PUNMessage_SRV_PASS_BOMB _pass = new PUNMessage_SRV_PASS_BOMB()
            {
                time = m_gc.gc_time.f_time,
                i_from = _playerFrom.i_index,
                i_to = _playerTo.i_index,
                x_from = _x_from,
                y_from = _y_from,
                x_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_x),
                y_to = UnityEngine.Random.Range(0, m_gc.gc_tileMap.TileMapOf(_playerTo.s_uID).size_y),
                bomb_timer = _bomb.f_timer,
                i_bID = _bID,
                b_new = _new,
            };

            m_gc.gc_multiplayer.SendPassBomb(_pass);
            ReceivePassBomb(_pass);
        }

        /// <summary>
        /// Removes the bomb tile at the cell, shows the removal, and puts an initial-level stone on
        /// each orthogonal neighbour, each owned by the bomb's owner index.
        /// </summary>
        public void ExplodeBomb(string _to, TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, int _x, int _y)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_to)) return;

            // The owner is read from the bomb ID stored on the tile before the tile is removed.
            int _belong = GameUtils.Bomb2Index(_tileMap.ll_tiles[_x][_y].bID);

            // init list
            List<RemoveEventInfo> _removes = new List<RemoveEventInfo>();

            m_gc.gc_tileMap.RemoveTiles(_tileMap, _d_tileInstances, new List<Vector2>() { new Vector2(_x, _y) }, _removes, RemoveType.Normal);
            RemoveEvent _re = new RemoveEvent
            {
                l_removes = _removes,
            };

            if (_to == m_gc.gc_multiplayer.s_selfID)
            {
                if (GameController.OnRemove != null) GameController.OnRemove(_re);
            }
            else
            {
                if (GC_Ghost.OnRemove != null) GC_Ghost.OnRemove(_to, _re);
            }

            // Neighbours are only added inside indices 0..3. Each call goes through AddStone, so a
            // neighbouring bomb explodes in turn and a neighbouring stone gains hit points or
            // becomes a diamond.
            if (_x > 0) AddStone(_to, _x - 1, _y, DebugSettings.Instance.i_surv_stone_init_lvl, _belong, CreateType.Normal);
            if (_x < 3) AddStone(_to, _x + 1, _y, DebugSettings.Instance.i_surv_stone_init_lvl, _belong, CreateType.Normal);
            if (_y > 0) AddStone(_to, _x, _y - 1, DebugSettings.Instance.i_surv_stone_init_lvl, _belong, CreateType.Normal);
            if (_y < 3) AddStone(_to, _x, _y + 1, DebugSettings.Instance.i_surv_stone_init_lvl, _belong, CreateType.Normal);

            // Announced after the neighbour stones, with the player's index relative to the local
            // player.
            if (OnExplodeBomb != null) OnExplodeBomb(_to, GameUtils.GetRelativeIndex(m_gc.gc_multiplayer.selfPlayer.i_index, m_gc.gc_multiplayer.GetPlayerByID(_to).i_index), GameUtils.Tile2Int(_x, _y));
        }

        /// <summary>
        /// Advances a bomb's timer by the frame time and explodes it once the owner's interval is
        /// reached. Bombs that are currently in flight are frozen.
        /// </summary>
        public void UpdateBomb(string _to, Tile _tile, TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances)
        {
            if (m_gc.gc_multiplayer.HasBombByID(_tile.bID) && !IsPassingBomb(_tile.bID))
            {
                BombState _bstate = m_gc.gc_multiplayer.GetBombByID(_tile.bID);
                // Stored through AddOrUpdateBomb, keeping the current charge.
                m_gc.gc_multiplayer.AddOrUpdateBomb(_tile.bID, _bstate.f_timer + Time.deltaTime, _bstate.i_charge);

                float _interval = GetBombInterval(_bstate.i_bID);

                if (_bstate.f_timer >= _interval)
                {
                    // The bomb state is removed before the explosion runs.
                    m_gc.gc_multiplayer.RemoveBomb(_tile.bID);
                    ExplodeBomb(_to, _tileMap, _d_tileInstances, _tile.x, _tile.y);
                }
            }
        }

        /// <summary>
        /// Fuse length in seconds, based on the level of the player whose index is encoded in the
        /// bomb ID. Levels 0, 1 and 2 give 35, 30 and 25. With no such player the fuse is 30.
        /// </summary>
        public float GetBombInterval(int _bID)
        {
            float _interval = 30;
            if (m_gc.gc_multiplayer.HasPlayerByIndex(GameUtils.Bomb2Index(_bID)))
            {
                PlayerState _player = m_gc.gc_multiplayer.GetPlayerByIndex(GameUtils.Bomb2Index(_bID));
                _interval = 35 - (_player.i_cLvl * 5);
            }
            return _interval;
        }

        /// <summary>
        /// True while any queued pass carries this bomb ID; UpdateBomb uses it to pause the fuse
        /// during transit.
        /// </summary>
        public bool IsPassingBomb(int _bID)
        {
            return !(m_gc.gc_multiplayer.room.l_pass.Find(__x => __x.s_bID == _bID) == null);
        }

        /// <summary>
        /// Bounds check against the target's own tile map. Receive* methods use it to drop messages
        /// whose target cell is off the board.
        /// </summary>
        private bool IsOnBoard(string _playerID, int _x, int _y)
        {
            TileMap _tileMap = m_gc.gc_tileMap.TileMapOf(_playerID);
            return _x >= 0 && _x < _tileMap.size_x && _y >= 0 && _y < _tileMap.size_y;
        }

        /// <summary>
        /// Queues a flask pass and, for the local player, shows an indicator.
        /// </summary>
        public void ReceivePassFlask(PUNMessage_SRV_PASS_FLASK _pass)
        {
            if (!IsOnBoard(m_gc.gc_multiplayer.GetID(_pass.i_to), _pass.x_to, _pass.y_to)) return;

            PassState _state = new PassState()
            {
                s_from = m_gc.gc_multiplayer.GetID(_pass.i_from),
                s_to = m_gc.gc_multiplayer.GetID(_pass.i_to),
                x_from = _pass.x_from,
                y_from = _pass.y_from,
                x_to = _pass.x_to,
                y_to = _pass.y_to,
                timer = m_gc.gc_time.f_time - _pass.time,
                belong = _pass.i_from,
            };

            // The enum value is offset by 2, so i_type 0 maps to the value 2; the indicator uses
            // Flask_A + i_type in the same way. Both depend on the enum ordering.
            _state.type = (PassState.Type)(2 + _pass.i_type);

            _state.i_stype = _pass.i_stype;

            m_gc.gc_multiplayer.room.l_pass.Add(_state);

            if (OnReceivePass != null) OnReceivePass(_state);

            if (_state.s_to == m_gc.gc_multiplayer.s_selfID)
            {
                if (GameController.OnAddIndicator_Pass != null) GameController.OnAddIndicator_Pass(new PassStateSmall(DebugSettings.Instance.f_surv_pass_duration - _state.timer, GameUtils.Tile2Int(_pass.x_to, _pass.y_to), -_state.level, _state.belong, -1, IndicatorType.Flask_A + _pass.i_type));
            }
        }

        /// <summary>
        /// Queues a stone pass. For the local player, an indicator shows the remaining flight time
        /// and the stone's level.
        /// </summary>
        public void ReceivePassStone(PUNMessage_SRV_PASS_STONE _pass)
        {
            if (!IsOnBoard(m_gc.gc_multiplayer.GetID(_pass.i_to), _pass.x_to, _pass.y_to)) return;

            PassState _state = new PassState()
            {
                s_from = m_gc.gc_multiplayer.GetID(_pass.i_from),
                s_to = m_gc.gc_multiplayer.GetID(_pass.i_to),
                x_from = _pass.x_from,
                y_from = _pass.y_from,
                x_to = _pass.x_to,
                y_to = _pass.y_to,
                level = _pass.level,
                timer = m_gc.gc_time.f_time - _pass.time,
                belong = _pass.belong,
                b_hole = _pass.type == IndicatorType.Blackhole,
                type = PassState.Type.Stone
            };

            m_gc.gc_multiplayer.room.l_pass.Add(_state);

            if (OnReceivePass != null) OnReceivePass(_state);

            if (_state.s_to == m_gc.gc_multiplayer.s_selfID)
            {
                if (GameController.OnAddIndicator_Pass != null) GameController.OnAddIndicator_Pass(new PassStateSmall(DebugSettings.Instance.f_surv_pass_duration - _state.timer, GameUtils.Tile2Int(_pass.x_to, _pass.y_to), -_state.level, _state.belong, -1, _pass.type));
            }
        }

        /// <summary>
        /// Queues a bomb pass and updates the bomb's stored timer. It then takes the bomb off the
        /// sender's board if it is still there.
        /// </summary>
        public void ReceivePassBomb(PUNMessage_SRV_PASS_BOMB _pass)
        {
            if (!IsOnBoard(m_gc.gc_multiplayer.GetID(_pass.i_to), _pass.x_to, _pass.y_to)) return;

            PassState _state = new PassState()
            {
                s_from = m_gc.gc_multiplayer.GetID(_pass.i_from),
                s_to = m_gc.gc_multiplayer.GetID(_pass.i_to),
                x_from = _pass.x_from,
                y_from = _pass.y_from,
                x_to = _pass.x_to,
                y_to = _pass.y_to,
                level = GameUtils.TileTypeSpToLvl(TileType.Bomb),
                timer = m_gc.gc_time.f_time - _pass.time,
                s_bID = _pass.i_bID,
                b_new = _pass.b_new,
                type = PassState.Type.Bomb
            };

            string _from = _state.s_from;

            string _to = _state.s_to;

            // Keeps any charge already stored for this bomb, or 0 when the bomb is unknown.
            int _charge = m_gc.gc_multiplayer.HasBombByID(_pass.i_bID) ? m_gc.gc_multiplayer.GetBombByID(_pass.i_bID).i_charge : 0;
            // A bomb arriving at its owner keeps the sent timer. Any other receiver also counts
            // the transit time: for example, a timer of 10 sent at 100 and received at 100.3
            // becomes 10.3.
            if (GameUtils.BombBelongsTo(_pass.i_bID, _pass.i_to))
            {
                m_gc.gc_multiplayer.AddOrUpdateBomb(_pass.i_bID, _pass.bomb_timer, _charge);
            }
            else
            {
                m_gc.gc_multiplayer.AddOrUpdateBomb(_pass.i_bID, _pass.bomb_timer + m_gc.gc_time.f_time - _pass.time, _charge);
            }

            m_gc.gc_multiplayer.room.l_pass.Add(_state);

            if (OnReceivePass != null) OnReceivePass(_state);

            if (_state.s_to == m_gc.gc_multiplayer.s_selfID)
            {
                if (GameController.OnAddIndicator_Pass != null) GameController.OnAddIndicator_Pass(new PassStateSmall(DebugSettings.Instance.f_surv_pass_duration - _state.timer, GameUtils.Tile2Int(_pass.x_to, _pass.y_to), -_state.level, GameUtils.Bomb2Index(_pass.i_bID), _pass.i_bID, IndicatorType.Bomb));
            }

            // The sender's tile is removed here, on receipt, using RemoveType.Pass. An
            // authoritative sender also records the removal for ghosts.
            Tile _fromBomb = m_gc.gc_tileMap.TileMapOf(_from).GetBomb(_pass.i_bID);
            if (_fromBomb != null)
            {
                if (m_gc.gc_multiplayer.IsAuthoritative(_from)) m_gc.gc_ghostWriter.WriteToSync(_from);

                List<RemoveEventInfo> _removes = new List<RemoveEventInfo>();
                m_gc.gc_tileMap.RemoveTiles(m_gc.gc_tileMap.TileMapOf(_from), m_gc.gc_tileMap.TileInstanceOf(_from), new List<Vector2>() { new Vector2(_fromBomb.x, _fromBomb.y) }, _removes, RemoveType.Pass);
                RemoveEvent _re = new RemoveEvent()
                {
                    l_removes = _removes,
                };

                if (m_gc.gc_multiplayer.IsSelf(_from))
                {
                    if (GameController.OnRemove != null) GameController.OnRemove(_re);
                }
                else
                {
                    if (GC_Ghost.OnRemove != null) GC_Ghost.OnRemove(_from, _re);
                }

                if (m_gc.gc_multiplayer.IsAuthoritative(_from))
                {
                    m_gc.gc_ghostWriter.WriteToEvent(new GhostEvent()
                    {
                        rm = new GhostEvent._rm()
                        {
                            x = _fromBomb.x,
                            y = _fromBomb.y,
                        }
                    }, _from);

                    m_gc.gc_ghostWriter.FinishWrite(false);    
                }
            }
        }

        /// <summary>
        /// Resolves the neighbour with the same direction rule the Pass* methods use.
        /// </summary>
        public PlayerState GetNextPlayer(PlayerState _state)
        {
            return b_clockwise ? m_gc.gc_multiplayer.GetLastPlayer(_state) : m_gc.gc_multiplayer.GetNextPlayer(_state);
        }
    }
}
