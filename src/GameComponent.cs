/*
 * The in-game HUD that sits over the tile board. Init runs before the view shows and picks single-
 * or multiplayer mode; it binds the buttons to UIController or UIController_MP actions and seeds
 * the coin, score and high-score labels. Update and LateUpdate then branch on that mode each
 * frame. Board powers follow one shared flow: gc_power is asked to start the power, and a confirm
 * handler is subscribed to InputController.OnCellSelected. The handler reopens the confirm panel
 * on each tapped cell, and its yes/no callbacks unsubscribe it, finish or cancel the selection and
 * restore the power bar. LateUpdate maps the back, enter, number, plus and Tab keys onto these
 * same callbacks.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;
using GC;
using Ixnonia;

// implements the main game UI
public class GameComponent : GenericMenuViewComponent {
	// obj ref
	// -BR
	public TileViewController view;

	/// <summary>
	/// Set by Init; when true, the single-player groups below are hidden, and the cost, score, coin
	/// and keyboard updates in Update and LateUpdate are skipped.
	/// </summary>
	[Space(20)] public bool b_mp = false;
	[Space(20)] public GameObject go_sp_TL;
	public GameObject go_sp_BL;
	public GameObject go_sp_B;
	
	// -RC
	[Space(20)] public GenericMenuViewBtn btn_ufo;
	public UILabel lbl_score;
	/// <summary>
	/// i_score, i_hscore and i_coins hold the last value pushed to each label; the update loops
	/// compare them with the live source and start a tween only when they differ.
	/// </summary>
	public int i_score = 0;
	public TweenLabel twn_score;
	public UILabel lbl_hscore;
	public int i_hscore = 0;
	public TweenLabel twn_hscore;
	public UILabel lbl_coins;
	public GenericMenuViewBtn btn_coins;
	public TweenLabel twn_coins;
	public int i_coins = 0;

	[Space(20)] public GameObject go_double_coin;
	public UILabel lbl_double_coin;
	public GameObject ps_double_coin_start;
	public GameObject ps_double_coin_end;

	[Space(20)] public UIButtonColors btn_showLevel;
	public UISprite spr_showLevelState;
	/// <summary>
	/// Flipped by the show-level button; the local updateLevelState in Init picks the switch sprite
	/// from it.
	/// </summary>
	bool isShowLevel = false;
	
	public Transform trans_showLevel_sp; // for single player
	public Transform trans_showLevel_mp; // for multi player

	// -TC
	[Space(20)] public GameObject go_tutorial;
	public UILabel lbl_tutorial;
	public GameObject go_tut1;
	public GameObject go_tut2;
	
	// -BL
	[Space(20)] public Color col_avail;
	public Color col_unavail;

	// -RR
	public GameObject go_power;
	public DebugTestUIPowerBtn btn_rewind;
	public DebugTestUIPowerBtn btn_remove;
	public DebugTestUIPowerBtn btn_remove2;
	public DebugTestUIPowerBtn btn_upgrade;

	public GameObject btn_BuyBuild;
	public GameObject tip_BuyBuild;

	/// <summary>
	/// Set true by OpenConfirm and false by CloseConfirm and Init.
	/// </summary>
	[Space(20)] public bool b_confirm = false;
	public GameObject go_confirm;
	public GenericMenuViewBtn btn_confirm;
	public GenericMenuViewBtn btn_confirm_cancel;
	[Space(20)] public GameObject go_desc_remove;
	public GameObject go_desc_select;
	public UISprite spr_desc_select;
	public UILabel lbl_desc_select;
	/// <summary>
	/// currentType and currentFree are set when a power starts. The confirm callbacks read
	/// currentFree when they run, not when they are bound, so starting another power first changes
	/// the flag they pass.
	/// </summary>
	[Space(20)] public GC_Power.Type currentType = GC_Power.Type.Remove;
	public bool currentFree = false;

	[Space(20)]
	public float f_nonGemAutoUpdateInterval;

	[Space(20)] public UITweenerAnimation anim_new_building;
	public GenericMenuViewBtn btn_new_building;
	public UI2DSprite spr_new_building;
	/// <summary>
	/// Highest level for the current theme; passed to Game_New_Building when the new-building
	/// button is pressed.
	/// </summary>
	int i_new_building;

	// status
	[Space(50)] public bool b_showTutorial = false; // show tutorial or not
	/// <summary>
	/// i_tutorialStep is zero-based and selects the localization key "tutorial" + (step + 1); with
	/// i_tutorialStepTotal at 3 the steps run 0 to 2.
	/// </summary>
	public bool b_backAfterTutorial; // back to level select or puzzle intro after tutorial
	public int i_tutorialStep = 0; // progress of tutorial	
	public int i_tutorialStepTotal = 3;

	// internal
	bool b_swapping = false;

	public void UpdateDCoin(){
		Ixnonia.Utils.PlayPS(ps_double_coin_start);
	}

	/// <summary>
	/// CloseConfirm also reshows the power bar, hides the description panel and refreshes the power
	/// labels.
	/// </summary>
	public void ResetState(){
		view.CloseSelection();
		CloseConfirm();
	}
	
	// tutorial
	public void Init(bool _showTutorial, bool _backAfterTutorial, bool _mp){
		// Tutorial progress restarts at step 0 on every Init, and ResetState runs before any
		// bindings so no confirm panel or board selection carries over from a previous game.
		b_showTutorial = _showTutorial;
		b_backAfterTutorial = _backAfterTutorial;
		i_tutorialStep = 0;

		b_mp = _mp;

		ResetState();

		// Both show-level callbacks below capture this, so each toggle refreshes the switch
		// sprite; it is also called once now to match the current isShowLevel.
		Action updateLevelState = () => {
			if (spr_showLevelState) {
				spr_showLevelState.spriteName = isShowLevel ? "ui_switch_buildingLv_on" : "ui_switch_buildingLv_off";
			}
		};
		updateLevelState();

		if (btn_BuyBuild) {
			// The buy-building button appears only once the highest level for the theme is 5 or
			// more, the same threshold _OnNewHighestLevel applies.
			btn_BuyBuild.SetActive (PlayerDataController.Instance.data.GetCurrentHighestLevel(ThemeController.Instance.s_theme) >= 5);
		}

		if (!b_mp) {
			// clean up states
			b_confirm = false;
			go_confirm.SetActive(false);
			go_desc_select.SetActive(false);
			
			// callback
			btn_ufo.SetCallback(UIController.Instance.Game_UFO);
			
			btn_rewind.btn.SetCallback(UIController.Instance.Game_Rewind);
			btn_remove.btn.SetCallback(UIController.Instance.Game_Remove);
			btn_remove2.btn.SetCallback(UIController.Instance.Game_Remove2);
			btn_upgrade.btn.SetCallback(UIController.Instance.Game_Upgrade);

			if (btn_BuyBuild) {
				// Assigning onClick replaces any handler from a previous Init, so repeated Init
				// calls do not stack clicks.
				UIEventListener.Get(btn_BuyBuild).onClick = (go) => {
					AudioSet.playGenericSFX();

					// The analytics event differs depending on whether the guide tip is currently
					// on screen.
					if (tip_BuyBuild && tip_BuyBuild.activeSelf) {
						AnalyticsController.LogEvent("Shop_icon_click");
					} else {
						AnalyticsController.LogEvent("Shop_icon");
					}

					UIController.Instance.Game_BuyBuild();
				};
			}

			UIController.Instance.comp_top.btn_home.SetCallback(UIController.Instance.Game_Home);

			btn_showLevel.SetCallback(() => {
				isShowLevel = !isShowLevel;
				view.ShowLevel(isShowLevel);
				updateLevelState();
				AudioSet.playGenericSFX();
			});
			btn_showLevel.transform.position = trans_showLevel_sp.position;
			
			btn_coins.SetCallback(() => {
				UIController.Instance.AddViewOnTop(UIView.IAP, false, false);
			});
			
			// tutorial
			go_tutorial.SetActive(false);
			
			// power
			btn_rewind.Active(true);
			btn_remove.Active(true);
			btn_remove2.Active(true);
			btn_upgrade.Active(true);

			UpdatePower();
			
			// Each label and its cached value are set together and the tween disabled, so the
			// label shows the exact value and Update sees no difference to animate.
			lbl_coins.text = PlayerData.Instance.i_coins.ToString();
			i_coins = PlayerData.Instance.i_coins;
			twn_coins.enabled = false;
			
			// score
			lbl_hscore.text = PlayerData.Instance.I_hScore.ToString();
			i_hscore = PlayerData.Instance.I_hScore;
			
			lbl_score.text = GameController.Instance.gc_score.score.ToString();
			i_score = GameController.Instance.gc_score.score;
			twn_score.enabled = false;

			go_sp_B.SetActive(true);
			go_sp_BL.SetActive(true);
			go_sp_TL.SetActive(true);
		} else {
			// clean up states
			b_confirm = false;
			go_confirm.SetActive(false);
			go_desc_select.SetActive(false);

			// In multiplayer the home button forfeits instead of going home.
			UIController.Instance.comp_top.btn_home.SetCallback(UIController_MP.Instance.Surv_Forfeit);

			btn_showLevel.SetCallback(() => {
				isShowLevel = !isShowLevel;
				view.ShowLevel(isShowLevel);
				updateLevelState();
				// The multiplayer toggle also reinitialises the player's own tile view after
				// changing the level display.
				ViewController.Instance.tileView_self.InitFromPlayer();
				AudioSet.playGenericSFX();
			});
			btn_showLevel.transform.position = trans_showLevel_mp.position;
			
			go_tutorial.SetActive(false);

			go_sp_B.SetActive(false);
			go_sp_BL.SetActive(false);
			go_sp_TL.SetActive(false);
		}

		HideBuyTip();

		// The close button sends the stored level, kills any pending close tween by its id and
		// plays the close animation; the panel is reset to the start of its open animation here.
		if (anim_new_building != null) {
			btn_new_building.SetCallback(() => {
				UIController.Instance.Game_New_Building(i_new_building);

				// animate out
				DOTween.Kill("game_new_building_close");
				anim_new_building.Play("unlock_close", true, true);
			});

			anim_new_building.StopAll();
			anim_new_building.Reset("unlock_open", false);

			i_new_building = PlayerData.Instance.GetCurrentHighestLevel(ThemeController.Instance.s_theme);
		}
	}

	protected override void OnBeginShow(){
		base.OnBeginShow();
		// Power labels are refreshed each time the view begins showing, since free uses and costs
		// may have changed while it was hidden.
		UpdatePower();
	}

	protected override void OnFinishShow(){
		base.OnFinishShow();

		// Tutorial tweens are reset to their start before the panel is shown, the text is taken
		// from the current step, and the first tutorial graphic is shown.
		if (b_showTutorial) {
			UITweener[] u_tweens = go_tutorial.GetComponentsInChildren<UITweener>(true);
			for (int i = 0; i < u_tweens.Length; i++) {
				UITweener u_tweenLocal = u_tweens[i];
				Ixnonia.Utils.ResetTween(u_tweenLocal, 0);
			}
			go_tutorial.SetActive(true);

			lbl_tutorial.text = Localization.Get("tutorial" + (i_tutorialStep + 1));

			go_tut1.SetActive(true);
			go_tut2.SetActive(false);
		}
	}

	public void UpdatePower(){
		// Free uses per power: 5 with the five-times flag, else 2 with the two-times flag, else 0.
		// Each button shows f_times minus its used count. For example, with f_times 2 and one use,
		// the label reads "1" and the free marker shows; after two uses it reads "0" and the cost
		// shows instead.
		int f_times = PlayerData.Instance.b_freeItemFiveTimes ? 5 : (PlayerData.Instance.b_freeItemTwoTimes ? 2 : 0);

		// rewind
		btn_rewind.lbl_free.text = (f_times - GameController.Instance.gc_power.i_used_rewind_free).ToString();
		btn_rewind.lbl_cost.text = GameController.Instance.gc_power.Cost_Rewind().ToString();
		btn_rewind.go_cost.SetActive(f_times <= GameController.Instance.gc_power.i_used_rewind_free);
		btn_rewind.go_free.SetActive(f_times > GameController.Instance.gc_power.i_used_rewind_free);
		
		// remove
		btn_remove.lbl_free.text = (f_times - GameController.Instance.gc_power.i_used_remove_free).ToString();
		btn_remove.lbl_cost.text = GameController.Instance.gc_power.Cost_Remove().ToString();
		btn_remove.go_cost.SetActive(f_times <= GameController.Instance.gc_power.i_used_remove_free);
		btn_remove.go_free.SetActive(f_times > GameController.Instance.gc_power.i_used_remove_free);
		
		// remove2
		btn_remove2.lbl_free.text = (f_times - GameController.Instance.gc_power.i_used_remove2_free).ToString();
		btn_remove2.lbl_cost.text = GameController.Instance.gc_power.Cost_Remove2().ToString();
		btn_remove2.go_cost.SetActive(f_times <= GameController.Instance.gc_power.i_used_remove2_free);
		btn_remove2.go_free.SetActive(f_times > GameController.Instance.gc_power.i_used_remove2_free);
		
		// upgrade
		btn_upgrade.lbl_free.text = (f_times - GameController.Instance.gc_power.i_used_upgrade_free).ToString();
		btn_upgrade.lbl_cost.text = GameController.Instance.gc_power.Cost_Upgrade().ToString();
		btn_upgrade.go_cost.SetActive(f_times <= GameController.Instance.gc_power.i_used_upgrade_free);
		btn_upgrade.go_free.SetActive(f_times > GameController.Instance.gc_power.i_used_upgrade_free);
	}

	/// <summary>
	/// The power bar is hidden while the confirm panel is open, which also blocks the 1–4 shortcuts
	/// in LateUpdate.
	/// </summary>
	public void OpenConfirm(Action _yes, Action _no){
		b_confirm = true;
		go_confirm.SetActive(true);

		go_power.SetActive(false);
		btn_confirm.SetCallback(_yes);
		btn_confirm_cancel.SetCallback(_no);
	}
	
	public void CloseConfirm(){
		b_confirm = false;
		go_confirm.SetActive(false);

		go_power.SetActive(true);
		go_desc_select.SetActive(false);
		
		UpdatePower();
	}

	// powers
	public void Rewind(bool _b_isFree){
		// Rewind acts at once with no cell selection, so it only needs a label refresh afterwards.
		GameController.Instance.gc_power.Rewind(_b_isFree);
		UpdatePower();
	}

	public void Rewind(){
		Rewind(false);
	}

	public void PutBuild(){
		// The handler is subscribed and then called once with (0, 0) to install the confirm
		// callbacks. The yes button it just showed is then hidden until a real cell tap reruns the
		// handler, while cancel stays visible.
		if (GameController.Instance.gc_power.PutBuild()){
			currentType = GC_Power.Type.Add;
			
			InputController.OnCellSelected += _PutBuildConfirm;
			_PutBuildConfirm(0, 0);
			
			btn_confirm.transform.parent.gameObject.SetActive(false);
			btn_confirm_cancel.transform.parent.gameObject.SetActive(true);

			go_desc_select.SetActive(true);
			spr_desc_select.spriteName = "icon_buyBuilding_individual";
			lbl_desc_select.text = Localization.Get("select_target");

			UpdatePower();
		}
	}

	public void Remove(bool _b_isFree, bool _b_cancellable){
		// Same flow as PutBuild, but whether cancel is visible comes from _b_cancellable, so a
		// non-cancellable remove must be finished with a chosen cell.
		if (GameController.Instance.gc_power.Remove(_b_isFree)){
			currentType = GC_Power.Type.Remove;
			currentFree = _b_isFree;
			
			InputController.OnCellSelected += _RemoveConfirm;
			_RemoveConfirm(0, 0);
			
			btn_confirm.transform.parent.gameObject.SetActive(false);
			btn_confirm_cancel.transform.parent.gameObject.SetActive(_b_cancellable);
			
			go_desc_select.SetActive(true);
			spr_desc_select.spriteName = "icon_remove";
			lbl_desc_select.text = Localization.Get("select_target");

			UpdatePower();
		}
	}

	public void Remove(bool _cancellable = true){
		Remove(false, _cancellable);
	}

	/// <summary>
	/// Runs on every cell tap; each run rebinds yes with the new x and y, so confirming acts on the
	/// most recently tapped cell. Both paths unsubscribe, so later taps no longer reopen the panel.
	/// </summary>
	public void _PutBuildConfirm(int x, int y){
		OpenConfirm(() => {
			InputController.OnCellSelected -= _PutBuildConfirm;
			
			GameController.Instance.gc_power.FinishSelection(x, y, GC_Power.Type.Add, false);
			view.CloseSelection();

			CloseConfirm();
		}, () => {
			InputController.OnCellSelected -= _PutBuildConfirm;

			GameController.Instance.gc_power.CancelSelection();
			view.CloseSelection();
			
			CloseConfirm();
		});

		btn_confirm.transform.parent.gameObject.SetActive(true);
	}

	public void _RemoveConfirm(int x, int y){
		OpenConfirm(() => {
			InputController.OnCellSelected -= _RemoveConfirm;

			// currentFree is read here, at confirm time.
			GameController.Instance.gc_power.FinishSelection(x, y, GC_Power.Type.Remove, currentFree);
			view.CloseSelection();

			CloseConfirm();
		}, () => {
			InputController.OnCellSelected -= _RemoveConfirm;

			GameController.Instance.gc_power.CancelSelection();
			view.CloseSelection();
			
			CloseConfirm();
		});
		
		btn_confirm.transform.parent.gameObject.SetActive(true);
	}

	// for mp
	public void Remove_MP(bool _b_isFree){
		// In multiplayer, cancel is shown only for a paid remove, so a free one cannot be backed
		// out of.
		if (GameController.Instance.gc_power.Remove(_b_isFree)){
			currentType = GC_Power.Type.Remove;
			currentFree = _b_isFree;
			
			InputController.OnCellSelected += _RemoveConfirm_MP;
			_RemoveConfirm_MP(0, 0);
			
			btn_confirm.transform.parent.gameObject.SetActive(false);
			btn_confirm_cancel.transform.parent.gameObject.SetActive(!_b_isFree);

			go_desc_select.SetActive(true);
			spr_desc_select.spriteName = "icon_remove";
			lbl_desc_select.text = Localization.Get("select_target");

			UpdatePower();
		}
	}

	public void Remove_MP(){
		Remove_MP(false);
	}

	/// <summary>
	/// A separate handler from _RemoveConfirm, so the single- and multiplayer subscriptions can be
	/// removed independently.
	/// </summary>
	public void _RemoveConfirm_MP(int x, int y){
		OpenConfirm(() => {
			InputController.OnCellSelected -= _RemoveConfirm_MP;

			GameController.Instance.gc_power.FinishSelection(x, y, GC_Power.Type.Remove, currentFree);
			view.CloseSelection();

			CloseConfirm();
		}, () => {
			InputController.OnCellSelected -= _RemoveConfirm_MP;

			GameController.Instance.gc_power.CancelSelection();
			view.CloseSelection();
			
			CloseConfirm();
		});
		
		btn_confirm.transform.parent.gameObject.SetActive(true);
	}

	// for mp only
	public void RemoveStone_MP(bool _b_isFree){
		// Unlike the other selection powers, this does not set the description panel's icon or
		// text.
		if (GameController.Instance.gc_power.RemoveStone(_b_isFree)){
			currentType = GC_Power.Type.Remove_Stone;
			currentFree = _b_isFree;
			
			InputController.OnCellSelected += _RemoveStoneConfirm_MP;
			_RemoveStoneConfirm_MP(0, 0);
			
			btn_confirm.transform.parent.gameObject.SetActive(false);
			btn_confirm_cancel.transform.parent.gameObject.SetActive(!_b_isFree);
			
			UpdatePower();
		}
	}
	
	public void RemoveStone_MP(){
		RemoveStone_MP(false);
	}

	public void _RemoveStoneConfirm_MP(int x, int y){
		OpenConfirm(() => {
			InputController.OnCellSelected -= _RemoveStoneConfirm_MP;
			
			GameController.Instance.gc_power.FinishSelection(x, y, GC_Power.Type.Remove_Stone, currentFree);
			view.CloseSelection();
			
			CloseConfirm();
		}, () => {
			InputController.OnCellSelected -= _RemoveStoneConfirm_MP;
			
			GameController.Instance.gc_power.CancelSelection();
			view.CloseSelection();
			
			CloseConfirm();
		});
		
		btn_confirm.transform.parent.gameObject.SetActive(true);
	}

	public void Remove2(bool _b_isFree){
		// Like Rewind, this applies at once with no cell selection.
		GameController.Instance.gc_power.Remove2(_b_isFree);
		UpdatePower();
	}

	public void Remove2(){
		Remove2(false);
	}

	public void Upgrade(bool _b_isFree, bool _b_cancellable){
		// Same flow as Remove, using the upgrade icon and the Upgrade type.
		if (GameController.Instance.gc_power.Upgrade(_b_isFree)){
			currentType = GC_Power.Type.Upgrade;
			currentFree = _b_isFree;
			
			InputController.OnCellSelected += _UpgradeConfirm;
			_UpgradeConfirm(0, 0);
			
			btn_confirm.transform.parent.gameObject.SetActive(false);
			btn_confirm_cancel.transform.parent.gameObject.SetActive(_b_cancellable);

			go_desc_select.SetActive(true);
			spr_desc_select.spriteName = "icon_upgrade";
			lbl_desc_select.text = Localization.Get("select_target");

			UpdatePower();
		}
	}

	public void Upgrade(bool _b_cancellable = true){
		Upgrade(false, _b_cancellable);
	}
	
	public void _UpgradeConfirm(int x, int y){
		OpenConfirm(() => {
			InputController.OnCellSelected -= _UpgradeConfirm;
			
			GameController.Instance.gc_power.FinishSelection(x, y, GC_Power.Type.Upgrade, currentFree);
			view.CloseSelection();
			
			CloseConfirm();
		}, () => {
			InputController.OnCellSelected -= _UpgradeConfirm;
			
			GameController.Instance.gc_power.CancelSelection();
			view.CloseSelection();

			CloseConfirm();
		});
		
		btn_confirm.transform.parent.gameObject.SetActive(true);
	}

	public void Swap(bool _b_isFree){
		// The second-cell highlight starts hidden. Cancel is always visible, and confirming uses
		// the two cells stored in InputController rather than the tapped x and y.
		if (GameController.Instance.gc_power.Swap(_b_isFree)){
			b_swapping = true;
			view.b_showingSelection_2 = false;
			
			currentType = GC_Power.Type.Swap;
			currentFree = _b_isFree;
			
			InputController.OnCellSelected += _SwapConfirm;
			_SwapConfirm(0, 0);
			
			btn_confirm.transform.parent.gameObject.SetActive(false);
			btn_confirm_cancel.transform.parent.gameObject.SetActive(true);

			go_desc_select.SetActive(true);
			spr_desc_select.spriteName = "icon_swap";
			lbl_desc_select.text = Localization.Get("select_target");

			UpdatePower();
		}
	}

	/// <summary>
	/// Adds a free swap to the component's inspector context menu.
	/// </summary>
	[ContextMenu("Swap")]
	public void Swap(){
		Swap(true);
	}
	
	public void _SwapConfirm(int x, int y){
		OpenConfirm(() => {
			InputController.OnCellSelected -= _SwapConfirm;
			
			// Both cells come from InputController at confirm time, so any back-press undo in
			// LateUpdate is honored.
			GameController.Instance.gc_power.FinishSelection2(InputController.Instance.v2_selectedCell_1, InputController.Instance.v2_selectedCell_2, GC_Power.Type.Swap, currentFree);
			view.CloseSelection();
			
			CloseConfirm();
			b_swapping = false;
		}, () => {
			InputController.OnCellSelected -= _SwapConfirm;
			
			GameController.Instance.gc_power.CancelSelection();
			view.CloseSelection();
			
			CloseConfirm();
			b_swapping = false;
		});

		// (-1, -1) marks an unpicked cell; with no first cell there is nothing to pair, so the
		// second highlight is hidden.
		if (InputController.Instance.v2_selectedCell_1 == new Vector2(-1, -1)){
			view.b_showingSelection_2 = false;
		}
		
		// Yes is shown only when both cells are picked and differ. For example, (2,3) with (4,1)
		// shows it, while (2,3) with (2,3) keeps it hidden.
		btn_confirm.transform.parent.gameObject.SetActive(InputController.Instance.v2_selectedCell_1 != new Vector2(-1, -1) && InputController.Instance.v2_selectedCell_2 != new Vector2(-1, -1) && InputController.Instance.v2_selectedCell_1 != InputController.Instance.v2_selectedCell_2);
	}

	// from ufo
	public void UsePowerForFree(UFOReward _type, bool _b_cancellable = true){
		// The continue is consumed before dispatching. Shuffle runs directly and the others take
		// their free path; a reward type not matched here only consumes the continue.
		GameController.Instance.UsedContinue();

		if (_type == UFOReward.Shuffle){
			GameController.Instance.Shuffle();
		} else if (_type == UFOReward.Remove){
			Remove(true, _b_cancellable);
		} else if (_type == UFOReward.Renew){
			Remove2(true);
		} else if (_type == UFOReward.Rewind){
			Rewind(true);
		} else if (_type == UFOReward.Upgrade){
			Upgrade(true, _b_cancellable);
		} else if (_type == UFOReward.Swap){
			Swap(true);
		}
	}

	// logic
	#region new building
	public void New_Building_Notif(){
		if (anim_new_building != null){
			// The sprite for the highest level is scaled to a height of at most 250 while keeping
			// its aspect. For example, a 400×500 sprite gives tarH 250 and tarW 250*400/500 = 200.
			// Any pending close tween is killed so it cannot hide the new notice.
			i_new_building = PlayerData.Instance.GetCurrentHighestLevel(ThemeController.Instance.s_theme);
			spr_new_building.sprite2D = ResourceController.Instance.GetBuildingSprite(ThemeController.Instance.s_theme, i_new_building);

			float tarH = Mathf.Min(250, spr_new_building.sprite2D.rect.height);
			float tarW = tarH * spr_new_building.sprite2D.rect.width / spr_new_building.sprite2D.rect.height;
			spr_new_building.height = (int) tarH;
			spr_new_building.width = (int) tarW;

			DOTween.Kill("game_new_building_close");
		}
	}
	#endregion new building

	/// <summary>
	/// addListeners and removeListeners must stay paired: each subscribes or unsubscribes the same
	/// five static events, and a handler missing from removeListeners would keep firing after the
	/// view is gone.
	/// </summary>
	public override void addListeners(){
		base.addListeners();

		GameController.OnMove += _OnMove;
		InputController.OnAnyInput += _OnAnyInput;
		TileViewController.OnAnyMerge += _OnAnyMerge;
		PlayerDataController.OnSeenBuilding += _OnSeen;
		PlayerData.OnNewHighestLevel += _OnNewHighestLevel;
	}

	public override void removeListeners(){
		base.removeListeners();
		
		GameController.OnMove -= _OnMove;
		InputController.OnAnyInput -= _OnAnyInput;
		TileViewController.OnAnyMerge -= _OnAnyMerge;
		PlayerDataController.OnSeenBuilding -= _OnSeen;
		PlayerData.OnNewHighestLevel -= _OnNewHighestLevel;
	}

	/// <summary>
	/// Shows the shop guide tip for 5 seconds once the highest level reaches 5 and re-syncs the buy
	/// button's visibility. The tip is hidden through Invoke by the string "HideBuyTip", so
	/// renaming that method stops the tip from hiding.
	/// </summary>
	void _OnNewHighestLevel(){
		int level = PlayerDataController.Instance.data.GetCurrentHighestLevel (ThemeController.Instance.s_theme);
		if (level >= 5 && tip_BuyBuild) {
			AnalyticsController.LogEvent ("Shop_icon_guide");

			tip_BuyBuild.SetActive (true);
			Invoke ("HideBuyTip", 5.0f);
		}
		if (btn_BuyBuild) {
			btn_BuyBuild.SetActive (PlayerDataController.Instance.data.GetCurrentHighestLevel(ThemeController.Instance.s_theme) >= 5);
		}
	}

	/// <summary>
	/// Also called from Init so a tip left over from a previous game is cleared.
	/// </summary>
	void HideBuyTip(){
		if (tip_BuyBuild) {
			tip_BuyBuild.SetActive (false);
		}
	}

	/// <summary>
	/// Each move advances the tutorial until its last step. With a total of 3, the first move goes
	/// to step 1 and shows the second graphic, the second move goes to step 2 and hides it, and
	/// later moves change nothing. Ending at the last step is left to _OnAnyInput.
	/// </summary>
	void _OnMove(MoveEvent _mv){
		if (b_showTutorial){
			if (i_tutorialStep < i_tutorialStepTotal - 1){
				i_tutorialStep++;
			
			// update ui
			lbl_tutorial.text = Localization.Get("tutorial" + (i_tutorialStep + 1));
			
			go_tut1.SetActive(false);
			go_tut2.SetActive(i_tutorialStep + 1 == 2);
			}
		}
	}

	/// <summary>
	/// Once the last step is reached, the next input of any kind ends the tutorial, saves the seen
	/// flag and, if requested by Init, returns to the previous screen.
	/// </summary>
	void _OnAnyInput(){
		if (b_showTutorial){
			if (i_tutorialStep >= i_tutorialStepTotal - 1){
				// end
				b_showTutorial = false;
				go_tutorial.SetActive(false);
				
				PlayerData.Instance.b_showedTutorial = true;
				PlayerData.SaveAndWrite();
				
				if (b_backAfterTutorial){
					// will go back to puzzle intro / lv select
					UIController.Instance.Game_ReturnAfterTutorial();
				}
			}
		}
	}

	void _OnAnyMerge(bool _gem){
	}

	void _OnSeen(int _i){
	}

	/// <summary>
	/// Nothing is refreshed while the view is not showing.
	/// </summary>
	public override void Update(){
		base.Update();

		if (!isShowing) {
			return;
		}

		// update UI
		if (!b_mp) {
			// cost
			btn_rewind.lbl_cost.color = (PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Rewind() ? col_avail : col_unavail);
			// Like the rewind label above, each cost label is colored col_avail when the player's
			// coins cover that power's cost, otherwise col_unavail, checked every frame.
			btn_remove.lbl_cost.color = (PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Remove() ? col_avail : col_unavail);
			btn_remove2.lbl_cost.color = (PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Remove2() ? col_avail : col_unavail);
			btn_upgrade.lbl_cost.color = (PlayerData.Instance.i_coins >= GameController.Instance.gc_power.Cost_Upgrade() ? col_avail : col_unavail);
			
			// score
			if (i_score != GameController.Instance.gc_score.score) {
				// The tween starts from the number the label currently shows (0 if it cannot be
				// parsed), so a change mid-animation continues from the visible value. For
				// example, a label at 120 and a new score of 150 tween 120→150.
				i_score = GameController.Instance.gc_score.score;
				
				// anim
				int f = 0;
				int.TryParse(lbl_score.text, out f);
				twn_score.from = f;
				twn_score.to = i_score;
				Ixnonia.Utils.ResetAndPlay(twn_score, true);
			}
			
			// score
			if (i_hscore != PlayerData.Instance.I_hScore) {
				// The high score follows the same parse-and-tween pattern as the score above.
				i_hscore = PlayerData.Instance.I_hScore;
				
				// anim
				int f = 0;
				int.TryParse(lbl_hscore.text, out f);
				twn_hscore.from = f;
				twn_hscore.to = i_hscore;
				Ixnonia.Utils.ResetAndPlay(twn_hscore, true);
			}
		}
		
		// double coin
		if (go_double_coin.activeInHierarchy) {
			// While the double-coin object is shown, the label counts down the remaining time and
			// the end particle plays when exactly zero seconds remain. With b_doubleGem set, the
			// label is disabled instead.
			if (!PlayerData.Instance.b_doubleGem) {
				// update text if active
				if (!lbl_double_coin.enabled) {
					lbl_double_coin.enabled = true;
				}
				
				TimeSpan t = PlayerDataController.Instance.GetDoubleCoinTimeLeft();
				lbl_double_coin.text = Ixnonia.Utils.TimeSpanToMinString(t);
				
				// plays end ps
				if (t.TotalSeconds == 0) {
					Ixnonia.Utils.PlayPS(ps_double_coin_end);
				}
			} else {
				if (lbl_double_coin.enabled) {
					lbl_double_coin.enabled = false; // prevents last update (0)
				}
			}
		}

		// This runs after the countdown block, so that block sees the object's active state from
		// the previous frame.
		Ixnonia.Utils.SetActive(go_double_coin, !b_mp && PlayerDataController.Instance.IsDoubleCoin());
		
		// selection
		if (InputController.Instance.b_selectingTwoCells){
			// Counts the picked cells to show a "(n/2)" progress suffix after the prompt.
			int i_selectedCells = 0;
			if (InputController.Instance.v2_selectedCell_1 != new Vector2(-1, -1)){
				i_selectedCells++;
			}
			if (InputController.Instance.v2_selectedCell_2 != new Vector2(-1, -1)){
				i_selectedCells++;
			}
			lbl_desc_select.text = Localization.Get("select_target") + string.Format(" ({0}/2)", i_selectedCells);
		}
	}

	/// <summary>
	/// Handles the back and enter keys, power shortcuts, coin-tween timing and the Tab level
	/// preview after all Update calls, and does nothing while the view is hidden.
	/// </summary>
	void LateUpdate(){
		if (!isShowing) {
			return;
		}

		if (!b_mp) {
			// back button
			if (UIController.Instance.LateUpdate_BackBtn(UIView.Game)) {
				// During a swap, back undoes one pick at a time: the second cell first, then the
				// first, and the second highlight is toggled to match.
				if (b_swapping && (InputController.Instance.v2_selectedCell_1 != new Vector2(-1, -1) || InputController.Instance.v2_selectedCell_2 != new Vector2(-1, -1))) {
					// clear selection
					if (InputController.Instance.v2_selectedCell_2 != new Vector2(-1, -1)) {
						InputController.Instance.v2_selectedCell_2 = new Vector2(-1, -1);
						view.v2_selected_2 = new Vector2(-1, -1);
						view.b_showingSelection_2 = true;
					} else {
						InputController.Instance.v2_selectedCell_1 = new Vector2(-1, -1);
						view.v2_selected_1 = new Vector2(-1, -1);
						view.b_showingSelection_2 = false;
					}
				} else {
					// confirm
					if (btn_confirm_cancel.gameObject.activeInHierarchy) {
						// Otherwise back cancels an open selection, or saves and goes home only
						// when no cell selection is in progress.
						btn_confirm_cancel.a_callback();
						
						// no selection
					} else if (!InputController.Instance.b_selectingCell && !InputController.Instance.b_selectingTwoCells) {
						UIController.Instance.Game_SaveAndHome();
					}
				}
			}
		} else {
			// back button
			if (UIController.Instance.LateUpdate_BackBtn(UIView.Game_mp)) {
				// In multiplayer, back cancels an open confirm panel and otherwise forfeits.
				if (go_confirm.activeSelf) {
					btn_confirm_cancel.a_callback();
				} else {
					UIController_MP.Instance.Surv_Forfeit();
				}
			}
		}

		// continue on
		if (UIController.Instance.CanClick()) {
			// Enter, in priority order: reveals the second-cell highlight during a swap that still
			// lacks its second cell, then confirms an open panel, then takes the UFO while its
			// countdown is running.
			if (UIController.Instance.LateUpdate_EnterBtn(UIView.Game) || UIController.Instance.LateUpdate_EnterBtn(UIView.Game_mp)) {
				if (b_swapping && InputController.Instance.v2_selectedCell_2 == new Vector2(-1, -1)) {
					view.b_showingSelection_2 = true;
				} else if (go_confirm.activeSelf) {
					btn_confirm.a_callback();
				} else if (UfoController.Instance.go_ufo.activeInHierarchy && UfoController.Instance.f_countdown_sfx > 0) {
					btn_ufo.a_callback();
				}
			}
		}

		// keyboard shortcut
		if (!b_mp) {
			if (UIController.Instance.CanClick() && UIController.Instance.currentViewEnum == UIView.Game) {
				// Keys 1–4 press the four power buttons only while the power bar is visible, so
				// they do nothing while a confirm panel is open.
				if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1)) {
					if (go_power.activeInHierarchy) {
						btn_rewind.btn.a_callback();
					}
				}
				if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2)) {
					if (go_power.activeInHierarchy) {
						btn_remove.btn.a_callback();
					}
				}
				if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3)) {
					if (go_power.activeInHierarchy) {
						btn_remove2.btn.a_callback();
					}
				}
				if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4)) {
					if (go_power.activeInHierarchy) {
						btn_upgrade.btn.a_callback();
					}
				}

				// Plus, keypad plus and equals open the coin purchase view when the coins button
				// is visible.
				if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus) || Input.GetKeyDown(KeyCode.Equals)) {
					if (btn_coins.gameObject.activeInHierarchy) {
						btn_coins.a_callback();
					}
				}
			}
			
			// coin update by seconds
			if (f_nonGemAutoUpdateInterval > 0) {
				f_nonGemAutoUpdateInterval -= Time.deltaTime;
			}
			
			// Coins re-tween from the label's shown number once the interval has run out and the
			// cached count differs from PlayerData.
			if (f_nonGemAutoUpdateInterval <= 0 && i_coins != PlayerData.Instance.i_coins) {
				i_coins = PlayerData.Instance.i_coins;
				
				// anim
				int f = 0;
				int.TryParse(lbl_coins.text, out f);
				twn_coins.from = f;
				twn_coins.to = i_coins;
				Ixnonia.Utils.ResetAndPlay(twn_coins, true);
			}
		}
		
		if ((UIController.Instance.currentViewEnum == UIView.Game || UIController.Instance.currentViewEnum == UIView.Game_mp)) {
			// Holding Tab previews building levels until the key is released; isShowLevel and the
			// switch sprite are not changed.
			if (Input.GetKeyDown(KeyCode.Tab)) {
				view.ShowLevel(true);
			}

			if (Input.GetKeyUp(KeyCode.Tab)) {
				view.ShowLevel(false);
			}
		}
	}
	
	[ContextMenu("Debug")]
	void d_debug(){
	}
}
