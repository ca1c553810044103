/*
 * Shows the end-of-match multiplayer results. There is one display per seat, revealed one by one
 * from the last index to the first, and in Rank mode each place also gets an experience reward.
 * Init stores the result, fills the displays and wires the buttons for the mode. OnFinishShow
 * builds the "reward" sequence, whose last callback clears m_animating and reveals either the next
 * button or the rematch/home group; until then every button callback ignores presses. Update keeps
 * the rematch vote icons in step with the live player list outside Rank mode. LateUpdate handles
 * the back and enter shortcuts and arrow navigation among the active buttons.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MPComponent_Result : GenericMenuViewComponent
{
    [Space(20)]
    public List<MPComponent_Result_PlayerDisplay> l_display;

    [Space(20)]
    public GameObject go_public;
    public GameObject go_public_next;
    public GenericMenuViewBtn btn_public_next;

    [Space(5)]
    public GameObject go_private;
    public GenericMenuViewBtn btn_private_rematch;
    public GenericMenuViewBtn btn_private_home;
    public List<UISprite> l_vote;

    /// <summary>
    /// Kept so OnFinishShow can decide which seats to animate.
    /// </summary>
    private ResultData m_data;
    private MPType m_type;

    /// <summary>
    /// True from Init until the reveal sequence ends. While it is set, the button callbacks do
    /// nothing.
    /// </summary>
    private bool m_animating;

    int i_current;
    System.Collections.Generic.List<GenericMenuViewBtn> l_btns = new System.Collections.Generic.List<GenericMenuViewBtn>();
    System.Collections.Generic.List<System.Collections.Generic.List<UISprite>> l_sprs = new System.Collections.Generic.List<System.Collections.Generic.List<UISprite>>();

    public void Init(MPType _type, ResultData _data)
    {
        m_data = _data;
        m_type = _type;

        // Both button groups stay hidden until the final callback of the reveal sequence.
        m_animating = true;
        go_public.SetActive(false);
        go_private.SetActive(false);
        // Rank mode uses only the next button, which leads to Result_ToLvl; other modes use home
        // and rematch.
        if(_type ==  MPType.Rank)
        {
            go_public_next.SetActive(false);

            btn_public_next.s_sfx = "mp_confirm_btn";
            btn_public_next.SetCallback(delegate
            {
                if (!m_animating)
                {
                    UIController_MP.Instance.Result_ToLvl();
                }
            });
        }
        else
        {
            btn_private_home.s_sfx = "mp_reject_btn";
            btn_private_home.SetCallback(delegate 
            {
                if (!m_animating)
                {
                    UIController_MP.Instance.Result_Home();
                }
            });

            btn_private_rematch.s_sfx = "mp_confirm_btn";
            btn_private_rematch.SetCallback(delegate
            {
                if (!m_animating)
                {
                    UIController_MP.Instance.Result_VoteRematch();
                }
            });
        }

        // Kills a leftover reveal sequence from an earlier result so its callbacks cannot fire on
        // this one.
        DOTween.Kill("reward");

        for (int i = 0; i < l_display.Count; i++)
        {
            // Empty seats are hidden, as are displays whose index lies beyond l_players.
            if (i >= _data.l_players.Count || _data.l_players[i] == null)
            {
                l_display[i].gameObject.SetActive(false);
                continue;
            }
            PlayerState state = _data.l_players[i];

            l_display[i].gameObject.SetActive(true);
            if (_type == MPType.Rank)
            {
                // The reward is truncated to an integer by the cast; for example, 12.7 becomes 12.
                int reward = (int)GameSettings.Instance.GetRewardExp(i + 1);

                l_display[i].Init(i + 1, state, true, reward);
            }
            else
            {
                l_display[i].Init(i + 1, state, false, 0);
            }

            // Rewinds both animations so OnFinishShow can play them from their start.
            l_display[i].anim.Reset("Show");
            l_display[i].anim.Reset("ShowReward");
        }

        // The order next, home, rematch is the order arrow navigation steps through in LateUpdate.
        i_current = -1;
        l_btns.Clear();
        l_btns.Add(btn_public_next);
        l_btns.Add(btn_private_home);
        l_btns.Add(btn_private_rematch);
        l_sprs.Clear();
        for (int i = 0; i < l_btns.Count; i++)
        {
            l_sprs.Add(new System.Collections.Generic.List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    protected override void OnFinishShow()
    {
        base.OnFinishShow();

        Sequence s = DOTween.Sequence().SetId("reward");
        // Going from the last index to the first reveals position 1 last. Each reveal is preceded
        // by a sound chosen from mp_result_1 to mp_result_4, because the integer Random.Range
        // excludes its upper bound.
        for (int i = l_display.Count - 1; i >= 0; i--)
        {
            PlayerState state = i < m_data.l_players.Count ? m_data.l_players[i] : null;
            if (state != null)
            {
                s.AppendCallback(delegate
                {
                    AudioSet.playSFX(string.Format("mp_result_{0}", Random.Range(1, 5)));
                });
                s.Append(l_display[i].anim.DOPlayTweenAnimation("Show", useTimeScale: true, doKill: true));
            }
        }
        if (m_type == MPType.Rank)
        {
            s.AppendInterval(0.5f);

            // The reward animations start once the Show chain and the 0.5 s pause are over,
            // staggered by 0.2 s, each with its sound 0.1 s earlier. With a duration of 3.0 and
            // three players, rewards start at 3.0, 3.2 and 3.4, and the sounds play at 2.9, 3.1
            // and 3.3.
            var wait = s.Duration();
            int node = 0;
            for (int i = l_display.Count - 1; i >= 0; i--)
            {
                var state = i < m_data.l_players.Count ? m_data.l_players[i] : null;
                if (state != null)
                {
                    float f = wait + node * 0.2f;

                    s.Insert(f, l_display[i].anim.DOPlayTweenAnimation("ShowReward", useTimeScale: true, doKill: true));
                    s.InsertCallback(f - 0.1f, delegate
                    {
                        AudioSet.playSFX(string.Format("mp_result_{0}", Random.Range(1, 5)));
                    });
                    node++;
                }
            }
        }
        // Appended after the inserted rewards have extended the sequence, so it runs only once
        // every animation has finished.
        s.AppendCallback(delegate
        {
            m_animating = false;
            if (m_type == MPType.Rank)
            {
                go_public.SetActive(true);
                go_public_next.SetActive(true);
                anim.Play("nextBtn", useTimeScale: true, doKill: true);
            }
            else
            {
                go_private.SetActive(true);
            }
        });
    }

    public override void Update()
    {
        base.Update();
        if(!isShowing)
            return;

        // Outside Rank mode each player's icon shows yes for a vote or an AI player, no for a
        // disconnected player, and wait otherwise. l_vote is indexed by the live player list, so
        // it needs at least as many entries as there are players.
        if (m_type != MPType.Rank)
        {
            for (int i = 0; i < GameController.Instance.gc_multiplayer.l_players.Count; i++)
            {
                PlayerState playerState = GameController.Instance.gc_multiplayer.l_players[i];

                if(playerState.b_votedRestart || playerState.b_AI)
                {
                    // Comparing the sprite name first means the resize calls run only when the
                    // icon actually changes.
                    if (l_vote[i].spriteName != "icon_rematch_yes")
                    {
                        l_vote[i].spriteName = "icon_rematch_yes";
                        l_vote[i].MakePixelPerfect();
                        Ixnonia.Utils.SetSpriteWidthByAspect(l_vote[i]);
                    }
                }
                else if (playerState.b_disconnected)
                {
                    if (l_vote[i].spriteName != "icon_rematch_no")
                    {
                        l_vote[i].spriteName = "icon_rematch_no";
                        l_vote[i].MakePixelPerfect();
                        Ixnonia.Utils.SetSpriteWidthByAspect(l_vote[i]);
                    }
                }
                else
                {
                    if (l_vote[i].spriteName != "icon_rematch_wait")
                    {
                        l_vote[i].spriteName = "icon_rematch_wait";
                        l_vote[i].MakePixelPerfect();
                        Ixnonia.Utils.SetSpriteWidthByAspect(l_vote[i]);
                    }
                }
            }
        }
        
    }

    public void LateUpdate()
    {
        // The back key acts as next in Rank mode and as home otherwise. Those callbacks still do
        // nothing while m_animating is set.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Result))
        {
            if (m_type == MPType.Rank)
                btn_public_next.a_callback();
            else
                btn_private_home.a_callback();
            return;
        }
        // In Rank mode enter goes straight to next, so the enter check further down runs only in
        // the other modes.
        if (UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result) && m_type == MPType.Rank)
        {
            btn_public_next.a_callback();
            return;
        }

        if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("MP_Result")) //Are we in multiplayer results?
        {
            return;
        }

        // Drops the highlight when its button has been deactivated.
        if(i_current >= 0 && !l_btns[i_current].gameObject.activeInHierarchy)
        {
            i_current = -1;
        }

        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int k = 0; k < l_sprs[i].Count; k++)
            {
                l_sprs[i][k].gammaCorrection = i == i_current ? 1.1f : 1f;
            }
        }

        // Navigation waits until none of this component's animations is playing.
        for (int i = 0; i < anim.l_animations.Count; i++)
        {
            if (anim.l_animations[i].IsPlaying())
                return;
        }

        // Navigation here is a simple list. Up and left move to the nearest active button before
        // the current one, and down and right to the nearest active one after it; if there is
        // none, the index stays. With no highlight, any arrow key picks the first active button.
        if (i_current == -1)
        {
            if (
                Input.GetKeyDown(KeyCode.LeftArrow) ||
                Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.UpArrow) ||
                Input.GetKeyDown(KeyCode.DownArrow)
            )
            {
                for (int i = 0; i < l_btns.Count; i++)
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
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                for (int i = i_current - 1; i >= 0; i--)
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
                for (int i = i_current + 1; i < l_btns.Count; i++)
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
                for (int i = i_current - 1; i >= 0; i--)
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
                for (int i = i_current + 1; i < l_btns.Count; i++)
                {
                    if (l_btns[i].gameObject.activeInHierarchy)
                    {
                        i_current = i;
                        break;
                    }
                }
            }

            // Runs the highlighted button's callback, which still does nothing while m_animating
            // is set.
            if (UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Result))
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
