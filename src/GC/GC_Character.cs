using System;
using System.Collections.Generic;
using UnityEngine;

namespace GC
{
    /// <summary>
    /// The characters' abilities in a survival match. A merge that builds the building-to-stone
    /// level (i_surv_building2stone_lvl; the building is consumed, see GC_Survival) fires the
    /// character's skill: wolverine clears the small buildings and passes stones on, flash slows the
    /// others, joker throws a new bomb to the next player, dmitri a flask, peter swaps boards with the
    /// next player, gagarin fires its rocket (catherine keeps the building instead). Catwoman's
    /// hole charges with the stone levels she clears and then throws a stone to every other player.
    /// </summary>
    [Serializable]
    public class GC_Character : _Abs
    {
        public static Action<string /*uID*/, string /*cID*/> OnBeginSkill;

        /// <summary>
        /// Stone levels catwoman clears to fill the hole: 10, 8, 6 by character level.
        /// </summary>
        public int GetCWMHoleCharge(int _lvl)
        {
            return 12 - 2 * Mathf.Clamp(_lvl, 1, 3);
        }

        /// <summary>
        /// After a move's merges on a board this client simulates (after
        /// GC_Survival.UpdateStoneFromMerges, before the move event is raised, so that wolverine's
        /// removes go with the move).
        /// </summary>
        public void UpdateFromMerges(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, MoveArg _mvArg, string _playerID)
        {
            if (m_gc.m_mode != GameMode.Survival) return;

            GC_Multiplayer _mp = m_gc.gc_multiplayer;
            PlayerState _p = _mp.GetPlayerByID(_playerID);
            if (_p == null || _p.b_finished || !_mp.IsAuthoritative(_playerID)) return;

            for (int i = 0; i < _mvArg._moves.Count; i++)
            {
                MoveEventInfo _m = _mvArg._moves[i];
                if (_m.b_merged && _m.toLevel == DebugSettings.Instance.i_surv_building2stone_lvl)
                {
                    UseCharSkill(_p, _m.toX, _m.toY, _mvArg);
                }
            }

            if (_p.s_cID == Chars.catwoman)
            {
                ChargeHole(_p, _tileMap, _mvArg);
            }
        }

        void UseCharSkill(PlayerState _p, int _x, int _y, MoveArg _mvArg)
        {
            string _uID = _p.s_uID;
            string _cID = _p.s_cID;
            int _lvl = _p.i_cLvl;

            if (_cID == Chars.catherine || _cID == Chars.catwoman) return;

            if (OnBeginSkill != null) OnBeginSkill(_uID, _cID);

            if (_cID == Chars.wolverine)
            {
                m_gc.gc_skill.UseSkill(_uID, Skill.wolverine, _mvArg, _lvl);
            }
            else if (_cID == Chars.flash)
            {
                m_gc.gc_skill.UseSkill(_uID, Skill.flash, _lvl);
            }
            else if (_cID == Chars.joker)
            {
                m_gc.gc_surv.PassNewBomb(_uID, m_gc.gc_multiplayer.NewBombID(_p.i_index), _x, _y);
                m_gc.gc_skill.UseSkill(_uID, Skill.joker, _lvl);
            }
            else if (_cID == Chars.dmitri)
            {
                // flask A, B or C, and which row/column or neighbour it starts from
                m_gc.gc_surv.PassFlask(_uID, _x, _y, UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, 4));
                m_gc.gc_skill.UseSkill(_uID, Skill.dimitri, _lvl);
            }
            else if (_cID == Chars.peter)
            {
                m_gc.gc_skill.UseSkill(_uID, Skill.peter, _lvl);
            }
            else if (_cID == Chars.gagarin)
            {
                m_gc.gc_skill.UseSkill(_uID, Skill.gagarin, _lvl);
            }
        }

        /// <summary>
        /// Stone levels cleared in this move (removed stones and weakened ones) fill the hole; a full
        /// hole throws a stone of the character's level to every other player still playing.
        /// </summary>
        void ChargeHole(PlayerState _p, TileMap _tileMap, MoveArg _mvArg)
        {
            int _cleared = 0;
            for (int i = 0; i < _mvArg._removes.Count; i++)
            {
                if (GameUtils.GetTileType(_mvArg._removes[i].level) == TileType.Stone) _cleared += -_mvArg._removes[i].level;
            }
            for (int i = 0; i < _mvArg._levels.Count; i++)
            {
                LevelEventInfo _l = _mvArg._levels[i];
                if (GameUtils.GetTileType(_l.level) == TileType.Stone && _l.toLevel > _l.level) _cleared += _l.toLevel - _l.level;
            }
            if (_cleared == 0) return;

            _p.i_catwoman_charge += _cleared;
            if (_p.i_catwoman_charge < GetCWMHoleCharge(_p.i_cLvl)) return;

            _p.i_catwoman_charge = 0;
            if (OnBeginSkill != null) OnBeginSkill(_p.s_uID, _p.s_cID);
            m_gc.gc_skill.UseSkill(_p.s_uID, Skill.catwoman, _p.i_cLvl);
            m_gc.gc_surv.PassStoneToAll(_p.s_uID, _tileMap.size_x / 2, _tileMap.size_y / 2, _p.i_cLvl, IndicatorType.Blackhole);
        }
    }
}
