/*
 * Runs the board items of the local player: rewind, remove, renew, remove stone, upgrade, swap,
 * shuffle and placing a shop building. Each item checks the board first, then Pay takes a free
 * use, coins or nothing; items on a cell first open a selection through Open and are only charged
 * in FinishSelection or FinishSelection2. Every changing item stores a Snapshot of board and score
 * on gc_tileMap.l_stack before acting, which is what Rewind pops later. Done ends each item,
 * writing a ghost event in survival when one is given and calling Changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GC
{
	/// <summary>
	/// The items. An item used for free (continue wheel, UFO) costs nothing; otherwise it first
	/// takes one of the free uses the profile has bought (two or five per game), then coins at the
	/// price from GameSettings. Items that need a cell open a selection (OnOpenSelection) and act in
	/// FinishSelection; the price is taken then, so cancelling costs nothing.
	/// </summary>
	[Serializable]
	public class GC_Power : _Abs
	{
		/// <summary>
		/// Add is the shop-building placement; Pay never charges it.
		/// </summary>
		public enum Type
		{
			Rewind,
			Remove,
			Remove2,
			Remove_Stone,
			Upgrade,
			Swap,
			Add,
		}

		/// <summary>
		/// OnUsedPower fires on every use that passes Pay; OnUsedPowerPaid only when coins were
		/// taken.
		/// </summary>
		public static Action<Type> OnUsedPower;
		public static Action<Type> OnUsedPowerPaid;

		/// <summary>
		/// Free uses spent this game, one counter per item type with free uses; Init sets them back
		/// to 0.
		/// </summary>
		public int i_used_rewind_free;
		public int i_used_remove_free;
		public int i_used_remove2_free;
		public int i_used_upgrade_free;
		public bool b_openedSelection;
		public Type selectionType;

		public override void Init()
		{
			i_used_rewind_free = 0;
			i_used_remove_free = 0;
			i_used_remove2_free = 0;
			i_used_upgrade_free = 0;
			b_openedSelection = false;
		}

		/// <summary>
		/// The local player's board and its tile lookup by ID, both from gc_tileMap.
		/// </summary>
		TileMap map { get { return m_gc.gc_tileMap.self_tileMap; } }
		Dictionary<string, Tile> tiles { get { return m_gc.gc_tileMap.d_self_tileInstances; } }

		int FreeTimes()
		{
			// The five-use purchase wins over the two-use one; without either there are no free
			// uses.
			return PlayerData.Instance.b_freeItemFiveTimes ? 5 : (PlayerData.Instance.b_freeItemTwoTimes ? 2 : 0);
		}

		#region costs
		public int Cost_Rewind() { return GameSettings.Instance.i_cost_rewind; }
		public int Cost_Remove() { return GameSettings.Instance.i_cost_remove; }
		public int Cost_Remove2() { return GameSettings.Instance.i_cost_remove2; }
		public int Cost_Upgrade() { return GameSettings.Instance.i_cost_upgrade; }
		public int Cost_Swap() { return GameSettings.Instance.i_cost_swap; }
		public int Cost_Remove_Stone() { return GameSettings.Instance.i_cost_remove_stone; }

		public bool Afford_Rewind() { return i_used_rewind_free < FreeTimes() || PlayerData.Instance.i_coins >= Cost_Rewind(); }
		public bool Afford_Remove() { return i_used_remove_free < FreeTimes() || PlayerData.Instance.i_coins >= Cost_Remove(); }
		public bool Afford_Remove2() { return i_used_remove2_free < FreeTimes() || PlayerData.Instance.i_coins >= Cost_Remove2(); }
		public bool Afford_Upgrade() { return i_used_upgrade_free < FreeTimes() || PlayerData.Instance.i_coins >= Cost_Upgrade(); }
		/// <summary>
		/// Swap and stone removal have no free uses and always need coins.
		/// </summary>
		public bool Afford_Swap() { return PlayerData.Instance.i_coins >= Cost_Swap(); }
		public bool Afford_Remove_Stone() { return PlayerData.Instance.i_coins >= Cost_Remove_Stone(); }

		bool Afford(Type _type)
		{
			switch (_type)
			{
				case Type.Rewind: return Afford_Rewind();
				case Type.Remove: return Afford_Remove();
				case Type.Remove2: return Afford_Remove2();
				case Type.Upgrade: return Afford_Upgrade();
				case Type.Swap: return Afford_Swap();
				case Type.Remove_Stone: return Afford_Remove_Stone();
			}
			// Type.Add falls through to true.
			return true;
		}

		/// <summary>
		/// Takes a free use or the price; false when the coins are short.
		/// </summary>
		bool Pay(Type _type, bool _free)
		{
			// A free use from the caller, or Add, skips all charging; only OnUsedPower fires.
			if (!_free && _type != Type.Add)
			{
				// A bought free use is spent before any coins.
				if (_type == Type.Rewind && i_used_rewind_free < FreeTimes()) i_used_rewind_free++;
				else if (_type == Type.Remove && i_used_remove_free < FreeTimes()) i_used_remove_free++;
				else if (_type == Type.Remove2 && i_used_remove2_free < FreeTimes()) i_used_remove2_free++;
				else if (_type == Type.Upgrade && i_used_upgrade_free < FreeTimes()) i_used_upgrade_free++;
				else
				{
					// The chain ends on the stone price, the only type left for this branch.
					int _cost = _type == Type.Rewind ? Cost_Rewind() : _type == Type.Remove ? Cost_Remove() : _type == Type.Remove2 ? Cost_Remove2()
						: _type == Type.Upgrade ? Cost_Upgrade() : _type == Type.Swap ? Cost_Swap() : Cost_Remove_Stone();
					if (PlayerData.Instance.i_coins < _cost) return false;
					PlayerData.Instance.i_coins -= _cost;
					// Coins are saved at once, so the price stays spent even if the item then does
					// less.
					PlayerData.Save();
					if (OnUsedPowerPaid != null) OnUsedPowerPaid(_type);
				}
			}
			if (OnUsedPower != null) OnUsedPower(_type);
			return true;
		}
		#endregion

		#region checks
		/// <summary>
		/// Counts only occupied cells that match.
		/// </summary>
		int Count(System.Predicate<Tile> _match)
		{
			int n = 0;
			for (int x = 0; x < map.size_x; x++)
				for (int y = 0; y < map.size_y; y++)
					if (!map.ll_tiles[x][y].b_empty && _match(map.ll_tiles[x][y])) n++;
			return n;
		}

		/// <summary>
		/// Rewind needs at least one stored step on the stack.
		/// </summary>
		public bool b_canRewind(bool _free) { return m_gc.gc_tileMap.l_stack.Count > 0; }
		public bool b_canRemove(bool _free) { return Count(t => GameUtils.GetTileType(t.level) == TileType.Building) > 0; }
		public bool b_canRemove2(bool _free) { return Count(t => GameUtils.GetTileType(t.level) == TileType.Building) > 0; }
		/// <summary>
		/// A building already at GameSettings.i_levels cannot be upgraded.
		/// </summary>
		public bool b_canUpgrade(bool _free) { return Count(t => GameUtils.GetTileType(t.level) == TileType.Building && t.level < GameSettings.Instance.i_levels) > 0; }
		/// <summary>
		/// Shuffle needs at least two occupied cells.
		/// </summary>
		public bool b_canShuffle(bool _free) { return Count(t => true) > 1; }
		public bool b_canSwap(bool _free) { return Count(t => GameUtils.GetTileType(t.level) == TileType.Building) > 1; }
		public bool b_canRemoveStone(bool _free) { return Count(t => GameUtils.GetTileType(t.level) == TileType.Stone) > 0; }
		/// <summary>
		/// Placement needs at least one empty cell.
		/// </summary>
		public bool b_canPutBuild() { return Count(t => true) < map.size_x * map.size_y; }
		#endregion

		#region items
		/// <summary>
		/// Undoes the last step (a move or an item): the board and score come back as they were.
		/// </summary>
		public void Rewind(bool _free)
		{
			// The board is checked before Pay, so an impossible rewind costs nothing.
			if (!b_canRewind(_free) || !Pay(Type.Rewind, _free)) return;
			List<EventStack> _l = m_gc.gc_tileMap.l_stack;
			EventStack _stack = _l[_l.Count - 1];
			_l.RemoveAt(_l.Count - 1);
			// The popped snapshot is the board taken before the last step; Sync puts it back onto
			// the tiles.
			map.Sync(_stack.board.lvls, _stack.board.ids, _stack.board.bids, _stack.board.belong, tiles);
			m_gc.gc_score.score = _stack.i_score;
			if (GameController.OnReverse != null) GameController.OnReverse(new List<EventStack>() { _stack });
			Done(new GhostEvent() { rw = new GhostEvent._rw() });
		}

		/// <summary>
		/// Renew: removes every building of the lowest level on the board.
		/// </summary>
		public void Remove2(bool _free)
		{
			if (!b_canRemove2(_free) || !Pay(Type.Remove2, _free)) return;
			// b_canRemove2 guarantees a building, so _lowest never stays at int.MaxValue.
			int _lowest = int.MaxValue;
			for (int x = 0; x < map.size_x; x++)
				for (int y = 0; y < map.size_y; y++)
					if (!map.ll_tiles[x][y].b_empty && GameUtils.GetTileType(map.ll_tiles[x][y].level) == TileType.Building) _lowest = Mathf.Min(_lowest, map.ll_tiles[x][y].level);
			// Every occupied cell whose level equals the lowest goes: buildings at levels 2, 2 and
			// 5 lose both level-2 ones.
			List<Vector2> _cells = new List<Vector2>();
			for (int x = 0; x < map.size_x; x++)
				for (int y = 0; y < map.size_y; y++)
					if (!map.ll_tiles[x][y].b_empty && map.ll_tiles[x][y].level == _lowest) _cells.Add(new Vector2(x, y));
			RemoveCells(_cells, new GhostEvent() { rn = new GhostEvent._rw() });
		}

		public bool Remove(bool _free)
		{
			return Open(Type.Remove, _free, b_canRemove(_free));
		}

		public bool RemoveStone(bool _free)
		{
			return Open(Type.Remove_Stone, _free, b_canRemoveStone(_free));
		}

		public bool Upgrade(bool _free)
		{
			return Open(Type.Upgrade, _free, b_canUpgrade(_free));
		}

		public bool Swap(bool _free)
		{
			return Open(Type.Swap, _free, b_canSwap(_free));
		}

		/// <summary>
		/// Picks the empty cell for a building bought in the shop (BuildShopCellData.Set).
		/// </summary>
		public bool PutBuild()
		{
			return Open(Type.Add, true, b_canPutBuild());
		}

		bool Open(Type _type, bool _free, bool _can)
		{
			// Opening only checks affordability; nothing is charged until the pick is finished.
			if (!_can || (!_free && !Afford(_type))) return false;
			List<Vector2> _excludes = new List<Vector2>();
			// _excludes lists the cells the player may not pick for this item.
			if (_type == Type.Remove_Stone) map.GetNonStone(ref _excludes);
			else if (_type == Type.Upgrade) map.GetNonUpgradables(ref _excludes);
			else if (_type == Type.Add) for (int x = 0; x < map.size_x; x++) for (int y = 0; y < map.size_y; y++) { if (!map.ll_tiles[x][y].b_empty) _excludes.Add(new Vector2(x, y)); }
			else map.GetNonBuildings(ref _excludes);
			// selectionType remembers which item the open selection is for.
			b_openedSelection = true;
			selectionType = _type;
			if (GameController.OnOpenSelection != null) GameController.OnOpenSelection(_excludes, _type);
			return true;
		}

		public void CancelSelection()
		{
			b_openedSelection = false;
		}

		public void FinishSelection(int _x, int _y, Type _type, bool _free)
		{
			// The flag is cleared first, so any early return below also closes the selection.
			b_openedSelection = false;
			Tile _tile = map.ll_tiles[_x][_y];
			if (_type == Type.Add)
			{
				if (!_tile.b_empty) return;
				// The snapshot is taken before placing, so a rewind brings the cell back to empty.
				EventStack _stack = Snapshot();
				CMShopBuildingController.Instance.curSelected.Set(_x, _y);
				// When Set left the cell empty nothing is recorded.
				if (_tile.b_empty) return;
				_stack.cre = new CreateEvent();
				_stack.cre.l_creates.Add(new CreateEventInfo() { ID = _tile.ID, x = _x, y = _y, level = _tile.level });
				m_gc.gc_tileMap.l_stack.Add(_stack);
				// Placing goes straight to Changed and writes no ghost event.
				m_gc.Changed();
				return;
			}
			if (_tile.b_empty) return;
			if (_type == Type.Upgrade)
			{
				// The pick is checked again before Pay, so a wrong cell costs nothing; Snapshot
				// after Pay still holds the board before the upgrade.
				if (GameUtils.GetTileType(_tile.level) != TileType.Building || _tile.level >= GameSettings.Instance.i_levels || !Pay(_type, _free)) return;
				EventStack _stack = Snapshot();
				_stack.upg = new UpgradeEvent();
				m_gc.gc_tileMap.UpgradeTile(map, tiles, _x, _y, _stack.upg.l_upgrades, _tile.level + 1, UpgradeType.Normal);
				m_gc.gc_tileMap.l_stack.Add(_stack);
				m_gc.MergedBuilding(_tile.level, false);
				if (GameController.OnUpgrade != null) GameController.OnUpgrade(_stack.upg);
				Done(new GhostEvent() { ug = new GhostEvent._rm() { x = _x, y = _y } });
			}
			else if (_type == Type.Remove || _type == Type.Remove_Stone)
			{
				TileType _want = _type == Type.Remove ? TileType.Building : TileType.Stone;
				// The picked cell must be a building for Remove and a stone for Remove_Stone, else
				// nothing happens.
				if (GameUtils.GetTileType(_tile.level) != _want || !Pay(_type, _free)) return;
				GhostEvent._rm _rm = new GhostEvent._rm() { x = _x, y = _y };
				RemoveCells(new List<Vector2>() { new Vector2(_x, _y) }, _type == Type.Remove ? new GhostEvent() { rm = _rm } : new GhostEvent() { rs = _rm });
			}
		}

		/// <summary>
		/// Swap: the two picked buildings change places.
		/// </summary>
		public void FinishSelection2(Vector2 _a, Vector2 _b, Type _type, bool _free)
		{
			b_openedSelection = false;
			Tile _ta = map.ll_tiles[(int)_a.x][(int)_a.y];
			Tile _tb = map.ll_tiles[(int)_b.x][(int)_b.y];
			// Picking the same cell twice or an empty one returns before Pay.
			if (_ta == _tb || _ta.b_empty || _tb.b_empty || !Pay(_type, _free)) return;
			EventStack _stack = Snapshot();
			_stack.swp = new SwapEvent();
			_stack.swp.l_swaps.Add(new MoveEventInfo().InitSwap(_ta.ID, _tb.ID, _ta.x, _ta.y, _tb.x, _tb.y));
			Exchange(_ta, _tb);
			m_gc.gc_tileMap.l_stack.Add(_stack);
			if (GameController.OnSwap != null) GameController.OnSwap(_stack.swp);
			// Done gets no ghost event here, so only Changed runs.
			Done(null);
		}

		/// <summary>
		/// Shuffle (continue wheel, UFO): the cells are paired at random and each pair changes
		/// contents.
		/// </summary>
		public void Shuffle()
		{
			// Shuffle is never charged; the caller gives it for free.
			if (!b_canShuffle(true)) return;
			List<Tile> _cells = new List<Tile>();
			for (int x = 0; x < map.size_x; x++)
				for (int y = 0; y < map.size_y; y++)
					_cells.Insert(UnityEngine.Random.Range(0, _cells.Count + 1), map.ll_tiles[x][y]);
			EventStack _stack = Snapshot();
			_stack.shf = new ShuffleEvent();
			// Neighbours in that order are paired: 16 cells give 8 pairs; with an odd count the
			// last cell keeps its content.
			for (int i = 0; i + 1 < _cells.Count; i += 2)
			{
				Tile _a = _cells[i];
				Tile _b = _cells[i + 1];
				// Two empty cells swap nothing and are not recorded; an empty side is recorded
				// with a null ID.
				if (_a.b_empty && _b.b_empty) continue;
				_stack.shf.l_moves.Add(new MoveEventInfo().InitSwap(_a.b_empty ? null : _a.ID, _b.b_empty ? null : _b.ID, _a.x, _a.y, _b.x, _b.y));
				Exchange(_a, _b);
			}
			m_gc.gc_tileMap.l_stack.Add(_stack);
			if (GameController.OnShuffle != null) GameController.OnShuffle(_stack.shf);
			Done(null);
		}
		#endregion

		EventStack Snapshot()
		{
			EventStack _stack = new EventStack() { i_score = m_gc.gc_score.score, board = new GhostSync() };
			// Score and board data are captured before the item changes them; Rewind restores
			// both.
			map.ToData(ref _stack.board.lvls, ref _stack.board.ids, ref _stack.board.bids, ref _stack.board.belong);
			return _stack;
		}

		void RemoveCells(List<Vector2> _cells, GhostEvent _gev)
		{
			EventStack _stack = Snapshot();
			_stack.rmv = new RemoveEvent();
			// RemoveTiles fills l_removes, which OnRemove reports.
			m_gc.gc_tileMap.RemoveTiles(map, tiles, _cells, _stack.rmv.l_removes, RemoveType.Normal);
			m_gc.gc_tileMap.l_stack.Add(_stack);
			if (GameController.OnRemove != null) GameController.OnRemove(_stack.rmv);
			Done(_gev);
		}

		void Exchange(Tile _a, Tile _b)
		{
			// Tile a's content is copied before a is overwritten, then given to b.
			string _ID = _a.ID;
			int _level = _a.level, _bID = _a.bID, _belong = _a.belong;
			bool _empty = _a.b_empty;
			// Each filled side is stored again under its new ID in the tile lookup.
			if (_b.b_empty) _a.Clear(); else { _a.Create(_b.ID, _b.level, _b.belong); _a.bID = _b.bID; tiles[_a.ID] = _a; }
			if (_empty) _b.Clear(); else { _b.Create(_ID, _level, _belong); _b.bID = _bID; tiles[_b.ID] = _b; }
		}

		/// <summary>
		/// After an item: in survival the change goes to the ghosts; the game is saved later and the
		/// board is checked for a move left.
		/// </summary>
		void Done(GhostEvent _gev)
		{
			// Ghosts get the sync, the event and a finished write only in survival and only when
			// an event is given.
			if (m_gc.m_mode == GameMode.Survival && _gev != null)
			{
				string _uID = m_gc.gc_multiplayer.s_selfID;
				m_gc.gc_ghostWriter.WriteToSync(_uID);
				m_gc.gc_ghostWriter.WriteToEvent(_gev, _uID);
				m_gc.gc_ghostWriter.FinishWrite(false, _uID);
			}
			m_gc.Changed();
		}
	}
}
