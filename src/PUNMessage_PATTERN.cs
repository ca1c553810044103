/*
 * A stage number paired with a pattern number, keyed s and p in JSON.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class PUNMessage_PATTERN
{
    [JsonProperty("s")]
    public int stage;
    [JsonProperty("p")]
    public int pattern;

}
