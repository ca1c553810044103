/*
 * Holds tile indices; the params constructor copies its arguments into a new list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EliminationPattern
{
	public List<int> tiles;
	public EliminationPattern(params int[] val)
	{
		tiles = new List<int>(val);
	}
}
