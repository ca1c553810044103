/*
 * Shows a character's rewards after a match: coin and experience counters, a stacked bar that
 * splits the experience gain into org, mul, fw and ad parts, and the character's level progress
 * bar. Init must run first, because it stores the ResultData, resets the widgets, wires the
 * buttons and builds the focus list. OnFinishShow then plays a tween sequence tagged "result_char"
 * that ends by revealing the ad offer. The ad buttons lead to RefuseAds or to
 * UIController_MP.ResultChar_WatchAds, and WatchedAds, when called, doubles the shown gains. Both
 * paths end by revealing replay and home, while m_animating blocks all four button callbacks until
 * a sequence finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPComponent_Result_Char : GenericMenuViewComponent {

    [Space(20)]
    public UILabel
        lbl_coin_gain;
    public UILabel lbl_exp_gain;
    [Space(5)]
    public UISlider
        sld_exp_gain_base;
    public UISlider
        sld_exp_gain_mul,
        sld_exp_gain_fw,
        sld_exp_gain_ad;
    [Space(20)]
    public UITexture
        tex_char;
    public UISlider
        sld_char_exp;
    [Space(20)]
    public GameObject go_ad;
    public GenericMenuViewBtn
    btn_ad,
    btn_ad_no;
    [Space(20)]
    public GameObject go_next;
    public GenericMenuViewBtn
        btn_replay,
        btn_home;

    /// <summary>
    /// Set by Init and read by every tween built afterwards, so Init must run before OnFinishShow
    /// or WatchedAds.
    /// </summary>
    private ResultData m_data;
    /// <summary>
    /// True from Init until the last callback of a reward sequence runs; every button callback
    /// checks it and does nothing while it is set.
    /// </summary>
    private bool m_animating;
    /// <summary>
    /// Focus order used by LateUpdate: ad, ad_no, home, replay. Up and Left move toward index 0,
    /// Down and Right toward the end.
    /// </summary>
    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    /// <summary>
    /// Holds the sprites of each button in l_btns, at the same index, so the focused button's
    /// sprites can be brightened.
    /// </summary>
    private List<List<UISprite>> l_sprs = new List<List<UISprite>>();
    /// <summary>
    /// Index into l_btns of the focused button, or -1 when nothing has focus.
    /// </summary>
    private int i_current = -1;

    public void Init(ResultData _data)
    {
        m_data = _data;
        m_animating = true;

        // Stops a sequence still running from an earlier result, so it cannot overwrite the values
        // reset below.
        DOTween.Kill("result_char");
        lbl_coin_gain.text = string.Format("+{0}", 0);
        lbl_exp_gain.text = string.Format("+{0}", 0);
        sld_exp_gain_base.value = 0f;
        sld_exp_gain_mul.value = 0f;
        sld_exp_gain_fw.value = 0f;
        sld_exp_gain_ad.value = 0f;
        tex_char.mainTexture = ResourceController.Instance.GetCharIcon(_data.s_cID, _data.s_sID);
        tex_char.MakePixelPerfect();
        // At or above the max level the bar is shown full. Otherwise it shows progress toward the
        // next level, e.g. 30 of 120 exp gives 0.25. This uses the original level's threshold
        // while the level check uses the current level.
        if (_data.i_curCharLvl >= GameSettings.Instance.GetCharMaxLvl(_data.s_cID))
        {
            sld_char_exp.value = 1;
        }
        else
        {
            sld_char_exp.value = m_data.f_orgCharExp / GameSettings.Instance.GetCharExpForLvlUp(m_data.s_cID, m_data.i_orgCharLvl);
        }

        btn_replay.s_sfx = "mp_confirm_btn";
        btn_replay.SetCallback(() => {
            if (!m_animating)
            {
                UIController_MP.Instance.ResultChar_Replay();
            }
        });

        btn_home.s_sfx = "mp_reject_btn";
        btn_home.SetCallback(() => {
            if (!m_animating)
            {
                UIController_MP.Instance.ResultChar_Home();
            }
        });

        btn_ad.s_sfx = "mp_confirm_btn";
        btn_ad.SetCallback(() => {
            if (!m_animating)
            {
                UIController_MP.Instance.ResultChar_WatchAds();
            }
        });

        btn_ad_no.s_sfx = "mp_reject_btn";
        btn_ad_no.SetCallback(() =>
        {
            if (!m_animating)
            {
                RefuseAds();
            }
        });

        // Both button groups start hidden; OnFinishShow reveals go_ad, and RefuseAds or WatchedAds
        // later swap it for go_next.
        go_ad.SetActive(false);
        go_next.SetActive(false);

        i_current = -1;
        l_btns.Clear();
        l_btns.Add(btn_ad);
        l_btns.Add(btn_ad_no);
        l_btns.Add(btn_home);
        l_btns.Add(btn_replay);
        l_sprs.Clear();
        // Includes inactive children (the true argument), so hidden buttons still get their
        // sprites collected for the highlight.
        for (int i = 0; i < l_btns.Count; ++i)
        {
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    protected override void OnFinishShow()
    {
        base.OnFinishShow();

        float anim_time = 1f;
        // The counters and gain bars run in parallel from time 0. On the bar, the full non-doubled
        // gain f_charExp_gain_ad fills half, and each part lasts its share of 1 s. With org 10,
        // mul 5 and ad 20, base goes to 10/40 = 0.25 in 0.5 s and mul to 0.375 in 0.75 s, so both
        // fill at the same rate.
        Sequence _seq = DOTween.Sequence()
            .SetId("result_char")
            .Insert(0, DOTween.To(delegate (float __f) { lbl_coin_gain.text = string.Format("+{0}", (int)__f); }, 0f, m_data.i_coin_gain_ad, anim_time))
            .Insert(0, DOTween.To(delegate (float __f) { lbl_exp_gain.text = string.Format("+{0}", (int)__f); }, 0f, m_data.f_charExp_gain_ad, anim_time))
            .Insert(0, DOTween.To(delegate (float __f) { sld_exp_gain_base.value = __f; },
                0f,
                (m_data.f_charExp_gain_org / (m_data.f_charExp_gain_ad * 2f)),
                m_data.f_charExp_gain_org / m_data.f_charExp_gain_ad).SetEase(Ease.InOutSine))
            .Insert(0, DOTween.To(delegate (float __f) { sld_exp_gain_mul.value = __f; },
                0f,
                (m_data.f_charExp_gain_org / (m_data.f_charExp_gain_ad * 2f)) + (m_data.f_charExp_gain_mul / (m_data.f_charExp_gain_ad * 2f)),
                (m_data.f_charExp_gain_org / (m_data.f_charExp_gain_ad)) + (m_data.f_charExp_gain_mul / (m_data.f_charExp_gain_ad)))
            .SetEase(Ease.InOutSine));
        // The fw segment is only animated when there is fw gain; otherwise its slider stays at the
        // 0 set by Init.
        if (m_data.f_charExp_gain_fw > 0)
        {
            _seq.Insert(0, DOTween.To(delegate (float __f) { sld_exp_gain_fw.value = __f; },
                0,
                (m_data.f_charExp_gain_org / (m_data.f_charExp_gain_ad * 2f)) + (m_data.f_charExp_gain_mul / (m_data.f_charExp_gain_ad * 2f)) + (m_data.f_charExp_gain_fw / (m_data.f_charExp_gain_ad * 2f)),
                (m_data.f_charExp_gain_org / (m_data.f_charExp_gain_ad)) + (m_data.f_charExp_gain_mul / (m_data.f_charExp_gain_ad)) + (m_data.f_charExp_gain_fw / (m_data.f_charExp_gain_ad)))
            .SetEase(Ease.InOutSine));
        }
        AudioSet.playSFX("mp_char_reward_a");

        // The level bar only animates when the character's exp changed. It runs after the parallel
        // part with a 0.2 s gap, then the "charAddExp" animation, then a tween from the original
        // level fraction to the current one.
        if (m_data.f_curCharExp != m_data.f_orgCharExp)
        {
            _seq.AppendInterval(0.2f);
            _seq.Append(DOTweenUtil.DOPlayTweenAnimation(anim, "charAddExp"));
            _seq.AppendCallback(delegate ()
            {
                AudioSet.playSFX("mp_char_reward_b");
            })
            .Append(DOTween.To(delegate (float __f) { sld_char_exp.value = __f; },
                m_data.i_orgCharLvl >= GameSettings.Instance.GetCharMaxLvl(m_data.s_cID)
                ? 1f
                : m_data.f_orgCharExp / GameSettings.Instance.GetCharExpForLvlUp(m_data.s_cID, m_data.i_orgCharLvl),
                m_data.i_curCharLvl >= GameSettings.Instance.GetCharMaxLvl(m_data.s_cID)
                ? 1f
                : m_data.f_curCharExp / GameSettings.Instance.GetCharExpForLvlUp(m_data.s_cID, m_data.i_curCharLvl), anim_time));
        }

        // Appended last, so buttons unlock and the ad offer appears only after every tween above
        // has finished.
        _seq.AppendCallback(delegate ()
        {
            m_animating = false;
            go_ad.SetActive(true);
            anim.Play("adsBtnOpen", true, true);
            AudioSet.playSFX("mp_double_btn");
        });
    }

    /// <summary>
    /// Plays the ad panel's closing animation through the sequence, then swaps the ad buttons for
    /// replay and home. m_animating is left unchanged.
    /// </summary>
    public void RefuseAds()
    {
        Sequence _seq = DOTween.Sequence();
        _seq.Append(DOTweenUtil.DOPlayTweenAnimation(anim, "adsBtnClose"));
        _seq.AppendCallback(delegate () {
                go_ad.SetActive(false);
                go_next.SetActive(true);
                anim.Play("nextBtn", true, true);
            });
    }

    /// <summary>
    /// Doubles the displayed rewards: both counters go from their single values to twice those
    /// values, and the ad segment fills the second half of the gain bar (0.5 to 1). The upper half
    /// is the only range the other gain segments never reach.
    /// </summary>
    public void WatchedAds(ResultData _data)
    {
        m_animating = true;
        float anim_time = 1f;
        Sequence _seq = DOTween.Sequence()
            .SetId("result_char")
            .Insert(0, DOTween.To(
                delegate (float __f)
                {
                    lbl_coin_gain.text = string.Format("+{0}", (int)__f);
                },
                m_data.i_coin_gain_ad,
                m_data.i_coin_gain_ad * 2,
                anim_time))
            .Insert(0, DOTween.To(
                delegate (float __f)
                {
                    lbl_exp_gain.text = string.Format("+{0}", (int)__f);
                },
                m_data.f_charExp_gain_ad,
                m_data.f_charExp_gain_ad * 2f,
                anim_time))
            .Insert(0, DOTween.To(
                delegate (float __f)
                {
                    sld_exp_gain_ad.value = __f;
                },
                0.5f,
                1f,
                anim_time).SetEase(Ease.InOutSine));

        AudioSet.playSFX("mp_char_reward_double_a");

        // Compares against the character data now held by PlayerData, so the bar only moves if the
        // stored exp differs from the value shown after the first sequence.
        CharData _netCharData = PlayerData.Instance.GetCharData(m_data.s_cID);
        if (m_data.f_curCharExp != _netCharData.f_exp)
        {
            anim.Play("resetcharExp", true, true);
            // "charAddExp" is started from a callback here, so the sequence does not wait for it
            // before the sound and the slider tween run.
            _seq.AppendInterval(0.2f)
                .AppendCallback(delegate() {
                    DOTweenUtil.DOPlayTweenAnimation(anim, "charAddExp");
                })
                .AppendCallback(delegate ()
                {
                    AudioSet.playSFX("mp_char_reward_double_b");
                })
                .Append(DOTween.To(delegate (float __f) { sld_char_exp.value = __f; },
                    m_data.i_curCharLvl >= GameSettings.Instance.GetCharMaxLvl(m_data.s_cID)
                    ? 1f
                    : m_data.f_curCharExp / GameSettings.Instance.GetCharExpForLvlUp(m_data.s_cID, m_data.i_curCharLvl),
                    _netCharData.i_lvl >= GameSettings.Instance.GetCharMaxLvl(m_data.s_cID)
                    ? 1f
                    : _netCharData.f_exp / GameSettings.Instance.GetCharExpForLvlUp(_netCharData.ID, _netCharData.i_lvl),
                    anim_time));
        }

        // Starts the ad panel's closing animation at once, while the doubling tweens run.
        anim.Play("adsBtnClose", true, true);

        // Runs after the doubling and any level bar tween, then clears m_animating and shows
        // replay and home.
        _seq.AppendCallback(delegate ()
        {
            m_animating = false;
            go_ad.SetActive(false);
            go_next.SetActive(true);
            anim.Play("nextBtn", true, true);
        });
    }

    protected override void OnBeginShow()
    {
        base.OnBeginShow();
        AudioSet.playSFX("mp_change_result_page_2");
    }

    /// <summary>
    /// Handles back, arrow-key focus and Enter each frame; runs late so input is read after the
    /// frame's other updates.
    /// </summary>
    public void LateUpdate()
    {
        // Back goes through btn_home's callback, so it is also ignored while m_animating is set.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Result_Char))
        {
            btn_home.a_callback();
            return;
        }

        // Focus is only handled while this component is among those shown for the current view.
        if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("MP_Result_Char"))
        {
            return;
        }
        // Drops focus from a button that has been hidden, such as the ad buttons after the swap to
        // go_next.
        if (i_current >= 0 && !l_btns[i_current].gameObject.activeInHierarchy)
        {
            i_current = -1;
        }
        for (int i = 0; i < l_sprs.Count; ++i)
        {
            for (int j = 0; j < l_sprs[i].Count; ++j)
            {
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1;
            }
        }
        // Navigation and Enter wait while any animation on this view is playing; the highlight
        // above still updates.
        for (int i = 0; i < anim.l_animations.Count; ++i)
        {
            if (anim.l_animations[i].IsPlaying())
            {
                return;
            }
        }
        // The first arrow press only gives focus to the first active button in list order, without
        // moving it further.
        if (i_current == -1)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow)
                || Input.GetKeyDown(KeyCode.RightArrow)
                || Input.GetKeyDown(KeyCode.LeftArrow)
                || Input.GetKeyDown(KeyCode.DownArrow))
            {
                // For example, after go_next is shown with ad and ad_no hidden, this lands on
                // btn_home at index 2.
                for (int i = 0; i < l_btns.Count; ++i)
                {
                    if (l_btns[i].gameObject.activeInHierarchy)
                    {
                        i_current = i;
                        break;
                    }
                }
            }
        }
        else
        {
            // Each direction searches for the nearest active button, and focus stays put if none
            // is found. Up and Left behave the same, as do Down and Right.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                for (int i = i_current - 1; i >= 0; --i)
                {
                    if (l_btns[i].gameObject.activeInHierarchy)
                    {
                        i_current = i;
                        break;
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                for (int i = i_current + 1; i < l_btns.Count; ++i)
                {
                    if (l_btns[i].gameObject.activeInHierarchy)
                    {
                        i_current = i;
                        break;
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                for (int i = i_current - 1; i >= 0; --i)
                {
                    if (l_btns[i].gameObject.activeInHierarchy)
                    {
                        i_current = i;
                        break;
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                for (int i = i_current + 1; i < l_btns.Count; ++i)
                {
                    if (l_btns[i].gameObject.activeInHierarchy)
                    {
                        i_current = i;
                        break;
                    }
                }
            }

            // Enter runs the focused button's callback, which still checks m_animating itself.
            if (UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result_Char))
            {
                l_btns[i_current].a_callback();
            }
        }
    }

    [ContextMenu("Debug")]
    void d_debug()
    {

    }
}
