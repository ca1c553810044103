/*
 * A grid cell record with x and y position, an ID, a level, a bID and a belong value. A null or
 * empty ID marks the cell as empty, and Create, CreateBomb and Clear fill or reset it in place.
 */
using UnityEngine;


[System.Serializable]
public class Tile
{

	public string ID;
	[Space(20)]
	public int x;
	public int y;
	[Space (20)]
	public int level;
	public int bID = -1;
	public int belong = -1;


	public Tile( int _x , int _y){
		x = _x;
		y = _y;
	}

	public bool b_empty{
		get{
			return string.IsNullOrEmpty (ID); //Init nulls as empty strings
		}
	}

	public void Create( string _ID , int _level , int _belong = -1  ){
		ID = _ID;
        level = _level;
        belong = _belong;
	}

	public void CreateBomb( string _ID , int _bID, int _belong = -1  )
    {
		ID = _ID;
		level = GameUtils.TileTypeSpToLvl(TileType.Bomb);
        bID = _bID;
        belong = _belong;
	}

	public void Move( int _x , int _y ){
		x = _x;
		y = _y;
	}

	public void Merge( int _x , int _y ){
		x = _x;
		y = _y;
	}

	/// <summary>
	/// bID and belong are kept.
	/// </summary>
	public void Clear(){
		ID = null;
		level = 0;
	}





}
