using System;
using System.Collections.Generic;
using UnityEngine;

namespace GC
{
    /// <summary>
    /// Plays the AI seats of a survival match (on the host): each seat thinks for a while, then
    /// moves its board through the same move code as the player. GetNextBestMove is also the
    /// auto-input of the own board (InputController).
    /// </summary>
    [Serializable]
    public class GC_AI : _Abs
    {
        [Serializable]
        public class ThinkTimer
        {
            public float timer;
        }

        public Dictionary<string, ThinkTimer> d_thinkTimer = new Dictionary<string, ThinkTimer>();

        // seconds between two moves of an AI seat, and the extra wait of a slowed one
        public float f_think_min = 0.6f;
        public float f_think_max = 1.4f;
        public float f_think_slow = 2f;

        // directions the move code did not take although the search expected them to move
        Dictionary<string, List<MoveDirection>> d_blocked = new Dictionary<string, List<MoveDirection>>();

        static readonly MoveDirection[] DIRS = { MoveDirection.UP, MoveDirection.DOWN, MoveDirection.LEFT, MoveDirection.RIGHT };

        Tile _t_last = new Tile(0, 0);
        Tile _t_in = new Tile(0, 0);

        public override void Init()
        {
            d_thinkTimer.Clear();
            d_blocked.Clear();

            List<PlayerState> _players = m_gc.gc_multiplayer.l_players;
            for (int i = 0; i < _players.Count; i++)
            {
                if (!_players[i].b_AI) continue;
                d_thinkTimer[_players[i].s_uID] = new ThinkTimer() { timer = Think() };
                d_blocked[_players[i].s_uID] = new List<MoveDirection>();
            }
        }

        float Think()
        {
            return UnityEngine.Random.Range(f_think_min, f_think_max);
        }

        /// <summary>
        /// After something lands on the board the seat thinks again; with false (a flash on it) it
        /// waits longer.
        /// </summary>
        public void ResetTimer(string _uID, bool _b = true)
        {
            ThinkTimer _t;
            if (!d_thinkTimer.TryGetValue(_uID, out _t)) return;
            _t.timer = Think() + (_b ? 0 : f_think_slow);
        }

        public override void Update()
        {
            GC_Multiplayer _mp = m_gc.gc_multiplayer;
            if (m_gc.m_mode != GameMode.Survival || !m_gc.IsPlaying || _mp.b_finished || !m_gc.gc_time.AllowInput()) return;

            foreach (KeyValuePair<string, ThinkTimer> _pair in d_thinkTimer)
            {
                PlayerState _p = _mp.GetPlayerByID(_pair.Key);
                if (_p == null || _p.b_finished || !_mp.IsAuthoritative(_pair.Key)) continue;

                _pair.Value.timer -= Time.deltaTime;
                if (_pair.Value.timer > 0) continue;
                _pair.Value.timer = Think();

                PlayAI(_pair.Key);
                if (_mp.b_finished) return;
            }
        }

        void PlayAI(string _uID)
        {
            List<MoveDirection> _blocked = d_blocked[_uID];
            MoveDirection _dir = GetNextBestMove(m_gc.gc_tileMap.TileMapOf(_uID), 0, 2, _blocked);

            // a direction the move code did not take is left out until the board moves
            if (m_gc.gc_tileMap.Move(_uID, _dir))
            {
                _blocked.Clear();
            }
            else
            {
                _blocked.Add(_dir);
                if (_blocked.Count >= DIRS.Length) _blocked.Clear();
            }
        }

        /// <summary>
        /// The direction whose merges score best, looking _maxDepth moves ahead (no new tiles
        /// assumed); directions in _exclude are skipped. Without a move that changes the board, a
        /// random direction.
        /// </summary>
        public MoveDirection GetNextBestMove(TileMap _map, int _depth, int _maxDepth, List<MoveDirection> _exclude)
        {
            int[,] _g = Levels(_map);
            float _best = float.MinValue;
            List<MoveDirection> _bests = new List<MoveDirection>();

            for (int i = 0; i < DIRS.Length; i++)
            {
                if (_exclude != null && _exclude.Contains(DIRS[i])) continue;

                int[,] _n;
                int _gain;
                if (!Slide(_g, DIRS[i], out _n, out _gain)) continue;

                float _v = _gain + Eval(_n, _depth + 1, _maxDepth);
                if (_v > _best)
                {
                    _best = _v;
                    _bests.Clear();
                }
                if (_v == _best) _bests.Add(DIRS[i]);
            }

            if (_bests.Count == 0)
            {
                for (int i = 0; i < DIRS.Length; i++)
                {
                    if (_exclude == null || !_exclude.Contains(DIRS[i])) _bests.Add(DIRS[i]);
                }
                if (_bests.Count == 0) _bests.AddRange(DIRS);
            }
            return _bests[UnityEngine.Random.Range(0, _bests.Count)];
        }

        float Eval(int[,] _g, int _depth, int _maxDepth)
        {
            float _empty = Empties(_g) * 2f;
            if (_depth >= _maxDepth) return _empty;

            float _best = float.MinValue;
            for (int i = 0; i < DIRS.Length; i++)
            {
                int[,] _n;
                int _gain;
                if (!Slide(_g, DIRS[i], out _n, out _gain)) continue;
                _best = Mathf.Max(_best, _gain + Eval(_n, _depth + 1, _maxDepth));
            }
            // a board with no move left is the worst
            return _best == float.MinValue ? _empty - 100f : _best;
        }

        static int Empties(int[,] _g)
        {
            int _n = 0;
            foreach (int _l in _g) if (_l == 0) _n++;
            return _n;
        }

        static int[,] Levels(TileMap _map)
        {
            int[,] _g = new int[_map.size_x, _map.size_y];
            for (int x = 0; x < _map.size_x; x++)
            {
                for (int y = 0; y < _map.size_y; y++)
                {
                    Tile _t = _map.ll_tiles[x][y];
                    _g[x, y] = _t.b_empty ? 0 : _t.level;
                }
            }
            return _g;
        }

        /// <summary>
        /// Slides every line toward the direction's wall (RIGHT = +x, UP = +y), merging pairs as
        /// GameUtils.IsMergeable allows; a merge scores its new level squared.
        /// </summary>
        bool Slide(int[,] _g, MoveDirection _dir, out int[,] _n, out int _gain)
        {
            int _sx = _g.GetLength(0), _sy = _g.GetLength(1);
            _n = new int[_sx, _sy];
            _gain = 0;
            bool _horizontal = _dir == MoveDirection.LEFT || _dir == MoveDirection.RIGHT;
            bool _toHigh = _dir == MoveDirection.RIGHT || _dir == MoveDirection.UP;
            int _lines = _horizontal ? _sy : _sx;
            int _len = _horizontal ? _sx : _sy;
            bool _moved = false;

            for (int l = 0; l < _lines; l++)
            {
                int _out = 0;
                bool _lastMerged = false;
                for (int k = 0; k < _len; k++)
                {
                    int _i = _toHigh ? _len - 1 - k : k;
                    int _lv = _horizontal ? _g[_i, l] : _g[l, _i];
                    if (_lv == 0) continue;

                    if (_out > 0 && !_lastMerged)
                    {
                        int _oi = _toHigh ? _len - _out : _out - 1;
                        int _last = _horizontal ? _n[_oi, l] : _n[l, _oi];
                        _t_last.ID = "a"; _t_last.level = _last;
                        _t_in.ID = "b"; _t_in.level = _lv;
                        if (GameUtils.IsMergeable(_t_last, _t_in))
                        {
                            int _m = _last > 0 ? (_last == _lv ? _last + 1 : _last + _lv) : _last + _lv;
                            if (_horizontal) _n[_oi, l] = _m; else _n[l, _oi] = _m;
                            _gain += _m > 0 ? _m * _m : 1;
                            _lastMerged = true;
                            _moved = true;
                            continue;
                        }
                    }

                    int _ni = _toHigh ? _len - 1 - _out : _out;
                    if (_horizontal) _n[_ni, l] = _lv; else _n[l, _ni] = _lv;
                    if (_ni != _i) _moved = true;
                    _out++;
                    _lastMerged = false;
                }
            }
            return _moved;
        }
    }
}
