using System;
using System.Collections.Generic;
using UnityEngine;

namespace GC
{
    /// <summary>
    /// The opponents' boards of a survival match, one GhostPlayer each. The boards this client
    /// simulates (the AI seats on the host) are played here directly; the others follow the
    /// GhostData packets their owners send.
    /// </summary>
    [Serializable]
    public class GC_Ghost : _Abs
    {
        public static Action<string, MoveEvent> OnMove;
        public static Action<string, RemoveEvent> OnRemove;
        public static Action<string, CreateEvent> OnCreate;
        public static Action<string, UpgradeEvent> OnUpgrade;
        public static Action<string, GhostData> OnProcessData;

        // the opponents' ids, in seat order after self
        public List<string> l_IDs = new List<string>();
        public Dictionary<string, GhostPlayer> d_players = new Dictionary<string, GhostPlayer>();

        // packets held while a board's moves are disabled
        Dictionary<string, GhostData> d_pending = new Dictionary<string, GhostData>();

        public override void Init()
        {
            l_IDs.Clear();
            d_players.Clear();
            d_pending.Clear();

            OnMove -= _OnMove;
            if (m_gc.m_mode != GameMode.Survival) return;
            OnMove += _OnMove;

            GC_Multiplayer _mp = m_gc.gc_multiplayer;
            List<PlayerState> _others = _mp.l_players.FindAll(__x => !_mp.IsSelf(__x.s_uID));
            int _self = _mp.selfPlayer != null ? _mp.selfPlayer.i_index : 1;
            _others.Sort((__a, __b) => GameUtils.GetRelativeIndex(_self, __a.i_index).CompareTo(GameUtils.GetRelativeIndex(_self, __b.i_index)));

            for (int i = 0; i < _others.Count; i++)
            {
                GhostPlayer _g = new GhostPlayer() { s_ID = _others[i].s_uID };
                d_players[_g.s_ID] = _g;
                l_IDs.Add(_g.s_ID);

                if (_mp.IsAuthoritative(_g.s_ID)) StartBoard(_g);
            }
        }

        /// <summary>
        /// A simulated board starts like the own one: two level 1 buildings on random cells.
        /// </summary>
        void StartBoard(GhostPlayer _g)
        {
            List<Vector2> _empties = new List<Vector2>();
            _g.tileMap.GetEmpties(ref _empties);
            List<Vector2> _chosen = new List<Vector2>();
            Ixnonia.Utils.PickFromList(_empties, 2, ref _chosen);

            List<CreateEventInfo> _creates = new List<CreateEventInfo>();
            for (int i = 0; i < _chosen.Count; i++)
            {
                m_gc.gc_tileMap.AddTile(_g.tileMap, _g.d_tileInstances, (int)_chosen[i].x, (int)_chosen[i].y, 1, _creates);
            }
        }

        /// <summary>
        /// A simulated board's move scores its merges as the own board does (2^level).
        /// </summary>
        void _OnMove(string _ID, MoveEvent _ev)
        {
            GhostPlayer _g = GetPlayer(_ID);
            if (_g == null) return;
            for (int i = 0; i < _ev.l_moves.Count; i++)
            {
                if (_ev.l_moves[i].b_merged && _ev.l_moves[i].toLevel > 0) _g.i_score += 1 << Mathf.Clamp(_ev.l_moves[i].toLevel, 0, 30);
            }
        }

        public GhostPlayer GetPlayer(string _ID)
        {
            GhostPlayer _g;
            return _ID != null && d_players.TryGetValue(_ID, out _g) ? _g : null;
        }

        public void Disable_mv(string _ID, float _seconds)
        {
            GhostPlayer _g = GetPlayer(_ID);
            if (_g != null) _g.f_disable_mv = _seconds;
        }

        /// <summary>
        /// A packet from the board's owner: the board takes the snapshot, then the views hear of it.
        /// While the board's moves are disabled the latest packet waits.
        /// </summary>
        public void ProcessData(string _ID, GhostData _data)
        {
            GhostPlayer _g = GetPlayer(_ID);
            if (_g == null || m_gc.gc_multiplayer.IsAuthoritative(_ID)) return;

            if (_g.f_disable_mv > 0)
            {
                d_pending[_ID] = _data;
                return;
            }

            if (_data.sync != null && _data.sync.lvls != null && _data.sync.lvls.Length == _g.tileMap.size_x * _g.tileMap.size_y)
            {
                _g.tileMap.Sync(_data.sync.lvls, _data.sync.ids, _data.sync.bids, _data.sync.belong, _g.d_tileInstances);
            }

            if (OnProcessData != null) OnProcessData(_ID, _data);
        }

        public override void Update()
        {
            foreach (GhostPlayer _g in d_players.Values)
            {
                if (_g.f_disable_mv <= 0) continue;

                _g.f_disable_mv -= Time.deltaTime;
                GhostData _data;
                if (_g.f_disable_mv <= 0 && d_pending.TryGetValue(_g.s_ID, out _data))
                {
                    d_pending.Remove(_g.s_ID);
                    ProcessData(_g.s_ID, _data);
                }
            }
        }
    }
}
