/*
 * Drives a horizontally scrolling theme picker. i_index selects an entry of l_themes, and the grid
 * position, the shared ThemeComponent_Btn panel and the keyboard focus all follow it. Init,
 * Init(string) or InitAsFree set the mode and starting index, and showing the view then calls
 * Animate immediately. Next, Prev, flicks and drag ends all go through Animate, which rebuilds the
 * panel through UpdateBtnSet. LateUpdate reads back, enter and arrow keys and moves focus through
 * the button lists that UpdateBtnSet fills.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixnonia;
using DG.Tweening;
using System;


public class ThemeComponent2 : GenericMenuViewComponent{
	#region PUBLIC_VARS
	public UIPanel panel;
	public UIScrollView scroll;
	public UIGrid grid;
	public UIGrid grid_buildings;
	public UILabel lbl_title;

	public int i_index;
	public ThemeComponent_Btn btnset;

	public ThemeComponent_Btn btn_buyAll;

	[Space(20)]
	public Transform trans_free;
	public Transform trans_not_free;
	public GameObject go_free;
	public bool b_free = false;

	[Space(20)]
	public Transform trans_parent_bot;
	public Transform pos_parent_bot;
	public Transform pos_parent_bot_bought_all;

	[Space(20)]
	public Transform trans_buildings;
	public Transform pos_buildings;
	public Transform pos_buildings_bought_all;

	[Space(10)]
	public ParticleSystem ps_unlock;
	#endregion


	#region PRIVATE_VARS
	/// <summary>
	/// The order here is the index space for i_index, for the grid item passed to
	/// CenterGridItemWithPanel, and for the prev/next bounds.
	/// </summary>
	private List<string> l_themes = new List<string>{
		"US", "RU", "UK", "HK", "FR", "CN", "JP"
	};

	/// <summary>
	/// Index into l_btns of the keyboard-focused button, where -1 means no focus; with no focus,
	/// left and right arrows switch themes instead of moving focus.
	/// </summary>
	private int i_current = -1;
	/// <summary>
	/// These three lists are parallel: entry i of each belongs to the same button, so they are
	/// always added to and cleared together.
	/// </summary>
	private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
	private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
	private List<UISprite> l_sprs = new List<UISprite>();

	/// <summary>
	/// Captured in OnDragStart so OnDragFinish can measure drag distance and duration.
	/// </summary>
	private float f_dragStart_offset = 0f;
	private float f_dragStart_time = 0f;
	/// <summary>
	/// Passed to the close animation when Animate builds its sequence, cleared right after, and set
	/// again by the sequence callback or by an immediate Animate.
	/// </summary>
	private bool _b_shouldReset_foward = false;
	#endregion

	/// <summary>
	/// Chooses the panel state for the theme at i_index. It is "soon" when GameSettings.themes
	/// lacks the code, select when in free mode or already unlocked, and buy otherwise. Sprite
	/// gamma is reset to 1 before the lists are cleared so that a sprite focused earlier does not
	/// stay highlighted.
	/// </summary>
	public void UpdateBtnSet() {
		i_current = -1;
		for (int i = 0; i < l_sprs.Count; i++) {
			l_sprs[i].gammaCorrection = 1f;
		}
		l_btns.Clear();
		l_mats.Clear();
		l_sprs.Clear();

		string s = l_themes[i_index];

		btnset.s_theme = s;

		if (!GameSettings.themes.Contains(s)) {
			btnset.InitSoon();
		} else {
			if (b_free) {
				btnset.InitSelect(() => {
					SelectThemeFree(s);
				});
			} else if (PlayerData.Instance.IsThemeUnlocked(s)) {
				btnset.InitSelect(() => {
					SelectTheme(s);
				});
			} else {
				btnset.InitBuy(() => {
					BuyWithIap(s);
				}, () => {
					BuyWithCoin(s);
				});
			}
		}

		// The first four entries are always select, coin, iap and back, and LateUpdate relies on
		// indices below 4 meaning these buttons.
		l_btns.Add(btnset.btn_select);
		l_mats.Add(KeyboardMatrix.Both().SetUp(0).SetDown(4));
		l_sprs.Add(btnset.spr_select);
		l_btns.Add(btnset.btn_coin);
		l_mats.Add(KeyboardMatrix.Both().SetUp(0).SetDown(3));
		l_sprs.Add(btnset.spr_coin);
		l_btns.Add(btnset.btn_iap);
		l_mats.Add(KeyboardMatrix.Both().SetUp(0).SetDown(2));
		l_sprs.Add(btnset.spr_iap);
		l_btns.Add(btnset.btn_back);
		l_mats.Add(KeyboardMatrix.Empty().SetLeft(-1).SetDown(1));
		l_sprs.Add(btnset.spr_back);


		btnset.btn_back.SetCallback(UIController.Instance.RemoveViewOnTop);
		btnset.btn_prev.SetCallback(Prev);
		btnset.btn_next.SetCallback(Next);

		string s1 = s;
		// HK reads its name and description from the lb localization keys.
		if(s == "HK") {
			s1 = "lb";
		}
		btnset.lbl_theme.text = Localization.Get("theme_" + s1.ToLower());

		if(!GameSettings.themes.Contains(s)) {
			btnset.lbl_theme_desc.text = string.Empty;
		} else {
			btnset.lbl_theme_desc.text = Localization.Get("theme_" + s1.ToLower() + "_desc");
		}		
		
		// At index 0 only the next button shows, and at the last index only prev shows.
		Utils.SetActive(btnset.btn_prev.gameObject, i_index > 0);
		Utils.SetActive(btnset.btn_next.gameObject, i_index < l_themes.Count - 1);
		Utils.SetActive(btnset.btn_back.gameObject, !b_free);

		if (b_free) {
			btnset.transform.position = trans_free.position;
		} else {
			btnset.transform.position = trans_not_free.position;

			// Buy-all is added as a fifth focus entry only in paid mode while not all themes are
			// owned, which matches when UpdateBotParent shows it.
			if (!PlayerData.Instance.b_allTheme) {
				l_btns.Add(btn_buyAll.btn_iap);
				l_mats.Add(KeyboardMatrix.Vertical());
				l_sprs.Add(btn_buyAll.spr_iap);
			}
		}	
	}

	/// <summary>
	/// In free mode, or when every theme is owned, this uses the alternate anchors and hides
	/// buy-all. Otherwise it uses the normal anchors and re-inits buy-all.
	/// </summary>
	public void UpdateBotParent() {
		if (b_free || PlayerData.Instance.b_allTheme) {
			trans_parent_bot.position = pos_parent_bot_bought_all.position;
			btn_buyAll.gameObject.SetActive(false);
			trans_buildings.position = pos_buildings_bought_all.position;
		} else {
			trans_parent_bot.position = pos_parent_bot.position;
			btn_buyAll.InitBuyAll(BuyAll);
			btn_buyAll.gameObject.SetActive(true);
			trans_buildings.position = pos_buildings.position;
		}
	}

	#region INIT
	/// <summary>
	/// Each Init variant sets b_free before calling UpdateBotParent, because UpdateBotParent reads
	/// it.
	/// </summary>
	[ContextMenu("Init A")]
	public void InitAsFree() {
		b_free = true;
		lbl_title.text = Localization.Get("startSelectingTheme");
		Utils.SetActive(go_free, true);
		UpdateBotParent();
		i_index = 0;
	}
	[ContextMenu("Init B")]
	public void Init() {
		b_free = false;
		lbl_title.text = Localization.Get("selectingTheme");
		Utils.SetActive(go_free, false);
		UpdateBotParent();
		i_index = 0;
	}
	/// <summary>
	/// A code not found in l_themes leaves the index at 0.
	/// </summary>
	public void Init(string _theme) {
		b_free = false;
		lbl_title.text = Localization.Get("selectingTheme");
		Utils.SetActive(go_free, false);
		UpdateBotParent();
		
		int i = 0;
		for (int j = 0; j < l_themes.Count; j++) {
			if (l_themes[j] == _theme) {
				i = j;
				break;
			}
		}
		i_index = i;
	}
	/// <summary>
	/// The immediate path stops SpringPanel and any running sequence, then rebuilds and snaps. The
	/// animated path springs the grid and rebuilds the buttons only after the close animation, so
	/// the old labels stay visible while it closes. The instance ID serves as the tween id, so Kill
	/// stops only this view's sequence.
	/// </summary>
	public void Animate(int _i, bool _immediate) {
		i_index = _i;

		if(_immediate) {
			if(panel.GetComponent<SpringPanel>() != null) {
				panel.GetComponent<SpringPanel>().enabled = false;
			}

			DOTween.Kill(GetInstanceID());
			_b_shouldReset_foward = true;
			UpdateBtnSet();
			Utils.CenterGridItemWithPanel(
				grid, i_index, panel.GetComponent<UIScrollView>(), true
			);
		} else {
			Utils.CenterGridItemWithPanel(
				grid, i_index, panel.GetComponent<UIScrollView>(), false
			);

			anim.Stop("updateThemeOpen");
			DOTween.Kill(GetInstanceID());
			DOTween.Sequence().SetId(GetInstanceID())
				.Append(
					DOTweenUtil.DOPlayTweenAnimation(anim, "updateThemeClose", true, _b_shouldReset_foward)
				).AppendCallback(() => {
					UpdateBtnSet();
					anim.Play("updateThemeOpen", true, true);
					_b_shouldReset_foward = true;
				});
			_b_shouldReset_foward = false;
		}
	}
	#endregion


	#region CLICK
	/// <summary>
	/// Predicts where the panel will settle by dampening its momentum, then picks the active child
	/// nearest to that point. targetId counts inactive children too, so it stays comparable to
	/// i_index. A different child starts a theme change, and the same child only re-centers.
	/// </summary>
	[ContextMenu("Center")]
	public void CenterNearestItem() {
		var corners = scroll.panel.worldCorners;
		var center = (corners [2] + corners [0]) * .5f;
		var calc = scroll.currentMomentum * scroll.momentumAmount;
		var drag = NGUIMath.SpringDampen(ref calc, 9, 2f);
		var drop = center - drag * .01f;

		float dist = float.MaxValue;
		Transform closest = null;

		int targetId = 0;
		int id = 0;

		List<Transform> transforms = grid.GetChildList();
		for (int i = 0, imax = transforms.Count, id_offset = 0; i < imax; ++i) {
			Transform t = transforms[i];
			if (!t.gameObject.activeInHierarchy) {
				continue;
			}

			float sqrDistance = (t.position - drop).sqrMagnitude;

			if (sqrDistance < dist) {
				dist = sqrDistance;
				closest = t;
				targetId = i;
				id = id_offset;
			}
			
			id_offset++;
		}

		if(targetId != i_index) {
			Animate(targetId, false);
		} else {
			Utils.CenterGridItemWithPanel(
				grid, targetId, scroll, false
			);
		}		
	} 

	/// <summary>
	/// Leaves active only children within one index of the child nearest the center, in both grids.
	/// For example, nearest child 3 keeps 2, 3 and 4.
	/// </summary>
	public void ActiveNearestItem() {
		var bounds = scroll.panel.worldCorners;
		var center = (bounds [2] + bounds [0]) * .5f;
		float dist = float.MaxValue;
		Transform closest = null;
		int t_id = 0;

		for (int i = 0; i < grid.transform.childCount; i++) {
			Transform t = grid.transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) {
				continue;
			}
			float distance = Vector3.Magnitude(t.position - center);
			
			if (distance < dist) {
				dist = distance;
				closest = t;
				t_id = i;
			}
		}

		for (int i = 0; i < grid.transform.childCount; i++) {
			Utils.SetActive(grid.GetChild(i).gameObject, Mathf.Abs(i - t_id) < 2);
		}
		for (int i = 0; i < grid_buildings.transform.childCount; i++) {
			Utils.SetActive(grid_buildings.GetChild(i).gameObject, Mathf.Abs(i - t_id) < 2);
		}
	}

	public void Next() {
		if (i_index < l_themes.Count - 1) {
			i_index++;
			Animate(i_index, false);
		}
	}
	public void Prev() {
		if (i_index > 0) {
			i_index--;
			Animate(i_index, false);
		}
	}

	public void BoughtTheme() {
		UpdateBtnSet();
		UpdateBotParent();
		ps_unlock.Play(true);
	}

	private void SelectThemeFree(string _s) {
		UIController.Instance.Theme_UnlockFree(_s);
	}
	private void SelectTheme(string _s) {
		UIController.Instance.Theme_Change(_s);
	}
	private void BuyWithIap(string _s) {
		UIController.Instance.Theme_Buy_IAP(_s);
	}
	private void BuyWithCoin(string _s) {
		UIController.Instance.Theme_Buy_Coin(_s);
	}
	private void BuyAll() {
		UIController.Instance.Theme_Buy_All();
	}
	#endregion

	#region ANIMATE
	protected override void OnBeginShow() {
		base.OnBeginShow();
		DOTween.Kill(GetInstanceID());
		anim.Play("updateThemeOpen", true, true);
		anim.Stop("updateThemeClose");
	}
	protected override void OnBeginShowStartTweens() {
		base.OnBeginShowStartTweens();
		Animate(i_index, true);
	}
	protected override void OnBeginHide() {
		base.OnBeginHide();
		DOTween.Kill(GetInstanceID());
		anim.Play("updateThemeClose", true, true);
		anim.Stop("updateThemeOpen");
	}
	#endregion


	#region DRAGGABLE_PANEL
	void OnDragStart() {
		f_dragStart_time = Time.realtimeSinceStartup;
		f_dragStart_offset = panel.clipOffset.x;
	}
	/// <summary>
	/// A drag shorter than 0.5 seconds that moves the clip offset more than 50 units counts as a
	/// flick, and its sign picks next or previous. At either end, or on a slower drag, the nearest
	/// item is centered instead.
	/// </summary>
	void OnDragFinish() {		
		// flick
		float f_diff = panel.clipOffset.x - f_dragStart_offset;
		if(Time.realtimeSinceStartup - f_dragStart_time < 0.5f && Mathf.Abs(f_diff) > 50f) {
			if(f_diff > 0f) {
				// drag right to next
				if(i_index < l_themes.Count - 1) {
					Next();
				} else {
					CenterNearestItem();
				}
			} else {
				if(i_index > 0) {
					Prev();
				} else {
					CenterNearestItem();
				}
			}
		} else {
			CenterNearestItem();
		}
	}
	void OnStoppedMoving() {
		CenterNearestItem();
	}
	#endregion



	public override void Start(){
		base.Start();

		scroll.onDragStarted += OnDragStart;
		scroll.onDragFinished += OnDragFinish;
		scroll.onStoppedMoving +=OnStoppedMoving;
	}
	public override void Awake(){
		base.Awake();
	}
	/// <summary>
	/// Input is handled only while the view is shown and Theme is among the current view's showing
	/// components. Enter acts on the theme only when nothing has focus, and in paid mode it selects
	/// only unlocked themes.
	/// </summary>
	public void LateUpdate() {
		if (!isShowing) {
			return;
		}
		if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView()
			.Contains("Theme")) {
			return;
		}
			

		if (UIController.Instance != null && UIController.Instance.LateUpdate_BackBtn(UIView.Theme)) {
			UIController.Instance.RemoveViewOnTop();
		}


		if (UIController.Instance != null && i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Theme)) {
			if (b_free) {
				SelectThemeFree(btnset.s_theme);
			} else {
				if (i_current == -1 && PlayerData.Instance.IsThemeUnlocked(btnset.s_theme)) {
					SelectTheme(btnset.s_theme);
				}
			}
		}

		for (int i = 0; i < l_sprs.Count; i++) {
			l_sprs[i].gammaCorrection = i == i_current ? 1.05f : 1f;
		}

		if (i_current == -1) {
			if (Input.GetKeyDown(KeyCode.LeftArrow)) {
				Prev();
				return;
			} else if (Input.GetKeyDown(KeyCode.RightArrow)) {
				Next();
				return;
			}
		} else {
			// Up from any panel button returns to browsing themes; from buy-all it falls through
			// to normal navigation.
			if (i_current < 4 && Input.GetKeyDown(KeyCode.UpArrow)) {
				i_current = -1;
				return;
			}
		}

		// Validate checks the focus against the rebuilt lists before moving. With no focus, Up or
		// Down picks a start button through Any.
		i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
		if (i_current == -1) {
			if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow)) {
				i_current = KeyboardMatrix.Any(l_btns, l_mats);
			}
		} else {
			if (Input.GetKeyDown(KeyCode.UpArrow)) {
				i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
			}
			if (Input.GetKeyDown(KeyCode.DownArrow)) {
				i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow)) {
				i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
			}
			if (Input.GetKeyDown(KeyCode.RightArrow)) {
				i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
			}

			// Enter on a focused button calls that button's callback directly.
			if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Theme)) {
				l_btns[i_current].a_callback();
			}
		}
	}
	public override void Update() {
		base.Update();
	}
}
