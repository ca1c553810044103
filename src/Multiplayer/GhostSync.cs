/*
 * Packs a full board snapshot into bytes or JSON; the snapshot is four parallel arrays indexed by
 * cell. The byte form is a one-byte cell count, then a level byte for each cell. Only cells with a
 * nonzero level are followed by their bID (two bytes) and belong (one byte), each raised by one,
 * and then their ID string.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// A full board snapshot, one entry per cell (x * size_y + y), as TileMap.ToData fills it and
/// TileMap.Sync reads it. Packed into at most 255 bytes (a 4x4 board with short tile IDs).
/// </summary>
[Serializable]
public class GhostSync
{
    public int[] lvls;
    public string[] ids;
    public int[] bids;
    public int[] belong;

    public GhostSync()
    {
    }

    public int Serialize(int _offset, byte[] _b)
    {
        int idx = _offset;
        int n = lvls == null ? 0 : lvls.Length;
        _b[idx++] = (byte)n;
        for (int i = 0; i < n; i++)
        {
            _b[idx++] = (byte)(sbyte)lvls[i];
            // An empty cell (level 0) takes a single byte. Deserialize rebuilds its other entries
            // as null, -1 and -1.
            if (lvls[i] == 0) continue;
            _b[idx++] = (byte)((bids[i] + 1) >> 8);
            _b[idx++] = (byte)(bids[i] + 1);
            _b[idx++] = (byte)(belong[i] + 1);
            idx = GhostEvent.WriteString(ids[i], _b, idx);
        }
        return idx - _offset;
    }

    public GhostSync Deserialize(int _offset, byte[] _b)
    {
        int idx = _offset;
        int n = _b[idx++];
        lvls = new int[n];
        ids = new string[n];
        bids = new int[n];
        belong = new int[n];
        for (int i = 0; i < n; i++)
        {
            lvls[i] = (sbyte)_b[idx++];
            if (lvls[i] == 0)
            {
                ids[i] = null;
                bids[i] = -1;
                belong[i] = -1;
                continue;
            }
            // Two bytes, high byte first, minus the +1 offset, so a stored 0 gives -1.
            bids[i] = ((_b[idx] << 8) | _b[idx + 1]) - 1;
            idx += 2;
            belong[i] = _b[idx++] - 1;
            ids[i] = GhostEvent.ReadString(_b, ref idx);
        }
        return this;
    }

    public GhostSync Deserialize(string _s)
    {
        JsonConvert.PopulateObject(_s, this);
        return this;
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
