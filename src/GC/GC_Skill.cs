/*
 * Runs player skills and flask effects on the per-player tile grids and keeps a list of timed
 * skill effects. A local UseSkill call applies some skills at once through ReceiveSkill, then
 * raises OnUseSkill and sends the skill over multiplayer. ReceiveSkill applies the flash and peter
 * effects and raises OnReceiveSkill. Flash adds timed entries that Update counts down each frame
 * and that IsSkillActive, GetActiveSkill and UpdateMergesFlash read. RemoveWolvPattern and the
 * ApplyFlask methods change a given tile map and report what they removed, upgraded or touched
 * through caller lists or static callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GC {
    [System.Serializable]
    public class GC_Skill : _Abs
    {

        /// <summary>
        /// Raised by both UseSkill overloads after the skill is applied, with the same shared
        /// affected-players list that is then sent over the network.
        /// </summary>
        public static Action<string /*uID_target*/, string /*ID*/, int /*lvl*/, List<int>/*p_affected*/> OnUseSkill;
        /// <summary>
        /// Raised at the end of every ReceiveSkill call, whatever the skill ID, including IDs that
        /// have no branch there.
        /// </summary>
        public static Action<string /*uID_target*/, string /*ID*/, int /*lvl*/, List<int>/*p_affected*/> OnReceiveSkill;

        public static Action<string /*uID_target*/, int /*x*/, int /*y*/, string /*uID_from*/> OnFlaskA;
        public static Action<string /*uID_target*/, int /*x*/, int /*y*/, int /*stype*/ > OnFlaskB;
        /// <summary>
        /// Raised once per ApplyFlaskC call, with the tile that was chosen or last checked and the
        /// direction picked for it.
        /// </summary>
        public static Action<string /*uID_target*/, int /*x*/, int /*y*/, MoveDirection > OnFlaskC;

        /// <summary>
        /// Kept index-aligned with l_activeSkillIDs: ReceiveSkill adds to both together and Update
        /// removes the same index from both, so the ID list can serve as a quick pre-check for
        /// lookups.
        /// </summary>
        public List<ActiveSkill> l_activeSkills = new List<ActiveSkill>();
        public List<string> l_activeSkillIDs = new List<string>();

        /// <summary>
        /// One list reused across calls: both UseSkill overloads clear it first, so a listener that
        /// keeps the reference will see it emptied by the next use.
        /// </summary>
        public List<int> _skill_affected_players = new List<int>();

        public void Reset()
        {
            l_activeSkills.Clear();
            l_activeSkillIDs.Clear();
        }

        /// <summary>
        /// Returns true for every player and skill.
        /// </summary>
        public bool CanUseSkill(string _uID, string _ID)
        {
            return true;
        }

        /// <summary>
        /// Flash, peter and gagarin take effect locally at once through ReceiveSkill, while
        /// catwoman and joker do nothing here. Every ID, known or not, still raises OnUseSkill and
        /// is sent with SendSkill.
        /// </summary>
        public void UseSkill(string _uID, string _ID, int _lvl = 1)
        {
            this._skill_affected_players.Clear();

            if (_ID == Skill.flash)
            {
                ReceiveSkill(_uID, _ID, _lvl, this._skill_affected_players);
            }
            else if ((_ID == Skill.catwoman ) || (_ID == Skill.joker))
            { //wait, will drive by self
            }
            else if (_ID == Skill.peter)
            {
                ReceiveSkill(_uID, _ID, _lvl, this._skill_affected_players); 
            }
            else if (_ID == Skill.gagarin)
            {
                ReceiveSkill(_uID, _ID, _lvl, _skill_affected_players);
            }

            if( OnUseSkill != null )
                OnUseSkill(_uID, _ID, _lvl, this._skill_affected_players);
            m_gc.gc_multiplayer.SendSkill(_uID, _ID, _lvl, this._skill_affected_players);
        }

        /// <summary>
        /// Used for skills that act on a move in progress; only wolverine has an effect here. An
        /// unknown player ID returns before the shared list is cleared and before anything is
        /// raised or sent.
        /// </summary>
        public void UseSkill(string _uID, string _ID, MoveArg _mvArg, int _lvl = 1)
        {
            if (!m_gc.gc_multiplayer.HasPlayerByID(_uID))
                return;
            this._skill_affected_players.Clear();

            //this skill pass all the stone cell to other player's grid;
            if ( _ID == Skill.wolverine )
            {
                List<Vector2> l_stones = new List<Vector2>();
                List<int> l_stoneLevels = new List<int>();
                List<int> l_stoneBelong = new List<int>();
                int lvl = 0;

                // For wolverine the skill level is the most stones that can be taken, so level 2
                // passes at most two stones.
                lvl = _lvl;

                RemoveWolvPattern(
                    m_gc.gc_tileMap.TileMapOf(_uID),
                    m_gc.gc_tileMap.TileInstanceOf(_uID),
                    _mvArg,
                    l_stones,
                    l_stoneLevels,
                    l_stoneBelong,
                    lvl,
                    (m_gc.gc_multiplayer.GetPlayerByID(_uID).i_index));


                // Sends each taken stone on through gc_surv.PassStone with its position, positive
                // level and the caster's player index, in the order the grid scan found them.
                for (int i = 0; i < l_stones.Count; i++)
                    m_gc.gc_surv.PassStone(
                        _uID,
                        (int)l_stones[i].x,
                        (int)l_stones[i].y,
                        l_stoneLevels[i],
                        l_stoneBelong[i]);

                // Adds the value 1 only as a sign that at least one stone was passed; it is not a
                // player index.
                if( l_stones.Count > 0 )
                    this._skill_affected_players.Add(1);
            }

            if( OnUseSkill != null )
                OnUseSkill(_uID, _ID, _lvl, this._skill_affected_players);
            m_gc.gc_multiplayer.SendSkill(_uID, _ID, _lvl, this._skill_affected_players);
        }

        public void ReceiveSkill(string _uID, string _ID, int _lvl, List<int> l_players)
        {
            // Flash gives two entries lasting 2 + level seconds, so level 1 lasts 3 seconds. The
            // first covers every other player under the flash ID. The second covers only the
            // caster under flash_self, which UpdateMergesFlash looks for.
            if (_ID == Skill.flash)
            {
                float duration = 2f + _lvl;
                // Every player ID except the caster; if the caster's ID is missing, Remove does
                // nothing and every player is included.
                List<string> l_ids = m_gc.gc_multiplayer.l_players.ConvertAll(__x => __x.s_uID);
                l_ids.Remove(_uID);

                ActiveSkill active_skill;

                active_skill = new ActiveSkill() { l_IDs = l_ids, skill = new Skill() { ID = _ID, lvl = _lvl }, timer = duration };
                l_activeSkills.Add(active_skill);
                l_activeSkillIDs.Add(_ID);

                // Calls ResetTimer with false for each affected opponent, which the inline comment
                // says makes that player's timer longer.
                for (int i = 0; i < l_ids.Count; i++)
                {
                    //set player timer to be longer
                    m_gc.gc_ai.ResetTimer(l_ids[i], false);
                }

                active_skill = new ActiveSkill() { l_IDs = new List<string> { _uID }, skill = new Skill() { ID = Skill.flash_self }, timer = duration };
                l_activeSkills.Add(active_skill);
                l_activeSkillIDs.Add(Skill.flash_self);
            }
            else if (_ID == Skill.peter)
            {
                //retrieve the two game room and switch the player states
                PlayerState player_1 = m_gc.gc_multiplayer.GetPlayerByID(_uID);
                // Peter swaps themes and whole boards between the caster and the player
                // gc_surv.GetNextPlayer returns for them.
                PlayerState player_2 = m_gc.gc_surv.GetNextPlayer(player_1);

                //now switch its theme as well
                string identity_1 = player_2.s_theme;
                string identity_2 = player_1.s_theme;
                player_1.s_theme = identity_1;
                player_2.s_theme = identity_2;

                //Switch the fucking tiles
                GhostSync _data1 = new GhostSync();
                // Both boards are copied into GhostSync snapshots before either Sync call. Syncing
                // first would overwrite a board before its data was read, and both players would
                // end up with the same grid.
                m_gc.gc_tileMap.TileMapOf(player_2.s_uID).ToData(ref _data1.lvls, ref _data1.ids, ref _data1.bids, ref _data1.belong);

                GhostSync _data2 = new GhostSync();
                m_gc.gc_tileMap.TileMapOf(player_1.s_uID).ToData(ref _data2.lvls, ref _data2.ids, ref _data2.bids, ref _data2.belong);

                m_gc.gc_tileMap.TileMapOf(player_1.s_uID).Sync(_data1.lvls, _data1.ids, _data1.bids, _data1.belong, m_gc.gc_tileMap.TileInstanceOf(player_1.s_uID));
                m_gc.gc_tileMap.TileMapOf(player_2.s_uID).Sync(_data2.lvls, _data2.ids, _data2.bids, _data2.belong, m_gc.gc_tileMap.TileInstanceOf(player_2.s_uID));

                // The local player gets its input queue cleared and the tile-map timer set to 1. A
                // player with an AI think timer gets 2 seconds more. The same choice is made for
                // each of the two players.
                if (player_1 == m_gc.gc_multiplayer.selfPlayer)
                {
                    m_gc.gc_input.Clear();
                    m_gc.gc_tileMap.f_timer = 1;
                }
                else if( m_gc.gc_ai.d_thinkTimer.ContainsKey( player_1.s_uID))
                    m_gc.gc_ai.d_thinkTimer[player_1.s_uID].timer += 2;
                if (player_2 == m_gc.gc_multiplayer.selfPlayer)
                    m_gc.gc_tileMap.f_timer = 1;
                else if (m_gc.gc_ai.d_thinkTimer.ContainsKey(player_2.s_uID))
                    m_gc.gc_ai.d_thinkTimer[player_2.s_uID].timer += 2;

                // Both swapped players have movement disabled for half a second after the swap.
                m_gc.gc_ghost.Disable_mv(player_1.s_uID, 0.5f);
                m_gc.gc_ghost.Disable_mv(player_2.s_uID, 0.5f);
            }
            else if (_ID == Skill.gagarin)
            {

            }

            Ixnonia.Utils.Callback(OnReceiveSkill, _uID, _ID, _lvl, l_players);
        }

        /// <summary>
        /// Checks the skill for the local player's ID.
        /// </summary>
        public bool IsSkillActive(string _ID)
        {
            return IsSkillActive(m_gc.gc_multiplayer.s_selfID, _ID);
        }

        /// <summary>
        /// Returns the first entry with this ID whose player list holds the local player, or null
        /// if none does. The ID-list check skips the scan when no entry with this ID exists.
        /// </summary>
        public ActiveSkill GetActiveSkill(string _ID)
        {
            if (l_activeSkillIDs.Contains(_ID))
            {
                for (int i = 0; i < l_activeSkills.Count; i++)
                {
                    if (l_activeSkills[i].skill.ID == _ID && l_activeSkills[i].l_IDs.Contains(m_gc.gc_multiplayer.s_selfID))
                        return l_activeSkills[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True only when an entry with this ID lists this player. Flash entries list opponents and
        /// flash_self entries list the caster, so the same player gives different answers for the
        /// two IDs.
        /// </summary>
        public bool IsSkillActive(string _uID, string _ID)
        {
            if (l_activeSkillIDs.Contains(_ID))
            {
                for (int i = 0; i < l_activeSkills.Count; i++)
                {
                    if (l_activeSkills[i].skill.ID == _ID && l_activeSkills[i].l_IDs.Contains(_uID))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans the grid column by column, x outer and y inner. Every non-empty tile of level 1 or
        /// 2 that this move did not just create is removed without being counted. Stone tiles are
        /// removed and recorded until _maxRemoveCount is reached, so later stones in scan order
        /// stay. With a limit of 0, no stones are taken.
        /// </summary>
        public void RemoveWolvPattern(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, MoveArg _mvArg, List<Vector2> _stones, List<int> _stoneLevels, List<int> _stoneBelong, int _maxRemoveCount, int _belongID)
        {
            int stoneCount = 0;
            List<Vector2> l_removeCells = new List<Vector2>();

            for (int x = 0; x < _tileMap.size_x; x++)
            {
                for (int y = 0; y < _tileMap.size_y; y++)
                {
                    //remove all fckin ass tile
                    if (!_tileMap.ll_tiles[x][y].b_empty
                        && _tileMap.ll_tiles[x][y].level <= 2
                        && _tileMap.ll_tiles[x][y].level > 0
                        && _mvArg._creates.Find( _x => _x.x == x && _x.y == y) == null )
                    {
                        //remove the fucking tow
                        l_removeCells.Add(new Vector2(x, y));
                    }
                    //instruction are removing stone tiles now
                    else if (!_tileMap.ll_tiles[x][y].b_empty 
                        && GameUtils.GetTileType(_tileMap.ll_tiles[x][y].level) == TileType.Stone 
                        && stoneCount < _maxRemoveCount )
                    {
                        stoneCount++;

                        l_removeCells.Add(new Vector2(x, y));
                        _stones.Add(new Vector2(x, y));
                        // Stone levels are stored here negated. UpdateMergesFlash shows stones
                        // keep negative levels, so a stone at -3 is recorded as 3.
                        _stoneLevels.Add(-_tileMap.ll_tiles[x][y].level);
                        _stoneBelong.Add(_belongID);
                    }
                }
            }

            //begin remove all the things
            List<RemoveEventInfo> l_removes = new List<RemoveEventInfo>();
            // Removes the collected cells through the tile-map controller and adds the resulting
            // remove events to the move's own removals, so the move reports them with the rest of
            // its changes.
            m_gc.gc_tileMap.RemoveTiles(_tileMap, _d_tileInstances, l_removeCells, l_removes, RemoveType.Skill);

            _mvArg._removes.AddRange(l_removes);
        }

        /// <summary>
        /// Does nothing but raise OnFlaskA with its arguments.
        /// </summary>
        public void ApplyFlaskA(string _to, int _x, int _y, string _from)
        {
            Ixnonia.Utils.Callback(OnFlaskA, _to, _x, _y, _from);
        }

        public void ApplyFlaskB(string _to, TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, List<RemoveEventInfo> _removes, int _x, int _y, int _stype)
        {
            List<Vector2> l_cells = new List<Vector2>();
            List<Vector2> l_removes = new List<Vector2>();
            // An even _stype clears row _y across every x and an odd one clears column _x. Only
            // non-empty cells are removed, but every cell in the line raises OnFlaskB, so size_x
            // or size_y callbacks fire whatever the line held.
            if (_stype % 2 == 0)
            {
                for (int x = 0; x < _tileMap.size_x; x++)
                {
                    if (!_tileMap.ll_tiles[x][_y].b_empty)
                        l_cells.Add(new Vector2(x, _y));
                    l_removes.Add(new Vector2(x, _y));
                }
            }
            else
            {
                for (int y = 0; y < _tileMap.size_y; y++)
                {
                    if (!_tileMap.ll_tiles[_x][y].b_empty)
                        l_cells.Add(new Vector2(_x, y));
                    l_removes.Add(new Vector2(_x, y ));
                }
            }

            // Remove events are added to the caller's _removes list, not to the local l_removes,
            // which only holds positions for the callbacks.
            m_gc.gc_tileMap.RemoveTiles(_tileMap, _d_tileInstances, l_cells, _removes, RemoveType.Flask_B);
            for (int i = 0; i < l_removes.Count; i++)
                Ixnonia.Utils.Callback(OnFlaskB, _to, (int)l_removes[i].x, (int)l_removes[i].y, _stype);
        }

        public void ApplyFlaskC(string _to, TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, List<UpgradeEventInfo> _upgrades, int _x, int _y, int _stype, string _from)
        {
            List<Tile> l_cells = new List<Tile>();
            List<MoveDirection> l_dir = new List<MoveDirection>();

            // Builds four candidates in the order right, left, up, down. On an edge the missing
            // neighbour is replaced by the opposite one, so at x = 0 the right neighbour appears
            // twice and is more likely to be picked.
            if( _x < _tileMap.size_x - 1 )
            {
                l_cells.Add(_tileMap.ll_tiles[_x + 1][_y]);
                l_dir.Add(MoveDirection.RIGHT);
            }
            else
            {
                l_cells.Add(_tileMap.ll_tiles[_x - 1][_y]);
                l_dir.Add(MoveDirection.LEFT);
            }

            if (_x > 0 )
            {
                l_cells.Add(_tileMap.ll_tiles[_x - 1][_y]);
                l_dir.Add(MoveDirection.LEFT);
            }
            else
            {
                l_cells.Add(_tileMap.ll_tiles[_x + 1][_y]);
                l_dir.Add(MoveDirection.RIGHT);
            }

            if (_y < _tileMap.size_y - 1)
            {
                l_cells.Add(_tileMap.ll_tiles[_x][_y + 1]);
                l_dir.Add(MoveDirection.UP);
            }
            else
            {
                l_cells.Add(_tileMap.ll_tiles[_x][_y - 1]);
                l_dir.Add(MoveDirection.DOWN);
            }

            if (_y > 0)
            {
                l_cells.Add(_tileMap.ll_tiles[_x][_y - 1]);
                l_dir.Add(MoveDirection.DOWN);
            }
            else
            {
                l_cells.Add(_tileMap.ll_tiles[_x][_y + 1]);
                l_dir.Add(MoveDirection.UP);
            }

            // The remainder of _stype divided by 4 sets which candidate the search starts from. It
            // then wraps through all four, so _stype 2 checks down-left, then up, then down, then
            // right in index order 2, 3, 0, 1.
            _stype = _stype % 4;
            int next_lvl = m_gc.gc_multiplayer.GetPlayerByID(_from).i_cLvl;
            int deduce = 1;
            // A source player whose i_cLvl is 3 lowers the target two levels instead of one.
            if( next_lvl == 3)
            {
                deduce = 2;
            }

            MoveDirection dir = l_dir[0];
            Tile t = l_cells[0];
            for (int i = 0; i < 4; i++)
            {
                int index = (_stype + i) % l_cells.Count;
                t = l_cells[index];
                //we now skil the blank places
                if (t.b_empty || ( t.level < 2) )
                    continue;

                dir = l_dir[index];
                // The first fitting tile is upgraded to its level minus the step, never below 1,
                // so level 2 with a step of 2 becomes 1. The loop then stops.
                m_gc.gc_tileMap.UpgradeTile(_tileMap, _d_tileInstances, t.x, t.y, _upgrades, Mathf.Max(1, t.level - deduce ), UpgradeType.Flask_C );
                break;
            }

            // If no candidate fits, t is the last cell checked and dir stays the first candidate's
            // direction, so the callback still fires once.
            Ixnonia.Utils.Callback(OnFlaskC, _to, t.x, t.y, dir);
        }

        public override void Update()
        {
            base.Update();

            // Counts every timer down by the frame time and walks backwards, so RemoveAt does not
            // shift entries that have not been visited yet. Removing the same index from the ID
            // list keeps the two lists aligned.
            for (int i = l_activeSkills.Count - 1; i >= 0; i--)
            {
                l_activeSkills[i].timer -= Time.deltaTime;
                if (l_activeSkills[i].timer <= 0)
                {
                    l_activeSkills.RemoveAt(i);
                    l_activeSkillIDs.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Called with a move made by _playerID. For every other player whose flash_self entry is
        /// active, the move's qualifying merges wear down that player's stones.
        /// </summary>
        public void UpdateMergesFlash(MoveArg _mvArg, string _playerID)
        {
            for (int i = 0; i < m_gc.gc_multiplayer.l_players.Count; i++)
            {
                string _pID = m_gc.gc_multiplayer.l_players[i].s_uID;
                if (_pID == _playerID)
                    continue;
                if (!IsSkillActive(_pID, Skill.flash_self))
                    continue;

                //reduce the opponent stone
                int reduceTimes = 0;
                // Counts merged moves whose result reaches the level threshold in DebugSettings;
                // each such merge lowers the stones one more step.
                for (int j = 0; j < _mvArg._moves.Count; j++)
                {
                    if (!_mvArg._moves[j].b_merged) continue;
                    if (_mvArg._moves[j].toLevel >= DebugSettings.Instance.i_surv_building2stone_reduce_lvl)
                    {
                        reduceTimes++;
                    }
                }

                if (reduceTimes > 0)
                {
                    var _mvArg1 = new MoveArg();
                    TileMap _tileMap = m_gc.gc_tileMap.TileMapOf(_pID);
                    Dictionary<string, Tile> _d_tileInstances = m_gc.gc_tileMap.TileInstanceOf(_pID);
                    for (int x = 0; x < _tileMap.size_x; x++)
                    {
                        for (int y = 0; y < _tileMap.size_y; y++)
                        {
                            Tile _tile = _tileMap.ll_tiles[x][y];

                            //just mimic the Skill.Peter remove
                            if (!_tile.b_empty && GameUtils.GetTileType(_tile.level) == TileType.Stone)
                            {
                                // Stone levels are negative, so their size is negated, lowered and
                                // checked. With level -3 and two merges the new size is 1, stored
                                // back as -1. With three merges it is 0 and the stone is removed.
                                int newlvl = -_tile.level - reduceTimes;

                                if (newlvl <= 0)
                                {
                                    _mvArg1._removes.Add(m_gc.gc_surv.get_rm_info().Init(_tile.ID, (int)_tile.x, (int)_tile.y, _tile.level, RemoveType.Normal));
                                    m_gc.gc_tileMap.RemoveTileInstance(_tileMap, _d_tileInstances, _tile.ID);

                                    // The stone sound plays only when the board being changed is
                                    // the local player's.
                                    if (_pID == m_gc.gc_multiplayer.s_selfID)
                                        AudioSet.playSFX("skill_abr_stone");
                                }
                                else
                                {
                                    int level = _tile.level;
                                    _tile.level = -newlvl;
                                    _mvArg1._levels.Add(m_gc.gc_surv.get_lvl_info().Init(_tile.ID, level, _tile.level));
                                }
                            }
                        }
                    }

                    // The changes go out as a MoveEvent with empty move, create and index lists,
                    // so listeners only apply the level changes and removals. The local board goes
                    // through GameController.OnMove and a remote board through GC_Ghost.OnMove
                    // with that player's ID.
                    if (m_gc.gc_multiplayer.IsSelf(_pID))
                    {
                        if (GameController.OnMove != null)
                        {
                            GameController.OnMove(new MoveEvent().Init(
                                MoveDirection.LEFT,
                                new List<MoveEventInfo>(),
                                new List<int>(),
                                new List<int>(),
                                new List<CreateEventInfo>(),
                                _mvArg1._levels,
                                _mvArg1._removes));
                        }
                    }
                    else
                    {
                        if (GC_Ghost.OnMove != null )
                            GC_Ghost.OnMove(_pID, new MoveEvent().Init(
                                MoveDirection.LEFT,
                                new List<MoveEventInfo>(),
                                new List<int>(),
                                new List<int>(),
                                new List<CreateEventInfo>(),
                                _mvArg1._levels,
                                _mvArg1._removes));
                    }
                }
            }
        }
    }
}
