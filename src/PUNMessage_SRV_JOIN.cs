/*
 * Join reply holding an index and a validity flag, keyed i and b in JSON.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class PUNMessage_SRV_JOIN
{
	[JsonProperty("i")]
	public int i_index;
	[JsonProperty("b")]
	public bool b_valid;
}
