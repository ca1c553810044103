/*
 * Describes one item passed between two players, with source and target IDs and grid coordinates.
 * It also holds a level, timer, owner number, two flags and the item type.
 */
using System;

[Serializable]
public class PassState
{

	/// <summary>
	/// Stone, Bomb and three flask kinds; s_bID stays -1 for the flask kinds.
	/// </summary>
	public enum Type { Stone, Bomb, Flask_A, Flask_B, Flask_C}

	public string s_from;
	public string s_to;
	public int x_from;
	public int y_from;
	public int x_to;
	public int y_to;
	public int level;
	public float timer;
	public int belong;
	public bool b_hole;
	public bool b_new;
	public Type type;
	public int i_stype;
	public int s_bID = -1; //-1 if flask

}
