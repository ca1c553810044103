/*
 * Keeps the seats, bombs, places and votes of a survival match, and turns a finished match into
 * rewards and a place-ordered result. Init either rebuilds a single local seat (any mode but
 * Survival) or resets the per-match fields of the seats that ApplyMeta took from the host's JSON
 * list. A player going out runs through SendFinish, which broadcasts and then applies the result
 * locally through ReceiveFinish; remote clients reach the same ReceiveFinish, and the last player
 * left is finished as the winner there. Restart votes follow the same send-then-apply pattern, and
 * only the host acts on them. CalculateResult reads the final places, fills resultData and calls
 * UpdateResultDataPlaces.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace GC
{
    /// <summary>
    /// The match state of a survival room: the four seats (PlayerState, index 1..4), the room
    /// (bombs and passes in flight), who finished in which place, and the messages to the other
    /// clients through PUNConnection. In a single-player game it holds the one local player.
    /// </summary>
    [Serializable]
    public class GC_Multiplayer : _Abs
    {
        /// <summary>
        /// Hooks for other code: OnSyncMetaData fires at the end of ApplyMeta, OnFinish for every
        /// player marked out, OnSelfFinish only for the local one, OnAllFinish once when no seat is
        /// left playing.
        /// </summary>
        public static Action OnSyncMetaData;
        public static Action<string> OnFinish;
        public static Action OnSelfFinish;
        public static Action OnAllFinish;

        /// <summary>
        /// Single player uses this value both as s_selfID and as the seat's s_uID, so IsSelf
        /// matches the only seat.
        /// </summary>
        public const string SOLO_ID = "self";

        /// <summary>
        /// Compared by IsSelf and used by ApplyMeta to find selfPlayer again; set by SetSolo and
        /// MakeSelf.
        /// </summary>
        public string s_selfID = SOLO_ID;
        public PlayerState selfPlayer;
        public List<PlayerState> l_players = new List<PlayerState>();
        public RoomState room = new RoomState();
        public bool b_started;
        public bool b_finished;
        public ResultData resultData = new ResultData();

        // counts bombs made by self (and the AI seats on the host); ids stay unique per owner
        public int i_bombSerial;

        /// <summary>
        /// Survival keeps the seats already received from the host and only resets their per-match
        /// fields; any other mode replaces them with one local seat.
        /// </summary>
        public override void Init()
        {
            if (m_gc.m_mode != GameMode.Survival)
            {
                SetSolo();
            }

            b_started = true;
            b_finished = false;
            room.l_bombs.Clear();
            room.l_pass.Clear();
            i_bombSerial = 0;
            resultData = new ResultData();

            // Seat identity (id, name, index, character) stays; only the fields a match changes go
            // back to their start values.
            for (int i = 0; i < l_players.Count; i++)
            {
                l_players[i].b_finished = false;
                l_players[i].i_place = 0;
                l_players[i].b_votedRestart = false;
                l_players[i].f_idleTimer = 0;
                l_players[i].i_catwoman_charge = 0;
            }
        }

        /// <summary>
        /// Single player: one seat for the local player.
        /// </summary>
        public void SetSolo()
        {
            s_selfID = SOLO_ID;
            selfPlayer = new PlayerState()
            {
                s_uID = SOLO_ID,
                s_name = PlayerData.Instance.s_name,
                i_index = 1,
                s_cID = PlayerData.Instance.s_cID,
                s_sID = PlayerData.Instance.s_csID,
                s_theme = ThemeController.Instance.s_theme,
            };
            l_players.Clear();
            l_players.Add(selfPlayer);
        }

        /// <summary>
        /// The local player's seat for a room, from the chosen character and skin.
        /// </summary>
        public PlayerState MakeSelf(string _uID, string _cID, string _sID)
        {
            // Sets s_selfID as a side effect, though the returned seat is not put into l_players
            // or selfPlayer; ApplyMeta later finds the seat by this id.
            s_selfID = _uID;
            CharData _c = PlayerData.Instance.GetCharData(_cID);
            return new PlayerState()
            {
                s_uID = _uID,
                s_name = string.IsNullOrEmpty(PlayerData.Instance.s_name) ? "Player" : PlayerData.Instance.s_name,
                s_cID = _cID,
                s_sID = _sID,
                i_cLvl = _c != null ? _c.i_lvl : 1,
                s_theme = ThemeOfChar(_cID),
            };
        }

        public static string ThemeOfChar(string _cID)
        {
            // Any game id other than RU or UK gives the US theme.
            string _game = GameSettings.Instance.GetGameIDOfChar(_cID);
            if (_game == Games.RU) return "RU";
            if (_game == Games.UK) return "UK";
            return "US";
        }

        /// <summary>
        /// Leaves the room: no seats, nothing running.
        /// </summary>
        public void Clear()
        {
            l_players.Clear();
            selfPlayer = null;
            b_started = false;
            // With b_finished already true, the all-finished branch of ReceiveFinish cannot fire
            // again until Init resets it.
            b_finished = true;
            room.l_bombs.Clear();
            room.l_pass.Clear();
        }

        #region players
        public bool HasPlayerByID(string _ID)
        {
            return GetPlayerByID(_ID) != null;
        }

        public PlayerState GetPlayerByID(string _ID)
        {
            // List.Find gives the first seat with that id, or null when there is none.
            return l_players.Find(__x => __x.s_uID == _ID);
        }

        public bool HasPlayerByIndex(int _index)
        {
            return GetPlayerByIndex(_index) != null;
        }

        public PlayerState GetPlayerByIndex(int _index)
        {
            return l_players.Find(__x => __x.i_index == _index);
        }

        public string GetID(int _index)
        {
            PlayerState _p = GetPlayerByIndex(_index);
            return _p == null ? string.Empty : _p.s_uID;
        }

        public bool IsSelf(string _ID)
        {
            return _ID == s_selfID;
        }

        /// <summary>
        /// This client simulates its own board, and on the host also the AI seats.
        /// </summary>
        public bool IsAuthoritative(string _ID)
        {
            if (IsSelf(_ID)) return true;
            PlayerState _p = GetPlayerByID(_ID);
            // A remote human seat is never authoritative here; an AI seat is simulated only by the
            // host.
            return _p != null && _p.b_AI && IsHost();
        }

        public static bool IsHost()
        {
            // With no connection object or no joined room this client counts as host, so solo and
            // offline play also drive the AI seats.
            return PUNConnection.Instance == null || !PUNConnection.Instance.b_joinedRoom || PUNConnection.Instance.b_isHost;
        }

        public List<string> GetAuthoritativePlayerIDs()
        {
            List<string> _res = new List<string>();
            for (int i = 0; i < l_players.Count; i++)
            {
                if (IsAuthoritative(l_players[i].s_uID)) _res.Add(l_players[i].s_uID);
            }
            return _res;
        }

        /// <summary>
        /// The next seat (index + 1, 4 wraps to 1) still playing; null when nobody else is.
        /// </summary>
        public PlayerState GetNextPlayer(PlayerState _state)
        {
            return GetPlayerAtStep(_state, 1);
        }

        public PlayerState GetLastPlayer(PlayerState _state)
        {
            return GetPlayerAtStep(_state, 3);
        }

        PlayerState GetPlayerAtStep(PlayerState _state, int _step)
        {
            if (_state == null) return null;
            // i runs 1 to 3, so only the three other seats are tried and _state itself is never
            // returned.
            for (int i = 1; i < 4; i++)
            {
                // Steps through seat indexes 1..4 with wrap. Index 4 with step 1 gives (3+1)%4+1 =
                // 1. Step 3 walks backwards: from index 1 it tries 4, 3, then 2. Missing or
                // finished seats are skipped.
                PlayerState _p = GetPlayerByIndex((_state.i_index - 1 + _step * i) % 4 + 1);
                if (_p != null && !_p.b_finished) return _p;
            }
            return null;
        }
        #endregion

        #region bombs
        public bool HasBombByID(int _bID)
        {
            return GetBombByID(_bID) != null;
        }

        public BombState GetBombByID(int _bID)
        {
            return room.l_bombs.Find(__x => __x.i_bID == _bID);
        }

        /// <summary>
        /// Adds the bomb if its id is new, else overwrites timer and charge of the known one.
        /// </summary>
        public void AddOrUpdateBomb(int _bID, float _timer, int _charge)
        {
            BombState _b = GetBombByID(_bID);
            if (_b == null)
            {
                _b = new BombState() { i_bID = _bID };
                room.l_bombs.Add(_b);
            }
            _b.f_timer = _timer;
            _b.i_charge = _charge;
        }

        public void RemoveBomb(int _bID)
        {
            // Drops every entry with that id; an unknown id changes nothing.
            room.l_bombs.RemoveAll(__x => __x.i_bID == _bID);
        }

        /// <summary>
        /// A bomb id no one holds yet, owned by the seat: id % 4 == index % 4 (GameUtils.BombBelongsTo).
        /// </summary>
        public int NewBombID(int _index)
        {
            // Example: seat 2 with the serial at 0 gives 1*4+2 = 6, and 6 % 4 == 2. Seat 4 uses
            // remainder 0 (4, 8, ...). The serial is shared by all seats this client makes bombs
            // for, and ids already in the room are skipped.
            int _bID;
            do
            {
                i_bombSerial++;
                _bID = i_bombSerial * 4 + _index % 4;
            } while (HasBombByID(_bID));
            return _bID;
        }
        #endregion

        #region sends
        public void SendPassStone(PUNMessage_SRV_PASS_STONE _msg)
        {
            PUNConnection.Send(PUNConnection.EV_PASS_STONE, _msg, true);
        }

        public void SendPassBomb(PUNMessage_SRV_PASS_BOMB _msg)
        {
            PUNConnection.Send(PUNConnection.EV_PASS_BOMB, _msg, true);
        }

        public void SendPassFlask(PUNMessage_SRV_PASS_FLASK _msg)
        {
            PUNConnection.Send(PUNConnection.EV_PASS_FLASK, _msg, true);
        }

        public void SendSkill(string _uID, string _ID, int _lvl, List<int> _affected)
        {
            PUNConnection.Send(PUNConnection.EV_SKILL, new PUNMessage_SKILL()
            {
                uID = _uID,
                ID = _ID,
                lvl = _lvl,
                players = new List<int>(_affected),
            }, true);
        }

        /// <summary>
        /// The player is out. It takes the worst place still free; the last one left wins.
        /// </summary>
        public void SendFinish(string _uID, bool _b_win)
        {
            PlayerState _p = GetPlayerByID(_uID);
            if (_p == null || _p.b_finished) return;

            // A loser takes the count of seats still playing, itself included: with all four in,
            // the first out gets place 4, the next place 3.
            int _place = _b_win ? 1 : l_players.FindAll(__x => !__x.b_finished).Count;

            // The broadcast carries only the id and place, packed into a PlayerState as JSON.
            PUNConnection.Send(PUNConnection.EV_FINISH, JsonConvert.SerializeObject(new PlayerState() { s_uID = _uID, i_place = _place }), true);
            // The sender applies its own result at once, the same way other clients apply the
            // received message.
            ReceiveFinish(_uID, _place);
        }

        public void ReceiveFinish(string _uID, int _place)
        {
            PlayerState _p = GetPlayerByID(_uID);
            // Finishing is applied at most once per seat, so a repeated or echoed message changes
            // nothing.
            if (_p == null || _p.b_finished) return;

            _p.b_finished = true;
            _p.i_place = _place;

            if (OnFinish != null) OnFinish(_uID);
            if (IsSelf(_uID) && OnSelfFinish != null) OnSelfFinish();

            List<PlayerState> _left = l_players.FindAll(__x => !__x.b_finished);
            // One seat left: it is finished as winner; that nested call sees nobody left and
            // raises OnAllFinish, so this call returns.
            if (_left.Count == 1)
            {
                ReceiveFinish(_left[0].s_uID, 1);
                return;
            }

            // b_finished makes OnAllFinish fire once per match.
            if (_left.Count == 0 && !b_finished)
            {
                b_finished = true;
                if (OnAllFinish != null) OnAllFinish();
            }
        }

        public void SendVoteRestart()
        {
            // No local seat (after Clear) means no vote is sent.
            if (selfPlayer == null) return;

            PUNConnection.Send(PUNConnection.EV_VOTE, s_selfID, true);
            ReceiveVoteRestart(s_selfID);
        }

        /// <summary>
        /// The host starts the rematch once every human still in the room voted (AI seats always
        /// agree).
        /// </summary>
        public void ReceiveVoteRestart(string _uID)
        {
            PlayerState _p = GetPlayerByID(_uID);
            if (_p == null) return;
            _p.b_votedRestart = true;

            // Every client records the vote, but only the host of a finished match decides on the
            // restart.
            if (!IsHost() || !b_finished) return;

            for (int i = 0; i < l_players.Count; i++)
            {
                // AI seats and disconnected humans are not waited for; any connected human without
                // a vote stops here.
                if (!l_players[i].b_AI && !l_players[i].b_disconnected && !l_players[i].b_votedRestart) return;
            }

            PUNConnectionTester.Instance.PUN_Start();
        }
        #endregion

        #region metadata
        public string MetaToJson()
        {
            return JsonConvert.SerializeObject(l_players);
        }

        /// <summary>
        /// Takes the host's seat list. Seats already known are updated in place, so the match keeps
        /// its local timers.
        /// </summary>
        public void ApplyMeta(List<PlayerState> _players)
        {
            // Seats the host no longer lists are dropped first.
            l_players.RemoveAll(__x => _players.Find(__y => __y.s_uID == __x.s_uID) == null);
            for (int i = 0; i < _players.Count; i++)
            {
                PlayerState _p = GetPlayerByID(_players[i].s_uID);
                if (_p == null)
                {
                    // A new seat is added as the host sent it.
                    l_players.Add(_players[i]);
                }
                else
                {
                    // The idle timer is kept across the overwrite; every other field takes the
                    // host's value through a JSON round trip onto the existing object.
                    float _idle = _p.f_idleTimer;
                    JsonConvert.PopulateObject(JsonConvert.SerializeObject(_players[i]), _p);
                    _p.f_idleTimer = _idle;
                }
            }
            // Sorted by seat index so l_players is in seat order 1..4.
            l_players.Sort((__a, __b) => __a.i_index.CompareTo(__b.i_index));
            // Null when the host's list no longer has the local id.
            selfPlayer = GetPlayerByID(s_selfID);

            if (OnSyncMetaData != null) OnSyncMetaData();
        }
        #endregion

        #region result
        /// <summary>
        /// Reward tables indexed by place - 1: place 1 gets 40, place 4 gets 10.
        /// </summary>
        static readonly int[] _coinByPlace = { 40, 30, 20, 10 };
        static readonly float[] _charExpByPlace = { 40, 30, 20, 10 };

        /// <summary>
        /// Builds resultData for the local player: place, the rewards of a public match (MP exp by
        /// GameSettings.GetRewardExp, coins and char exp with the MP level multipliers and a first win
        /// of the day bonus) and the levels before and after. Without the game server (dry run or
        /// logged out) the rewards are applied to PlayerData here.
        /// </summary>
        public void CalculateResult()
        {
            ResultData _r = new ResultData();
            PlayerData _pd = PlayerData.Instance;
            PlayerState _self = selfPlayer;

            // A local seat with no place yet counts as last, taking the number of seats.
            _r.i_selfPlace = _self != null && _self.i_place > 0 ? _self.i_place : l_players.Count;
            _r.s_cID = _self != null ? _self.s_cID : _pd.s_cID;
            _r.s_sID = _self != null ? _self.s_sID : _pd.s_csID;

            CharData _char = _pd.GetCharData(_r.s_cID);

            // The org values are read before any reward is applied so the result can show before
            // and after.
            _r.i_orgLvl = _pd.i_mpLv;
            _r.f_orgExp = _pd.f_mpExp;
            _r.i_orgCharLvl = _char != null ? _char.i_lvl : 1;
            _r.f_orgCharExp = _char != null ? _char.f_exp : 0;
            _r.i_orgCoin = _pd.i_mpCoins;

            // Rewards are given only for a public match, or when no MP UI controller exists.
            bool _rank = UIController_MP.Instance == null || UIController_MP.Instance.lastSelectedMPType == MPType.Public;
            if (_rank)
            {
                // Clamping keeps places outside 1..4 inside the tables: place 5 reads the place-4
                // rewards.
                int _i = Mathf.Clamp(_r.i_selfPlace, 1, 4) - 1;
                // First win: place 1, and the day of the stored first-win time (local time)
                // differs from the current day.
                bool _firstWin = _r.i_selfPlace == 1 && TimeController.Instance != null
                    && Ixnonia.Utils.UnixTimeStampToDateTime_Local(_pd.d_firstWin).Date != TimeController.Instance.currentTime.Date;

                // Match exp is taken from GameSettings as is, with no level multiplier or
                // first-win bonus.
                _r.f_exp_gain_org = (float)GameSettings.Instance.GetRewardExp(_r.i_selfPlace);

                _r.i_coin_gain_org = _coinByPlace[_i];
                // Example at place 1 on a first win: org 40, mul = round(40 * coin multiplier), fw
                // 40, so ad = 80 + mul; place 2 gives 30 + round(30 * multiplier).
                _r.i_coin_gain_mul = Mathf.RoundToInt(_r.i_coin_gain_org * GameSettings.Instance.GetMPCoinMultiplier(_r.i_orgLvl));
                _r.i_coin_gain_fw = _firstWin ? _r.i_coin_gain_org : 0;
                _r.i_coin_gain_ad = _r.i_coin_gain_org + _r.i_coin_gain_mul + _r.i_coin_gain_fw;

                _r.f_charExp_gain_org = _charExpByPlace[_i];
                _r.f_charExp_gain_mul = _r.f_charExp_gain_org * GameSettings.Instance.GetMPCharExpMultiplier(_r.i_orgLvl);
                _r.f_charExp_gain_fw = _firstWin ? _r.f_charExp_gain_org : 0;
                _r.f_charExp_gain_ad = _r.f_charExp_gain_org + _r.f_charExp_gain_mul + _r.f_charExp_gain_fw;

                ClientServerController _cs = ClientServerController.Instance;
                // Only with no ClientServerController, a dry run or no login are the rewards put
                // into PlayerData here and saved.
                if (_cs == null || _cs.b_dryRun || !_cs.b_isLoggedIn)
                {
                    _pd.AddExp(_r.f_exp_gain_org);
                    // At most one level-up per call.
                    if (_pd.CanLvlUp()) _pd.LvlUp();
                    _pd.AddMPCoins(_r.i_coin_gain_ad);
                    if (_char != null) _pd.AddCharExp(_r.s_cID, _r.f_charExp_gain_ad);
                    if (_firstWin) _pd.d_firstWin = Ixnonia.Utils.DateTimeToUnixTimestamp(TimeController.Instance.currentTime);
                    PlayerData.SaveAndWrite();
                }
            }

            // On the path that skips the local payout nothing changed above, so these cur values
            // equal the org values.
            _r.i_curLvl = _pd.i_mpLv;
            _r.f_curExp = _pd.f_mpExp;
            _r.i_curCharLvl = _char != null ? _char.i_lvl : 1;
            _r.f_curCharExp = _char != null ? _char.f_exp : 0;
            _r.i_curCoin = _pd.i_mpCoins;

            UpdateResultDataPlaces(_r);
            resultData = _r;
        }

        /// <summary>
        /// Puts the players in place order (index = place - 1, null for an empty seat). Players still
        /// playing take the best places left, in seat order.
        /// </summary>
        public void UpdateResultDataPlaces(ResultData _data)
        {
            // Finished seats with a place in 1..4 take that slot; a duplicate place, an
            // out-of-range place or a seat still playing goes to _playing.
            PlayerState[] _slots = new PlayerState[4];
            List<PlayerState> _playing = new List<PlayerState>();
            for (int i = 0; i < l_players.Count; i++)
            {
                PlayerState _p = l_players[i];
                if (_p.b_finished && _p.i_place >= 1 && _p.i_place <= 4 && _slots[_p.i_place - 1] == null) _slots[_p.i_place - 1] = _p;
                else _playing.Add(_p);
            }
            // Example: A playing, B place 4, C place 3, D playing gives [A, D, C, B]; slots with
            // nobody stay null.
            for (int i = 0, j = 0; i < 4 && j < _playing.Count; i++)
            {
                if (_slots[i] == null) _slots[i] = _playing[j++];
            }

            _data.l_players = new List<PlayerState>(_slots);
            _data.l_IDs = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                _data.l_IDs.Add(_slots[i] == null ? string.Empty : _slots[i].s_uID);
            }
            // A finished local seat overrides the place CalculateResult estimated.
            if (selfPlayer != null && selfPlayer.b_finished) _data.i_selfPlace = selfPlayer.i_place;
        }
        #endregion
    }
}
