/*
 * Start message carrying a single time value. In JSON it uses key t. In Photon's custom-type
 * stream, Serialize writes the time as a 4-byte float into the shared 4-byte _mem buffer under a
 * lock, and the returned length is always 4.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System;

[Serializable]
public class PUNMessage_SRV_START
{
	[JsonProperty("t")]
	public float time;
    public static readonly byte[] _mem = new byte[4];
    public static Int16 Serialize(StreamBuffer outStream, System.Object customobject)
    {
        PUNMessage_SRV_START obj = (PUNMessage_SRV_START)customobject;

        int len = 0;
        lock(_mem)
        {

            byte[] bytes = _mem;

            int idx = 0;
            Protocol.Serialize(obj.time, bytes, ref idx);

            len = idx;
            outStream.Write(bytes, 0, len);
        }
        return (short)len;
    }
    /// <summary>
    /// If length exceeds 4, a larger array is allocated and all bytes are consumed from the stream,
    /// but only the leading float is parsed.
    /// </summary>
    public static object Deserialize(StreamBuffer inStream, short length)
    {
        PUNMessage_SRV_START result = new PUNMessage_SRV_START();
        lock(_mem)
        {

            int idx = 0;
            byte[] bytes = length > _mem.Length ? new byte[length] : _mem;
            inStream.Read(bytes, 0, length);
            Protocol.Deserialize(out result.time, bytes, ref idx);
        }

        return result;
    }

}
