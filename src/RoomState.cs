/*
 * Room snapshot in JSON with keys s, b and p: a start time, a bomb list and a pass list. Both
 * lists start empty.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

[Serializable]
public class RoomState
{
	[JsonProperty("s")]
	public float f_startTime;
	[JsonProperty("b")]
	public List<BombState> l_bombs = new List<BombState>();
	[JsonProperty("p")]
	public List<PassState> l_pass = new List<PassState>();
}
