using System;
using System.Collections.Generic;
using GC;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's hub (one in the game scene). It owns the parts (gc_*), keeps the game state, takes
/// the swipes from InputController.OnInput and raises the game events the views listen to.
/// </summary>
public class GameController : MonoBehaviour
{
	public static GameController Instance;

	#region events
	public static Action<GameState, GameState> OnStateChange;
	public static Action OnGameStart_New;
	public static Action<Progress> OnGameStart_LoadFromProgress;
	public static Action OnGameStart_Rejoin;
	public static Action OnGameStart_RestartSurv;
	public static Action<MoveEvent> OnMove;
	public static Action<RemoveEvent> OnRemove;
	public static Action<UpgradeEvent> OnUpgrade;
	public static Action<CreateEvent> OnCreate;
	public static Action<SwapEvent> OnSwap;
	public static Action<List<EventStack>> OnReverse;
	public static Action<ShuffleEvent> OnShuffle;
	public static Action<List<Vector2>, GC_Power.Type> OnOpenSelection;
	public static Action<MoveDirection> OnDidNotMove;
	public static Action<PassStateSmall> OnAddIndicator_Pass;
	public static Action OnGameOver;
	public static Action OnAchiOkClick;
	#endregion

	public GameMode m_mode = GameMode.Normal;
	public GameState m_state = GameState.Init;
	public bool b_played;
	public bool b_tutorial;
	/// <summary>
	/// The tutorial runs in a player's first game, which goes on as a normal game once the
	/// tutorial is over (PlayerData.b_showedTutorial); its score counts.
	/// </summary>
	public bool b_firstTutorial;
	/// <summary>
	/// The own board changed since the last save.
	/// </summary>
	public bool b_pendingSave;

	#region parts
	public GC_Time gc_time = new GC_Time();
	public GC_TileMap gc_tileMap = new GC_TileMap();
	public GC_Input gc_input = new GC_Input();
	public GC_Power gc_power = new GC_Power();
	public GC_Score gc_score = new GC_Score();
	public GC_Save gc_save = new GC_Save();
	public GC_Continue gc_continue = new GC_Continue();
	public GC_Survival gc_surv = new GC_Survival();
	public GC_Skill gc_skill = new GC_Skill();
	public GC_Multiplayer gc_multiplayer = new GC_Multiplayer();
	public GC_Ghost gc_ghost = new GC_Ghost();
	public GC_GhostWriter gc_ghostWriter = new GC_GhostWriter();
	public GC_Character gc_char = new GC_Character();
	public GC_AI gc_ai = new GC_AI();
	#endregion

	/// <summary>
	/// Board size of a single-player game.
	/// </summary>
	public int i_size = 4;

	List<_Abs> l_parts;

	public bool IsPlaying { get { return m_state == GameState.Playing; } }

	void Awake()
	{
		Instance = this;
		l_parts = new List<_Abs>() { gc_multiplayer, gc_ghost, gc_time, gc_tileMap, gc_input, gc_power, gc_score, gc_save, gc_continue, gc_surv, gc_skill, gc_ghostWriter, gc_char, gc_ai };
		for (int i = 0; i < l_parts.Count; i++) l_parts[i].m_gc = this;
	}

	void OnEnable()
	{
		// The SP and MP theme scenes each hold a GameController; the active one is the game.
		Instance = this;
		InputController.OnInput += _OnInput;
	}

	void OnDisable()
	{
		InputController.OnInput -= _OnInput;
	}

	void Update()
	{
		if (b_tutorial && b_firstTutorial && PlayerData.Instance.b_showedTutorial) b_tutorial = false;
		gc_time.Update();
		gc_tileMap.Update();
		gc_input.Update();
		gc_multiplayer.Update();
		gc_ghost.Update();
		gc_ai.Update();
		gc_char.Update();
		gc_ghostWriter.Update();
		if (m_mode == GameMode.Survival)
		{
			gc_surv.Update();
			gc_skill.Update();
		}
	}

	void OnApplicationPause(bool _paused)
	{
		if (_paused) SaveIfPending();
	}

	void OnApplicationQuit()
	{
		SaveIfPending();
	}

	void _OnInput(LogicalInput _input)
	{
		if (m_state != GameState.Playing || !AllowInput()) return;
		gc_input.Add(_input);
		gc_input.Update();
	}

	public bool AllowInput()
	{
		return gc_time.AllowInput() && !gc_power.b_openedSelection
			&& !(m_mode == GameMode.Survival && gc_multiplayer.selfPlayer != null && gc_multiplayer.selfPlayer.b_finished);
	}

	public void SetState(GameState _to)
	{
		GameState _from = m_state;
		m_state = _to;
		if (OnStateChange != null) OnStateChange(_from, _to);
	}

	#region single player
	/// <summary>
	/// After the scene is loaded: reads the saved game and shows the title.
	/// </summary>
	public void Begin()
	{
		gc_save.Load();
		SetState(GameState.Start);
	}

	/// <summary>
	/// Starts a single-player game: the saved one when there is one (not for the tutorial), else a
	/// new board with two buildings.
	/// </summary>
	public void Play(bool _tutorial)
	{
		m_mode = GameMode.Normal;
		b_tutorial = _tutorial;
		b_firstTutorial = _tutorial && !PlayerData.Instance.b_showedTutorial;
		b_played = true;
		InitParts();
		if (!_tutorial && gc_save.b_hasSave)
		{
			Progress _p = gc_save.progress;
			gc_tileMap.SetBoard(JsonConvert.DeserializeObject<TileMap>(JsonConvert.SerializeObject(_p.map)), _p.i_id);
			gc_score.Set(_p.i_score);
			gc_continue.b_used = _p.b_continueUsed;
			gc_power.i_used_rewind_free = _p.i_used_rewind_free;
			gc_power.i_used_remove_free = _p.i_used_remove_free;
			gc_power.i_used_remove2_free = _p.i_used_remove2_free;
			gc_power.i_used_upgrade_free = _p.i_used_upgrade_free;
			b_pendingSave = false;
			if (OnGameStart_LoadFromProgress != null) OnGameStart_LoadFromProgress(_p);
		}
		else
		{
			NewBoard(i_size, i_size);
			if (OnGameStart_New != null) OnGameStart_New();
			SpawnStart();
		}
		SetState(GameState.Playing);
		CheckGameOver();
	}

	/// <summary>
	/// Drops the game in progress (and its save); with _b_toStart the title is shown.
	/// </summary>
	public void Reset(bool _b_toStart)
	{
		gc_save.ResetProgress();
		b_pendingSave = false;
		b_tutorial = false;
		if (_b_toStart) SetState(GameState.Start);
	}

	/// <summary>
	/// After a theme change: back to the title, the saved game is kept.
	/// </summary>
	public void FullReset()
	{
		b_tutorial = false;
		SetState(GameState.Start);
	}

	/// <summary>
	/// Ends the game: game over screen, the save is dropped.
	/// </summary>
	public void Finish()
	{
		SetState(GameState.GameOver);
		if (OnGameOver != null) OnGameOver();
		gc_save.ResetProgress();
		b_pendingSave = false;
		PlayerData.Instance.i_completedGames++;
		PlayerData.Instance.i_completedGamesThisVersion++;
		PlayerData.Instance.b_playedOnce = true;
		PlayerData.SaveAndWrite();
	}

	/// <summary>
	/// "Use an item before game over": back to playing so an item can be used.
	/// </summary>
	public void ResumeFromGameOver()
	{
		SetState(GameState.Playing);
	}

	/// <summary>
	/// The continue was taken (its item follows): back to playing.
	/// </summary>
	public void UsedContinue()
	{
		gc_continue.b_used = true;
		if (m_state == GameState.AskForContinue) SetState(GameState.Playing);
	}

	/// <summary>
	/// Leaves the game being played (the saved game stays as last saved): to the title, or with
	/// false (multiplayer disconnect) just out of play.
	/// </summary>
	public void Quit(bool _b_toStart)
	{
		gc_power.b_openedSelection = false;
		b_tutorial = false;
		SetState(_b_toStart ? GameState.Start : GameState.Init);
	}

	public void QuitTutorial()
	{
		b_tutorial = false;
		SetState(GameState.Start);
	}

	public void SaveAndQuitSolo()
	{
		ForceSave();
		Quit(true);
	}

	public void SaveIfPending()
	{
		if (b_pendingSave) ForceSave();
	}

	/// <summary>
	/// Writes the single-player game in progress (not the tutorial, not multiplayer).
	/// </summary>
	public void ForceSave()
	{
		if (m_mode != GameMode.Normal || b_tutorial || (m_state != GameState.Playing && m_state != GameState.AskForContinue)) return;
		PlayerData.Save(); // the gems and high score of the merges so far go with the board
		gc_save.Save(new Progress()
		{
			i_score = gc_score.score,
			i_id = gc_tileMap.i_id,
			map = gc_tileMap.self_tileMap,
			b_continueUsed = gc_continue.b_used,
			i_used_rewind_free = gc_power.i_used_rewind_free,
			i_used_remove_free = gc_power.i_used_remove_free,
			i_used_remove2_free = gc_power.i_used_remove2_free,
			i_used_upgrade_free = gc_power.i_used_upgrade_free,
		});
		b_pendingSave = false;
	}

	public void Shuffle()
	{
		gc_power.Shuffle();
	}

	/// <summary>
	/// Headstart: the building at (x, y) becomes _level.
	/// </summary>
	public void Upgrade(int _x, int _y, int _level)
	{
		UpgradeEvent _ev = new UpgradeEvent();
		gc_tileMap.UpgradeTile(gc_tileMap.self_tileMap, gc_tileMap.d_self_tileInstances, _x, _y, _ev.l_upgrades, _level, UpgradeType.Normal);
		MergedBuilding(_level, false);
		if (OnUpgrade != null) OnUpgrade(_ev);
		Changed();
	}
	#endregion

	#region survival
	/// <summary>
	/// Starts a survival match on the own board (_size x _size); the seats in gc_multiplayer are
	/// set by the multiplayer flow before.
	/// </summary>
	public void PlaySurvival(int _size)
	{
		m_mode = GameMode.Survival;
		b_tutorial = false;
		b_played = true;
		InitParts();
		NewBoard(_size, _size);
		if (OnGameStart_New != null) OnGameStart_New();
		SpawnStart();
		SetState(GameState.Playing);
	}

	/// <summary>
	/// Back into a running match: the seats, the boards (own one synced into
	/// gc_tileMap.self_tileMap) and the clock were set by the multiplayer flow, so only the other
	/// parts start afresh.
	/// </summary>
	public void RejoinSurvival()
	{
		m_mode = GameMode.Survival;
		List<_Abs> _keep = new List<_Abs>() { gc_save, gc_time, gc_multiplayer, gc_ghost };
		for (int i = 0; i < l_parts.Count; i++)
		{
			if (!_keep.Contains(l_parts[i])) l_parts[i].Init();
		}
		gc_skill.Reset();
		if (OnGameStart_Rejoin != null) OnGameStart_Rejoin();
		SetState(GameState.Playing);
	}

	public void RestartSurvival(int _size)
	{
		m_mode = GameMode.Survival;
		InitParts();
		NewBoard(_size, _size);
		if (OnGameStart_RestartSurv != null) OnGameStart_RestartSurv();
		SpawnStart();
		SetState(GameState.Playing);
	}
	#endregion

	#region helpers
	/// <summary>
	/// Init of the parts at a game start (the save is kept; gc_multiplayer first, as gc_ghost and
	/// gc_ai read its seats).
	/// </summary>
	void InitParts()
	{
		for (int i = 0; i < l_parts.Count; i++)
		{
			if (l_parts[i] != gc_save) l_parts[i].Init();
		}
		gc_skill.Reset();
		b_pendingSave = false;
	}

	void NewBoard(int _size_x, int _size_y)
	{
		gc_tileMap.NewBoard(_size_x, _size_y);
		gc_score.Set(0);
	}

	void SpawnStart()
	{
		CreateEvent _ev = new CreateEvent();
		gc_tileMap.Spawn(gc_tileMap.self_tileMap, gc_tileMap.d_self_tileInstances, _ev.l_creates);
		gc_tileMap.Spawn(gc_tileMap.self_tileMap, gc_tileMap.d_self_tileInstances, _ev.l_creates);
		if (OnCreate != null) OnCreate(_ev);
		Changed();
	}

	/// <summary>
	/// The own board changed: save pending, and in single player ask for the continue when no
	/// swipe can move anything.
	/// </summary>
	public void Changed()
	{
		b_pendingSave = true;
		CheckGameOver();
	}

	void CheckGameOver()
	{
		if (m_mode == GameMode.Normal && m_state == GameState.Playing && !GC_TileMap.CanMove(gc_tileMap.self_tileMap))
		{
			SetState(GameState.AskForContinue);
		}
	}

	/// <summary>
	/// A building of _level was made on the own board: its score and, in single player, its gems
	/// and the profile's highest level. Returns true for a new highest level.
	/// </summary>
	public bool MergedBuilding(int _level, bool _score = true)
	{
		if (_score) gc_score.AddMerge(_level);
		if (m_mode != GameMode.Normal || b_tutorial) return false;
		if (_score)
		{
			int _coins = GameSettings.Instance.GetCoins(_level);
			PlayerData.Instance.i_coins += PlayerDataController.Instance.IsDoubleCoin() ? 2 * _coins : _coins;
		}
		string _theme = ThemeController.Instance.s_theme;
		if (_level <= PlayerData.Instance.GetCurrentHighestLevel(_theme)) return false;
		PlayerData.Instance.SetCurrentHighestLevel(_level, _theme);
		return true;
	}
	#endregion
}
