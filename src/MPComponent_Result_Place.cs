/*
 * Shows the player's finishing place as a win or lose banner with matching sound and particles.
 * Init must be called first to choose the banner and decide whether a next button will appear.
 * OnBeginShow resets the banner animations and hides that button, and OnFinishShow plays the
 * banner and shows the button after 1 s when allowed. The player moves on through the button, Back
 * or Enter, or a one-second timer armed by AutoClose. Each of these clears b_autoNext before
 * calling ResultPlace_Next, so the timer cannot call it a second time.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPComponent_Result_Place : GenericMenuViewComponent {

    public GameObject go_win;
    public GameObject go_lose;

    public UILabel lbl_loserPlace;
    public UILabel lbl_loserPlaceTh;

    public GenericMenuViewBtn btn_next;

    [Space(20)]
    public ParticleSystem 
        ps_win,
        ps_lose;

    /// <summary>
    /// b_winner picks the win or lose banner; b_showNext decides whether the next button is ever
    /// shown.
    /// </summary>
    private bool 
        b_winner,
        b_showNext;
    private bool b_autoNext;
    /// <summary>
    /// Seconds left before LateUpdate moves on by itself; only counted down while b_autoNext is
    /// set.
    /// </summary>
    private float f_autoNextTimer;

    private int i_current = -1;
    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    /// <summary>
    /// Registers the single next button with a horizontal KeyboardMatrix; l_btns, l_mats and l_sprs
    /// stay aligned by index.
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
    /// The highlight runs before validation, so it reflects the previous frame's focus.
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
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result_Place))
            {
                l_btns[i_current].a_callback();
            }
        }
    }

    public void Init(int _place, bool _showNext)
    {
        // Any place above 1 counts as a loss, and place 1 or below (including 0) as a win.
        if (_place > 1)
        {
            b_winner = false;
            lbl_loserPlace.text = _place.ToString();
            // Only places 2, 3 and 4 set a suffix; other places leave the suffix label with the
            // text it already had.
            if (_place == 2)
            {
                lbl_loserPlaceTh.text = "ND";
            }
            else if (_place == 3)
            {
                lbl_loserPlaceTh.text = "RD";
            }
            else if (_place == 4)
            {
                lbl_loserPlaceTh.text = "TH";
            }
            Ixnonia.Utils.SetActive(go_lose, true);
            Ixnonia.Utils.SetActive(go_win, false);
        }
        else
        {
            b_winner = true;
            Ixnonia.Utils.SetActive(go_win, true);
            Ixnonia.Utils.SetActive(go_lose, false);
        }

        b_showNext = _showNext;

        InitKeyboard();
    }

    /// <summary>
    /// Passing true arms a one-second countdown; passing false cancels it without touching the
    /// timer value.
    /// </summary>
    public void AutoClose(bool _b)
    {
        if (!_b)
        {
            b_autoNext = false;
        }
        else
        {
            b_autoNext = true;
            f_autoNextTimer = 1;
        }
    }

    protected override void OnBeginShow()
    {
        base.OnBeginShow();
        anim.Reset("winOpen", false);
        anim.Reset("loseOpen", false);
        anim.Reset("nextBtn", false);

        btn_next.s_sfx = "mp_confirm_btn";
        // Hidden here and revealed by OnFinishShow only when b_showNext is set.
        btn_next.gameObject.SetActive(false);
        btn_next.SetCallback(delegate() {
            b_autoNext = false;
            UIController_MP.Instance.ResultPlace_Next();
        });
    }

    public void FinishShow()
    {
        OnFinishShow();
    }

    protected override void OnFinishShow()
    {
        base.OnFinishShow();

        if (b_winner)
        {
            anim.Play("winOpen", true, true);
            AudioSet.playSFX("mp_win");
            if (ps_win != null)
            {
                ps_win.Play();
            }
        }
        else
        {
            anim.Play("loseOpen", true, true);
            AudioSet.playSFX("mp_lose");
            if (ps_lose != null)
            {
                ps_lose.Play();
            }
        }

        // The button appears 1 s after the banner starts, together with its "nextBtn" animation.
        if (b_showNext)
        {
            DOTween.Sequence().AppendInterval(1).AppendCallback(delegate() {
                btn_next.gameObject.SetActive(true);
                anim.Play("nextBtn", true, true);
            });
        }
    }

    public void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }

        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Result_Place)
            || UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result_Place))
        {
            // Back or Enter moves on only once the next button is visible, so input during the
            // banner is ignored.
            if (b_showNext && btn_next.gameObject.activeSelf)
            {
                b_autoNext = false;
                UIController_MP.Instance.ResultPlace_Next();
            }
        }

        // Clearing b_autoNext before the call makes the timer fire only once.
        if (b_autoNext)
        {
            f_autoNextTimer -= Time.deltaTime;
            if (f_autoNextTimer <= 0)
            {
                b_autoNext = false;
                UIController_MP.Instance.ResultPlace_Next();
            }
        }

        UpdateKeyboard();
    }


}
