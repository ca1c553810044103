/*
 * Drives a character screen: it shows one character's art, level, experience, skills and the
 * action that fits its state (level up, unlock, energy refill or a link to another game), plus a
 * grid of selectable character buttons for each game. Init builds everything, and InitInfo redraws
 * the info side each time the character changes, levels up, unlocks or refills. Update animates
 * the energy hearts, recharge timers and sale countdowns every frame, and LateUpdate moves a
 * keyboard cursor over the parallel lists l_btns and l_mats. A tutorial, tracked by i_tut and
 * finished for good by the PlayerPrefs key "tut_mp_char_done", gates some skill clicks until it
 * ends.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class MPComponent_Char : GenericMenuViewComponent
{
	/// <summary>
	/// Only the name label is refreshed when the language changes, and only while the view is
	/// showing; every other label keeps its text until InitInfo runs again.
	/// </summary>
	private void OnLocalize()
	{
		if(isShowing)
		{
			lbl_char_name.text = ResourceController.Instance.GetCharName(m_s_currentCharID);
		}
	}

    #region interface elements
    [Space(20f)]
    public UITexture tex_char;

    [Space(50f)]
    public UILabel lbl_char_name;
    public UILabel lbl_char_lvl;
    public UISlider sld_char_exp;
    public UITexture tex_char_icon;

    [Space(20f)]
    public GameObject go_char_lvl_up;

    [Space(5f)]
    public GameObject go_char_lvl_up_IAP;
    public UILabel lbl_char_lvl_up_IAP;

    [Space(5f)]
    public GameObject go_char_lvl_up_coin;
    public UILabel lbl_char_lvl_up_coin;
    public UISprite spr_char_lvl_up_coin;

    [Space(5f)]
    public GameObject go_char_lvl_up_mpCoin;
    public UILabel lbl_char_lvl_up_mpCoin;

    [Space(5f)]
    public GameObject go_char_lvl_up_sale;
    public UILabel lbl_char_lvl_up_sale;
    public UILabel lbl_char_lvl_up_sale_time;
    /// <summary>
    /// Sale found for the current level-up price; Update reads it each frame for the countdown
    /// label and to show or hide the sale badge.
    /// </summary>
    private SaleData sale_char_lvl_up;
    #endregion

    [Space(20f)]
    public List<MPComponent_Char_Skill_List> l_skill;

    #region interface elements
    [Space(20f)]
    public GenericMenuViewBtn btn_char_lvlUp;

    [Space(20f)]
    public GameObject go_char_unlock;
    public GenericMenuViewBtn btn_char_unlock;

    [Space(5f)]
    public GameObject go_char_unlock_IAP;
    public UILabel lbl_char_unlock_IAP;

    [Space(5f)]
    public GameObject go_char_unlock_coin;
    public UILabel lbl_char_unlock_coin;
    public UISprite spr_char_unlock_coin;

    [Space(5f)]
    public GameObject go_char_unlock_mpCoin;
    public UILabel lbl_char_unlock_mpCoin;

    [Space(5f)]
    public GameObject go_char_unlock_sale;
    public UILabel lbl_char_unlock_sale;
    public UILabel lbl_char_unlock_sale_time;
    /// <summary>
    /// Sale found for the current unlock price; Update uses it just as it uses sale_char_lvl_up.
    /// </summary>
    private SaleData sale_char_unlock;

    [Space(20f)]
    public GameObject go_char_energy;

    public GenericMenuViewBtn btn_char_energy_refill;

    [Space(5f)]
    public GameObject go_char_energy_full;
    /// <summary>
    /// One sprite per energy slot; Update indexes these up to GetMaxCharEnergy, so each list needs
    /// at least that many entries.
    /// </summary>
    public List<UISprite> l_energy_full;

    [Space(5f)]
    public GameObject go_char_energy_used;
    public UILabel lbl_char_energy_used_recharge;
    public List<UISprite> l_energy_used;

    [Space(5f)]
    public GameObject go_char_energy_empty;
    public UILabel lbl_char_energy_empty_recharge;
    public List<UISprite> l_energy_empty;

    [Space(20f)]
    public GameObject go_char_app;
    public GenericMenuViewBtn btn_char_app;
    public UITexture tex_char_app;

    [Space(20f)]
    public MPComponent_Char_Btn prefab_char_btn;
    public UIGrid grid_char_btn_US;
    public UIGrid grid_char_btn_RU;
    public UILabel lbl_char_btn_RU_soon;
    public UIGrid grid_char_btn_UK;
    public UILabel lbl_char_btn_UK_soon;
    #endregion

    #region interface elements
    [Space(20f)]
    public GenericMenuViewBtn btn_next;
    public GenericMenuViewBtn btn_back;
    #endregion

    #region vfx
    [Space(20f)]
    public ParticleSystem ps_lvl;
    public ParticleSystem ps_unlock;
    public List<ParticleSystem> ps_refill_big;
    public List<ParticleSystem> ps_refill;
    #endregion

    #region tutorial
    [Space(20f)]
    public UITweenerAnimation twn_tut;
    public UIPanel p_tut;
    public GameObject go_tut;
    public Camera cam_tut;
    #endregion

    #region private data
    /// <summary>
    /// Character buttons made by InitPanel in US, RU, UK order; Update and RefreshPanel walk this
    /// list.
    /// </summary>
    List<MPComponent_Char_Btn> m_l_btns = new List<MPComponent_Char_Btn>();
    string m_s_currentCharID;

    /// <summary>
    /// Navigable buttons in a fixed order: 0 level up, 1 unlock, 2 energy refill, then one entry
    /// per character button, then back and next. l_mats holds one KeyboardMatrix per entry at the
    /// same index, so both lists must always grow together.
    /// </summary>
    List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    /// <summary>
    /// Every UISprite under each l_btns entry, including inactive ones, at the same index as its
    /// button, so LateUpdate can brighten the whole selected button.
    /// </summary>
    List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    /// <summary>
    /// False after each InitInfo, so the first Update pass only sets heart sprites and plays no
    /// refill particles; later passes play particles when a heart turns from empty to full.
    /// </summary>
    bool b_initPS;
    /// <summary>
    /// Tutorial step: 0 means no tutorial is running, 1 is the first step (Tutorial_1) and 2 the
    /// second (Tutorial_2).
    /// </summary>
    int i_tut;
    /// <summary>
    /// Seconds since the current tutorial step began; taps are ignored until it reaches 1 so one
    /// tap can't skip two steps.
    /// </summary>
    float f_tut_timer;
    /// <summary>
    /// Index into l_btns of the keyboard-selected button, or -1 when nothing is selected.
    /// </summary>
    int i_current;
    #endregion

    #region interface methods
    /// <summary>
    /// Public entry point so OnFinishShow can be started from outside the class.
    /// </summary>
    public void FinishShow() { OnFinishShow(); }

    /// <summary>
    /// Puts the tutorial overlay at the start of Tutorial_1 while the done key is missing, and
    /// clears the keyboard selection each time the view begins to show.
    /// </summary>
    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        if(! PlayerPrefs.HasKey("tut_mp_char_done"))
        {
            twn_tut.gameObject.SetActive(true);
            twn_tut.Reset("Tutorial_1", false);
            i_tut = 1;
        }
        else
        {
            i_tut = 0;
        }

        i_current = -1;
    }

    /// <summary>
    /// Starts the Tutorial_1 animation once the show has finished and resets f_tut_timer, so the
    /// one-second tap guard counts from this moment.
    /// </summary>
    protected override void OnFinishShow()
    {
        base.OnFinishShow();

        if(! PlayerPrefs.HasKey("tut_mp_char_done"))
        {
            twn_tut.gameObject.SetActive(true);
            twn_tut.Play("Tutorial_1", true, true);
            i_tut = 1;
            f_tut_timer = 0f;
        }
        else
        {
            i_tut = 0;
        }
    }

    /// <summary>
    /// Must run before the view is used: it rebuilds l_btns and l_mats from scratch, so their
    /// indexes line up with the fixed order described at l_btns.
    /// </summary>
    public void Init(string _cID)
    {
        m_s_currentCharID = _cID;
		i_current = -1;

		l_btns.Clear();
		l_btns.Add(btn_char_lvlUp);
		l_btns.Add(btn_char_unlock);
		l_btns.Add(btn_char_energy_refill);

		l_mats.Clear();
		l_mats.Add(KeyboardMatrix.Vertical());
		l_mats.Add(KeyboardMatrix.Vertical());
		l_mats.Add(KeyboardMatrix.Vertical());

        // InitPanel appends the character buttons to l_btns, so it has to run after the first
        // three entries are added and before the matrices below are sized from l_btns.Count.
        InitInfo(_cID);
        InitPanel();

		// One matrix per character button, added before RefreshPanel, which writes into l_mats[3 +
		// i].
		for(int i = 3; i < l_btns.Count; i ++)
		{
			l_mats.Add(KeyboardMatrix.Both());
		}
		RefreshPanel();
		// With the offsets read relative to the entry's own index, the first rows point down four
		// places. Example with 8 character buttons (Count 11, indexes 3 to 10): indexes 3 to 6 get
		// down 4, so 3 goes to 7.
		for(int i = 3; i < l_btns.Count - 4; i ++)
		{
			l_mats[i].SetDown(4);
		}
		// For indexes 7 onward, up is -4 and down is Count - 1 - i + 2, so i plus down always
		// equals Count + 1, the index btn_next gets below. With Count 11: index 7 gets down 5 and
		// index 10 gets down 2, and both land on 12.
		for(int i = 7; i < l_btns.Count; i ++)
		{
			l_mats[i].SetUp(-4);
			l_mats[i].SetDown(l_btns.Count - 1 - i + 2);
		}

		l_btns.Add(btn_back);
		l_btns.Add(btn_next);
		// Back lands at index Count and next at Count + 1; back's right step of 1 and next's left
		// step of -1 join the two, and next carries priority 1.
		l_mats.Add(KeyboardMatrix.Vertical().SetDown(0).SetRight(1).SetUp(-3));
		l_mats.Add(KeyboardMatrix.Vertical().SetUp(-4).SetLeft(-1).SetPriority(1));

        btn_next.s_sfx = "mp_confirm_btn";
        btn_back.s_sfx = "mp_reject_btn";
		btn_next.SetCallback(UIController_MP.Instance.Char_SkinSelect);
		btn_back.SetCallback(UIController.Instance.Back_Simu);

        twn_tut.gameObject.SetActive(false);
        // While the tutorial is pending, the go_tut object is moved under p_tut on the Tutorial
        // layer; the tutorial-ending callbacks move it back to p_tut's parent on the UI layer.
        if(! PlayerPrefs.HasKey("tut_mp_char_done"))
        {
			Utils.SetLayerRecursively(this.go_tut.gameObject, LayerMask.NameToLayer("Tutorial"));
            go_tut.transform.parent = p_tut.transform;
			p_tut.gameObject.SetActive(true);
        }

        // Runs last so the sprite lists cover back and next too and stay index-aligned with
        // l_btns.
        l_sprs.Clear();
        for(int i = 0; i < l_btns.Count; i ++)
        {
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    /// <summary>
    /// Redraws everything for one character id; the lambdas it registers capture _cID, so each call
    /// rebinds the buttons to the id it was given.
    /// </summary>
    private void InitInfo(string _cID)
    {
        b_initPS = false;

        #region skill
        tex_char.mainTexture = ResourceController.Instance.GetCharBasicImage(_cID);
        tex_char.MakePixelPerfect();

        lbl_char_name.text = ResourceController.Instance.GetCharName(_cID);

        // A character not owned shows level 1 with an empty bar; owned ones show their saved level
        // and progress.
        if(! GameUtils.IsCharOwned(_cID))
        {
            lbl_char_lvl.text = 1.ToString();

            sld_char_exp.value = 0.0f;
        }
        else
        {
            CharData l_CD = PlayerData.Instance.GetCharData(_cID);

            lbl_char_lvl.text = l_CD.i_lvl.ToString();

            // At max level the bar is full; otherwise it shows the fraction toward the next level,
            // e.g. f_exp 30 with 120 needed gives 0.25.
            sld_char_exp.value = l_CD.i_lvl != GameSettings.Instance.GetCharMaxLvl(_cID) ?
                l_CD.f_exp / GameSettings.Instance.GetCharExpForLvlUp(_cID, l_CD.i_lvl) : 1.0f;
        }

        tex_char_icon.mainTexture = ResourceController.Instance.GetCharIcon(_cID);
        tex_char_icon.MakePixelPerfect();

        // The level-up block appears only for an owned character that CanLvlUpChar allows; all
        // price variants are hidden first so just the one matching p.type is left visible.
        if(GameUtils.IsCharOwned(_cID) && PlayerData.Instance.CanLvlUpChar(_cID))
        {
            go_char_lvl_up_IAP.SetActive(false);
            go_char_lvl_up_coin.SetActive(false);
            go_char_lvl_up_mpCoin.SetActive(false);
            go_char_lvl_up_sale.SetActive(false);

            CharData l_charData = PlayerData.Instance.GetCharData(_cID);
            go_char_lvl_up.SetActive(true);

            PriceData p = PriceController.Instance.GetCharLvlUpPrice(_cID, l_charData.i_lvl);
            {
                switch(p.type)
                {
                    case PriceType.IAP:
                    {
                        go_char_lvl_up_IAP.SetActive(true);
                        lbl_char_lvl_up_IAP.text = IAPController.GetInstance().getStoreKitProduct(p.s_iap).metadata.localizedPriceString;
                    }
                    break;

                    case PriceType.Coin:
                    {
                        go_char_lvl_up_coin.SetActive(true);
                        lbl_char_lvl_up_coin.text = p.i_coin.ToString();

                        // Coin prices are shown with the gem sprite, and the sprite width is reset
                        // to fit its aspect.
                        spr_char_lvl_up_coin.spriteName = "icon_gem";
                        spr_char_lvl_up_coin.SetSpriteWidthByAspect();
                    }
                    break;

                    case PriceType.MPCoin:
                    {
                        go_char_lvl_up_mpCoin.SetActive(true);
                        lbl_char_lvl_up_mpCoin.text = p.i_mpCoin.ToString();
                    }
                    break;
                }
            }

            sale_char_lvl_up = null;
            // A discount shows the percent off as "-20%" for 20, and keeps the sale so Update can
            // count it down.
            if(p.b_discount)
            {
                go_char_lvl_up_sale.SetActive(true);
                lbl_char_lvl_up_sale.text = string.Format("-{0}%", p.f_discount_off_percent);

                sale_char_lvl_up = PriceController.Instance.GetSaleData(p.s_saleID);
            }
        }
        else
        {
            go_char_lvl_up.SetActive(false);
        }

        btn_char_lvlUp.s_sfx = "mp_confirm_btn";
        btn_char_lvlUp.SetCallback(() => { UIController_MP.Instance.Char_LvlUp(_cID); });

        for(int i = 0; i < l_skill.Count; i ++)
        {
            l_skill[i].gameObject.SetActive(false);
        }

        // Four named characters use fixed skill slots 0 to 3. Only the first one routes its
        // callbacks through the Tutorial_ methods, so the tutorial can hold back its skill clicks.
        if(_cID == Chars.wolverine)
        {
            l_skill[0].Init(_cID, (i) => { Tutorial_ShowInfo(l_skill[0], i); }, (i) => { Tutorial_HideInfo(l_skill[0], i); }, (i) => { Tutorial_ShowDemo(l_skill[0], i); });

            l_skill[0].gameObject.SetActive(true);
        }
        else if(_cID == Chars.flash)
        {
            l_skill[1].Init(_cID, (i) => { l_skill[1].ShowInfo(i); }, (i) => { l_skill[1].HideInfo(i); }, (i) => { l_skill[1].ShowDemo(i); });

            l_skill[1].gameObject.SetActive(true);
        }
        else if(_cID == Chars.catwoman)
        {
            l_skill[2].Init(_cID, (i) => { l_skill[2].ShowInfo(i); }, (i) => { l_skill[2].HideInfo(i); }, (i) => { l_skill[2].ShowDemo(i); });

            l_skill[2].gameObject.SetActive(true);
        }
        else if(_cID == Chars.joker)
        {
            l_skill[3].Init(_cID, (i) => { l_skill[3].ShowInfo(i); }, (i) => { l_skill[3].HideInfo(i); }, (i) => { l_skill[3].ShowDemo(i); });

            l_skill[3].gameObject.SetActive(true);
        }
        else
        {
            // Other ids drop every "c" and parse the rest as a 1-based slot number, e.g. "c5"
            // becomes 5 and uses l_skill[4]. If the parse fails, no skill list is shown.
            int i = 0;
            if(int.TryParse(_cID.Replace("c", string.Empty), out i))
            {
                int _i = i - 1;

                l_skill[_i].Init(_cID, (s) => { l_skill[_i].ShowInfo(s); }, (s) => { l_skill[_i].HideInfo(s); }, (s) => { l_skill[_i].ShowDemo(s); });

                l_skill[_i].gameObject.SetActive(true);
            }
        }
        #endregion

        #region unlock
        // All three state blocks are hidden first, and at most one of them is turned back on by
        // the chain below.
        go_char_unlock.SetActive(false);
        go_char_unlock_sale.SetActive(false);

        go_char_energy.SetActive(false);

        go_char_app.SetActive(false);

        // Unlock is offered only when the character isn't tied to another game and isn't owned
        // yet; the price display works like the level-up block.
        if(! GameSettings.Instance.IsCharLockedByGameID(_cID, GameUtils.GameID()) &&
           !GameUtils.IsCharOwned(_cID))
        {
            go_char_unlock.SetActive(true);

            btn_char_unlock.s_sfx = "mp_confirm_btn";
            btn_char_unlock.SetCallback(() => { UIController_MP.Instance.Char_Unlock(_cID); });

            go_char_unlock_IAP.SetActive(false);
            go_char_unlock_coin.SetActive(false);
            go_char_unlock_mpCoin.SetActive(false);
            go_char_unlock_sale.SetActive(false);

            PriceData p = PriceController.Instance.GetCharUnlockPrice(_cID);
            {
                switch(p.type)
                {
                    case PriceType.IAP:
                    {
                        go_char_unlock_IAP.SetActive(true);
                        lbl_char_unlock_IAP.text = IAPController.GetInstance().getStoreKitProduct(p.s_iap).metadata.localizedPriceString;
                    }
                    break;

                    case PriceType.Coin:
                    {
                        go_char_unlock_coin.SetActive(true);
                        lbl_char_unlock_coin.text = p.i_coin.ToString();

                        spr_char_unlock_coin.spriteName = "icon_gem";
                        spr_char_unlock_coin.SetSpriteWidthByAspect();
                    }
                    break;

                    case PriceType.MPCoin:
                    {
                        go_char_unlock_mpCoin.SetActive(true);
                        lbl_char_unlock_mpCoin.text = p.i_mpCoin.ToString();
                    }
                    break;
                }
            }

            sale_char_unlock = null;
            if(p.b_discount)
            {
                go_char_unlock_sale.SetActive(true);
                lbl_char_unlock_sale.text = string.Format("-{0}%", p.f_discount_off_percent);

                sale_char_unlock = PriceController.Instance.GetSaleData(p.s_saleID);
            }
        }
        else if(! GameUtils.IsCharLocked(_cID))
        {
            go_char_energy.SetActive(true);

            btn_char_energy_refill.s_sfx = "mp_confirm_btn";
            btn_char_energy_refill.SetCallback(() => { UIController_MP.Instance.Char_RefillEnergy(_cID); });
        }
        else if(GameSettings.Instance.IsCharLockedByGameID(_cID, GameUtils.GameID()))
        {
            go_char_app.SetActive(true);

            btn_char_app.s_sfx = "mp_confirm_btn";
            btn_char_app.SetCallback(() => { UIController_MP.Instance.Char_GoToAppStore(_cID); });
            tex_char_app.mainTexture = ResourceController.Instance.GetGameIcon(GameSettings.Instance.GetGameIDOfChar(_cID));
        }
        #endregion
    }

    /// <summary>
    /// Rebuilds the per-game button grids from GameSettings, destroying old children first. It
    /// appends to l_btns without clearing it, so only Init may call it, after that list has been
    /// reset.
    /// </summary>
    private void InitPanel()
    {
        m_l_btns.Clear();

        #region US
        // The template is hidden so it isn't itself a visible or navigable button.
        prefab_char_btn.gameObject.SetActive(false);

        List<string> l_us_cIDs = GameSettings.Instance.CharIDListByGameID(Games.US);
        NGUITools.DestroyChildren(grid_char_btn_US.transform);
        for(int i = 0; i < l_us_cIDs.Count; i ++)
        {
            // The id is copied into a local variable on each pass so each button's callback
            // selects its own character.
            string _cID = l_us_cIDs[i];

            MPComponent_Char_Btn t = grid_char_btn_US.transform.InstantiateTo(prefab_char_btn);

            m_l_btns.Add(t);
            t.Init(_cID, () => { CharSelected(_cID); });

            l_btns.Add(t.btn_click);
        }
        // Tells the UIGrid to lay out the new children.
        grid_char_btn_US.repositionNow = true;
        #endregion

        #region RU
        NGUITools.DestroyChildren(grid_char_btn_RU.transform);

        List<string> l_ru_cIDs = GameSettings.Instance.CharIDListByGameID(Games.RU);
        // A game with no characters hides its grid and shows its "soon" label instead.
        if(l_ru_cIDs.Count == 0)
        {
            grid_char_btn_RU.gameObject.SetActive(false);
            lbl_char_btn_RU_soon.gameObject.SetActive(true);
        }
        else
        {
            grid_char_btn_RU.gameObject.SetActive(true);
            lbl_char_btn_RU_soon.gameObject.SetActive(false);

            NGUITools.DestroyChildren(grid_char_btn_RU.transform);
            for(int i = 0; i < l_ru_cIDs.Count; i ++)
            {
                string _cID = l_ru_cIDs[i];

                MPComponent_Char_Btn t = grid_char_btn_RU.transform.InstantiateTo(prefab_char_btn);

                m_l_btns.Add(t);
                t.Init(_cID, () => { CharSelected(_cID); });

                l_btns.Add(t.btn_click);
            }
            grid_char_btn_RU.repositionNow = true;
        }
        #endregion

        #region UK
        NGUITools.DestroyChildren(grid_char_btn_UK.transform);

        List<string> l_uk_cIDs = GameSettings.Instance.CharIDListByGameID(Games.UK);
        if(l_uk_cIDs.Count == 0)
        {
            grid_char_btn_UK.gameObject.SetActive(false);
            lbl_char_btn_UK_soon.gameObject.SetActive(true);
        }
        else
        {
            grid_char_btn_UK.gameObject.SetActive(true);
            lbl_char_btn_UK_soon.gameObject.SetActive(false);

            NGUITools.DestroyChildren(grid_char_btn_UK.transform);
            for(int i = 0; i < l_uk_cIDs.Count; i ++)
            {
                string _cID = l_uk_cIDs[i];

                MPComponent_Char_Btn t = grid_char_btn_UK.transform.InstantiateTo(prefab_char_btn);

                m_l_btns.Add(t);
                t.Init(_cID, () => { CharSelected(_cID); });

                l_btns.Add(t.btn_click);
            }
            grid_char_btn_UK.repositionNow = true;
        }
        #endregion
    }

    /// <summary>
    /// Marks which character button is current, then points the up-links of the US buttons at
    /// whichever action button is visible. It writes l_mats[3 + i], so those matrices must already
    /// exist.
    /// </summary>
    private void RefreshPanel()
    {
        for(int i = 0; i < m_l_btns.Count; i ++)
        {
            string _cID = m_l_btns[i].s_cID;
            m_l_btns[i].Refresh(m_s_currentCharID == _cID);
        }

		// Only the first US-count character entries are touched; this matches l_btns because US
		// buttons are added first. Example: with the unlock block visible, entry 3 goes up -2 and
		// entry 4 goes up -3, which both reach index 1 (unlock); with energy visible, both reach
		// index 2 (refill).
		for(int i = 0, _i = GameSettings.Instance.CharIDListByGameID(Games.US).Count; i < _i; i ++)
		{
			if(go_char_unlock.activeInHierarchy)
			{
				l_mats[i + 3].SetUp(-2 - i);
			}
			else if(go_char_energy.activeInHierarchy)
			{
				l_mats[i + 3].SetUp(-1 - i);
			}
		}
    }

    /// <summary>
    /// Switches the displayed character, tells UIController_MP about the choice, then refreshes
    /// highlights and links; InitInfo must come first so RefreshPanel sees the new visible action
    /// block.
    /// </summary>
    public void CharSelected(string _cID)
    {
        m_s_currentCharID = _cID;

        InitInfo(_cID);
        UIController_MP.Instance.Char_SelectChar(_cID);

        RefreshPanel();

        anim.Play("changeChar");
    }
    #endregion

    #region player hits
    /// <summary>
    /// The ContextMenuItem on this empty field lets the effect be started from the inspector.
    /// </summary>
    [Space(50f)]
    [ContextMenuItem("Begin", "CharLvledUp")]
    public DebugEmpty RightClickLvlUpVFX;

    [ContextMenu("Test Lvl up VFX")]
    public void CharLvledUp()
    {
        AudioSet.playSFX("mp_lvl_up");
        anim.Play("levelup");

        if(ps_lvl != null) { ps_lvl.Play(true); }

        InitInfo(m_s_currentCharID);
        RefreshPanel();
    }

    [ContextMenuItem("Begin", "CharUnlocked")]
    public DebugEmpty RightClickUnlockVFX;

    [ContextMenu("Test Unlock VFX")]
    public void CharUnlocked()
    {
        AudioSet.playSFX("unlock_char");
        anim.Play("unlockChar");

        if(ps_unlock != null) { ps_unlock.Play(true); }

        InitInfo(m_s_currentCharID);
        RefreshPanel();
    }

    /// <summary>
    /// Big refill particles play on each of the first three hearts that still show empty, and this
    /// check is made before InitInfo. InitInfo then clears b_initPS, so the next Update sets the
    /// full sprites without playing the effect again.
    /// </summary>
    public void CharRefilledEnergyByAd()
    {
        AudioSet.playSFX("mp_refill");

        for(int i = 0; i < 3; i ++)
        {
            if(l_energy_full[i].spriteName == "icon_heart_empty")
            {
                ps_refill_big[i].Play(true);
            }
        }

        InitInfo(m_s_currentCharID);
        RefreshPanel();
    }

    [ContextMenuItem("Begin", "CharRefilledEnergyByAd_Test")]
    public DebugEmpty RightClickRefillVFX;

    [ContextMenu("Test Refill VFX")]
    public void CharRefilledEnergyByAd_Test()
    {
        AudioSet.playSFX("mp_refill");

        InitInfo(m_s_currentCharID);
        RefreshPanel();

        for(int i = 0; i < 3; i ++)
        {
            if(go_char_energy_full.activeInHierarchy)
            {
                ps_refill_big[i].Play(true);
            }

            if(go_char_energy_used.activeInHierarchy)
            {
                ps_refill[i].Play(true);
            }
        }
    }
    #endregion

    #region tutorial
    /// <summary>
    /// With no tutorial running, the tap passes straight to the skill list. During step 1, once the
    /// one-second guard has passed, it shows the info, saves the done key and plays Tutorial_End,
    /// then restores go_tut. During step 2 it does nothing.
    /// </summary>
    public void Tutorial_ShowInfo(MPComponent_Char_Skill_List _item, int _i)
    {
        if(i_tut == 0)
        {
            _item.ShowInfo(_i);
        }

        if(f_tut_timer < 1f) { return; }

        if(i_tut == 1)
        {
            _item.ShowInfo(_i);
            PlayerPrefs.SetInt("tut_mp_char_done", 1);

            DOTween.Sequence().Append(twn_tut.DOPlayTweenAnimation("Tutorial_End", true, true, false)).AppendCallback(() =>
            {
                twn_tut.gameObject.SetActive(false);
				Utils.SetLayerRecursively(this.go_tut, LayerMask.NameToLayer("UI"));
                go_tut.transform.parent = p_tut.transform.parent;
                p_tut.gameObject.SetActive(false);
                // go_tut is turned off and on again, which restarts it under its new parent and
                // layer.
                go_tut.SetActive(false);
                go_tut.SetActive(true);
            });
            // i_tut is cleared at once, before the end animation finishes, so later taps pass
            // through right away.
            i_tut = 0;
        }
    }

    /// <summary>
    /// Hiding is passed on only when no tutorial is running.
    /// </summary>
    public void Tutorial_HideInfo(MPComponent_Char_Skill_List _item, int _i)
    {
        if(i_tut == 0)
        {
            _item.HideInfo(_i);
        }
    }

    /// <summary>
    /// During step 2, after the guard, this ends the tutorial the same way as Tutorial_ShowInfo,
    /// but the demo opens only once the end animation has finished.
    /// </summary>
    public void Tutorial_ShowDemo(MPComponent_Char_Skill_List _item, int _i)
    {
        if(i_tut == 0)
        {
            _item.ShowDemo(_i);
        }

        if(f_tut_timer < 1f) { return; }

        if(i_tut == 2)
        {
            PlayerPrefs.SetInt("tut_mp_char_done", 1);

            DOTween.Sequence().Append(twn_tut.DOPlayTweenAnimation("Tutorial_End", true, true, false)).AppendCallback(() =>
            {
                twn_tut.gameObject.SetActive(false);
				Utils.SetLayerRecursively(this.go_tut, LayerMask.NameToLayer("UI"));
                go_tut.transform.parent = p_tut.transform.parent;
                p_tut.gameObject.SetActive(false);
                go_tut.SetActive(false);
                go_tut.SetActive(true);

                _item.ShowDemo(_i);
            });
            i_tut = 0;
        }
    }

    /// <summary>
    /// Tapping the overlay moves step 1 to step 2 (Tutorial_2) and restarts the guard timer.
    /// Tapping in step 2 ends the tutorial; this path doesn't toggle go_tut the way the skill-tap
    /// paths do.
    /// </summary>
    public void ClickedTutorial()
    {
        if(f_tut_timer < 1f) { return; }

        if(i_tut == 1)
        {
            twn_tut.Play("Tutorial_2", true, true);
            i_tut = 2;
            f_tut_timer = 0f;
        }
        else if(i_tut == 2)
        {
            PlayerPrefs.SetInt("tut_mp_char_done", 1);

            DOTween.Sequence().Append(twn_tut.DOPlayTweenAnimation("Tutorial_End", true, true, false)).AppendCallback(() =>
            {
                twn_tut.gameObject.SetActive(false);
				Utils.SetLayerRecursively(this.go_tut, LayerMask.NameToLayer("UI"));
                go_tut.transform.parent = p_tut.transform.parent;
                p_tut.gameObject.SetActive(false);
            });
            i_tut = 0;
            f_tut_timer = 0f;
        }
    }
    #endregion

    /// <summary>
    /// Redraws the parts that change over time; it does nothing while the view is hidden.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if(! isShowing) { return; }

        if(GameUtils.IsCharOwned(m_s_currentCharID))
        {
            CharData l_charData = PlayerData.Instance.GetCharData(m_s_currentCharID);
            // Each slot is full when energy left reaches its 1-based number: with max 3 and 2
            // left, slots 0 and 1 are full and slot 2 is empty.
            for(int i = 0; i < GameSettings.Instance.GetMaxCharEnergy(); i ++)
            {
                if(l_charData.i_energyLeft >= i + 1)
                {
                    if(l_energy_full[i].spriteName == "icon_heart_empty" && b_initPS)
                    {
                        if(go_char_energy_full.activeInHierarchy)
                        {
                            ps_refill_big[i].Play(true);
                        }

                        if(go_char_energy_used.activeInHierarchy)
                        {
                            ps_refill[i].Play(true);
                        }
                    }

                    // Hearts in the used block and the full block share one sprite name per slot.
                    l_energy_used[i].spriteName = l_energy_full[i].spriteName = "icon_heart_full";
                }
                else
                {
                    l_energy_used[i].spriteName = l_energy_full[i].spriteName = "icon_heart_empty";
                }
            }

            if(! b_initPS)
            {
                b_initPS = true;
            }

            // While energy is below max, both recharge labels show the seconds until
            // d_energyRefresh, clamped at 0; at full energy the labels keep their last state, but
            // their whole block is hidden.
            if(l_charData.i_energyLeft < GameSettings.Instance.GetMaxCharEnergy())
            {
                if(! lbl_char_energy_used_recharge.gameObject.activeSelf) lbl_char_energy_used_recharge.gameObject.SetActive(true);
                if(! lbl_char_energy_empty_recharge.gameObject.activeSelf) lbl_char_energy_empty_recharge.gameObject.SetActive(true);

                float f = Mathf.Clamp((float)(l_charData.d_energyRefresh - TimeController.Instance.d_currentTime), 0, float.MaxValue);

                lbl_char_energy_used_recharge.text = Utils.SecondsToString(f);
                lbl_char_energy_empty_recharge.text = Utils.SecondsToString(f);
            }

            // Exactly one block is active: empty at 0, used between 0 and max, full at max or
            // more.
            Utils.SetActive(go_char_energy_empty, l_charData.i_energyLeft == 0);
            Utils.SetActive(go_char_energy_used, l_charData.i_energyLeft > 0 && l_charData.i_energyLeft < GameSettings.Instance.GetMaxCharEnergy());
            Utils.SetActive(go_char_energy_full, l_charData.i_energyLeft >= GameSettings.Instance.GetMaxCharEnergy());
        }

        // A character button shows its energy bubble only when that character is owned and has no
        // energy left.
        for(int i = 0; i < m_l_btns.Count; i ++)
        {
            string _cID = m_l_btns[i].s_cID;
            if(GameUtils.IsCharOwned(_cID))
            {
                CharData l_charData = PlayerData.Instance.GetCharData(_cID);

                if(l_charData.i_energyLeft == 0)
                {
                    Utils.SetActive(m_l_btns[i].go_energyBubble, true);
                }
                else
                {
                    Utils.SetActive(m_l_btns[i].go_energyBubble, false);
                }
            }
            else
            {
                Utils.SetActive(m_l_btns[i].go_energyBubble, false);
            }
        }

        if(sale_char_lvl_up == null)
        {
            Utils.Enable(lbl_char_lvl_up_sale_time, false);
        }
        else
        {
            System.TimeSpan l_ts = System.TimeSpan.FromSeconds(sale_char_lvl_up.d_endTime - TimeController.Instance.d_currentTime);

            // More than 24 hours left shows whole days (90000 s is 25 h, so "1d"). Otherwise a
            // nonzero hour part shows "Nhr" (5400 s gives "1hr"), and under an hour it shows
            // minutes (1800 s gives "30m").
            if(l_ts.TotalHours > 24)
            {
                Utils.Enable(lbl_char_lvl_up_sale_time, true);
                lbl_char_lvl_up_sale_time.text = string.Format("{0}d", (int) l_ts.TotalDays);
            }
            else if(l_ts.Hours > 0)
            {
                Utils.Enable(lbl_char_lvl_up_sale_time, true);
                lbl_char_lvl_up_sale_time.text = string.Format("{0}hr", l_ts.Hours);
            }
            else
            {
                Utils.Enable(lbl_char_lvl_up_sale_time, true);
                lbl_char_lvl_up_sale_time.text = string.Format("{0}m", l_ts.Minutes);
            }

            // The sale badge follows PriceController, so it disappears once the sale ends even
            // though the saved sale data is kept.
            Utils.SetActive(go_char_lvl_up_sale, PriceController.Instance.IsOnSale(sale_char_lvl_up.ID));
        }

        if(sale_char_unlock == null)
        {
            Utils.Enable(lbl_char_unlock_sale_time, false);
        }
        else
        {
            System.TimeSpan l_ts = System.TimeSpan.FromSeconds(sale_char_unlock.d_endTime - TimeController.Instance.d_currentTime);

            // Same countdown as for level up, except that hours are shown with the suffix "h".
            if(l_ts.TotalHours > 24)
            {
                Utils.Enable(lbl_char_unlock_sale_time, true);
                lbl_char_unlock_sale_time.text = string.Format("{0}d", (int) l_ts.TotalDays);
            }
            else if(l_ts.Hours > 0)
            {
                Utils.Enable(lbl_char_unlock_sale_time, true);
                lbl_char_unlock_sale_time.text = string.Format("{0}h", l_ts.Hours);
            }
            else
            {
                Utils.Enable(lbl_char_unlock_sale_time, true);
                lbl_char_unlock_sale_time.text = string.Format("{0}m", l_ts.Minutes);
            }

            Utils.SetActive(go_char_unlock_sale, PriceController.Instance.IsOnSale(sale_char_unlock.ID));
        }

        // The guard timer runs only while a tutorial step is active and the show has finished.
        if(i_tut > 0 && hasFinishedShowing)
        {
            f_tut_timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Handles back, tutorial-skip and keyboard navigation after Update. Back doesn't return early,
    /// so the rest of the method still runs in that frame.
    /// </summary>
    private void LateUpdate()
    {
		if(UIController.Instance.LateUpdate_BackBtn(UIView.MP_Char))
		{
			UIController.Instance.Back_Simu();
		}

        // Enter during the tutorial ends it and returns, so the same key press can't also activate
        // a button.
        if(i_tut > 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Char))
        {
            PlayerPrefs.SetInt("tut_mp_char_done", 1);

            DOTween.Sequence().Append(twn_tut.DOPlayTweenAnimation("Tutorial_End", true, true, false)).AppendCallback(() =>
            {
                twn_tut.gameObject.SetActive(false);
                Utils.SetLayerRecursively(go_tut, LayerMask.NameToLayer("UI"));
                go_tut.transform.parent = p_tut.transform.parent;
                p_tut.gameObject.SetActive(false);
                go_tut.SetActive(false);
                go_tut.SetActive(true);
            });
            i_tut = 0;
            return;
        }

        // Navigation runs only while the "MP_Char" component is among those showing in the current
        // view.
        if(! UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("MP_Char")) { return; }

        for(int i = 0; i < l_sprs.Count; i ++)
        {
            for(int j = 0; j < l_sprs[i].Count; j ++)
            {
                // The selected button's sprites get gamma 1.1 and all others 1.0. This runs before
                // the cursor moves, so a new selection shows brighter from the next frame.
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1.0f;
            }
        }

        // While any of the view's animations is playing, the cursor neither moves nor activates
        // anything.
        for(int i = 0; i < anim.l_animations.Count; i ++)
        {
            if(anim.l_animations[i].IsPlaying()) { return; }
        }

		i_current = KeyboardMatrix.Validate(i_current, this.l_btns, this.l_mats);

		if(i_current == -1)
		{
			// With nothing selected, the first arrow key only picks a starting button through
			// KeyboardMatrix.Any.
			if(Input.GetKeyDown(KeyCode.LeftArrow) ||
				Input.GetKeyDown(KeyCode.RightArrow) ||
				Input.GetKeyDown(KeyCode.UpArrow) ||
				Input.GetKeyDown(KeyCode.DownArrow))
			{
				i_current = KeyboardMatrix.Any(this.l_btns, this.l_mats);
			}
		}
		else
		{
			// Several arrows pressed in one frame are applied one after another: up, down, left,
			// then right.
			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				i_current = KeyboardMatrix.Up(i_current, this.l_btns, this.l_mats);
			}
			if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				i_current = KeyboardMatrix.Down(i_current, this.l_btns, this.l_mats);
			}
			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				i_current = KeyboardMatrix.Left(i_current, this.l_btns, this.l_mats);
			}
			if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				i_current = KeyboardMatrix.Right(i_current, this.l_btns, this.l_mats);
			}

			// Enter runs the selected button's callback, the same one set for a click.
			if(i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Char))
			{
				l_btns[i_current].a_callback();
			}
		}
    }

    #region debug
    private void d_debug()
    {
    }
    #endregion
}
