/*
 * Skill use message with a JSON form and a compact Photon byte form built by the static Serialize
 * and Deserialize methods. In the byte form the user ID becomes a player index and the skill ID
 * becomes its Skill.ToIndex number. The level and each target player follow as one byte each. Both
 * methods share the static 8-byte _mem buffer under a lock and read and write fields in the same
 * order.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PUNMessage_SKILL
{
    [JsonProperty("u")]
    public string uID;
    [JsonProperty("s")]
    public string ID;
    [JsonProperty("l")]
    public int lvl;
    [JsonProperty("p")]
    public List<int> players = new List<int>();
    public static readonly byte[] _mem = new byte[8];
    /// <summary>
    /// For example, player index 2, skill "flh", level 3 and players [0, 1] give the bytes 2, 2, 3,
    /// 0, 1, and the method returns 5. An unknown user ID is sent as index 0, and an unknown skill
    /// ID as 0.
    /// </summary>
    public static Int16 Serialize(StreamBuffer outStream, System.Object customobject)
    {
        PUNMessage_SKILL obj = (PUNMessage_SKILL)customobject;

        int len = 0;
        int index = 0;


        if (GameController.Instance.gc_multiplayer.HasPlayerByID(obj.uID))
        {
            index = GameController.Instance.gc_multiplayer.GetPlayerByID(obj.uID).i_index;
        }

        // The lock stops concurrent Serialize or Deserialize calls from overwriting the shared
        // buffer while it is in use.
        lock (_mem)
        {

            // Three header bytes plus one per player. With more than five players the total
            // exceeds 8, so a fresh array is allocated instead of _mem.
            byte[] bytes = 3 + obj.players.Count > _mem.Length ? new byte[3 + obj.players.Count] : _mem;
            int idx = 0;

            bytes[idx++] = (byte)index;
            bytes[idx++] = (byte)Skill.ToIndex(obj.ID);
            bytes[idx++] = (byte)obj.lvl;

            for (int i = 0; i < obj.players.Count; ++i)
            {
                bytes[idx++] = (byte)obj.players[i];
            }

            len = idx;
            outStream.Write(bytes, 0, len);
        }
        return (short)len;
    }

    /// <summary>
    /// Reads exactly length bytes. The first three are the player index, skill index and level, and
    /// every remaining byte becomes one player. A skill byte of 0 yields an empty ID.
    /// </summary>
    public static object Deserialize(StreamBuffer inStream, short length)
    {
        PUNMessage_SKILL result = new PUNMessage_SKILL();
        lock (_mem)
        {

            byte[] bytes = length > _mem.Length ? new byte[length] : _mem;
            inStream.Read(bytes, 0, length);
            int idx = 0;

            result.uID = GameController.Instance.gc_multiplayer.GetID(bytes[idx++]);
            result.ID = Skill.ToID(bytes[idx++]);
            result.lvl = bytes[idx++];

            while (idx < length)
            {
                result.players.Add(bytes[idx++]);
            }
        }

        return result;
    }
}
