/*
 * Per-stage elimination update sent as JSON under short keys. It carries a time, the stage number,
 * and rank, score, final-score and per-entry building lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class PUNMessage_ELM_STAGE
{
	[JsonProperty("t")]
	public float time;
	[JsonProperty("s")]
	public int stage;
	[JsonProperty("r")]
	public List<string> l_rank;
	[JsonProperty("i")]
	public List<int> l_score;
	[JsonProperty("f")]
	public List<int> l_finalScore;
	[JsonProperty("b")]
	public List<List<int>> l_buildings;
}
