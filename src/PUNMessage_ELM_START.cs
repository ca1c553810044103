/*
 * Start of an elimination round sent as JSON. It carries a time, a list of pattern numbers and a
 * list of bonus numbers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class PUNMessage_ELM_START
{
	[JsonProperty("t")]
	public float time;
	[JsonProperty("p")]
	public List<int> l_patterns;
	[JsonProperty("b")]
	public List<int> l_bonuses;
}
