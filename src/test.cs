/*
 * Adds Inspector context-menu commands that jump straight to multiplayer screens and replay their
 * effects with sample data. Each screen command first checks whether its view is current. If it is
 * not, the command clears all views, pushes that view and initialises its component, and the
 * character and skin commands also schedule their effect. If the view is already open, only a step
 * delayed by three seconds runs, so running a command again replays the effect on the open page.
 * The tutorial commands first delete saved PlayerPrefs keys.
 */
using System;

using DG.Tweening;

using UnityEngine;
using UnityEngine.SceneManagement;

public class test : MonoBehaviour
{
    #region Debug
    [ContextMenu("Go back to main menu")]
    public void d_removeView()
    {
        // Hands navigation to UIController_MP; ContextMenu also works on methods like this one
        // because Unity finds them by the attribute.
        UIController_MP.Instance.Game_ReturnMPMain();
    }

    [ContextMenu("Test match result page lvl up VFX")]
    void d_debug()
    {
        // The first call opens the level-result page for level 1 going to 2, with Init running
        // before the view is pushed. A second call, with the page open, waits 3 seconds, runs Init
        // again and calls FinishShow.
        if (UIController.Instance.currentViewEnum != UIView.MP_Result_Lvl)
        {
            UIController_MP.Instance.comp_result_lvl.Init(new ResultData() { i_orgLvl = 1, i_curLvl = 2 });

            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Result_Lvl, false, false);
             
        }
        else
        {
            // AppendInterval(3) delays the callback by 3 seconds of scaled time. The sequence
            // plays by itself, and each call adds another one, so repeated clicks queue repeated
            // effects.
            DOTween.Sequence().AppendInterval(3).AppendCallback(()=>{
                UIController_MP.Instance.comp_result_lvl.Init(new ResultData() { i_orgLvl = 1, i_curLvl = 2 });
                UIController_MP.Instance.comp_result_lvl.FinishShow();
                });
        }
    }

    [ContextMenu("Test char page lvl up VFX")]
    public void d_cpl()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Char)
        {
            // Opens the character page for "c1", with Init here after AddViewOnTop, then plays the
            // level-up effect 3 seconds later.
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Char, false, false);
            UIController_MP.Instance.comp_char.Init("c1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.CharLvledUp();
            });
        }
        else
        {
            // With the page already open there is no re-init, only the delayed effect on the
            // character already shown.
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.CharLvledUp();
            });
        }
    }

    [ContextMenu("Test char page unlock VFX")]
    public void d_cpu()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Char)
        {
            // Same pattern as the level-up command, with the unlock effect as the delayed step.
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Char, false, false);
            UIController_MP.Instance.comp_char.Init("c1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.CharUnlocked();
            });
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.CharUnlocked();
            });
        }

    }

    [ContextMenu("Test char page refill VFX")]
    public void d_cpr()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Char)
        {
            // Same pattern again; the delayed step calls CharRefilledEnergyByAd_Test on the
            // character page.
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Char, false, false);
            UIController_MP.Instance.comp_char.Init("c1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.CharRefilledEnergyByAd_Test();
            });
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.CharRefilledEnergyByAd_Test();
            });
        }
    }

    [ContextMenu("Test skin page unlock skin VFX")]
    void d_unlockedSkin()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Skin)
        {
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Skin, false, false);
            // The skin page starts in Public mode with character "c1" and skin "s1_1", and the
            // delayed call unlocks that same pair.
            UIController_MP.Instance.comp_skin.Init(MPType.Public, "c1", "s1_1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.UnlockedSkin("c1", "s1_1");
            });
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.UnlockedSkin("c1", "s1_1");
            });
        }

    }

    [ContextMenu("Test skin page refill VFX")]
    void d_refill()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Skin)
        {
            // Skin-page counterpart of the character refill command, using the same Public, "c1",
            // "s1_1" setup.
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Skin, false, false);
            UIController_MP.Instance.comp_skin.Init(MPType.Public, "c1", "s1_1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.CharRefilledEnergyByAd_Test();
            });
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.CharRefilledEnergyByAd_Test();
            });
        }
    }

    [ContextMenu("Test skin page unlock char VFX")]
    void d_unlockedChar()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Skin)
        {
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Skin, false, false);
            // Same setup; the delayed step calls UnlockedChar with no arguments, so it acts on
            // whatever the page was initialised with.
            UIController_MP.Instance.comp_skin.Init(MPType.Public, "c1", "s1_1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.UnlockedChar();
            });
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.UnlockedChar();
            });
        }
    }

    [ContextMenu("Test match win VFX")]
    void d_win()
    {
        // Win and lose differ only in the first Init argument: 1 here and 4 in the lose command.
        // The first call only opens the page; with it open, the delayed step re-inits and calls
        // FinishShow.
        if (UIController.Instance.currentViewEnum != UIView.MP_Result_Place)
        {
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Result_Place, false, false);
            UIController_MP.Instance.comp_result_place.Init(1, false);
        }
        else
        { 
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_result_place.Init(1, false);
                UIController_MP.Instance.comp_result_place.FinishShow();
            });
        }
    }

    [ContextMenu("Test match lose VFX")]
    void d_lose()
    {
        if (UIController.Instance.currentViewEnum != UIView.MP_Result_Place)
        {
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Result_Place, false, false);
            // Passes 4 as the first argument where the win command passes 1.
            UIController_MP.Instance.comp_result_place.Init(4, false);
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_result_place.Init(4, false);
                UIController_MP.Instance.comp_result_place.FinishShow();
            });
        }
    }

    [ContextMenu("Test Char Tutorial")]
    void d_tut()
    {
        // Deleting the key first means any later read of tut_mp_char_done finds no saved value,
        // even if it had been set before.
        PlayerPrefs.DeleteKey("tut_mp_char_done");
        if (UIController.Instance.currentViewEnum != UIView.MP_Char)
        {
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Char, false, false);
            // Passes Chars.wolverine where the other character commands pass "c1", and schedules
            // no delayed step on the first call.
            UIController_MP.Instance.comp_char.Init(Chars.wolverine); 
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_char.Init(Chars.wolverine);
                UIController_MP.Instance.comp_char.FinishShow();
            } );
        }
    }

    [ContextMenu("Test Skin Tutorial")]
    void d_tut2()
    {
        // Clears the skin tutorial key, then opens the skin page for Chars.wolverine and calls
        // Tutorial_Start 3 seconds later; if the page is already open, only the delayed start
        // runs.
        PlayerPrefs.DeleteKey("tut_mp_skin_done");
        if (UIController.Instance.currentViewEnum != UIView.MP_Skin)
        {
            UIController.Instance.RemoveAllViews(); UIController.Instance.AddViewOnTop(UIView.MP_Skin, false, false);
            UIController_MP.Instance.comp_skin.Init(MPType.Public, Chars.wolverine, "s1_1");
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.Tutorial_Start(); 
            } );
        }
        else
        {
            DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
            {
                UIController_MP.Instance.comp_skin.Tutorial_Start(); 
            });
        }
    }

    [ContextMenu("Reset All Tutorial")]
    void d_tut3()
    {
        // Clears both tutorial keys without opening any page; DeleteKey does nothing for a key
        // that is not stored.
        PlayerPrefs.DeleteKey("tut_mp_char_done"); 
        PlayerPrefs.DeleteKey("tut_mp_skin_done"); 
    }

    #endregion
}
