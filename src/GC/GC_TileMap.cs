using System.Collections.Generic;
using UnityEngine;

namespace GC
{
	/// <summary>
	/// The boards and the move rules. Each board keeps one Tile per cell; d_tileInstances maps a
	/// tile's ID to the cell that holds it now.
	/// </summary>
	[System.Serializable]
	public class GC_TileMap : _Abs
	{
		public TileMap self_tileMap = new TileMap();
		public Dictionary<string, Tile> d_self_tileInstances = new Dictionary<string, Tile>();
		/// <summary>
		/// Moves wait while it is above 0 (set after a board swap).
		/// </summary>
		public float f_timer;
		/// <summary>
		/// Next tile ID; IDs are short numbers, unique within a board.
		/// </summary>
		public int i_id;
		/// <summary>
		/// Undo steps of the own board, last one at the end (Rewind).
		/// </summary>
		public List<EventStack> l_stack = new List<EventStack>();

		public override void Init()
		{
			f_timer = 0;
			l_stack.Clear();
		}

		public override void Update()
		{
			if (f_timer > 0) f_timer -= Time.deltaTime;
		}

		public void NewBoard(int _size_x, int _size_y)
		{
			self_tileMap.Init(_size_x, _size_y);
			d_self_tileInstances.Clear();
			i_id = 0;
		}

		/// <summary>
		/// Takes a board (e.g. a loaded one) as the own board and rebuilds the ID map from it.
		/// </summary>
		public void SetBoard(TileMap _map, int _id)
		{
			self_tileMap = _map;
			d_self_tileInstances.Clear();
			for (int x = 0; x < _map.size_x; x++)
				for (int y = 0; y < _map.size_y; y++)
					if (!_map.ll_tiles[x][y].b_empty) d_self_tileInstances[_map.ll_tiles[x][y].ID] = _map.ll_tiles[x][y];
			i_id = _id;
		}

		public bool IsSelf(string _uID)
		{
			return m_gc.m_mode != GameMode.Survival || _uID == m_gc.gc_multiplayer.s_selfID;
		}

		/// <summary>
		/// The own board, or the board gc_ghost keeps for another seat (null for an unknown ID).
		/// </summary>
		public TileMap TileMapOf(string _uID)
		{
			if (IsSelf(_uID)) return self_tileMap;
			GhostPlayer _g = m_gc.gc_ghost.GetPlayer(_uID);
			return _g == null ? null : _g.tileMap;
		}

		public Dictionary<string, Tile> TileInstanceOf(string _uID)
		{
			if (IsSelf(_uID)) return d_self_tileInstances;
			GhostPlayer _g = m_gc.gc_ghost.GetPlayer(_uID);
			return _g == null ? null : _g.d_tileInstances;
		}

		string NewID(Dictionary<string, Tile> _d_tileInstances)
		{
			string _ID;
			do
			{
				_ID = (i_id++).ToString();
			} while (_d_tileInstances.ContainsKey(_ID));
			return _ID;
		}

		/// <summary>
		/// Puts a new tile on a cell; a tile already there is replaced.
		/// </summary>
		public void AddTile(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, int _x, int _y, int _level, List<CreateEventInfo> _creates, CreateType _type = CreateType.Normal, int _belong = -1)
		{
			Tile _tile = _tileMap.ll_tiles[_x][_y];
			if (!_tile.b_empty) _d_tileInstances.Remove(_tile.ID);
			_tile.Create(NewID(_d_tileInstances), _level, _belong);
			_tile.bID = -1;
			_d_tileInstances[_tile.ID] = _tile;
			_creates.Add(new CreateEventInfo() { ID = _tile.ID, x = _x, y = _y, level = _level, type = _type, belong = _belong, bID = -1 });
		}

		public void AddBomb(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, int _x, int _y, int _level, List<CreateEventInfo> _creates, int _bID, CreateType _type)
		{
			Tile _tile = _tileMap.ll_tiles[_x][_y];
			if (!_tile.b_empty) _d_tileInstances.Remove(_tile.ID);
			_tile.CreateBomb(NewID(_d_tileInstances), _bID);
			_d_tileInstances[_tile.ID] = _tile;
			_creates.Add(new CreateEventInfo() { ID = _tile.ID, x = _x, y = _y, level = _tile.level, type = _type, belong = _tile.belong, bID = _bID });
		}

		public void RemoveTiles(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, List<Vector2> _cells, List<RemoveEventInfo> _removes, RemoveType _type)
		{
			for (int i = 0; i < _cells.Count; i++)
			{
				Tile _tile = _tileMap.ll_tiles[(int)_cells[i].x][(int)_cells[i].y];
				if (_tile.b_empty) continue;
				_removes.Add(new RemoveEventInfo().Init(_tile.ID, _tile.x, _tile.y, _tile.level, _type));
				_d_tileInstances.Remove(_tile.ID);
				_tile.Clear();
			}
		}

		public void RemoveTileInstance(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, string _ID)
		{
			Tile _tile;
			if (!_d_tileInstances.TryGetValue(_ID, out _tile)) return;
			_tileMap.ll_tiles[_tile.x][_tile.y].Clear();
			_d_tileInstances.Remove(_ID);
		}

		public void UpgradeTile(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, int _x, int _y, List<UpgradeEventInfo> _upgrades, int _newLevel, UpgradeType _type)
		{
			Tile _tile = _tileMap.ll_tiles[_x][_y];
			_tile.level = _newLevel;
			_upgrades.Add(new UpgradeEventInfo() { ID = _tile.ID, x = _x, y = _y, toLevel = _newLevel });
		}

		/// <summary>
		/// Level of the tile made when _moving merges into _target (GameUtils.IsMergeable said yes).
		/// Equal buildings go one level up; above the top level the stars add up. Stones add their
		/// strength and become a diamond at i_surv_stone2dia_lvl.
		/// </summary>
		public static int MergedLevel(Tile _target, Tile _moving)
		{
			if (GameUtils.GetTileType(_target.level) == TileType.Stone)
			{
				int _strength = -_target.level - _moving.level;
				return _strength >= DebugSettings.Instance.i_surv_stone2dia_lvl ? GameUtils.TileTypeSpToLvl(TileType.Diamond) : -_strength;
			}
			int _top = GameSettings.Instance.i_levels;
			if (_target.level >= _top && _moving.level >= _top) return _target.level + _moving.level - _top + 1;
			return _target.level + 1;
		}

		/// <summary>
		/// Slides every tile towards the edge of _dir (LEFT: x to 0, RIGHT: x to size_x-1, DOWN: y to
		/// 0, UP: y to size_y-1). A tile merges with the first tile ahead of it when
		/// GameUtils.IsMergeable allows it; a tile made by a merge does not merge again in the same
		/// move. Fills _arg._moves in the order the view replays them and the moved rows (LEFT/RIGHT)
		/// or columns (UP/DOWN). Returns false when nothing moved.
		/// </summary>
		public bool Slide(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, MoveDirection _dir, MoveArg _arg, List<int> _movedRow, List<int> _movedCol)
		{
			bool _horizontal = _dir == MoveDirection.LEFT || _dir == MoveDirection.RIGHT;
			bool _toEnd = _dir == MoveDirection.RIGHT || _dir == MoveDirection.UP;
			int _lines = _horizontal ? _tileMap.size_y : _tileMap.size_x;
			int _len = _horizontal ? _tileMap.size_x : _tileMap.size_y;
			bool _movedAny = false;

			for (int l = 0; l < _lines; l++)
			{
				bool _moved = false;
				int _write = 0;
				Tile _last = null;
				bool _lastMerged = false;
				for (int i = 0; i < _len; i++)
				{
					Tile _tile = Cell(_tileMap, _horizontal, _toEnd, _len, l, i);
					if (_tile.b_empty) continue;
					if (_last != null && !_lastMerged && GameUtils.IsMergeable(_last, _tile))
					{
						int _level = MergedLevel(_last, _tile);
						string _ID = _tile.ID;
						_arg._moves.Add(new MoveEventInfo() { ID = _ID, toID = _last.ID, b_merged = true, toLevel = _level, fromX = _tile.x, fromY = _tile.y, toX = _last.x, toY = _last.y });
						_d_tileInstances.Remove(_last.ID);
						int _belong = _last.belong;
						_tile.Clear();
						_last.Create(_ID, _level, _belong);
						_d_tileInstances[_ID] = _last;
						_lastMerged = true;
						_moved = true;
						continue;
					}
					Tile _dest = Cell(_tileMap, _horizontal, _toEnd, _len, l, _write);
					_write++;
					if (_dest != _tile)
					{
						_arg._moves.Add(new MoveEventInfo() { ID = _tile.ID, b_merged = false, toLevel = _tile.level, fromX = _tile.x, fromY = _tile.y, toX = _dest.x, toY = _dest.y });
						_dest.Create(_tile.ID, _tile.level, _tile.belong);
						_dest.bID = _tile.bID;
						_tile.Clear();
						_d_tileInstances[_dest.ID] = _dest;
						_moved = true;
					}
					_last = _dest;
					_lastMerged = false;
				}
				if (_moved)
				{
					_movedAny = true;
					if (_horizontal) _movedRow.Add(l);
					else _movedCol.Add(l);
				}
			}
			return _movedAny;
		}

		static Tile Cell(TileMap _tileMap, bool _horizontal, bool _toEnd, int _len, int _line, int _i)
		{
			int _p = _toEnd ? _len - 1 - _i : _i;
			return _horizontal ? _tileMap.ll_tiles[_p][_line] : _tileMap.ll_tiles[_line][_p];
		}

		/// <summary>
		/// True while a swipe can still change the board: an empty cell or two neighbours that merge.
		/// </summary>
		public static bool CanMove(TileMap _tileMap)
		{
			for (int x = 0; x < _tileMap.size_x; x++)
				for (int y = 0; y < _tileMap.size_y; y++)
				{
					Tile _t = _tileMap.ll_tiles[x][y];
					if (_t.b_empty) return true;
					if (x + 1 < _tileMap.size_x && Mergeable(_t, _tileMap.ll_tiles[x + 1][y])) return true;
					if (y + 1 < _tileMap.size_y && Mergeable(_t, _tileMap.ll_tiles[x][y + 1])) return true;
				}
			return false;
		}

		static bool Mergeable(Tile _a, Tile _b)
		{
			return !_b.b_empty && (GameUtils.IsMergeable(_a, _b) || GameUtils.IsMergeable(_b, _a));
		}

		/// <summary>
		/// A new building (level 2 at f_genLvl2Chance, else 1) on a random empty cell.
		/// </summary>
		public void Spawn(TileMap _tileMap, Dictionary<string, Tile> _d_tileInstances, List<CreateEventInfo> _creates)
		{
			List<Vector2> _empties = new List<Vector2>();
			_tileMap.GetEmpties(ref _empties);
			if (_empties.Count == 0) return;
			Vector2 _cell = _empties[Random.Range(0, _empties.Count)];
			AddTile(_tileMap, _d_tileInstances, (int)_cell.x, (int)_cell.y, Random.value < GameSettings.Instance.f_genLvl2Chance ? 2 : 1, _creates);
		}

		public bool Move(MoveDirection _dir)
		{
			return Move(m_gc.gc_multiplayer.s_selfID, _dir);
		}

		/// <summary>
		/// One swipe on a board this client simulates (the own board, or an AI board on the host):
		/// slide and merge, score and gems for the own merges, the survival stone/bomb rules and the
		/// flash skill, one new building, then the move event (GameController.OnMove for the own
		/// board, GC_Ghost.OnMove for another) and the bombs charged and passed. The own move is kept
		/// for Rewind.
		/// </summary>
		public bool Move(string _uID, MoveDirection _dir)
		{
			TileMap _tileMap = TileMapOf(_uID);
			Dictionary<string, Tile> _d_tileInstances = TileInstanceOf(_uID);
			bool _self = IsSelf(_uID);
			bool _surv = m_gc.m_mode == GameMode.Survival;

			EventStack _stack = new EventStack() { i_score = m_gc.gc_score.score };
			if (_self)
			{
				_stack.board = new GhostSync();
				_tileMap.ToData(ref _stack.board.lvls, ref _stack.board.ids, ref _stack.board.bids, ref _stack.board.belong);
			}

			MoveArg _arg = new MoveArg();
			List<int> _movedRow = new List<int>();
			List<int> _movedCol = new List<int>();
			if (!Slide(_tileMap, _d_tileInstances, _dir, _arg, _movedRow, _movedCol))
			{
				if (_self && GameController.OnDidNotMove != null) GameController.OnDidNotMove(_dir);
				return false;
			}

			bool _new = false;
			if (_self)
			{
				for (int i = 0; i < _arg._moves.Count; i++)
				{
					if (!_arg._moves[i].b_merged || _arg._moves[i].toLevel <= 0) continue;
					_new |= m_gc.MergedBuilding(_arg._moves[i].toLevel);
				}
			}

			if (_surv)
			{
				m_gc.gc_surv.UpdateStoneFromMerges(_tileMap, _d_tileInstances, _arg, _uID);
				m_gc.gc_skill.UpdateMergesFlash(_arg, _uID);
				m_gc.gc_char.UpdateFromMerges(_tileMap, _d_tileInstances, _arg, _uID);
			}

			Spawn(_tileMap, _d_tileInstances, _arg._creates);

			MoveEvent _ev = new MoveEvent().Init(_dir, _arg._moves, _movedRow, _movedCol, _arg._creates, _arg._levels, _arg._removes);
			_ev.b_new = _new;

			if (_self)
			{
				_stack.mov = _ev;
				l_stack.Add(_stack);
				if (GameController.OnMove != null) GameController.OnMove(_ev);
			}
			else
			{
				if (GC_Ghost.OnMove != null) GC_Ghost.OnMove(_uID, _ev);
			}
			if (_surv) m_gc.gc_surv.UpdateStoneFromMergesAfter(_tileMap, _d_tileInstances, _arg, _uID);

			if (_self) m_gc.Changed();
			return true;
		}
	}
}
