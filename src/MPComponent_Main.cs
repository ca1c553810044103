/*
 * Drives the multiplayer main menu. It shows the player's name, level progress and the coin and
 * experience bonuses, and wires each button to a UIController_MP or UIController action. It also
 * switches between the public (match) panel and the private (custom) panel using tweened
 * animations. OnBeginShow resets and refills three lists, l_btns, l_mats and l_sprs; these must
 * stay index-aligned because LateUpdate walks them together for arrow-key navigation and
 * highlighting. ShowCustom flips b_public, plays a close-then-open sequence tagged "MP_Main" and
 * relinks the back button. OnBeginHide and LateUpdate both commit a pending name edit through
 * Main_ChangeName.
 */
using DG.Tweening;
using UnityEngine;

public class MPComponent_Main : GenericMenuViewComponent
{
    [Space(20)]
    public UILabel lbl_name;
    public UIInput input_name;
    public GenericMenuViewBtn btn_name;

    [Space(20)]
    public UIProgressBar sld_exp;
    public UILabel lbl_lvl;
    
    [Space(20)]
    public UILabel lbl_coin_mul;
    public UILabel lbl_exp_mul;
    
    [Space(20)]
    public GenericMenuViewBtn btn_private;
    public GenericMenuViewBtn btn_public;
    public GenericMenuViewBtn btn_back;

    [Space(20)]
    public GenericMenuViewBtn btn_join;
    public GenericMenuViewBtn btn_host;
    public GenericMenuViewBtn btn_private_back;

    [Space(20)]
    public GameObject go_private;
    public GameObject go_public;

    /// <summary>
    /// Set by every change to input_name and cleared when the name is committed, so a pending edit
    /// is not sent again by a later check.
    /// </summary>
    bool b_nameChanged;
    /// <summary>
    /// Holds whether input_name was selected on the previous frame, so LateUpdate can catch the one
    /// frame in which it loses focus.
    /// </summary>
    bool b_nameFocused;

    /// <summary>
    /// True while the public panel is the active one. Init sets it before showing and ShowCustom
    /// inverts it.
    /// </summary>
    bool b_public;

    /// <summary>
    /// Index into l_btns of the keyboard-highlighted button, or -1 when nothing is highlighted.
    /// </summary>
    int i_current;
    /// <summary>
    /// l_btns[i], l_mats[i] and l_sprs[i] all describe the same button, because OnBeginShow fills
    /// the three lists in the same order.
    /// </summary>
    System.Collections.Generic.List<GenericMenuViewBtn> l_btns = new System.Collections.Generic.List<GenericMenuViewBtn>();
    System.Collections.Generic.List<KeyboardMatrix> l_mats = new System.Collections.Generic.List<KeyboardMatrix>();
    System.Collections.Generic.List<System.Collections.Generic.List<UISprite>> l_sprs = new System.Collections.Generic.List<System.Collections.Generic.List<UISprite>>();

    /// <summary>
    /// Must be called before the view is shown, since OnBeginShow reads b_public to decide which
    /// panel opens first.
    /// </summary>
    public void Init(bool _public)
    {
        b_public = _public;
    }

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        // Clearing before refilling stops the lists from growing on every visit, and each visit
        // starts with no highlight.
        i_current = -1;
        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        input_name.value = PlayerData.Instance.s_name;
        // Only marks the name as dirty. The change is committed later: on submit, when the field
        // loses focus, or when the menu hides.
        input_name.onChange = Ixnonia.Utils.GetCallback(delegate
        {
            b_nameChanged = true;
        });

        // The flag is cleared before committing so that LateUpdate does not send the same name a
        // second time when the field deselects.
        input_name.onSubmit = Ixnonia.Utils.GetCallback(delegate
        {
            b_nameChanged = false;
            UIController_MP.Instance.Main_ChangeName(input_name.value, true);
        });

        btn_name.s_sfx = "mp_confirm_btn";
        btn_name.SetCallback(delegate
        {
            // Making the input the selected object gives it focus so the player can type straight
            // away.
            UICamera.selectedObject = input_name.gameObject;
        });

        // At the top level the bar is pinned full. Below it the fraction is exp over the
        // requirement for the current level; for example, 30 exp against 120 needed gives 0.25.
        if (GameSettings.Instance.GetMaxMPLvl() == PlayerData.Instance.i_mpLv)
        {
            sld_exp.value = 1f;
        }
        else
        {
            sld_exp.value = PlayerData.Instance.f_mpExp / GameSettings.Instance.GetMPExpForLvlUp(PlayerData.Instance.i_mpLv);
        }
        lbl_lvl.text = "" + PlayerData.Instance.i_mpLv;

        // The multiplier is a fraction scaled to a percentage. For example, 0.15 becomes 15, and
        // with N0 it prints as a whole number, giving "+15%" under the "+{0}%" pattern.
        lbl_coin_mul.text = string.Format(Localization.Get("+{0}%"), (100f * GameSettings.Instance.GetMPCoinMultiplier(PlayerData.Instance.i_mpLv)).ToString("N0"));
        lbl_exp_mul.text = string.Format(Localization.Get("+{0}%"), (100f * GameSettings.Instance.GetMPCharExpMultiplier(PlayerData.Instance.i_mpLv)).ToString("N0"));

        btn_join.s_sfx = "mp_confirm_btn";
        btn_join.SetCallback(delegate {
            UIController_MP.Instance.Main_Next(MPType.Join);
        });

        btn_host.s_sfx = "mp_confirm_btn";
        btn_host.SetCallback(delegate
        {
            UIController_MP.Instance.Main_Next(MPType.Host);
        });

        btn_public.s_sfx = "mp_confirm_btn";
        btn_public.SetCallback(delegate
        {
            UIController_MP.Instance.Main_Next(MPType.Public);
        });

        btn_private.s_sfx = "mp_confirm_btn";
        btn_private.SetCallback(delegate {
            ShowCustom(true);
        });

        btn_private_back.s_sfx = "mp_reject_btn";
        btn_private_back.SetCallback(delegate {
            ShowCustom(false);
        });

        btn_back.s_sfx = "mp_reject_btn";
        btn_back.SetCallback(UIController.Instance.Back);

        // Killing any "MP_Main" sequence from an earlier visit stops its final callback from
        // deactivating a panel after this one opens.
        DOTween.Kill("MP_Main");
        if (b_public)
        {
            go_private.SetActive(false);
            go_public.SetActive(true);

            // Stops the animations that close this panel or open the other one, then plays this
            // panel's opening.
            anim.Stop("matchClose");
            anim.Stop("customOpen");
            anim.Play("matchOpen", true, true);
        }
        else
        {
            go_private.SetActive(true);
            go_public.SetActive(false);

            anim.Stop("customClose");
            anim.Stop("matchOpen");
            anim.Play("customOpen", true, true);
        }

        // The order here fixes the indices: 0 name, 1 private, 2 join, 3 host, 4 private back, 5
        // public, 6 back. l_mats below and the l_mats[6] updates depend on it.
        l_btns.Add(btn_name);
        l_btns.Add(btn_private);
        l_btns.Add(btn_join);
        l_btns.Add(btn_host);
        l_btns.Add(btn_private_back);
        l_btns.Add(btn_public);
        l_btns.Add(btn_back);

        // Each matrix belongs to the button at the same index in l_btns, so its values have to
        // change whenever the button order does.
        l_mats.Add(KeyboardMatrix.Vertical());
        l_mats.Add(KeyboardMatrix.Vertical().SetLeft(5));
        l_mats.Add(KeyboardMatrix.Vertical());
        l_mats.Add(KeyboardMatrix.Vertical().SetPriority(1).SetLeft(1));
        l_mats.Add(KeyboardMatrix.Vertical().SetRight(-1).SetUp(-2));
        l_mats.Add(KeyboardMatrix.Vertical().SetPriority(1).SetLeft(1));
        l_mats.Add(KeyboardMatrix.Vertical().SetRight(-1).SetUp(-5));

        // Sets the back button's links for the panel being opened; ShowCustom switches them when
        // the panel changes.
        if (b_public)
        {
            l_mats[6].SetRight(-1).SetUp(-5);
        }
        else
        {
            l_mats[6].SetRight(-3).SetUp(-4);
        }

        for (int i = 0; i < l_btns.Count; i++)
        {
            // Passing true also collects sprites under inactive objects, so buttons in the panel
            // hidden now still get highlighted after a switch.
            l_sprs.Add(new System.Collections.Generic.List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    /// <summary>
    /// Passing true opens the private panel and false returns to the public one. Both panels are
    /// activated so that both animations can be seen, and the final callback of the sequence hides
    /// the one that closed.
    /// </summary>
    public void ShowCustom(bool _b)
    {
        b_public = !_b;

        go_public.SetActive(true);
        go_private.SetActive(true);
        if (b_public)
        {
            anim.Stop("matchClose");
            anim.Stop("customOpen");

            // Rewinds the two animations about to run so the sequence plays them from their start.
            anim.Reset("customClose", false);
            anim.Reset("matchOpen", false);

            // Kills the previous sequence so that its trailing SetActive(false) cannot hide the
            // panel that is now opening.
            DOTween.Kill("MP_Main");
            // Append runs each step after the previous one ends: customClose, then matchOpen, then
            // go_private is hidden.
            DOTween.Sequence().SetId("MP_Main")
                .Append(anim.DOPlayTweenAnimation("customClose", useTimeScale: true, doKill: true))
                .Append(anim.DOPlayTweenAnimation("matchOpen", useTimeScale: true, doKill: true))
                .AppendCallback(delegate
                {
                    go_private.SetActive(false);
                });

            // Restores the public-mode links for the back button, the same values OnBeginShow
            // uses.
            l_mats[6].SetRight(-1).SetUp(-5);
        }
        else
        {
            anim.Stop("customClose");
            anim.Stop("matchOpen");

            anim.Reset("matchClose", false);
            anim.Reset("customOpen", false);
            DOTween.Kill("MP_Main");
            // Mirror of the public branch: matchClose, then customOpen, then go_public is hidden.
            DOTween.Sequence().SetId("MP_Main")
                .Append(anim.DOPlayTweenAnimation("matchClose", useTimeScale: true, doKill: true))
                .Append(anim.DOPlayTweenAnimation("customOpen", useTimeScale: true, doKill: true))
                .AppendCallback(delegate
                {
                    go_public.SetActive(false);
                });

            l_mats[6].SetRight(-3).SetUp(-4);
        }
    }

    /// <summary>
    /// A name edit still pending is committed first. Then the other panel is hidden at once and the
    /// visible panel plays its closing animation.
    /// </summary>
    protected override void OnBeginHide()
    {
        base.OnBeginHide();

        if (b_nameChanged)
        {
            b_nameChanged = false;
            UIController_MP.Instance.Main_ChangeName(input_name.value, true);
        }
        DOTween.Kill("MP_Main");
        if (b_public)
        {
            go_private.SetActive(false);
            anim.Stop("matchOpen");
            anim.Play("matchClose", true, true);
        }
        else
        {
            go_public.SetActive(false);
            anim.Stop("customOpen");
            anim.Play("customClose", true, true);
        }
    }

    void LateUpdate()
    {
        // Nothing below runs while the menu is not showing, including the name commit.
        if (!isShowing)
        {
            return;
        }

        // In the private panel the back key returns to the public panel; only from the public
        // panel does it leave the menu.
        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Main))
        {
            if (b_public)
            {
                UIController.Instance.Back();
            }
            else
            {
                ShowCustom(false);
            }
        }

        // Commits an edited name as soon as the field is no longer selected, even without a
        // submit.
        if (b_nameChanged && !input_name.isSelected)
        {
            b_nameChanged = false;
            UIController_MP.Instance.Main_ChangeName(input_name.value, true);
        }

        // ApplicationChrome.Apply runs once, on the frame focus leaves the name field.
        if(b_nameFocused)
        {
            if (!input_name.isSelected)
            {
                b_nameFocused = false;
                ApplicationChrome.Apply();
            }
        }
        else
        {
            if (input_name.isSelected)
            {
                b_nameFocused = true;
            }
        }

        if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView().Contains("MP_Main")) //Are we in multiplayer menu?
        {
            return;
        }

        // Plus, keypad plus or equals opens the IAP view on top of this menu.
        if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus) || Input.GetKeyDown(KeyCode.Equals))
            UIController.Instance.AddViewOnTop(UIView.IAP);

        // The highlighted button's sprites get gamma 1.1 and all others 1. With i_current at -1,
        // every sprite is set to 1.
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int k = 0; k < l_sprs[i].Count; k++)
            {
                l_sprs[i][k].gammaCorrection = i == i_current ? 1.1f : 1f;
            }
        }

        // Navigation and enter wait until none of this component's animations is playing, so focus
        // cannot move during a panel switch.
        for (int i = 0; i < anim.l_animations.Count; i++)
        {
            if (anim.l_animations[i].IsPlaying())
                return;
        }

        // When Validate gives -1, any arrow key asks KeyboardMatrix.Any for a starting button.
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        if (i_current == -1)
        {
            if
            (
                Input.GetKeyDown(KeyCode.LeftArrow) ||
                Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.UpArrow) ||
                Input.GetKeyDown(KeyCode.DownArrow)
            )
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            // The arrow keys are checked one after another, so two pressed in the same frame are
            // both applied, in the order up, down, left, right.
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

            // Enter runs the highlighted button's own callback, the same one a click would run.
            // The index check skips this when no button is left highlighted.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Main))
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
