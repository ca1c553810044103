using System;
using System.Collections.Generic;

namespace GC
{
    /// <summary>
    /// Records the changes of the boards this client simulates (its own, and the AI seats on the
    /// host) as GhostData and sends them to the other clients. WriteToSync opens a record,
    /// WriteToEvent adds what happened, FinishWrite sends it with the board after the change. A
    /// board changed without a record (a move) is sent from Update.
    /// </summary>
    [Serializable]
    public class GC_GhostWriter : _Abs
    {
        Dictionary<string, GhostData> d_writing = new Dictionary<string, GhostData>();
        Dictionary<string, string> d_lastSent = new Dictionary<string, string>();

        string IDOf(string _uID)
        {
            return string.IsNullOrEmpty(_uID) ? m_gc.gc_multiplayer.s_selfID : _uID;
        }

        public override void Init()
        {
            d_writing.Clear();
            d_lastSent.Clear();
        }

        GhostData Record(string _uID)
        {
            GhostData _data;
            if (!d_writing.TryGetValue(_uID, out _data))
            {
                _data = new GhostData() { t = m_gc.gc_time.f_time };
                d_writing[_uID] = _data;
            }
            return _data;
        }

        public void WriteToSync(string _uID = null)
        {
            d_writing[IDOf(_uID)] = new GhostData() { t = m_gc.gc_time.f_time };
        }

        public void WriteToEvent(GhostEvent _ev, string _uID = null)
        {
            Record(IDOf(_uID)).ev = _ev;
        }

        public void FinishWrite(bool _b_reliable, string _uID = null)
        {
            string _id = IDOf(_uID);
            GhostData _data = Record(_id);
            d_writing.Remove(_id);
            Send(_id, _data, _b_reliable);
        }

        public GhostSync Snapshot(string _uID)
        {
            GhostSync _s = new GhostSync();
            m_gc.gc_tileMap.TileMapOf(_uID).ToData(ref _s.lvls, ref _s.ids, ref _s.bids, ref _s.belong);
            return _s;
        }

        void Send(string _uID, GhostData _data, bool _b_reliable)
        {
            if (m_gc.m_mode != GameMode.Survival || m_gc.gc_tileMap.TileMapOf(_uID) == null) return;

            _data.sync = Snapshot(_uID);
            d_lastSent[_uID] = _data.sync.ToString();
            PUNConnection.SendGhost(_uID, _data, _b_reliable);
        }

        public override void Update()
        {
            if (m_gc.m_mode != GameMode.Survival || m_gc.gc_multiplayer.b_finished) return;
            if (PUNConnection.Instance == null || !PUNConnection.Instance.b_joinedRoom || PhotonNetwork.room == null || PhotonNetwork.room.PlayerCount < 2) return;

            List<string> _ids = m_gc.gc_multiplayer.GetAuthoritativePlayerIDs();
            for (int i = 0; i < _ids.Count; i++)
            {
                if (m_gc.gc_tileMap.TileMapOf(_ids[i]) == null) continue;

                string _now = Snapshot(_ids[i]).ToString();
                string _last;
                if (d_lastSent.TryGetValue(_ids[i], out _last) && _last == _now) continue;

                Send(_ids[i], new GhostData() { t = m_gc.gc_time.f_time }, false);
            }
        }
    }
}
