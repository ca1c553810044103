using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cell kinds, read from a tile's level by GameUtils.GetTileType.
/// </summary>
public enum TileType
{
	Empty,
	Building,
	Stone,
	Bomb,
	Diamond,
}

public enum RemoveType
{
	Normal,
	Consume,
	Skill,
	Flask_B,
	Pass,
}

public enum UpgradeType
{
	Normal,
	Flask_C,
}

/// <summary>
/// One swipe from InputController.
/// </summary>
public class LogicalInput
{
	public MoveDirection direction;
	public float time;
}

/// <summary>
/// One tile's part in a move (slide or merge), a swap pair, or a shuffle pair. In a merge the
/// tile ID moves onto the tile toID, and the result keeps ID.
/// </summary>
[System.Serializable]
public class MoveEventInfo
{
	public string ID;
	public string toID;
	public bool b_merged;
	public int toLevel;
	public int fromX;
	public int fromY;
	public int toX;
	public int toY;

	public MoveEventInfo InitSwap(string _ID, string _toID, int _fromX, int _fromY, int _toX, int _toY)
	{
		ID = _ID;
		toID = _toID;
		b_merged = false;
		fromX = _fromX;
		fromY = _fromY;
		toX = _toX;
		toY = _toY;
		return this;
	}
}

[System.Serializable]
public class CreateEventInfo
{
	public string ID;
	public int x;
	public int y;
	public int level;
	public CreateType type;
	public int belong = -1;
	public int bID = -1;
}

[System.Serializable]
public class RemoveEventInfo
{
	public string ID;
	public int x;
	public int y;
	public int level;
	public RemoveType type;

	public RemoveEventInfo Init(string _ID, int _x, int _y, int _level, RemoveType _type)
	{
		ID = _ID;
		x = _x;
		y = _y;
		level = _level;
		type = _type;
		return this;
	}
}

[System.Serializable]
public class LevelEventInfo
{
	public string ID;
	public int level;
	public int toLevel;

	public LevelEventInfo Init(string _ID, int _level, int _toLevel)
	{
		ID = _ID;
		level = _level;
		toLevel = _toLevel;
		return this;
	}
}

[System.Serializable]
public class UpgradeEventInfo
{
	public string ID;
	public int x;
	public int y;
	public int toLevel;
}

[System.Serializable]
public class CreateEvent
{
	public List<CreateEventInfo> l_creates = new List<CreateEventInfo>();
}

[System.Serializable]
public class RemoveEvent
{
	public List<RemoveEventInfo> l_removes = new List<RemoveEventInfo>();
}

[System.Serializable]
public class UpgradeEvent
{
	public List<UpgradeEventInfo> l_upgrades = new List<UpgradeEventInfo>();
}

[System.Serializable]
public class SwapEvent
{
	public List<MoveEventInfo> l_swaps = new List<MoveEventInfo>();
}

[System.Serializable]
public class ShuffleEvent
{
	public List<MoveEventInfo> l_moves = new List<MoveEventInfo>();
	public bool b_rotate;
	public bool b_rotateClockwise;
}

/// <summary>
/// One swipe as the board view plays it: slides and merges in order, then the spawns, removes and
/// stone level changes.
/// </summary>
[System.Serializable]
public class MoveEvent
{
	public MoveDirection direction;
	public List<MoveEventInfo> l_moves = new List<MoveEventInfo>();
	public List<int> l_movedRow = new List<int>();
	public List<int> l_movedCol = new List<int>();
	public List<CreateEventInfo> l_creates = new List<CreateEventInfo>();
	public List<LevelEventInfo> l_levels = new List<LevelEventInfo>();
	public List<RemoveEventInfo> l_removes = new List<RemoveEventInfo>();
	public bool b_new;
	public bool b_rotate;
	public bool b_rotateClockwise;
	public bool b_inited;

	public MoveEvent Init(MoveDirection _dir, List<MoveEventInfo> _moves, List<int> _movedRow, List<int> _movedCol, List<CreateEventInfo> _creates, List<LevelEventInfo> _levels, List<RemoveEventInfo> _removes)
	{
		direction = _dir;
		l_moves = _moves;
		l_movedRow = _movedRow;
		l_movedCol = _movedCol;
		l_creates = _creates;
		l_levels = _levels;
		l_removes = _removes;
		b_new = false;
		b_rotate = false;
		b_inited = true;
		return this;
	}
}

/// <summary>
/// The work lists of one move, filled by GC_TileMap and the survival and skill rules.
/// </summary>
public class MoveArg
{
	public List<MoveEventInfo> _moves = new List<MoveEventInfo>();
	public List<CreateEventInfo> _creates = new List<CreateEventInfo>();
	public List<RemoveEventInfo> _removes = new List<RemoveEventInfo>();
	public List<LevelEventInfo> _levels = new List<LevelEventInfo>();

	public void Clear()
	{
		_moves.Clear();
		_creates.Clear();
		_removes.Clear();
		_levels.Clear();
	}
}

/// <summary>
/// One undo step: whatever a move or an item changed. s_board is the board before the step, so
/// Rewind restores it exactly.
/// </summary>
[System.Serializable]
public class EventStack
{
	public CreateEvent cre;
	public MoveEvent mov;
	public RemoveEvent rmv;
	public UpgradeEvent upg;
	public ShuffleEvent shf;
	public SwapEvent swp;
	[System.NonSerialized] public GhostSync board;
	[System.NonSerialized] public int i_score;
}

/// <summary>
/// A single-player game in progress, saved as JSON in PlayerPrefs "Save".
/// </summary>
[System.Serializable]
public class Progress
{
	public int i_score;
	public int i_id;
	public TileMap map;
	public bool b_continueUsed;
	public int i_used_rewind_free;
	public int i_used_remove_free;
	public int i_used_remove2_free;
	public int i_used_upgrade_free;
}
