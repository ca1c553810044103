/*
 * Drives the multiplayer character screen, where the player picks a skin for one character before
 * moving on. Init stores the character, skin and mode, then builds the preview, one
 * MPComponent_Skin_Btn per skin, and a single action area (app store, unlock, energy refill or
 * continue). Notifications such as UnlockedSkin and UnlockedChar rebuild parts of the screen after
 * purchases. While the screen shows, LateUpdate redraws the energy hearts and the sale timer,
 * gates the one-time tutorial, and moves a keyboard highlight through l_btns using the matching
 * KeyboardMatrix entries in l_mats. Init must run before the screen shows, because the navigation
 * lists are laid out by InitPanel and then InitBtns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixnonia;
using DG.Tweening;

public class MPComponent_Skin : GenericMenuViewComponent
{
    [Space(20)]
    public UITexture tex_char_icon; 
    public GameObject go_char_lv;
    public UISlider sld_char_exp;
    public UILabel lbl_char_lv;

    [Space(20)]
    public UILabel lbl_char;
    public UITexture tex_char;

    [Space(20)]
    public MPComponent_Skin_Btn prefab_char_btn;
    public UIGrid grid_char_btn;
    public UIPanel panel_char_btn;
    /// <summary>
    /// Holds one entry per skin of the current character, in the order GetCharSkinList returns;
    /// entry i maps to navigation index 4 * i.
    /// </summary>
    List<MPComponent_Skin_Btn> m_btns = new List<MPComponent_Skin_Btn>();

    [Space(20)]
    public GameObject go_char_unlock;
    public GenericMenuViewBtn btn_char_unlock;
    [Space(5)]
    public GameObject go_char_unlock_IAP;
    public UILabel lbl_char_unlock_IAP;
    [Space(5)]
    public GameObject go_char_unlock_coin;
    public UILabel lbl_char_unlock_coin;
    [Space(5)]
    public GameObject go_char_unlock_mpCoin;
    public UILabel lbl_char_unlock_mpCoin;
    [Space(5)]
    public GameObject go_char_unlock_sale;
    public UILabel lbl_char_unlock_sale;
    public UILabel lbl_char_unlock_sale_time;
    /// <summary>
    /// Set only when the unlock price is discounted; LateUpdate uses null to hide the sale
    /// countdown.
    /// </summary>
    SaleData sale_char_unlock;

    [Space(20)]
    public GameObject go_char_energy;
    public GenericMenuViewBtn btn_char_energy_refill;

    [Space(20)]
    public GameObject go_char_energy_left;
    public List<UISprite> l_char_energy_left;
    public UILabel lbl_char_energy_left;

    [Space(20)]
    public GameObject go_char_app;
    public GenericMenuViewBtn btn_char_app;
    public UITexture tex_char_app;
    
    [Space(20)]
    public GameObject go_next;
    public GenericMenuViewBtn btn_next;
    public UILabel lbl_next;
    
    [Space(20)]
    public GenericMenuViewBtn btn_back;

    [Space(20)]
    public ParticleSystem ps_unlock_char;
    public ParticleSystem ps_unlock_skin;
    public List<ParticleSystem> ps_refill;

    [Space(20)]
    public UITweenerAnimation twn_tut;
    public GenericMenuViewBtn btn_tut;
    public Camera cam_tut;

    private string m_cID;
    private string m_sID;
    private MPType m_type;
    /// <summary>
    /// Stays false until the first frame an owned character is drawn in LateUpdate, so hearts that
    /// are already full on first display do not fire refill particles.
    /// </summary>
    bool b_initPS = false;

    /// <summary>
    /// Tutorial step: 0 when inactive and 1 while the overlay waits for a click; any nonzero value
    /// also blocks the back button in LateUpdate.
    /// </summary>
    int i_tut = 0;
    /// <summary>
    /// Seconds since the tutorial step began, added up in LateUpdate; clicks are ignored until it
    /// reaches 1.
    /// </summary>
    float f_tut = 0;


    // ACCESIBILITY
    List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    /// <summary>
    /// Parallel to l_btns, so entry k holds the navigation links of button k. The layout is four
    /// entries per skin (select, ad, buy, buy_coin), then back, unlock, energy refill and next.
    /// </summary>
    List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    /// <summary>
    /// Holds one list per l_btns entry with all of that button's UISprites, inactive ones included,
    /// so the highlighted button can be brightened.
    /// </summary>
    List<List<UISprite>> l_sprs = new List<List<UISprite>>();
    /// <summary>
    /// Index into l_btns of the keyboard-highlighted button, or -1 when none is highlighted.
    /// </summary>
    int i_current = -1;

    void OnLocalize()
    {
        if(isShowing)
        {
            // Only the name is localized text here, so a language change rebuilds just that label
            // from the stored IDs.
            lbl_char.text = ResourceController.Instance.GetCharName(m_cID, m_sID);
        }
    }

    #region init

    public void Init(MPType _type, string _cID, string _sID)
    {
        m_cID = _cID;
        m_sID = _sID;
        m_type = _type;
        // The highlight is dropped because the button lists are rebuilt below.
        i_current = -1;

        l_btns.Clear();
        l_mats.Clear();

        // The order matters: InitPanel appends the four per-skin navigation entries first, and
        // InitBtns appends the four fixed ones after them.
        InitImage(_cID, _sID);
        InitPanel(_cID, _sID);
        InitBtns(_cID);

        twn_tut.gameObject.SetActive(false);
        i_tut = 0;

        // Built after both lists are complete, so l_sprs[k] matches l_btns[k].
        l_sprs.Clear();
        for(int i = 0; i < l_btns.Count; ++i)
        {
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    void InitImage(string _cID, string _skinID)
    {
        tex_char.mainTexture = ResourceController.Instance.GetCharSkinImage(_cID, _skinID);
        tex_char.MakePixelPerfect();
        tex_char_icon.mainTexture = ResourceController.Instance.GetCharIcon(_cID, _skinID);
        tex_char_icon.MakePixelPerfect();

        lbl_char.text = ResourceController.Instance.GetCharName(_cID, _skinID);

        if(!GameUtils.IsCharOwned(_cID))
        {
            Utils.SetActive(go_char_lv, false);
            sld_char_exp.value = 0;
        }
        else
        {
            CharData _char = PlayerData.Instance.GetCharData(_cID);
            Utils.SetActive(go_char_lv, true);
            lbl_char_lv.text = _char.i_lvl.ToString();
            // At max level the bar is forced full; below it the bar shows the fraction toward the
            // next level, so f_exp 30 with 120 needed gives 0.25.
            sld_char_exp.value = _char.i_lvl == GameSettings.Instance.GetCharMaxLvl(_char.ID) ? 1 : _char.f_exp / GameSettings.Instance.GetCharExpForLvlUp(_cID, _char.i_lvl);
        }
    }

    void InitPanel(string _cID, string _sID)
    {
        // Old skin buttons are destroyed, and the hidden prefab serves only as the template for
        // the copies made below.
        m_btns.Clear();

        prefab_char_btn.gameObject.SetActive(false);

        NGUITools.DestroyChildren(grid_char_btn.transform);

        List<string> _l_sID = GameSettings.Instance.GetCharSkinList(_cID);

        for(int i = 0; i < _l_sID.Count; ++i)
        {
            // Declared inside the loop, so each callback closure captures its own skin ID; the
            // callbacks read m_cID when they are clicked.
            string _eachSkinID = _l_sID[i];
            MPComponent_Skin_Btn item = Utils.InstantiateTo<MPComponent_Skin_Btn>(grid_char_btn.transform, prefab_char_btn);
            item.Init(m_cID, _eachSkinID, _eachSkinID == m_sID, 
            () => 
            {
                SkinSelected(m_cID, _eachSkinID);
            },
            () =>
            {
                SkinBuy(m_cID, _eachSkinID);
            },
            () =>
            {
                SkinAD(m_cID, _eachSkinID);
            });

            m_btns.Add(item);

            // Each skin adds four navigation entries in this fixed order, so the select button of
            // skin i sits at index 4 * i.
            l_btns.Add(item.btn_select);
            l_btns.Add(item.btn_ad);
            l_btns.Add(item.btn_buy);
            l_btns.Add(item.btn_buy_coin);

            l_mats.Add(KeyboardMatrix.Both());
            l_mats.Add(KeyboardMatrix.Both());
            l_mats.Add(KeyboardMatrix.Both());
            l_mats.Add(KeyboardMatrix.Both());
        }

        // Asks the grid to lay out the new children.
        grid_char_btn.repositionNow = true;

        RefreshPanel();
    }

    void RefreshPanel()
    {        
        for(int i = 0; i < m_btns.Count; ++i)
        {
            m_btns[i].Refresh(m_sID == m_btns[i].s_sID);
        }
    }

    void InitBtns(string _cID)
    {
        go_char_unlock.SetActive(false);
        go_char_energy.SetActive(false);
        go_char_app.SetActive(false);
        go_next.SetActive(false);
        
        // Exactly one action area is shown, chosen by priority: character locked to another game,
        // character not owned, out of energy in Solo mode, and otherwise continue.
        if(GameSettings.Instance.IsCharLockedByGameID(_cID, GameUtils.GameID()))
        {
            go_char_app.SetActive(true);
            btn_char_app.s_sfx = "mp_confirm_btn";
            btn_char_app.SetCallback(()=>
            {
                UIController_MP.Instance.Skin_GoToAppStore();
            });

            // Shows the icon of the game the character belongs to.
            tex_char_app.mainTexture = ResourceController.Instance.GetGameIcon(GameSettings.Instance.GetGameIDOfChar(_cID));
        }
        else if(!GameUtils.IsCharOwned(_cID))
        {
            go_char_unlock.SetActive(true);
            btn_char_unlock.s_sfx = "mp_confirm_btn";
            btn_char_unlock.SetCallback(()=>
            {
                UIController_MP.Instance.Skin_UnlockChar(_cID);
            });

            PriceData _price = PriceController.Instance.GetCharUnlockPrice(_cID);
            go_char_unlock_IAP.SetActive(false);
            go_char_unlock_coin.SetActive(false);
            go_char_unlock_mpCoin.SetActive(false);

            // Only the price container that matches the price type is made visible; other types
            // leave all three hidden.
            if(_price.type == PriceType.IAP)
            {
                go_char_unlock_IAP.SetActive(true);
                lbl_char_unlock_IAP.text = IAPController.GetInstance().getStoreKitProduct(_price.s_iap).metadata.localizedPriceString;
            }
            else if(_price.type == PriceType.Coin)
            {
                go_char_unlock_coin.SetActive(true);
                lbl_char_unlock_coin.text = _price.i_coin.ToString();
            }
            else if(_price.type == PriceType.MPCoin)
            {
                go_char_unlock_mpCoin.SetActive(true);
                lbl_char_unlock_mpCoin.text = _price.i_mpCoin.ToString();
            }
            
            go_char_unlock_sale.SetActive(false);
            sale_char_unlock = null;
            if(_price.b_discount)
            {
                go_char_unlock_sale.SetActive(true);
                lbl_char_unlock_sale.text = string.Format("-{0}%", _price.f_discount_off_percent);
                // The sale is looked up under the character ID plus "_buy"; LateUpdate then keeps
                // its countdown and badge current.
                sale_char_unlock = PriceController.Instance.GetSaleData(_cID + "_buy");
            }
        }
        else if(m_type == MPType.Solo && PlayerData.Instance.GetCharData(_cID).i_energyLeft <= 0)
        {
            go_char_energy.SetActive(true);
            btn_char_energy_refill.s_sfx = "mp_confirm_btn";
            btn_char_energy_refill.SetCallback(()=>
            {
                UIController_MP.Instance.Skin_RefillEnergy(_cID);
            });
        }
        else
        {
            go_next.SetActive(true);
            // Host mode labels the button "Host", and every other mode labels it "Go".
            lbl_next.text = m_type  == MPType.Host ? "Host" : "Go";
            btn_next.s_sfx = "mp_confirm_btn";
            // Continuing goes through the tutorial check instead of going straight to the lobby.
            btn_next.SetCallback(Tutorial_Start);
        }

        // Cuts everything after the per-skin entries before the fixed four are appended; with 3
        // skins, entries from index 12 on are removed, which on the first call from Init is
        // nothing.
        l_btns.RemoveRange(m_btns.Count * 4, l_btns.Count - m_btns.Count * 4);
        l_mats.RemoveRange(m_btns.Count * 4, l_mats.Count - m_btns.Count * 4);
        l_btns.Add(btn_back);
        l_btns.Add(btn_char_unlock);
        l_btns.Add(btn_char_energy_refill);
        l_btns.Add(btn_next);
        // For N skins the fixed entries sit at 4N (back) through 4N+3 (next). Read as offsets from
        // their own index, -4 to -7 all lead up to 4N-4, the select button of the last skin. The
        // three action buttons get priority 1.
        l_mats.Add(KeyboardMatrix.Both().SetUp(-4));
        l_mats.Add(KeyboardMatrix.Both().SetPriority(1).SetUp(-5));
        l_mats.Add(KeyboardMatrix.Both().SetPriority(1).SetUp(-6));
        l_mats.Add(KeyboardMatrix.Both().SetPriority(1).SetUp(-7));
        
        // Back uses the reject sound and the same action as the back-key handling in LateUpdate.
        btn_back.s_sfx = "mp_reject_btn";
        btn_back.SetCallback(UIController.Instance.Back_Simu);

        btn_tut.s_sfx = "mp_confirm_btn";
        btn_tut.SetCallback(Tutorial_Click);
    }

    #endregion

    #region callbacks

    void SkinSelected(string _cID, string _sID, bool _animate = true)
    {
        // The choice is stored first because InitImage and RefreshPanel both read m_sID;
        // RefreshPanel then shows buy options only on the newly selected button.
        m_sID = _sID;
        InitImage(m_cID, m_sID);
        RefreshPanel();
        UIController_MP.Instance.Skin_SelectSkin(_sID);

        anim.Play("changeChar", true, true);
    }

    void SkinBuy(string _cID, string _sID)
    {
        // Only the skin ID is passed on to the MP controller.
        UIController_MP.Instance.Skin_Buy(_sID);
    }

    void SkinAD(string _cID, string _sID)
    {
        UIController_MP.Instance.Skin_AD(_sID);
    }

    #endregion

    #region triggered

    public void UnlockedSkin(string _cID, string _sID)
    {
        AudioSet.playSFX("unlock_skin");

        // Makes the unlocked skin the selected one and redraws the preview and every button before
        // the matching button is refreshed as selected.
        m_sID = _sID;
        InitImage(m_cID, m_sID);
        RefreshPanel();
        
        anim.Play("unlockSkin", true, true);
        MPComponent_Skin_Btn _btn = m_btns.Find(x=> x.s_sID == _sID);
        _btn.UnlockedSkin();

        // The particle systems are optional and skipped when unassigned.
        if(ps_unlock_skin != null)
        {
            ps_unlock_skin.Play();
        }
    }

    public void WatchedAd()
    {
        // Watching an ad changes the remaining count shown on the selected locked skin, so the
        // buttons are redrawn.
        RefreshPanel();
    }

    /// <summary>
    /// InitBtns replaces the fixed entries at the end of l_btns and l_mats, so the lists keep their
    /// length.
    /// </summary>
    public void UnlockedChar()
    {
        AudioSet.playSFX("unlock_char");

        RefreshPanel();
        // Rebuilding the action area swaps the unlock button for energy refill or continue, now
        // that the character is owned.
        InitBtns(m_cID);
        
        anim.Play("unlockSkin", true, true);

        if(ps_unlock_char != null)
        {
            ps_unlock_char.Play();
        }

        // After an unlock the view switches to the default skin if a different one was being
        // previewed.
        if(m_sID != GameUtils.DefaultSkin(m_cID))
        {
            SkinSelected(m_cID, GameUtils.DefaultSkin(m_cID), false);
        }
    }

    public void CharRefilledEnergyByAd()
    {
        AudioSet.playSFX("mp_refill");

        // Rechecks energy, so the refill button gives way to continue once energy is above zero.
        InitBtns(m_cID);
    }

    public void CharRefilledEnergyByAd_Test()
    {
        AudioSet.playSFX("mp_refill");

        InitBtns(m_cID);

        for(int i = 0; i < 3; ++i)
        {
            ps_refill[i].Play(true);
        }
    }

    #endregion

    #region debug
    /// <summary>
    /// Editor menu entries that replay the effects with the current IDs.
    /// </summary>
    [ContextMenu("Test Unlock Skin VFX")]
    void d_unlockedSkin()
    {
        UnlockedSkin(m_cID, m_sID);
    }
    [ContextMenu("Test Refill VFX")]
    void d_refill()
    {
        CharRefilledEnergyByAd();        
    }
    [ContextMenu("Test Unlock Char VFX")]
    void d_unlockedChar()
    {
        UnlockedChar();
    }
    #endregion

    #region tutorial
    public void Tutorial_Start()
    {
        // The overlay appears only while the PlayerPrefs flag is missing; once the flag exists,
        // continuing goes straight to the lobby with the selected skin.
        if(!PlayerPrefs.HasKey("tut_mp_skin_done"))
        {
            twn_tut.gameObject.SetActive(true);

            twn_tut.Play("Tutorial_1", true, true);
            i_tut = 1;
            // f_tut restarts at 0, so clicks in the overlay's first second are ignored.
            f_tut = 0;
        }
        else
        {
            UIController_MP.Instance.Skin_ToLobby(m_sID);
        }
    }
    public void Tutorial_Click()
    {
        // f_tut grows only while i_tut > 0, so clicks within one second of the tutorial appearing
        // are dropped.
        if(f_tut < 1)
        {
            return;
        }

        if(i_tut == 1)
        {
            // The flag is saved at the click, before the end tween plays.
            PlayerPrefs.SetInt("tut_mp_skin_done", 1);

            DOTween.Sequence().Append(
                DOTweenUtil.DOPlayTweenAnimation(twn_tut, "Tutorial_End")
                ).AppendCallback(
                    ()=>
                    {
                        twn_tut.gameObject.SetActive(false);
                        UIController_MP.Instance.Skin_ToLobby(m_sID);
                    }
                );
            
            // Resetting the step at once turns later clicks and Enter presses into no-ops and
            // re-enables back while the end tween runs; the lobby call happens only after the
            // tween ends.
            f_tut = 0;
            i_tut = 0;
        }
    }

    #endregion

    #region showHide

    protected override void OnBeginShowStartTweens()
    {
        base.OnBeginShowStartTweens();  
        // Resets the skin list's scroll position one frame after showing starts.
        StartCoroutine(Ixnonia.Utils.ResetScrollNextFrame(panel_char_btn));
    }

    #endregion

    #region unity

    void LateUpdate()
    {
        if(!isShowing)
        {
            return;
        }

        // Back is ignored while a tutorial step is active.
        if(UIController.Instance.LateUpdate_BackBtn(UIView.MP_Skin) && i_tut == 0)
        {
            UIController.Instance.Back_Simu();
        }

        // The energy display exists only for owned characters.
        if(GameUtils.IsCharOwned(m_cID))
        {
            Utils.SetActive(go_char_energy_left, true);
            CharData _char = PlayerData.Instance.GetCharData(m_cID);

            // The countdown is hidden at full energy; otherwise it shows the seconds until
            // d_energyRefresh, clamped so a refresh time already passed shows 0 rather than a
            // negative value.
            if(_char.i_energyLeft == GameSettings.Instance.GetMaxCharEnergy())
            {
                Utils.SetActive(lbl_char_energy_left.gameObject, false);
            }
            else
            {
                Utils.SetActive(lbl_char_energy_left.gameObject, true);
                float f_diff = Mathf.Clamp((float)(_char.d_energyRefresh - TimeController.Instance.d_currentTime), 0f, float.MaxValue);
                lbl_char_energy_left.text = Utils.SecondsToString(f_diff);
            }

            // Heart i is full when energy covers it: with 3 max and 2 left, hearts 0 and 1 are
            // full and heart 2 is empty. A heart that turns from empty to full after the first
            // frame plays its refill particles.
            for(int i = 0; i < GameSettings.Instance.GetMaxCharEnergy(); ++i)
            {
                if(_char.i_energyLeft >= (i + 1))
                {
                    if(l_char_energy_left[i].spriteName == "icon_heart_empty" && b_initPS)
                    {
                        ps_refill[i].Play(true);
                    }
                    l_char_energy_left[i].spriteName = "icon_heart_full";
                }
                else
                {
                    l_char_energy_left[i].spriteName = "icon_heart_empty";
                }
            }

            if(!b_initPS)
            {
                b_initPS = true;
            }
        }
        else
        {
            Utils.SetActive(go_char_energy_left, false);
        }

        if(sale_char_unlock == null)
        {
            Utils.Enable(lbl_char_unlock_sale_time, false);
        }
        else
        {
            // Picks the coarsest unit: 30 hours gives TotalDays 1.25, shown as "1d"; 90 minutes
            // gives Hours 1, shown as "1hr"; 40 minutes shows as "40m".
            TimeSpan t = TimeSpan.FromSeconds(sale_char_unlock.d_endTime - TimeController.Instance.d_currentTime);
            if(t.TotalHours > 24)
            {
                Utils.Enable(lbl_char_unlock_sale_time, true);
                lbl_char_unlock_sale_time.text = string.Format("{0}d", (int)t.TotalDays);
            }
            else if(t.Hours > 0)
            {
                Utils.Enable(lbl_char_unlock_sale_time, true);
                lbl_char_unlock_sale_time.text = string.Format("{0}hr", t.Hours);
            }
            else
            {
                Utils.Enable(lbl_char_unlock_sale_time, true);
                lbl_char_unlock_sale_time.text = string.Format("{0}m", t.Minutes);
            }

            // The sale badge follows the live sale state every frame, so it disappears when the
            // sale ends.
            Utils.SetActive(go_char_unlock_sale, PriceController.Instance.IsOnSale(sale_char_unlock.ID));
        }

        // While the tutorial is active, Enter advances it and keyboard navigation is skipped for
        // this frame.
        if(i_tut > 0)
        {
            f_tut += Time.deltaTime;
        }
        if(i_tut > 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Skin))
        {
            Tutorial_Click();
            return;
        }

        // ACCESIBILITY

        if(!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("MP_Skin"))
        {
            // Navigation runs only while this component is listed among those showing for the
            // current view.
            return;
        }

        // Clears a highlight left on a button that has since been hidden, such as an action button
        // replaced by InitBtns.
        if(i_current >= 0 && !l_btns[i_current].gameObject.activeInHierarchy)
        {
            i_current = -1;
        }

        // The highlighted button's sprites get gamma 1.1, and every other button's sprites get 1.
        for(int i = 0; i < l_sprs.Count; ++i)
        {
            for(int j = 0; j < l_sprs[i].Count; ++j)
            {
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1;
            }
        }

        

        // Navigation input is ignored while any animation of anim plays, though the highlight
        // above is still drawn.
        for(int i = 0; i < anim.l_animations.Count; ++i)
        {
            if(anim.l_animations[i].IsPlaying())
            {
                return;
            }
        }

        // Down links of each skin's select button (index 4i) are recomputed every frame. A locked
        // skin goes to offset 1, its own ad button; otherwise (N - i) * 4 + k reaches 4N + k, the
        // unlock (1), refill (2) or next (3) entry. For N = 3, i = 1 with unlock visible: 4 + 9 =
        // 13 = 4 * 3 + 1.
        for(int i = 0; i < m_btns.Count; ++i)
        {
            if(PlayerData.Instance.IsCharSkinLocked(m_btns[i].s_cID, m_btns[i].s_sID))
            {
                l_mats[i * 4].SetDown(1);
            }
            else if(btn_char_unlock.gameObject.activeInHierarchy)
            {
                l_mats[i * 4].SetDown((m_btns.Count - i) * 4 + 1);
            }
            else if(btn_char_energy_refill.gameObject.activeInHierarchy)
            {
                l_mats[i * 4].SetDown((m_btns.Count - i) * 4 + 2);
            }
            else
            {
                l_mats[i * 4].SetDown((m_btns.Count - i) * 4 + 3);
            }
        }

        // Validate may change or clear the index before any input is read.
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        
        if(i_current == -1)
        {
            // With nothing highlighted, any arrow key picks a starting button.
            if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow)
            || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            // Arrows are applied in the order up, down, left, right, so several pressed in one
            // frame chain together.
            if(Input.GetKeyDown(KeyCode.UpArrow))
            {
                i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
            }  

            if(Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
            }

            if(Input.GetKeyDown(KeyCode.LeftArrow))
            {
                i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
            }

            if(Input.GetKeyDown(KeyCode.RightArrow))
            {
                i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
            }

            // Enter runs the highlighted button's callback directly.
            if(i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Skin))
            {
                l_btns[i_current].a_callback();
            }
        }
    }
    
    #endregion
}
