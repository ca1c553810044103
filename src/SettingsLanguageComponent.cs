/*
 * Runs the language picker. Each showing destroys and rebuilds one SettingsLanguageBtn per known
 * language in the grid, keyed by language in d_btns, with parallel lists of buttons, matrices and
 * sprites for keyboard navigation. Choosing a language sets it through LocalizationController,
 * refreshes the row states and goes back. LateUpdate handles back, highlighting and arrow
 * navigation, and scrolls the panel to centre the focused row on Up and Down.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

public class SettingsLanguageComponent : GenericMenuViewComponent
{
    [Space(20)]
    public SettingsLanguageBtn prefab_btn;
    public UIGrid grid;
    public UIPanel panel;

    [Space(20)]
    public GenericMenuViewBtn btn_close;

    [Space(20)]
    public bool b_ru;

    public Dictionary<string, SettingsLanguageBtn> d_btns = new Dictionary<string, SettingsLanguageBtn>();

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        // Rebuilding from scratch keeps repeated showings from duplicating rows, and the prefab
        // itself is kept inactive.
        NGUITools.DestroyChildren(grid.transform);
        d_btns.Clear();
        prefab_btn.gameObject.SetActive(false);

        i_current = -1;
        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();

        for (int i = 0; i < Localization.knownLanguages.Length; i++)
        {
            // Declared inside the loop so each callback captures its own language.
            string s_lang = Localization.knownLanguages[i];
            string s_label = Utils.LangToLabel(s_lang);

            SettingsLanguageBtn _btn = Utils.InstantiateTo(grid.transform, prefab_btn, true);
            d_btns[s_lang] = _btn;

            _btn.Init(s_lang, s_label, () => {

                LocalizationController.Instance.SetCurrentLanguage(s_lang, true);
                UpdateElements();

                UIController.Instance.Back();
            });

            l_btns.Add(_btn.btn);
            l_mats.Add(KeyboardMatrix.Vertical());
            l_sprs.Add(_btn.spr);
        }

        UpdateElements();

        // Asks the grid to lay out the newly created rows.
        grid.repositionNow = true;

        btn_close.SetCallback(UIController.Instance.Back);

        Utils.ResetScroll(panel);
    }


    private void UpdateElements()
    {
        foreach (SettingsLanguageBtn _btn in d_btns.Values)
        {
            // A row is marked active when its key equals Localization.language.
            _btn.UpdateElements(Localization.language == _btn.lang);
        }
    }

    private void LateUpdate()
    {
        if (!isShowing)
            return;

        if (UIController.Instance.LateUpdate_BackBtn(UIView.Settings_Language))
        {
            UIController.Instance.Back();
        }

        for (int i = 0; i < l_sprs.Count; i++)
            l_sprs[i].gammaCorrection = (i == i_current) ? 1.1f : 1f;

        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        if (i_current == -1)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            // Up and Down recentre the scroll view on the new focus, while Left and Right move
            // focus without recentring.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
                Utils.CenterGridItemWithPanel(grid, i_current, panel.GetComponent<UIScrollView>(), false);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
                Utils.CenterGridItemWithPanel(grid, i_current, panel.GetComponent<UIScrollView>(), false);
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
                if (UIController.Instance.LateUpdate_EnterBtn(UIView.Settings_Language))
                {
                    l_btns[i_current].a_callback();
                }
            }
        }
    }

    public List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    public List<UISprite> l_sprs = new List<UISprite>();

    /// <summary>
    /// Index of the focused row in l_btns, reset to -1 on show. The value -1 means no focus until
    /// an arrow key is pressed.
    /// </summary>
    int i_current;
    #region DEBUG
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion
}
