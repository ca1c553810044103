/*
 * Packs one board event (created tiles, removed, stone-removed or upgraded cells, and the empty
 * rewind and renew markers) into a compact byte form and back, or to and from JSON through
 * Newtonsoft. The byte form starts with a flags byte that has one bit per present field (cr 1, rm
 * 2, rw 4, rs 8, rn 16, ug 32). The payloads follow in that same order, so Deserialize must read
 * them exactly as Serialize writes them. WriteString and ReadString store a one-byte length
 * followed by UTF-8 bytes, and GhostSync uses them too.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// The event part of a GhostData packet: what happened on a board besides the move (a create, a
/// removed cell, or an item: rewind, remove stone, renew, upgrade). Packed into at most 255 bytes.
/// </summary>
[Serializable]
public class GhostEvent
{
    /// <summary>
    /// A board cell as two coordinates, each written as a single byte.
    /// </summary>
    [Serializable]
    public class _rm
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Carries no data. Only its presence is sent, as a flag bit.
    /// </summary>
    [Serializable]
    public class _rw
    {
    }

    public CreateEvent cr;
    public _rm rm;
    public _rw rw;
    public _rm rs;
    public _rw rn;
    public _rm ug;

    public GhostEvent()
    {
    }

    // flags byte, then the payload of each present field in flag order
    public int Serialize(int _offset, byte[] _b)
    {
        int idx = _offset;
        int flags = (cr != null ? 1 : 0) | (rm != null ? 2 : 0) | (rw != null ? 4 : 0) | (rs != null ? 8 : 0) | (rn != null ? 16 : 0) | (ug != null ? 32 : 0);
        _b[idx++] = (byte)flags;
        if (cr != null)
        {
            // A null list goes out as a count of zero, and the count takes one byte.
            int n = cr.l_creates == null ? 0 : cr.l_creates.Count;
            _b[idx++] = (byte)n;
            for (int i = 0; i < n; i++)
            {
                CreateEventInfo c = cr.l_creates[i];
                _b[idx++] = (byte)c.x;
                _b[idx++] = (byte)c.y;
                // The level goes through sbyte so that a negative level survives the round trip.
                // For example, -1 is written as 255 and read back as (sbyte)255 = -1.
                _b[idx++] = (byte)(sbyte)c.level;
                _b[idx++] = (byte)c.type;
                // belong and bID are raised by one so that -1 is stored as 0. bID takes two bytes,
                // high byte first: bID 300 becomes 301, written as 0x01 then 0x2D.
                _b[idx++] = (byte)(c.belong + 1);
                _b[idx++] = (byte)((c.bID + 1) >> 8);
                _b[idx++] = (byte)(c.bID + 1);
                idx = WriteString(c.ID, _b, idx);
            }
        }
        if (rm != null) { _b[idx++] = (byte)rm.x; _b[idx++] = (byte)rm.y; }
        if (rs != null) { _b[idx++] = (byte)rs.x; _b[idx++] = (byte)rs.y; }
        if (ug != null) { _b[idx++] = (byte)ug.x; _b[idx++] = (byte)ug.y; }
        // Returns the number of bytes written, so the caller can append the next section right
        // after it.
        return idx - _offset;
    }

    public GhostEvent Deserialize(int _offset, byte[] _b)
    {
        int idx = _offset;
        int flags = _b[idx++];
        // Every field is reset first, so a reused instance keeps nothing from an earlier packet.
        cr = null; rm = null; rw = null; rs = null; rn = null; ug = null;
        if ((flags & 1) != 0)
        {
            cr = new CreateEvent() { l_creates = new List<CreateEventInfo>() };
            int n = _b[idx++];
            for (int i = 0; i < n; i++)
            {
                CreateEventInfo c = new CreateEventInfo();
                c.x = _b[idx++];
                c.y = _b[idx++];
                c.level = (sbyte)_b[idx++];
                c.type = (CreateType)_b[idx++];
                c.belong = _b[idx++] - 1;
                // Undoes the +1 offset of Serialize, so a stored 0 reads back as -1.
                c.bID = ((_b[idx] << 8) | _b[idx + 1]) - 1;
                idx += 2;
                c.ID = ReadString(_b, ref idx);
                cr.l_creates.Add(c);
            }
        }
        if ((flags & 2) != 0) { rm = new _rm() { x = _b[idx], y = _b[idx + 1] }; idx += 2; }
        // rw and rn take no bytes, so only rm, rs and ug move idx past their two coordinates.
        if ((flags & 4) != 0) rw = new _rw();
        if ((flags & 8) != 0) { rs = new _rm() { x = _b[idx], y = _b[idx + 1] }; idx += 2; }
        if ((flags & 16) != 0) rn = new _rw();
        if ((flags & 32) != 0) { ug = new _rm() { x = _b[idx], y = _b[idx + 1] }; idx += 2; }
        return this;
    }

    // string form (GhostData_Serialized): JSON
    public GhostEvent Deserialize(string _s)
    {
        // Fills this instance from JSON. Fields missing from the string keep their current values.
        JsonConvert.PopulateObject(_s, this);
        return this;
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    public static int WriteString(string _s, byte[] _b, int _idx)
    {
        // A null string is written with length zero, so it reads back as empty rather than null.
        byte[] s = Encoding.UTF8.GetBytes(_s ?? string.Empty);
        // The one-byte length counts UTF-8 bytes, not characters.
        _b[_idx++] = (byte)s.Length;
        Array.Copy(s, 0, _b, _idx, s.Length);
        return _idx + s.Length;
    }

    public static string ReadString(byte[] _b, ref int _idx)
    {
        int n = _b[_idx++];
        string s = Encoding.UTF8.GetString(_b, _idx, n);
        _idx += n;
        return s;
    }
}
