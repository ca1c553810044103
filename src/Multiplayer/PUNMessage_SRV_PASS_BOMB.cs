/*
 * Carries a bomb passed from one board to another. It has short JSON names and a fixed binary
 * layout that Photon uses after RegisterTypes. The layout is the time as four bytes, six single
 * bytes for seats and cells, the bomb timer as four bytes, the bomb id as two bytes high first,
 * and one byte for the new flag, 17 bytes in all. Serialize and Deserialize share the static _mem
 * buffer under a lock and must keep the same field order.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System;

[Serializable]
public class PUNMessage_SRV_PASS_BOMB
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
	[JsonProperty("bt")]
	public float bomb_timer;
	[JsonProperty("b")]
	public int i_bID;
	[JsonProperty("n")]
	public bool b_new;

    public static readonly byte[] _mem = new byte[4 + 6 + 4 + 2 + 1];
    public static Int16 Serialize(StreamBuffer outStream, System.Object customobject)
    {
        PUNMessage_SRV_PASS_BOMB obj = (PUNMessage_SRV_PASS_BOMB)customobject;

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
            Protocol.Serialize(obj.bomb_timer, bytes, ref idx);
            // bomb ids grow past 255 over a long match: two bytes
            bytes[idx++] = (byte)(obj.i_bID >> 8);
            bytes[idx++] = (byte)obj.i_bID;
            bytes[idx++] = (byte)(obj.b_new ? 1 : 0);

            len = idx;
            outStream.Write(bytes, 0, len);
        }
        return (short)len;
    }
    public static object Deserialize(StreamBuffer inStream, short length)
    {
        PUNMessage_SRV_PASS_BOMB result = new PUNMessage_SRV_PASS_BOMB();
        lock (_mem)
        {
            // A payload longer than _mem gets its own array so that Read stays within bounds.
            // Shorter payloads reuse _mem.
            byte[] bytes = length > _mem.Length ? new byte[length] : _mem;
            inStream.Read(bytes, 0, length);
            int idx = 0;
            Protocol.Deserialize(out result.time, bytes, ref idx);
            // Seats and coordinates come back as unsigned bytes from 0 to 255.
            result.i_from = bytes[idx++];
            result.i_to = bytes[idx++];
            result.x_from = bytes[idx++];
            result.y_from = bytes[idx++];
            result.x_to = bytes[idx++];
            result.y_to = bytes[idx++];
            Protocol.Deserialize(out result.bomb_timer, bytes, ref idx);
            // Read back unsigned from two bytes. For example, bytes 1 and 44 give 300.
            result.i_bID = (bytes[idx] << 8) | bytes[idx + 1];
            idx += 2;
            // Only a byte of exactly 1 reads as new.
            result.b_new = bytes[idx++] == 1;
        }

        return result;
    }
}
