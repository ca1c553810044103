/*
 * A theme picker laid out as a scrolling carousel, where i_index picks the entry in l_themes.
 * UpdateBtnSet sets the buttons and labels for that theme according to its availability, the free
 * mode and its unlock state. Animate scrolls the grid to the index and swaps the button set
 * between a close clip and an open clip. Drag handlers choose either a one-step swipe or snapping
 * to the nearest item. Init and InitAsFree choose between the paid mode and the free first-choice
 * mode.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Ixnonia;

public class ThemeComponent : GenericMenuViewComponent
{
	public UIPanel panel;
	public UIScrollView scroll;
	public UIGrid grid;

	public UILabel lbl_title;

	/// <summary>
	/// The position of each theme here is also used as a grid child index by Animate and
	/// CenterNearestItem, so this order has to match the grid.
	/// </summary>
	List<string> l_themes = new List<string> () { "US", "RU", "UK","HK","FR", "CN",  "JP" };

	public int i_index;
	public ThemeComponent_Btn btnset;

	public ThemeComponent_Btn btn_buyAll;

	public GameObject go_free;
	public bool b_free;
	

	#region shared methods


	/// <summary>
	/// The cases are checked in this order: a theme missing from GameSettings.themes shows "soon";
	/// in free mode, any listed theme can be picked; an unlocked theme can be selected; otherwise
	/// IAP and coin purchase are offered.
	/// </summary>
	public void UpdateBtnSet()
	{
		string _s_theme = l_themes[i_index];
		if (!GameSettings.themes.Contains(_s_theme))
		{
			btnset.InitSoon();
		}
		else if (b_free)
		{
			btnset.InitSelect(()=>{ SelectThemeFree(_s_theme); });
		}
		else if (PlayerData.Instance.IsThemeUnlocked(_s_theme))
		{
			btnset.InitSelect(()=>{ SelectTheme(_s_theme); });
		}
		else
		{
			btnset.InitBuy(()=>{ BuyWithIap(_s_theme); }, ()=>{ BuyWithCoin(_s_theme); });
		}

		btnset.s_theme = _s_theme;
		btnset.btn_back.SetCallback(UIController.Instance.RemoveViewOnTop);
		btnset.btn_prev.SetCallback(Prev);
		btnset.btn_next.SetCallback(Next);

		var _s_language = _s_theme;
		// The localization key comes from the code in lower case, so "FR" reads "theme_fr" and
		// "theme_fr_desc". "HK" instead reads "theme_lb".
		if (_s_theme.Equals("HK"))
		{
			_s_language = "lb";
		}

		btnset.lbl_theme.text = Localization.Get("theme_" + _s_language.ToLower());
		btnset.lbl_theme_desc.text = Localization.Get("theme_" + _s_language.ToLower() + "_desc");
		
		// The prev button is hidden at index 0 and the next button at the last index (6 with the
		// seven themes listed).
		Utils.SetActive(btnset.btn_prev.gameObject, i_index > 0);
		Utils.SetActive(btnset.btn_next.gameObject, i_index < l_themes.Count - 1);
		
		// Free mode hides the back button, so a theme has to be picked.
		Utils.SetActive(btnset.btn_back.gameObject, !b_free);
	}

	[Space (20)]
	public Transform trans_parent_bot;
	public Transform pos_parent_bot;
	public Transform pos_parent_bot_bought_all;
	public void UpdateBotParent()
	{
		// In free mode, or once all themes are owned, the buy-all button is hidden and the bottom
		// group and the buildings move to their alternate positions.
		if (b_free || PlayerData.Instance.b_allTheme)
		{
			trans_parent_bot.position = pos_parent_bot_bought_all.position;
			btn_buyAll.gameObject.SetActive(false);
			trans_buildings.position = pos_buildings_bought_all.position;
		}
		else
		{
			trans_parent_bot.position = pos_parent_bot.position;
			btn_buyAll.InitBuyAll(()=>{ BuyAll(); });
			btn_buyAll.gameObject.SetActive(true);
			trans_buildings.position = pos_buildings.position;
		}
	}

	[Space (20)]
	public Transform trans_buildings;
	public Transform pos_buildings;
	public Transform pos_buildings_bought_all;


	[ContextMenu("Init A")]
	public void InitAsFree()
	{
		b_free = true;
		lbl_title.text = Localization.Get("startSelectingTheme");
		Utils.SetActive(go_free, true);

		UpdateBotParent();

		Animate (0, true);
	}
	
	[ContextMenu("Init B")]
	public void Init()
	{
		b_free = false;
		lbl_title.text = Localization.Get("selectingTheme");
		Utils.SetActive(go_free, false);
	
		UpdateBotParent();

		Animate (0, true);
	}

	public void Animate (int _i, bool _immediate = false)
	{
		i_index = _i;

		// In immediate mode the buttons are updated and the grid snaps with no clips. Otherwise
		// the grid scrolls, the close clip plays, the button set is refreshed at the midpoint, and
		// then the open clip plays. Killing the sequence by instance ID means rapid Next or Prev
		// calls keep only the latest transition.
		if (_immediate)
		{
			UpdateBtnSet();
			
			Utils.CenterGridItemWithPanel (grid, i_index, panel.GetComponent<UIScrollView>(), true);
		}
		else
		{
			Utils.CenterGridItemWithPanel (grid, i_index, panel.GetComponent<UIScrollView>(), false);

			anim.Stop("updateThemeOpen");
			anim.Stop("updateThemeClose");

			DOTween.Kill (GetInstanceID (), false);
			DOTween.Sequence ().SetId (GetInstanceID ())
				.Append (DOTweenUtil.DOPlayTweenAnimation (anim, "updateThemeClose", true, true))
				.AppendCallback (()=>{
					UpdateBtnSet();
					anim.Play("updateThemeOpen", true, true);
				});
		}
	}

	[ContextMenu("Center")]
	public void CenterNearestItem ()
	{
		Vector3[] localCorners = scroll.panel.worldCorners;
		// Corners 0 and 2 are opposite corners, so their midpoint is the panel centre. That centre
		// is then moved against the damped scroll momentum (scaled by 0.01), so a flick picks the
		// item the motion is heading toward.
		Vector3 panelXY = (localCorners [2] + localCorners [0]) * 0.5f;
		
		
		Vector3 calculatedMomentum = scroll.currentMomentum * scroll.momentumAmount;
		Vector3 modifiedMomentum = NGUIMath.SpringDampen (ref calculatedMomentum, 9, 2);
		
		Vector3 predictedDragPos = panelXY - modifiedMomentum * 0.01f;
		
		float minDist = float.MaxValue;
		Transform centermost = null;
		int itemIndex = 0;
		int itemIndex_real = 0;
		var children = grid.GetChildList ();
		for (int i = 0, imax = children.Count, j = 0; i < imax; ++i) 
		{
			Transform t = children [i];
			// Inactive children are skipped, but itemIndex keeps the raw child index, and that is
			// the value compared with i_index.
			if (!t.gameObject.activeInHierarchy) continue;
			
			float dist = Vector3.SqrMagnitude (t.position - predictedDragPos);
			if (dist < minDist) 
			{
				minDist = dist;
				centermost = t;
				itemIndex = i;
				itemIndex_real = j;
			}
			j++;
		}

		// If the nearest item is already selected, the grid only scrolls back to centre it,
		// without the close and open clips.
		if (itemIndex != i_index)
		{
			Animate(itemIndex);
		}
		else
			Utils.CenterGridItemWithPanel (grid, itemIndex, scroll, false);
	}

	public void Next()
	{
		if (i_index < l_themes.Count - 1)
		{
			i_index ++;
			// Animate sets i_index again to the value it already holds here.
			Animate(i_index);
		}
	}

	public void Prev()
	{
		if (i_index > 0)
		{
			i_index --;
			Animate(i_index);
		}
	}


	/// <summary>
	/// Called after a purchase so the buy buttons and the buy-all layout reflect the new ownership.
	/// </summary>
	public void BoughtTheme()
	{
		UpdateBtnSet();
		UpdateBotParent();
	}

	void SelectThemeFree (string _s)
	{
		UIController.Instance.Theme_UnlockFree(_s);
	}

	void SelectTheme (string _s)
	{
		UIController.Instance.Theme_Change (_s);
	}

	void BuyWithIap (string _s)
	{
		UIController.Instance.Theme_Buy_IAP(_s);
	}

	void BuyWithCoin (string _s)
	{
		UIController.Instance.Theme_Buy_Coin(_s);
	}

	void BuyAll ()
	{
		UIController.Instance.Theme_Buy_All();
	}

	#endregion

	protected override void OnBeginShow ()
	{
		base.OnBeginShow ();

		DOTween.Kill (GetInstanceID (), false);
		anim.Play ("updateThemeOpen", true, true);
		anim.Stop ("updateThemeClose");
	}

	protected override void OnBeginHide ()
	{
		base.OnBeginHide ();
		
		DOTween.Kill (GetInstanceID (), false);
		anim.Play ("updateThemeClose", true, true);
		anim.Stop ("updateThemeOpen");
	}

	float f_dragStart_offset;
	float f_dragStart_time;

	void OnDragStart ()
	{
		f_dragStart_time = Time.realtimeSinceStartup;
		f_dragStart_offset = panel.clipOffset.x;
	}

	void OnDragFinish ()
	{
		float _f = panel.clipOffset.x - f_dragStart_offset;
		// A swipe counts when it lasts under 0.5 s and moves the clip offset more than 50 units.
		// For example, an offset change of +80 in 0.3 s at index 2 moves to index 3. A negative
		// change moves back one. Slow or short drags, and swipes past either end, snap to the
		// nearest item.
		if ((Time.realtimeSinceStartup - f_dragStart_time < 0.5f) && Mathf.Abs(_f) > 50f)
		{
			if (_f > 0)
			{
				if (i_index < l_themes.Count - 1)
				{
					Next();
				}
				else
				{
					CenterNearestItem();
				}
			}
			else
			{
				if (i_index > 0)
				{
					Prev ();
				}
				else
				{
					CenterNearestItem();
				}
			}
		}
		else
		{
			CenterNearestItem();
		}
	}

	public override void Start ()
	{
		base.Start ();

		// The drag handlers are attached once, when the component starts.
		scroll.onDragStarted += OnDragStart;
		scroll.onDragFinished += OnDragFinish;
	}

	public void LateUpdate ()
	{
		// The Instance null check lets this run safely before the UI controller exists. The back
		// key closes whichever view is on top.
		if (UIController.Instance!=null && UIController.Instance.LateUpdate_BackBtn (UIView.Theme))
		{
			//trigger back event
			UIController.Instance.RemoveViewOnTop ();
		}
	}
}
