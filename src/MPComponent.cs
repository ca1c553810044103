/*
 * Keeps a live multiplayer scoreboard for the survival match. Every frame, Update shows the
 * countdown and creates a Player entry and pooled views for each newly seated player. It then
 * refreshes every entry from the own game or that player's ghost board, sorts the entries and
 * places each score view along a line scaled to a 5000-point band around the top score. The own
 * player always takes scoreViewSelf and status view 0, and others take pooled views in arrival
 * order. Init empties the maps and hides the views; it runs on show, on Reset, on
 * SyncViewsFromMeta and when a tracked player loses its seat, so the next Update rebuilds
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


using Ixnonia;

using USM = UnityEngine.SceneManagement.SceneManager;

public class MPComponent_Surv : GenericMenuViewComponent
  {
    /// <summary>
    /// One scoreboard row's data, kept both in d_players by ID and in l_players for sorting; the
    /// same object sits in both, so a change made through either is seen by the other.
    /// </summary>
    [Serializable]
    public class Player : IComparable <Player>
      {
        public string ID;
        public string name;
        public int score;
        /// <summary>
        /// 1-based position from the previous Update pass; CompareTo uses it so that tied scores
        /// keep their last order.
        /// </summary>
        public int rank;
        public bool self;
        public int level;
        public Color color;

        public
          Player() { }

        /// <summary>
        /// Orders by score descending, then by previous rank ascending. Example: A with 300 points
        /// and rank 2 and B with 300 points and rank 1 sort as B, A, and a 400-point player comes
        /// before both. List.Sort is not stable, so without the rank tie-break equal scores could
        /// swap places between frames.
        /// </summary>
        public int CompareTo (Player _b)
        {
          if (score != _b.score)
            return _b.score.CompareTo (score);

          return rank.CompareTo (_b.rank);
        }

        /// <summary>
        /// Copies ID, name and seat color from the seat; a player who is not the own player and has
        /// no ghost gets 0 for both score and level.
        /// </summary>
        public
          void Update(PlayerState _player)
          {
            ID = _player.s_uID;
            name = _player.s_name;
            self = (GameController.Instance.gc_multiplayer.s_selfID == _player.s_uID);
            // score and best level of the own game or of the player's ghost board
            GhostPlayer _ghost = GameController.Instance.gc_ghost.GetPlayer (_player.s_uID);
            score = self ? GameController.Instance.gc_score.score : (_ghost != null ? _ghost.i_score : 0);
            level = self ? GameController.Instance.gc_tileMap.self_tileMap.BestLevel () : (_ghost != null ? _ghost.tileMap.BestLevel () : 0);

            color = GameUtils.PlayerIndexToColor (_player.i_index);
          }
      }

    public DebugMPView
      scoreViewSelf;

    public List <DebugMPView>
      l_scoreViewsOthers;

    /// <summary>
    /// Next free index in l_scoreViewsOthers, and so also the number of other players that hold
    /// views; Init and _OnSync_MP set it back to 0.
    /// </summary>
    public int
      i_pool_scoreViews;

    [Space(20)]
    public Transform
      trans_from_line,
      trans_to_line,
      trans_from_tag,
      trans_to_tag;

    [Space(20)]
    public UILabel lbl_from_score;
    public UILabel lbl_to_score;
    /// <summary>
    /// Written by Update: the 5000-point band that holds the top score, with x the lower bound and
    /// y the upper.
    /// </summary>
    public Vector2 v2_range_score;

    [Space(20f)]
    public UILabel
      lbl_countdown;

    /// <summary>
    /// Index 0 belongs to the own player and index k+1 to the k-th pooled other, so this list needs
    /// one more entry than l_scoreViewsOthers.
    /// </summary>
    [Space(20)]
    public List <StatusView_mp>
      l_statusView;

    [Space(50)]
    public List <Transform>
      trans_rank;    //0 self, 1-2-3-4 others

    [Space(20)]
    public List <ScoreView_mp>
      l_scoreView;    //0 self, 1-2-3-4 others

    /// <summary>
    /// Both ID maps are filled together by the AddViewEntry methods; Update sets the rank on the
    /// status view of every sorted player that has one.
    /// </summary>
    public Dictionary <string, DebugMPView>
      d_scoreViews = new Dictionary <string, DebugMPView> ();
    public Dictionary <string, StatusView_mp>
      d_statusViews = new Dictionary <string, StatusView_mp> ();

    /// <summary>
    /// The old_ methods and _OnSync_MP use these two maps; Init leaves them untouched.
    /// </summary>
    public Dictionary <string, ScoreView_mp>
      d_scoreView = new Dictionary <string, ScoreView_mp> ();
    public Dictionary <string, StatusView_mp>
      d_statusView = new Dictionary <string, StatusView_mp> ();

    public Dictionary <string, Player>
      d_players = new Dictionary <string, Player> ();
    public List <Player>
      l_players = new List <Player> ();

    public GameController
      m_gc {
      get {
        return GameController.Instance;
      }
    }

    protected override void OnBeginHide ()
    {
      base.OnBeginHide();
    }

    /// <summary>
    /// Clearing on every show means the next Update rebuilds the entries from the current seats
    /// instead of carrying them over from a previous match.
    /// </summary>
    protected override void OnBeginShow ()
    {
      base.OnBeginShow ();
      this.Init();
    }

    /// <summary>
    /// Hides the countdown, every pooled score view and every status view, clears b_inited on each
    /// score view, and empties the ID maps and the player list. Nothing is recreated here; the seat
    /// loop in Update does that on the next frame.
    /// </summary>
    void Init()
    {
      d_scoreViews.Clear();
      d_players.Clear();
      l_players.Clear();
      d_statusViews.Clear();

      lbl_countdown.gameObject.SetActive (false);

      foreach (var _score in l_scoreViewsOthers) {
        _score.gameObject.SetActive (false);
        _score.b_inited = false;
      }

      scoreViewSelf.gameObject.SetActive (false);
      scoreViewSelf.b_inited = false;

      this.i_pool_scoreViews = 0;

      foreach (var _status in l_statusView)
        _status.gameObject.SetActive (false);
    }

    // a new match (UIController_MP.Surv_Start): the entries are rebuilt from the seats
    public void Reset()
    {
      Init();
    }

    public void SyncViewsFromMeta()
    {
      Init();
    }

    /// <summary>
    /// The own entry always takes scoreViewSelf and the first status view, so it never uses up a
    /// pooled slot. The ContainsKey check keeps a single Player per ID in both collections.
    /// </summary>
    void AddSelfViewEntry(string _ID, PlayerState _player)
    {
      if (!this.d_players.ContainsKey (_ID)) {
        this.d_players[_ID] = new Player();
        this.l_players.Add (this.d_players[_ID]);
      }

      this.d_players[_ID].Update (_player);

      this.d_scoreViews[_ID] = this.scoreViewSelf;
      this.d_scoreViews[_ID].gameObject.SetActive (true);

      this.d_statusViews[_ID] = this.l_statusView[0];
      this.d_statusViews[_ID].Init(_ID, _player.s_name);
      this.d_statusViews[_ID].gameObject.SetActive (true);
    }

    void AddViewEntry(string _ID, PlayerState _player)
    {
      if (!this.d_players.ContainsKey (_ID)) {
        this.d_players[_ID] = new Player();
        this.l_players.Add (this.d_players[_ID]);
      }

      this.d_players[_ID].Update (_player);

      // One pooled view per other player; extra players still get a Player entry but no views,
      // so Update ranks them without a status view.
      if (this.i_pool_scoreViews < this.l_scoreViewsOthers.Count) {
        // Status views are offset by one because index 0 belongs to the own player: the first
        // other gets l_scoreViewsOthers[0] and l_statusView[1], and the second gets [1] and [2].
        this.d_statusViews[_ID] = this.l_statusView[this.i_pool_scoreViews + 1];
        this.d_statusViews[_ID].Init (_ID, _player.s_name);
        this.d_statusViews[_ID].gameObject.SetActive (true);

        this.d_scoreViews[_ID] = this.l_scoreViewsOthers[this.i_pool_scoreViews++];
        this.d_scoreViews[_ID].gameObject.SetActive (true);
      }
      else
        Debug.LogError ("Too many players to display");
    }

    /// <summary>
    /// The handlers hang on static events, so they are subscribed here and removed in
    /// removeListeners; both handlers return early while the menu is hidden.
    /// </summary>
    public override void addListeners()
    {
      base.addListeners();

      GC.GC_Ghost.OnProcessData += new Action <string, GhostData>(_OnProcessData);

      GC.GC_Power.OnUsedPower += new Action <GC.GC_Power.Type>(_OnUsedPower);
    }

    public override void removeListeners()
    {
      base.removeListeners();

      // A new delegate for the same instance method compares equal to the subscribed one, so this
      // removes the earlier subscription.
      GC.GC_Ghost.OnProcessData -= new Action <string, GhostData>(_OnProcessData);

      GC.GC_Power.OnUsedPower -= new Action <GC.GC_Power.Type>(_OnUsedPower);
    }

    /// <summary>
    /// Plays the matching item animation on a ghost player's score view; IDs without a score view,
    /// such as players beyond the pool, are ignored.
    /// </summary>
    void _OnProcessData (string _ID, GhostData _data)
    {
      if (isShowing == false)
        return;

      if (!this.d_scoreViews.ContainsKey (_ID))
        return;

      if (_data.ev == null)
        return;

      // The fields are checked in a fixed order and only the first non-null one plays, so data
      // carrying several events shows one animation and data carrying none shows nothing.
      if (_data.ev.rw != null)
        this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Rewind);
      else if (_data.ev.rm != null)
        this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Remove);
      else if (_data.ev.rs != null)
        this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Remove_Stone);
      else if (_data.ev.rn != null)
        this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Remove2);
      else if (_data.ev.ug != null)
        this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Upgrade);
    }

    /// <summary>
    /// Own power use arrives with its type directly and plays on scoreViewSelf.
    /// </summary>
    void _OnUsedPower (GC.GC_Power.Type _type)
    {
      if (isShowing == false)
        return;

      this.scoreViewSelf.PlayUseItem (_type);
    }

    /// <summary>
    /// Order matters here: entries are added, refreshed, sorted and ranked before the final loop,
    /// which reads d_players and positions each score view.
    /// </summary>
    public override void Update ()
    {
      base.Update();

      if (isShowing == false)
        return;

			// Once multiplayer time has started and under five seconds of wait remain, the label
			// counts down the wait and then shows the time left. Otherwise it reads Ready while
			// b_time_mp is set, and is hidden when it is not.
			if (GameController.Instance.gc_time.b_time_mp_started && 
					GameController.Instance.gc_time.f_time_wait < 5f)
			{
				if (this.m_gc.gc_time.f_time_wait > 0f){
					// Rounds up so the wait reads in whole seconds: 3.2 seconds left shows 4, and
					// 0.4 shows 1.
					this.lbl_countdown.text = Mathf.CeilToInt (GameController.Instance.gc_time.f_time_wait).ToString();
					this.lbl_countdown.gameObject.SetActive (true);
				}
				else {
          // N1 gives one decimal, so 12.345 seconds left shows 12.3.
          this.lbl_countdown.text = GameController.Instance.gc_time.f_time_left.ToString("N1");
          this.lbl_countdown.gameObject.SetActive (true);
        }
			}
			else if (GameController.Instance.gc_time.b_time_mp)
			{
				this.lbl_countdown.text = "Ready";
				this.lbl_countdown.gameObject.SetActive (true);
			}
			else
				this.lbl_countdown.gameObject.SetActive (false);

      //init
      for (int i = 0; i < m_gc.gc_multiplayer.l_players.Count; i++) {
        string s_uID = m_gc.gc_multiplayer.l_players[i].s_uID;

        //Add new entry to idle views
        if (!this.d_players.ContainsKey (s_uID)) {
          // Seats not yet in d_players get an entry: the own ID takes the self views, and any
          // other ID takes the next pooled views.
          if (s_uID == m_gc.gc_multiplayer.s_selfID)
            AddSelfViewEntry (s_uID, m_gc.gc_multiplayer.GetPlayerByID (s_uID));
          else
            AddViewEntry (s_uID, m_gc.gc_multiplayer.GetPlayerByID (s_uID));
        }
      }

      // If a tracked player no longer has a seat, everything is cleared and this frame stops; the
      // seat loop above rebuilds the entries on the next frame.
      for (int i = 0; i < this.l_players.Count; i++) {
        if (m_gc.gc_multiplayer.HasPlayerByID (l_players[i].ID))
          this.l_players[i].Update (m_gc.gc_multiplayer.GetPlayerByID (l_players[i].ID));
        else {
          Debug.LogWarning ("View desynced, reinitializing");
          this.Init();
          return;
        }
      }

      // Sorting uses Player.CompareTo, so the list ends up with the highest score first.
      this.l_players.Sort();

      int i_high_score = 0;

      // Ranks are rewritten 1-based after sorting, which feeds the tie-break on the next frame.
      // SetRank gets true for every player tied with the top score, so scores 500, 500 and 200
      // give true, true, false. Players beyond the pool have no status view and only receive the
      // rank.
      for (int i = 0; i < this.l_players.Count; i++) {
        if (i == 0)
          i_high_score = this.l_players[i].score;

        this.l_players[i].rank = i + 1;
        if (this.d_statusViews.ContainsKey (this.l_players[i].ID))
          this.d_statusViews[this.l_players[i].ID].SetRank (i_high_score == this.l_players[i].score);
      }

      // Worked example: a top score of 12,300 gives floor(2.46) = 2, so the band is 10,000 to
      // 15,000. A top score of exactly 10,000 gives the same band, and no players gives 0 to
      // 5,000. The width is always 5000, so the ratio below never divides by zero.
      this.v2_range_score = new Vector2 (Mathf.FloorToInt (i_high_score / 5000f) * 5000, (1 + Mathf.FloorToInt (i_high_score / 5000f)) * 5000);

      this.lbl_from_score.text = this.v2_range_score.x.ToString ("N0");
      this.lbl_to_score.text = this.v2_range_score.y.ToString ("N0");

      foreach (var _pair in this.d_scoreViews) {
        // Each view keeps the height of its own line and tag and takes the start and end x from
        // the shared anchor transforms.
        var v3_rank0 = new Vector3 (trans_from_line.position.x, _pair.Value.trans_line.position.y, 0f);
        var v3_rank1 = new Vector3 (trans_to_line.position.x, _pair.Value.trans_line.transform.position.y, 0f);

        var v3_tag0 = new Vector3 (trans_from_tag.position.x, _pair.Value.trans_tag.transform.position.y, 0f);
        var v3_tag1 = new Vector3 (trans_to_tag.position.x, _pair.Value.trans_tag.transform.position.y, 0f);

        // Every key in d_scoreViews was put into d_players in the same call that assigned the
        // view, so these lookups find an entry.
        var n_score = this.d_players[_pair.Key].score;
        var s_name = this.d_players[_pair.Key].name;
        var n_level = this.d_players[_pair.Key].level;
        var v_color = this.d_players[_pair.Key].color;

        // Uses the view's tweened score value rather than n_score, clamped to 0..1; a tweened
        // 12,300 in the 10,000 to 15,000 band gives 0.46.
        var n_ratio = Mathf.Clamp01((this.d_scoreViews[_pair.Key].twn_score._val - this.v2_range_score.x) / (this.v2_range_score.y - this.v2_range_score.x));

        _pair.Value.UpdateEntry (s_name, v_color, n_score, n_level, n_ratio, v3_tag0, v3_tag1, v3_rank0, v3_rank1);
      }
    }

  #region debug
    [ContextMenu ("Debug")]
    void d_debug()
      {
      }
  #endregion

  #region old_callbacks
    /// <summary>
    /// Variant of _OnProcessData that also passes the power to the status view. It needs the ID in
    /// both d_statusView and d_scoreViews and checks the event fields in the same order.
    /// </summary>
    void old_OnProcessData (string _ID, GhostData _data)
      {
        if (!this.d_statusView.ContainsKey (_ID))
          return;

        if (!this.d_scoreViews.ContainsKey (_ID))
          return;

        if (_data.ev.rw != null) {
          this.d_statusView[_ID].UsedPower (GC.GC_Power.Type.Rewind);
          this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Rewind);
        }
        else if (_data.ev.rm != null) {
          this.d_statusView[_ID].UsedPower (GC.GC_Power.Type.Remove);
          this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Remove);
        }
        else if (_data.ev.rs != null) {
          this.d_statusView[_ID].UsedPower (GC.GC_Power.Type.Remove_Stone);
          this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Remove_Stone);
        }
        else if (_data.ev.rn != null) {
          this.d_statusView[_ID].UsedPower (GC.GC_Power.Type.Remove2);
          this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Remove2);
        }
        else if (_data.ev.ug != null) {
          this.d_statusView[_ID].UsedPower (GC.GC_Power.Type.Upgrade);
          this.d_scoreViews[_ID].PlayUseItem (GC.GC_Power.Type.Upgrade);
        }
      }

    /// <summary>
    /// Hides score and status views by the same index, so l_statusView must be at least as long as
    /// l_scoreView.
    /// </summary>
    public void old_Init()
      {
        d_scoreView.Clear();
        d_statusView.Clear();

        for (int i = 0; i < l_scoreView.Count; i++) {
          l_scoreView[i].gameObject.SetActive (false);
          l_statusView[i].gameObject.SetActive (false);
        }
      }

    /// <summary>
    /// Variant of Update that only proceeds inside a joined network room and places rows by rank
    /// slot instead of along the score line.
    /// </summary>
    public void old_Update()
      {
        base.Update();

        if (isShowing == false)
          return;

        if (!PUNConnection. Instance.b_joinedRoom)
          return;

        // While input is not allowed, the label shows the wait rounded up to whole seconds.
        if (!GameController.Instance.AllowInput()) {
          this.lbl_countdown.text = Mathf.CeilToInt (GameController.Instance.gc_time.f_time_wait).ToString();
          this.lbl_countdown.gameObject.SetActive (true);
        }
        else
          this.lbl_countdown.gameObject.SetActive (false);

        // Copies score and level for each entry from the own game or from its ghost board, then
        // sorts and ranks as Update does.
        for (int i = 0; i < l_players.Count; i++) {
          if (l_players[i].self) {
            l_players[i].score = GameController.Instance.gc_score.score;
            l_players[i].level = GameController.Instance.gc_tileMap.self_tileMap.BestLevel();
          }
          else {
            var player = GameController.Instance.gc_ghost.GetPlayer (l_players[i].ID);

            l_players[i].score = player.i_score;
            l_players[i].level = GameController.Instance.gc_ghost.GetPlayer (l_players[i].ID).tileMap.BestLevel();
          }
        }

        l_players.Sort();

        int i_high_score = 0;

        for (int i = 0; i < l_players.Count; i++) {
          if (i == 0)
            i_high_score = l_players[i].score;

          l_players[i].rank = i + 1;

          d_scoreView[l_players[i].ID].SetScore (l_players[i].score);
          // trans_rank is indexed by sorted position here, so the leader goes to trans_rank[0].
          // Every player needs entries in d_scoreView and d_statusView, and trans_rank needs a
          // slot per player.
          d_scoreView[l_players[i].ID].SetRank (trans_rank[i], (i_high_score == l_players[i].score));
          d_statusView[l_players[i].ID].SetRank (i_high_score == l_players[i].score);
        }
      }
  #endregion

  #region destroy
    /// <summary>
    /// Rebuilds both map sets from the ghost IDs. The own player goes to index 0 of l_scoreView,
    /// l_statusView and trans_rank, and the k-th ghost ID goes to index k+1. d_scoreViews gets
    /// scoreViewSelf and pooled views as in AddViewEntry, while d_statusViews is not touched.
    /// </summary>
    void _OnSync_MP()
      {
        this.i_pool_scoreViews = 0;

        foreach (var _score in l_scoreViewsOthers)
          _score.gameObject.SetActive (false);

        scoreViewSelf.gameObject.SetActive (false);

        d_scoreViews.Clear();

        var _gc = GameController.Instance;

        // Keys are copied out first because removing from d_players while enumerating it would
        // throw InvalidOperationException.
        List <string> _l_remove = new List <string>();

        foreach (KeyValuePair <string, Player> pair in d_players) {
          _l_remove.Add (pair.Key);

          // Every current player must have views in d_scoreView and d_statusView here, or the
          // lookup throws KeyNotFoundException.
          d_scoreView[pair.Key].gameObject.SetActive (false);
          d_statusView[pair.Key].gameObject.SetActive (false);
        }

        for (int i = 0; i < _l_remove.Count; i++) {
          d_scoreView.Remove (_l_remove[i]);
          d_statusView.Remove (_l_remove[i]);
          d_players.Remove (_l_remove[i]);
          // RemoveAll runs the predicate immediately, so the lambda reads the current value of i.
          l_players.RemoveAll (__x => __x.ID == _l_remove[i]);
        }

        //display self always first
        Player _me;
        _me = new Player() {
          ID = _gc.gc_multiplayer.s_selfID,
          name = _gc.gc_multiplayer.selfPlayer.s_name,
          self = true,
        };
        d_players[_me.ID] = _me;
        l_players.Add (_me);

        l_scoreView[0].gameObject.SetActive (true);
        l_statusView[0].gameObject.SetActive (true);

        d_scoreView[_me.ID] = l_scoreView[0];
        d_statusView[_me.ID] = l_statusView[0];

        l_scoreView[0].Init (_me.ID, _me.name, trans_rank[0]);
        l_statusView[0].Init (_me.ID, _me.name);

        //Recheck score views
        if (!d_scoreViews.ContainsKey (_me.ID)) {
          d_scoreViews[_me.ID] = scoreViewSelf;
          d_scoreViews[_me.ID].gameObject.SetActive (true);
        }

        // Ghost slots start at 1: the first ID in l_IDs uses l_scoreView[1], l_statusView[1] and
        // trans_rank[1], so each of these lists needs one entry more than there are ghosts.
        for (int i = 0; i < _gc.gc_ghost.l_IDs.Count; i++) {
          string _id = _gc.gc_ghost.l_IDs[i];
          string s_name = _gc.gc_multiplayer.GetPlayerByID (_id).s_name;

          Player _other;
          _other = new Player() {
            ID = _id,
            name = s_name,
            self = false,
          };
          d_players[_id] = _other;
          l_players.Add (_other);

          l_scoreView[i + 1].gameObject.SetActive (true);
          l_statusView[i + 1].gameObject.SetActive (true);

          d_scoreView[_id] = l_scoreView[i + 1];
          d_statusView[_id] = l_statusView[i + 1];

          l_scoreView[i + 1].Init (_id, s_name, trans_rank[i + 1]);
          l_statusView[i + 1].Init (_id, s_name);

          //Recheck score views
          if (!d_scoreViews.ContainsKey (_other.ID) && i_pool_scoreViews < l_scoreViewsOthers.Count) {
            // Others get a pooled view only while the pool lasts, advancing the same next-index
            // counter that AddViewEntry uses.
            d_scoreViews[_other.ID] = l_scoreViewsOthers[i_pool_scoreViews];
            d_scoreViews[_other.ID].gameObject.SetActive (true);
            i_pool_scoreViews++;
          }
        }
      }
  #endregion
}
