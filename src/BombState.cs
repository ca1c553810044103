/*
 * Bomb state that Newtonsoft.Json writes under the short keys s, t and c instead of the field
 * names.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class BombState
{
	[JsonProperty("s")]
	public int i_bID;
	[JsonProperty("t")]
	public float f_timer;
	[JsonProperty("c")]
	public int i_charge;
}
