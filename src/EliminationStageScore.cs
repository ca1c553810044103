/*
 * Holds one entry's score, final score and building list under a string ID.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EliminationStageScore
{
	public string ID;
	public int score;
	public int finalScore;
	public List<int> buildings;
}
