/*
 * Carries a stone, or another indicator chosen by type, passed between boards. It has short JSON
 * names and a 13-byte binary layout for Photon: the time as four bytes, then nine single bytes for
 * seats, cells, level, owner and type. Serialize and Deserialize share the static _mem buffer
 * under a lock and must keep the same field order.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System;

[Serializable]
public class PUNMessage_SRV_PASS_STONE
{
	[JsonProperty("c")]
	public float time;
	[JsonProperty("f")]
	public int i_from;
	[JsonProperty("t")]
	public int i_to;
	[JsonProperty("xf")]
	public int x_from;
	[JsonProperty("yf")]
	public int y_from;
	[JsonProperty("xt")]
	public int x_to;
	[JsonProperty("yt")]
	public int y_to;
	[JsonProperty("l")]
	public int level;
	[JsonProperty("b")]
	public int belong;
	/// <summary>
	/// Defaults to Stone when the sender sets no type.
	/// </summary>
	[JsonProperty("ty")]
	public IndicatorType type = IndicatorType.Stone;

    public static readonly byte[] _mem = new byte[4 + 9];
    public static Int16 Serialize(StreamBuffer outStream, System.Object customobject)
    {
        PUNMessage_SRV_PASS_STONE obj = (PUNMessage_SRV_PASS_STONE)customobject;

        int len = 0;
        lock (_mem)
        {
            byte[] bytes = _mem;

            int idx = 0;
            Protocol.Serialize(obj.time, bytes, ref idx);
            bytes[idx++] = (byte)obj.i_from;
            bytes[idx++] = (byte)obj.i_to;
            bytes[idx++] = (byte)obj.x_from;
            bytes[idx++] = (byte)obj.y_from;
            bytes[idx++] = (byte)obj.x_to;
            bytes[idx++] = (byte)obj.y_to;
            // Level and belong take one byte each and read back unsigned, from 0 to 255.
            bytes[idx++] = (byte)obj.level;
            bytes[idx++] = (byte)obj.belong;
            bytes[idx++] = (byte)obj.type;

            len = idx;
            outStream.Write(bytes, 0, len);
        }
        return (short)len;
    }
    public static object Deserialize(StreamBuffer inStream, short length)
    {
        PUNMessage_SRV_PASS_STONE result = new PUNMessage_SRV_PASS_STONE();
        lock (_mem)
        {
            // A payload longer than 13 bytes gets its own array. Everything past the first 13
            // bytes is read but not used.
            byte[] bytes = length > _mem.Length ? new byte[length] : _mem;
            inStream.Read(bytes, 0, length);
            int idx = 0;
            Protocol.Deserialize(out result.time, bytes, ref idx);
            result.i_from = bytes[idx++];
            result.i_to = bytes[idx++];
            result.x_from = bytes[idx++];
            result.y_from = bytes[idx++];
            result.x_to = bytes[idx++];
            result.y_to = bytes[idx++];
            result.level = bytes[idx++];
            result.belong = bytes[idx++];
            result.type = (IndicatorType)bytes[idx++];
        }

        return result;
    }
}
