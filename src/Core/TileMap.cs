using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One board: ll_tiles[x][y] holds a fixed Tile per cell; a cell is empty when its ID is empty.
/// </summary>
[System.Serializable]
public class TileMap
{
	public int size_x;
	public int size_y;
	public List<List<Tile>> ll_tiles = new List<List<Tile>>();

	public void Init(int _size_x = 4, int _size_y = 4)
	{
		size_x = _size_x;
		size_y = _size_y;
		ll_tiles = new List<List<Tile>>();
		for (int x = 0; x < size_x; x++)
		{
			List<Tile> _col = new List<Tile>();
			for (int y = 0; y < size_y; y++)
			{
				_col.Add(new Tile(x, y));
			}
			ll_tiles.Add(_col);
		}
	}

	public void GetEmpties(ref List<Vector2> _l)
	{
		_l.Clear();
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
				if (ll_tiles[x][y].b_empty) _l.Add(new Vector2(x, y));
	}

	public bool HasLevel(int _level)
	{
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
				if (!ll_tiles[x][y].b_empty && ll_tiles[x][y].level == _level) return true;
		return false;
	}

	public Tile GetBomb(int _bID)
	{
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
			{
				Tile _t = ll_tiles[x][y];
				if (!_t.b_empty && GameUtils.GetTileType(_t.level) == TileType.Bomb && _t.bID == _bID) return _t;
			}
		return null;
	}

	/// <summary>
	/// The highest building level on the board, 0 when there is none.
	/// </summary>
	public int BestLevel()
	{
		int _best = 0;
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
				if (!ll_tiles[x][y].b_empty && ll_tiles[x][y].level > _best) _best = ll_tiles[x][y].level;
		return _best;
	}

	void Collect(ref List<Vector2> _l, System.Predicate<Tile> _match)
	{
		_l.Clear();
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
				if (_match(ll_tiles[x][y])) _l.Add(new Vector2(x, y));
	}

	public void GetBuildings(ref List<Vector2> _l)
	{
		Collect(ref _l, t => !t.b_empty && GameUtils.GetTileType(t.level) == TileType.Building);
	}

	/// <summary>
	/// Cells the Remove item cannot pick (selection excludes).
	/// </summary>
	public void GetNonBuildings(ref List<Vector2> _l)
	{
		Collect(ref _l, t => t.b_empty || GameUtils.GetTileType(t.level) != TileType.Building);
	}

	public void GetNonStone(ref List<Vector2> _l)
	{
		Collect(ref _l, t => t.b_empty || GameUtils.GetTileType(t.level) != TileType.Stone);
	}

	/// <summary>
	/// Cells the Upgrade item cannot pick: anything but a building below the top level.
	/// </summary>
	public void GetNonUpgradables(ref List<Vector2> _l)
	{
		Collect(ref _l, t => t.b_empty || GameUtils.GetTileType(t.level) != TileType.Building || t.level >= GameSettings.Instance.i_levels);
	}

	/// <summary>
	/// Snapshot per cell (index x * size_y + y), the GhostSync arrays.
	/// </summary>
	public void ToData(ref int[] _lvls, ref string[] _ids, ref int[] _bids, ref int[] _belong)
	{
		int n = size_x * size_y;
		_lvls = new int[n];
		_ids = new string[n];
		_bids = new int[n];
		_belong = new int[n];
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
			{
				Tile _t = ll_tiles[x][y];
				int i = x * size_y + y;
				_lvls[i] = _t.b_empty ? 0 : _t.level;
				_ids[i] = _t.b_empty ? null : _t.ID;
				_bids[i] = _t.bID;
				_belong[i] = _t.belong;
			}
	}

	/// <summary>
	/// Rebuilds the board from a snapshot and the ID-to-tile map with it. A board of another size
	/// (e.g. not set up yet on a rejoin) takes the snapshot's square size.
	/// </summary>
	public void Sync(int[] _lvls, string[] _ids, int[] _bids, int[] _belong, Dictionary<string, Tile> _d_tileInstances)
	{
		if (size_x * size_y != _lvls.Length)
		{
			int _size = Mathf.RoundToInt(Mathf.Sqrt(_lvls.Length));
			Init(_size, _size);
		}
		_d_tileInstances.Clear();
		for (int x = 0; x < size_x; x++)
			for (int y = 0; y < size_y; y++)
			{
				Tile _t = ll_tiles[x][y];
				int i = x * size_y + y;
				if (_lvls[i] == 0)
				{
					_t.Clear();
					_t.bID = -1;
					_t.belong = -1;
					continue;
				}
				_t.Create(_ids[i], _lvls[i], _belong[i]);
				_t.bID = _bids[i];
				_d_tileInstances[_t.ID] = _t;
			}
	}
}
