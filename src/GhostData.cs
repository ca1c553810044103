/*
 * Packs one ghost step into a caller-supplied byte buffer and reads it back. The record holds a
 * time, a tile index, an optional event and an optional sync block. Each optional block is
 * preceded by a length byte, and a 0 in that byte means the block is absent. Serialize and
 * Deserialize must keep the same field order.
 */
using ExitGames.Client.Photon;
using System;
using System.Text;
public class GhostData
{
    public float t;
    public int index;//표현할 tile의 index
    public GhostEvent ev;//새로운 이벤트(kill, pass, pop..), null 이면 이벤트 없이 ghost 이동
    public GhostSync sync;
    public GhostData()
    {

    }

    /// <summary>
    /// Returns the number of bytes written. The buffer must be large enough for both blocks.
    /// Photon's float takes 4 bytes, so with no event and no sync the record is 4 + 1 + 1 + 1 = 7
    /// bytes.
    /// </summary>
    public int Serialize(byte[] _b, bool _includeSync)
    {
        int idx = 0;
        Protocol.Serialize(t, _b, ref idx);
        // The tile index is stored as one byte, so only 0 to 255 survive the round trip.
        _b[idx++] = (byte)index;
        if (ev != null)
        {
            // The event writes its body one byte past idx, leaving room for the length byte filled
            // in just below.
            int ev_size = ev.Serialize(idx + 1, _b);
            _b[idx] = (byte)ev_size;
            idx += ev_size;
            ++idx;
        }
        else
        {
            _b[idx] = 0;
            ++idx;
        }

        // If _includeSync is false, the sync block is written as absent even when sync is set.
        if (sync != null && _includeSync)
        {
            int sync_size = sync.Serialize(idx + 1, _b);
            _b[idx] = (byte)sync_size;
            idx += sync_size;
            ++idx;
        }
        else
        {
            _b[idx] = 0;
            ++idx;
        }



        return idx;
    }
    public void Deserialize(byte[] _b)
    {
        int idx = 0;
        Protocol.Deserialize(out t, _b, ref idx);
        index = Convert.ToInt32(_b[idx++]);

        // A nonzero length byte means an event follows. The length is then skipped, and the ++idx
        // below steps past the length byte itself.
        if (_b[idx] != 0)
        {
            ev = new GhostEvent();
            ev.Deserialize(idx+1, _b);
            idx += Convert.ToInt32(_b[idx]);
        }
        ++idx;


        if (_b[idx] != 0)
        {
            sync = new GhostSync();
            sync.Deserialize(idx + 1, _b);
            idx += Convert.ToInt32(_b[idx]);
        }
        ++idx;


    }
    public override string ToString()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine("t: " + t.ToString());
        s.AppendLine("index: " + index.ToString());
        if (ev != null)
        {
            s.AppendLine("EV");
            s.AppendLine(ev.ToString());
        }
        if (sync != null)
        {
            s.AppendLine("SYNC");
            s.AppendLine(sync.ToString());
        }
        return s.ToString();
    }
}
