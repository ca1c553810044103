/*
 * Shows the end-of-game score screen. OnBeginShow fills the score label, shows the new-record
 * marker (playing a sound when it is set) and wires the home, retry and share buttons to
 * UIController and ShareController. It also rebuilds three parallel lists of buttons, keyboard
 * matrices and sprites, where index i in each list refers to the same button. LateUpdate then uses
 * those lists for arrow-key focus through KeyboardMatrix, highlights the focused sprite, and maps
 * back and Enter input onto the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class ResultComponent : GenericMenuViewComponent
{
    [Space(20)]
    public UILabel lbl_score;

    public GameObject go_newRecord;

    [Space(20)]
    public GenericMenuViewBtn btn_home;
    public GenericMenuViewBtn btn_retry;
    public GenericMenuViewBtn btn_share;


    private int i_games;

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        lbl_score.text = GameController.Instance.gc_score.score.ToString();

        go_newRecord.SetActive(GameController.Instance.gc_score.b_newHighscore);

        if (GameController.Instance.gc_score.b_newHighscore)
            AudioSet.playSFX("newRecord");

        btn_home.SetCallback(()=>{
            UIController.Instance.Result_Home();
        });

        btn_retry.SetCallback(()=>{
            UIController.Instance.Result_Retry();
        });

        btn_share.SetCallback(()=>{
            ShareController.Instance.ShareText_Score(GameController.Instance.gc_score.score);
        });

        // The lists are cleared before adding so they stay aligned when the view is shown again.
        // The order is home 0, retry 1, share 2, and the matrices and sprites must follow that
        // same order.
        l_btns.Clear();
        l_btns.Add(btn_home);
        l_btns.Add(btn_retry);
        l_btns.Add(btn_share);

        l_mats.Clear();
        l_mats.Add(KeyboardMatrix.Horizontal());
        l_mats.Add(KeyboardMatrix.Horizontal());
        l_mats.Add(KeyboardMatrix.Horizontal());

        l_sprs.Clear();
        l_sprs.Add(btn_home.GetComponentInChildren<UISprite>());
        l_sprs.Add(btn_retry.GetComponentInChildren<UISprite>());
        l_sprs.Add(btn_share.GetComponentInChildren<UISprite>());
    }

    private List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    private List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    private List<UISprite> l_sprs = new List<UISprite>();

    /// <summary>
    /// Index of the focused button in l_btns, where -1 means no focus. It starts at 0 and is not
    /// reset in OnBeginShow, so focus carries over between showings.
    /// </summary>
    private int i_current;

    private void LateUpdate()
    {
        if (!isShowing)
            return;

        if (UIController.Instance.LateUpdate_BackBtn(UIView.Result))
        {
            UIController.Instance.Result_Home();
        }

        // The highlight uses the index left by the previous frame, because the navigation below
        // updates i_current after this loop. A key press therefore shows its highlight one frame
        // later.
        for (int i = 0; i < l_sprs.Count; i++)
        {
            l_sprs[i].gammaCorrection = (i == i_current) ? 1.1f : 1f;
        }

        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        // With no focus, an arrow key only picks a starting button, and Enter is ignored until one
        // is focused.
        if (i_current == -1)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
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

            if (i_current >= 0)
            {
                if (UIController.Instance.LateUpdate_EnterBtn(UIView.Result))
                {
                    l_btns[i_current].a_callback();
                }
            }
        }
    }


    #region DEBUG
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion
}
