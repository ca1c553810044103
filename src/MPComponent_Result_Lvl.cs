/*
 * Shows the player's multiplayer level result: the level number, an exp bar, and the coin and
 * character exp multipliers for that level. Init must run first, because it stores the ResultData,
 * shows the original level state, wires the next button and calls InitKeyboard. OnFinishShow then
 * animates toward the current level under the tween id "result_lvl" and finally reveals the next
 * button. LateUpdate turns Back or Enter into the next button's callback and runs UpdateKeyboard.
 * m_animating keeps that callback from acting until the animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPComponent_Result_Lvl : GenericMenuViewComponent {

    [Space(20)]
    public UILabel lbl_lvl;
    public UISlider sld_exp;
    [Space(20)]
    public UILabel lbl_mul_coin;
    public GameObject go_mul_coin_up;
    public UILabel lbl_mul_coin_up;
    [Space(5)]
    public UILabel lbl_mul_charExp;
    public GameObject go_mul_charExp_up;
    public UILabel lbl_mul_charExp_up;

    [Space(20)]
    public GameObject go_next;
    public GenericMenuViewBtn btn_next;

    [Space(20)]
    public ParticleSystem ps_lvl;

    private ResultData m_data;
    private bool m_animating;

    /// <summary>
    /// Registers the single next button with a horizontal KeyboardMatrix, keeping l_btns, l_mats
    /// and l_sprs the same length and aligned by index.
    /// </summary>
    public void InitKeyboard()
    {
        i_current = -1;
        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        l_btns.Add(btn_next);
        l_mats.Add(KeyboardMatrix.Horizontal());

        for (int i = 0; i < l_btns.Count; ++i)
        {
            l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    /// <summary>
    /// The highlight uses the index from the previous frame, because it runs before the index is
    /// validated and moved below.
    /// </summary>
    public void UpdateKeyboard()
    {
        for (int i = 0; i < l_sprs.Count; ++i)
        {
            for (int j = 0; j < l_sprs[i].Count; ++j)
            {
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1;
            }
        }
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        // While nothing has focus, any arrow key asks KeyboardMatrix.Any for a starting button.
        if (i_current == -1)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow)
                || Input.GetKeyDown(KeyCode.RightArrow)
                || Input.GetKeyDown(KeyCode.LeftArrow)
                || Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
            }
            // The index is checked again because the matrix moves above may have left it at -1.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result_Lvl))
            {
                l_btns[i_current].a_callback();
            }
        }
    }

    private int i_current = -1;
    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    public void Init(ResultData _data)
    {
        m_data = _data;
        m_animating = true;

        // Stops a "result_lvl" sequence from an earlier result before the labels and bar are
        // reset.
        DOTween.Kill("result_lvl");
        lbl_lvl.text = _data.i_orgLvl.ToString();
        // Only exactly the max level shows a full bar. Otherwise the bar shows exp over the
        // threshold for that level, e.g. 50 of 200 gives 0.25.
        if (_data.i_orgLvl == GameSettings.Instance.GetMaxMPLvl())
        {
            sld_exp.value = 1;
        }
        else
        {
            sld_exp.value = _data.f_orgExp / GameSettings.Instance.GetMPExpForLvlUp(_data.i_orgLvl);
        }
        go_mul_coin_up.SetActive(false);
        // A multiplier of 0.25 becomes 25 and, with "N0" (no decimals), the text "+25%".
        lbl_mul_coin.text = string.Format("+{0}%", (GameSettings.Instance.GetMPCoinMultiplier(_data.i_orgLvl) * 100).ToString("N0"));
        go_mul_charExp_up.SetActive(false);
        lbl_mul_charExp.text = string.Format("+{0}%", (GameSettings.Instance.GetMPCharExpMultiplier(_data.i_orgLvl) * 100).ToString("N0"));
        go_next.SetActive(false);

        btn_next.s_sfx = "mp_confirm_btn";
        btn_next.SetCallback(() => {
            if (!m_animating)
            {
                UIController_MP.Instance.ResultLvl_ToChar();
            }
        });

        InitKeyboard();
    }

    public void FinishShow()
    {
        OnFinishShow();
    }

    protected override void OnFinishShow()
    {
        base.OnFinishShow();

        // Starts with a 0.3 s pause, after which the bar moves only if the level or exp changed.
        Sequence _seq = DOTween.Sequence().SetId("result_lvl");
        _seq.AppendInterval(0.3f);
        if (m_data.i_orgLvl != m_data.i_curLvl
            || m_data.f_orgExp != m_data.f_curExp)
        {
            // On a level up, the bar fills from its current value to 1 in 0.5 s, then the label,
            // any changed multipliers and the level-up effects appear. After 1 s more the bar is
            // set to 0.
            if (m_data.i_orgLvl < m_data.i_curLvl)
            {
                _seq.Append(DOTween.To(delegate (float __x) { sld_exp.value = __x; }, sld_exp.value, 1f, 0.5f)
                .SetEase(Ease.InOutSine))
                .AppendCallback(delegate () {
                    lbl_lvl.text = m_data.i_curLvl.ToString();
                    // An up indicator appears only for a multiplier whose value differs between
                    // the original and current level.
                    if (GameSettings.Instance.GetMPCoinMultiplier(m_data.i_curLvl)
                        != GameSettings.Instance.GetMPCoinMultiplier(m_data.i_orgLvl))
                    {
                        go_mul_coin_up.SetActive(true);
                        lbl_mul_coin_up.text = string.Format("+{0}%", (GameSettings.Instance.GetMPCoinMultiplier(m_data.i_curLvl) * 100).ToString("N0"));
                    }
                    if (GameSettings.Instance.GetMPCharExpMultiplier(m_data.i_curLvl)
                        != GameSettings.Instance.GetMPCharExpMultiplier(m_data.i_orgLvl))
                    {
                        go_mul_charExp_up.SetActive(true);
                        lbl_mul_charExp_up.text = string.Format("+{0}%", (GameSettings.Instance.GetMPCharExpMultiplier(m_data.i_curLvl) * 100).ToString("N0"));
                    }
                    AudioSet.playSFX("mp_lvl_up");
                    if (ps_lvl != null)
                    {
                        ps_lvl.Play();
                    }
                    anim.Play("levelup", true, true);
                })
                .AppendInterval(1).AppendCallback(delegate () {
                    sld_exp.value = 0;
                });
            }
            else
            {
                // Without a level up, the bar moves to the current exp fraction of the current
                // level's threshold in 0.5 s.
                _seq.Append(DOTween.To(delegate (float __x) { sld_exp.value = __x; }, sld_exp.value, m_data.f_curExp / GameSettings.Instance.GetMPExpForLvlUp(m_data.i_curLvl), 0.5f)
                .SetEase(Ease.InOutSine));
            }

            // Inserted at 0.2 s, during the initial pause, so the sound starts just before the bar
            // moves.
            _seq.InsertCallback(0.2f, delegate() {
                AudioSet.playSFX("mp_exp");
            });
        }

        // A zero-length sequence unlocks at once. Otherwise the unlock and the "nextBtn" animation
        // are appended after the last step.
        if (_seq.Duration () == 0)
        {
            go_next.SetActive(true);
            m_animating = false;
        }
        else
        {
            _seq.AppendCallback(delegate () {
                go_next.SetActive(true);
                anim.Play("nextBtn", true, true);
                m_animating = false;
            });
        }
    }

    protected override void OnBeginShow()
    {
        base.OnBeginShow();
        AudioSet.playSFX("mp_change_result_page_1");
    }

    void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }
        // Back and Enter both act as the next button, whose callback does nothing while
        // m_animating is set.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Result_Lvl)
            || UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result_Lvl))
        {
            btn_next.a_callback();
        }

        UpdateKeyboard();
    }

    /// <summary>
    /// Editor helper that puts this view on top and gives it a minimal result going from level 1 to
    /// level 2.
    /// </summary>
    [ContextMenu("Test Lvl up VFX")]
    void d_debug()
    {
        UIController.Instance.RemoveAllViews();
        UIController.Instance.AddViewOnTop(UIView.MP_Result_Lvl, false, false);
        m_data = new ResultData()
        {
            i_orgLvl = 1,
            i_curLvl = 2
        };
    }

    [ContextMenu("Remove View")]
    public void d_removeView()
    {
        UIController_MP.Instance.Game_ReturnMPMain();
    }
}
