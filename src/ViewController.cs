/*
 * Keeps the board views in step with the game: the local player's TileViewController, plus a fixed
 * set of ghost slots for other players. Each game-start event rebuilds the local board and marks a
 * start animation as pending. That animation runs when the Game or Game_mp view begins to show,
 * and Game_mp also assigns ghost slots to the current players through d_tileView_ghost.
 * Multiplayer and skill events then go to the board of the player they name: finishing plays game
 * over, the catwoman skill fills a hole view, and the peter skill swaps boards. Update feeds
 * survival hole charge to each board.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class ViewController : MonoBehaviour {

	public static ViewController Instance { get; private set; }

	public TileViewController tileView_self;
	public List<TileViewController_Ghost> l_tileView_ghost;

	[Space(20f)]
	public Transform trans_tileView_current;
	public Transform trans_tileView_normal;
	public Transform trans_tileView_mp;

	[Space(20f)]
	public Transform trans_shadow_current;
	public Transform trans_shadow_normal;
	public Transform trans_shadow_mp;

	[Space(20f)]
	public Color color_shadow_sp;

	/// <summary>
	/// Maps a player's uID to the ghost slot assigned to it. It is emptied whenever ghosts are
	/// cleared and only filled for players other than self.
	/// </summary>
	public Dictionary<string, TileViewController_Ghost> d_tileView_ghost = new Dictionary<string, TileViewController_Ghost>();

	/// <summary>
	/// Set by every game start and by Awake, and cleared once a start animation has played. Each
	/// game start therefore animates the board once, on the next Game or Game_mp show.
	/// </summary>
	private bool b_pendingStartAnimation = false;

	public GameController m_gc { get { return GameController.Instance; } }

	public void addListeners()
	{
		GameController.OnGameStart_New += _GameStart_New;
		GameController.OnGameStart_LoadFromProgress += _GameStart_Progress;
		GameController.OnGameStart_Rejoin += _GameStart_Rejoin;
        GameController.OnGameStart_RestartSurv += _GameStart_RestartSurv;
		GameController.OnStateChange += UpdateState;

		GC.GC_Multiplayer.OnFinish += _onFinish;

		GC.GC_Skill.OnUseSkill += _onUseSkill;
		GC.GC_Skill.OnReceiveSkill += _onReceiveSkill;

		GenericMenuViewControllerEnum<UIView, UIBtn>.OnBeginShowView += _onBeginShowView;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedHideView += _onFinishedHideView;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView += _onUpdatedView;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedShowView += _onFinishedShowView;
	}

	public void removeListeners()
	{
		GameController.OnGameStart_New -= _GameStart_New;
		GameController.OnGameStart_Rejoin -= _GameStart_Rejoin;
		GameController.OnGameStart_LoadFromProgress -= _GameStart_Progress;
        GameController.OnGameStart_RestartSurv -= _GameStart_RestartSurv;
		GameController.OnStateChange -= UpdateState;

		GC.GC_Multiplayer.OnFinish -= _onFinish;

		GC.GC_Skill.OnUseSkill -= _onUseSkill;
		GC.GC_Skill.OnReceiveSkill -= _onReceiveSkill;


		GenericMenuViewControllerEnum<UIView, UIBtn>.OnBeginShowView -= _onBeginShowView;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedHideView -= _onFinishedHideView;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView -= _onUpdatedView;
		GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedShowView -= _onFinishedShowView;
	}
		
	/// <summary>
	/// Builds a fresh board, in survival layout when the mode is Survival. The hole view shows only
	/// for a catwoman self player and the rocket view only for gagarin, both only in Survival. In
	/// those SetActive conditions the mode test comes first, so selfPlayer is read there only in
	/// Survival.
	/// </summary>
	void _GameStart_New()
	{
		b_pendingStartAnimation = true;
		ResetAll();

		tileView_self.Init(GameController.Instance.m_mode == GameMode.Survival);

        if (tileView_self.holeView != null)
        {
			tileView_self.holeView.gameObject.SetActive(GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.catwoman);
			tileView_self.holeView.SetFullFor(0f);
        }

        if (tileView_self.rocketView != null && m_gc.gc_multiplayer.selfPlayer != null)
        {
			tileView_self.rocketView.gameObject.SetActive(GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.gagarin);
			tileView_self.rocketView.spr_rocket.sprite = ResourceController.Instance.GetRocketSprite(m_gc.gc_multiplayer.selfPlayer.i_index);
        }
	}

	/// <summary>
	/// Rebuilds the board from the tiles already held in self_tileMap.ll_tiles instead of starting
	/// empty.
	/// </summary>
	void _GameStart_Rejoin()
	{
		b_pendingStartAnimation = true;
		ResetAll();

		tileView_self.InitFromPlayer(GameController.Instance.gc_tileMap.self_tileMap.ll_tiles);

		tileView_self.holeView.gameObject.SetActive(GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.catwoman);
		tileView_self.holeView.SetFullFor(0f);

        if (tileView_self.rocketView != null)
        {
            if (GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.gagarin)
            {
				tileView_self.rocketView.gameObject.SetActive(true);
				tileView_self.rocketView.spr_rocket.sprite = ResourceController.Instance.GetRocketSprite(GameController.Instance.gc_multiplayer.selfPlayer.i_index);
            }
            else
            {
				tileView_self.rocketView.gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// Restores the board from a saved Progress; the hole and rocket toggles follow the same rules
	/// as for a new game.
	/// </summary>
	void _GameStart_Progress(Progress _progress)
	{
		b_pendingStartAnimation = true;
		ResetAll();

		tileView_self.InitFromProgress(_progress);
        if (tileView_self.holeView != null)
        {
			tileView_self.holeView.gameObject.SetActive(GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.catwoman);
			tileView_self.holeView.SetFullFor(0f);
        }

        if (tileView_self.rocketView != null)
        {
            if (GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.gagarin)
            {
				tileView_self.rocketView.gameObject.SetActive(true);
				tileView_self.rocketView.spr_rocket.sprite = ResourceController.Instance.GetRocketSprite(GameController.Instance.gc_multiplayer.selfPlayer.i_index);
            }
            else
            {
				tileView_self.rocketView.gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// Always builds a survival board, whatever the mode, and rewinds both the "Start" and
	/// "Start_MP" animations before the pending one plays.
	/// </summary>
	void _GameStart_RestartSurv()
	{
		b_pendingStartAnimation = true;
		ResetAll();

		tileView_self.Init(true);

		tileView_self.holeView.gameObject.SetActive(GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.catwoman);
		tileView_self.holeView.SetFullFor(0f);

		tileView_self.anim.Reset("Start");
		tileView_self.anim.Reset("Start_MP");

		tileView_self.rocketView.gameObject.SetActive (GameController.Instance.m_mode == GameMode.Survival && GameController.Instance.gc_multiplayer.selfPlayer.s_cID == Chars.gagarin);
		tileView_self.rocketView.spr_rocket.sprite = ResourceController.Instance.GetRocketSprite(m_gc.gc_multiplayer.selfPlayer.i_index);
	}

	void UpdateState(GameState _from, GameState _to)
	{
		// Entering Start hides the local board and drops all ghost assignments; GameOver only
		// hides the local shadow.
		if (_to == GameState.Start)
		{
			ResetAll();
		}

		if (_to == GameState.GameOver)
		{
			tileView_self.go_shadow.SetActive(false);
		}
	}

	void _onFinish(string _ID)
	{
		// A first-place finisher gets no game-over animation. An ID with no known player skips
		// this check and still reaches the branches below.
		if (m_gc.gc_multiplayer.HasPlayerByID(_ID) && GameController.Instance.gc_multiplayer.GetPlayerByID(_ID).i_place == 1)
		{
			return;
		}

		if (m_gc.gc_multiplayer.IsSelf(_ID))
		{
			tileView_self.PlayGameOver();
		}
		else if (d_tileView_ghost.ContainsKey(_ID))
		{
			// Another player's game over also plays a sound, but only when that player holds a
			// ghost slot.
			AudioSet.playSFX("otherplayer_gameover");
			d_tileView_ghost[_ID].PlayGameOver();
		}
	}

	void _onUseSkill(string _uID, string _cID, int _i, List<int> _l)
	{
		// The catwoman skill fills the user's hole view for f_surv_pass_duration, on the local
		// board or on that player's ghost if there is one.
		if (_cID == Skill.catwoman)
		{
			if (_uID == m_gc.gc_multiplayer.s_selfID)
			{
				tileView_self.holeView.SetFullFor(DebugSettings.Instance.f_surv_pass_duration);
			}
			else if (d_tileView_ghost.ContainsKey(_uID))
			{
				d_tileView_ghost[_uID].holeView.SetFullFor(DebugSettings.Instance.f_surv_pass_duration);
			}
		}
	}

	void _onReceiveSkill(string _uID, string _cID, int _i, List<int> _l)
	{
		if (_cID == Skill.peter)
		{
			// Swap runs 0.3 s after the peter skill arrives, through a DOTween sequence used only
			// as a timer.
			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(0.3f);
			seq.AppendCallback(delegate {
				Swap(_uID);
			});
		}
	}
		
	void _onBeginShowView(UIView _view)
	{
		if (_view == UIView.Game)
		{
			// In the Game view, the board and shadow anchors move to their normal positions and
			// the shadow takes the fixed color_shadow_sp tint.
			trans_tileView_current.position = trans_tileView_normal.position;
			trans_shadow_current.position = trans_shadow_normal.position;

			tileView_self.UpdateShadowColor(color_shadow_sp);

                tileView_self.Active();

			if (b_pendingStartAnimation)
			{
				tileView_self.PlayStartAnimation(false);
				b_pendingStartAnimation = false;
			}
		}
		else if (_view == UIView.Game_mp)
		{
			trans_tileView_current.position = trans_tileView_mp.position;
			trans_shadow_current.position = trans_shadow_mp.position;

			tileView_self.UpdateShadowColor(GameUtils.PlayerIndexToColor(GameController.Instance.gc_multiplayer.selfPlayer.i_index));

			// A self player who has already finished below first place is shown in game over at
			// once. For example, this happens if the view shows again after self finished third.
			if (GameController.Instance.gc_multiplayer.selfPlayer.b_finished && GameController.Instance.gc_multiplayer.selfPlayer.i_place > 1)
			{
				tileView_self.PlayGameOver();
			}

			// Ghost slots are reassigned from scratch on each show, one for every player except
			// self, matching the player list at that moment.
			ClearGhostEntries();
			for (int i = 0; i < GameController.Instance.gc_multiplayer.l_players.Count; i++)
			{
				var ID = GameController.Instance.gc_multiplayer.l_players[i].s_uID;
				if (GameController.Instance.gc_multiplayer.IsSelf(ID))
				{
					continue;
				}
				if (!d_tileView_ghost.ContainsKey(ID))
				{
					AddGhostEntry(ID);
				}
			}


            tileView_self.Active();


			if (b_pendingStartAnimation)
			{
				tileView_self.PlayStartAnimation(true);
				b_pendingStartAnimation = false;
			}
		}
	}

	void _onUpdatedView(UIView _view)
	{
		
	}

	void _onFinishedShowView(UIView _view)
	{
		// Entering the lobby prepares pools on every ghost slot, whether or not a player is
		// assigned to it.
		if (_view == UIView.MP_Lobby)
		{
			for (int i = 0; i < l_tileView_ghost.Count; i++)
			{
				l_tileView_ghost [i].PreparePools ();
			}
		}
	}

	void _onFinishedHideView(UIView _view)
	{
		
	}

	void Awake()
	{
		// Starts with every ghost slot hidden, no board shown, and a start animation pending for
		// the first game.
		for (int i = 0; i < l_tileView_ghost.Count; i++)
		{
			l_tileView_ghost [i].d_hide ();
			l_tileView_ghost [i].go_shadow.SetActive (false);
		}
		ResetAll ();

		b_pendingStartAnimation = true;
	}

	// Use this for initialization
	void Start () {
		
	}

	void OnEnable()
	{
		addListeners();
		Instance = this;
	}

	void OnDisable()
	{
		removeListeners();
	}

	/// <summary>
	/// Hides the local board and shadow and releases all ghost slots; Awake, every game start and
	/// the Start state call it.
	/// </summary>
	void ResetAll()
	{ 
		tileView_self.go_parent.SetActive(false);
		tileView_self.go_shadow.SetActive(false);
		ClearGhostEntries();
	}

	void AddGhostEntry(string _ID)
	{
		if (!m_gc.gc_multiplayer.HasPlayerByID(_ID))
		{
			return;
		}

		var player = m_gc.gc_multiplayer.GetPlayerByID(_ID);
		var selfPlayerIndex = m_gc.gc_multiplayer.selfPlayer.i_index;
		var playerIndex = player.i_index;

		// The slot is chosen at index GetRelativeIndex(self, player) minus one, so a relative
		// index of 1 uses l_tileView_ghost[0]. A result outside the list throws.
		d_tileView_ghost[_ID] = l_tileView_ghost[GameUtils.GetRelativeIndex(selfPlayerIndex, playerIndex) - 1];

		d_tileView_ghost[_ID].PreparePools();
		d_tileView_ghost[_ID].Init();

		d_tileView_ghost[_ID].go_parent.SetActive(true);
		d_tileView_ghost[_ID].go_shadow.SetActive(true);

		d_tileView_ghost[_ID].s_playerID = _ID;

		d_tileView_ghost[_ID].PlayStartAnimation();
		d_tileView_ghost[_ID].InitFromPlayer();
		d_tileView_ghost[_ID].UpdateShadowColor(GameUtils.PlayerIndexToColor(player.i_index));


		Ixnonia.Utils.SetActive(d_tileView_ghost[_ID].holeView.gameObject, player.s_cID == Chars.catwoman);
		d_tileView_ghost[_ID].holeView.SetFullFor(0f);

        Ixnonia.Utils.SetActive(d_tileView_ghost[_ID].rocketView.gameObject, player.s_cID == Chars.gagarin);
		d_tileView_ghost[_ID].rocketView.spr_rocket.sprite = ResourceController.Instance.GetRocketSprite(player.i_index);

		// Slots are reused between players, so the game-over look is set explicitly either way: on
		// for a finisher below first place, reset otherwise.
		if (player.b_finished && player.i_place > 1)
		{
			d_tileView_ghost[_ID].PlayGameOver();
		}
		else
		{
			d_tileView_ghost[_ID].ResetGameOver();
		}
	}

	/// <summary>
	/// Leaves each slot hidden with an empty s_playerID, and d_tileView_ghost empty, until
	/// AddGhostEntry assigns a slot again.
	/// </summary>
	void ClearGhostEntries()
	{
		d_tileView_ghost.Clear();
		for (int i = 0; i < l_tileView_ghost.Count; i++)
		{
			l_tileView_ghost[i].go_parent.SetActive(false);
			l_tileView_ghost[i].go_shadow.SetActive(false);
			l_tileView_ghost[i].s_playerID = string.Empty;
			
		}
	}

	// Update is called once per frame
	public void Update () {

		// update catwoman cooldown bar
		if (m_gc.m_state == GameState.Playing && m_gc.m_mode == GameMode.Survival)
		{
			// Each catwoman player's i_catwoman_charge is measured against the maximum
			// GetCWMHoleCharge returns for their i_cLvl. The result goes to the local board or to
			// that player's ghost; players without a slot are skipped.
			for (int i = 0; i < m_gc.gc_multiplayer.l_players.Count; i++)
			{
				var player = m_gc.gc_multiplayer.l_players[i];

				// catwoman
				if (player.s_cID == Chars.catwoman)
				{
					var cl = player.i_cLvl;
					var max = m_gc.gc_char.GetCWMHoleCharge(cl);

                    if (player.s_uID == GameController.Instance.gc_multiplayer.s_selfID)
                    {
						tileView_self.holeView.SetCharge(player.i_catwoman_charge, max);
                    }
                    else if (d_tileView_ghost.ContainsKey(player.s_uID))
                    {
						d_tileView_ghost[player.s_uID].holeView.SetCharge(player.i_catwoman_charge, max);
                    }
				}
			}
		}
	}
		
	[ContextMenu("Debug")]
	void d_debug()
	{
		// A test helper: after 3 s, d_swap exchanges the local board with the ghost of the player
		// at index 2, using the same factors as Swap.
		Sequence seq = DOTween.Sequence ();

		seq.AppendInterval (3f);

		seq.AppendCallback (d_swap);
	}

	void d_swap()
	{
		string id = GameController.Instance.gc_multiplayer.GetPlayerByIndex (2).s_uID;
		tileView_self.PlaySwap (GameController.Instance.gc_tileMap.self_tileMap.ll_tiles, d_tileView_ghost[id].go_parent.transform, 0.38f);
		d_tileView_ghost [id].PlaySwap (GameController.Instance.gc_tileMap.TileMapOf(id).ll_tiles, tileView_self.go_parent.transform, 2.631579f);
	}

	string _last_swap_uID;
	/// <summary>
	/// Exchanges the boards of the skill user and the player that GetNextPlayer returns after them.
	/// When self is one of the two, the other player's ghost gets the local board's transform and
	/// 2.631579, and the local board gets that ghost's transform and 0.38; these two factors
	/// multiply to about 1. Between two ghosts, both get 1. Every non-self player involved must
	/// hold a ghost slot, since d_tileView_ghost is indexed directly.
	/// </summary>
	void Swap(string _uID)
	{
		if (m_gc.gc_multiplayer.selfPlayer == null)
		{
			return;
		}

		// Kept so the LastSwap context menu can replay the most recent swap.
		_last_swap_uID = _uID;

		var playerChange = m_gc.gc_multiplayer.GetPlayerByID(_uID);
		var nextPlayerChange = m_gc.gc_surv.GetNextPlayer(playerChange);

		if (playerChange == m_gc.gc_multiplayer.selfPlayer)
		{
			d_tileView_ghost[nextPlayerChange.s_uID].PlaySwap(GameController.Instance.gc_tileMap.TileMapOf(nextPlayerChange.s_uID).ll_tiles, tileView_self.go_parent.transform, 2.631579f);
			tileView_self.PlaySwap(GameController.Instance.gc_tileMap.self_tileMap.ll_tiles, d_tileView_ghost[nextPlayerChange.s_uID].go_parent.transform, 0.38f);
		}
		else if (nextPlayerChange == m_gc.gc_multiplayer.selfPlayer)
		{
			d_tileView_ghost[playerChange.s_uID].PlaySwap(GameController.Instance.gc_tileMap.TileMapOf(playerChange.s_uID).ll_tiles, tileView_self.go_parent.transform, 2.631579f);
			tileView_self.PlaySwap(GameController.Instance.gc_tileMap.self_tileMap.ll_tiles, d_tileView_ghost[playerChange.s_uID].go_parent.transform, 0.38f);
		}
		else
		{
			d_tileView_ghost[playerChange.s_uID].PlaySwap(GameController.Instance.gc_tileMap.TileMapOf(playerChange.s_uID).ll_tiles, d_tileView_ghost[nextPlayerChange.s_uID].go_parent.transform, 1f);
			d_tileView_ghost [nextPlayerChange.s_uID].PlaySwap (GameController.Instance.gc_tileMap.TileMapOf(nextPlayerChange.s_uID).ll_tiles, d_tileView_ghost[playerChange.s_uID].go_parent.transform, 1f);
		}

		AudioSet.playSFX ("mp_changemap");

	}

	[ContextMenu ("LastSwap")]
	void LastSwap()
	{
		Swap (_last_swap_uID);
	}
}
