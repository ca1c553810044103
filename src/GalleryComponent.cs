/*
 * Builds the grid of gallery buildings each time the menu opens, and lets the player move through
 * it with the mouse or the arrow keys. OnBeginShow unlocks the buttons whose level is at most the
 * player's highest level for the current theme. It wires each unlocked button to open the info
 * view for its level and fills parallel lists of keyed buttons, navigation matrices and highlight
 * sprites. LateUpdate reads those lists every frame to move a selection index, fire the chosen
 * button on Enter and brighten the selected sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Ixnonia;

public class GalleryComponent : GenericMenuViewComponent
{
    public Color col_locked;
    public List<int> l_buildingsPerRow = new List<int>();
    public List<GenericMenuViewBtn> l_btns;
    public List<TileView> l_tiles;
    public List<GameObject> l_unknown;
    public List<GameObject> l_new;
    [Space(20)]
    public GenericMenuViewBtn btn_close;

    GalleryComponent UI;
    UISprite spr_back;

    /// <summary>
    /// Highlight sprites of unlocked buttons; a button adds one only if it has a child UI2DSprite
    /// with an image, and LateUpdate brightens the entry whose index equals i_current.
    /// </summary>
    List<UI2DSprite> l_sprs = new List<UI2DSprite>();
    /// <summary>
    /// Parallel lists: the matrix at index i holds the arrow-key moves for the button at index i,
    /// so both are added and cleared together.
    /// </summary>
    List<GenericMenuViewBtn> l_btns_key    = new List<GenericMenuViewBtn>();
    List<KeyboardMatrix>     l_mats        = new List<KeyboardMatrix>();

    /// <summary>
    /// i_current is the selected index into l_btns_key, or -1 while nothing is selected.
    /// </summary>
    int i_current, i_max;


    protected override void OnBeginShow()
    {
        base.OnBeginShow();
        var _theme = ThemeController.Instance.s_theme;
        // Start with no keyboard selection; the first arrow press picks one in LateUpdate.
        i_current = -1;
        l_btns_key.Clear();
        l_mats.Clear();
        l_sprs.Clear();  
        i_max = PlayerData.Instance.GetCurrentHighestLevel(_theme) - 1;
        for (int i = 0; i < l_btns.Count; i++)
        {
            // Levels are 1-based, so button 0 is level 1; the lambda captures these per-iteration
            // copies rather than the loop variable.
            var _i = i;
            var _level = _i + 1;
            if (_level <= PlayerData.Instance.GetCurrentHighestLevel(_theme))
            {
                l_btns[i].SetCallback(() =>
                {
                    UIController.Instance.comp_gallery_info.Init(_level);
                    UIController.Instance.AddViewOnTop(UIView.Gallery_Info, true, false);
                });
                var _sprs = new List<UI2DSprite>(l_btns[i].GetComponentsInChildren<UI2DSprite>());
                // Keep only sprites that have an image; the first of them becomes this button's
                // highlight target.
                _sprs.RemoveAll(__x => __x.sprite2D == null);
                if (_sprs.Count > 0)
                    l_sprs.Add(_sprs[0]);
                l_btns_key.Add(l_btns[i]);
                l_mats.Add(KeyboardMatrix.Horizontal());
            }
            l_btns[i].GetComponent<Collider>().enabled = _level <= PlayerData.Instance.GetCurrentHighestLevel(_theme);
            if (_level <= PlayerData.Instance.GetCurrentHighestLevel(_theme))
            {
                l_tiles[i].ShowAsNormal();
            }
            else
            {
                l_tiles[i].ShowAsCannotSelect();
            }
            l_unknown[i].gameObject.SetActive(false);
            // The new marker shows only on unlocked buildings the player hasn't opened yet;
            // GalleryInfoComponent.Init marks them as seen.
            l_new[i].gameObject.SetActive(!PlayerData.HasSeenBuilding(_level, _theme)  && _level <= PlayerData.Instance.GetCurrentHighestLevel(_theme));
        }
        // Row layout for the arrow keys. Each key gets a down offset of its row width, and from
        // the second row on an up offset of minus the current row width. A key whose down move
        // would pass the end gets an offset that lands on the close button appended after the
        // loop. With rows [3,3] and 5 unlocked keys, keys 0 to 2 get down 3, key 3 down 2 and key
        // 4 down 1, so keys 3 and 4 reach index 5, and both get up -3.
        if (l_buildingsPerRow.Count > 0)
        {
            int ___i_iter = 0, ___i_sum = 0;
            for (int i = 0; i < l_btns_key.Count; i++)
            {
                if (___i_iter < l_buildingsPerRow.Count - 1)
                {
                    if (i + l_buildingsPerRow[___i_iter] < l_btns_key.Count)
                        l_mats[i].SetDown(l_buildingsPerRow[___i_iter]);
                    else
                        l_mats[i].SetDown(l_btns_key.Count - i);
                }
                else
                {
                    l_mats[i].SetDown(l_btns_key.Count - i);
                }
                if (___i_iter > 0)
                {
                    l_mats[i].SetUp(-l_buildingsPerRow[___i_iter]);
                }

                ___i_sum++;
                // Move to the next row once this one is full; the last row entry covers every
                // remaining key, so ___i_sum keeps counting there.
                if (___i_sum >= l_buildingsPerRow[___i_iter] && ___i_iter < l_buildingsPerRow.Count - 1)
                {
                    ___i_iter++;
                    ___i_sum = 0;
                }

                // The last game button gets a right offset of 0.
                if (i == l_btns_key.Count - 1)
                    l_mats[i].SetRight(0);
            }
            l_btns_key.Add(btn_close);
            l_mats.Add(KeyboardMatrix.Vertical());
            // The close button's up offset points back into the last row at roughly its middle,
            // and is at least one step. With 2 keys in that row it is Min(-1, -1) = -1, taking
            // index 5 to 4; with 5 keys it is -2.
            if (l_buildingsPerRow.Count > 0 && ___i_sum > 0)
                l_mats[l_mats.Count - 1].SetUp(Mathf.Min(-1, -(int)(___i_sum / 2f)));
            spr_back = btn_close.GetComponentInChildren<UISprite>();
        }
        btn_close.SetCallback(UIController.Instance.Back);
    }


    #region UPDATE

    public void LateUpdate()
    {
        if (!isShowing)
            return;
        if (UIController.Instance.LateUpdate_BackBtn(UIView.Gallery))
            UIController.Instance.Back();
        // Keyboard handling runs only while the gallery is the top view, so the info view opened
        // over it does not also move this selection.
        if (UIController.Instance.currentViewEnum == UIView.Gallery)
        {
            i_current = KeyboardMatrix.Validate(i_current, l_btns_key, l_mats);
            if (i_current == -1)
            {
                if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
                {
                    i_current = KeyboardMatrix.Any(l_btns_key, l_mats);
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    i_current = KeyboardMatrix.Up(i_current, l_btns_key, l_mats);
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    i_current = KeyboardMatrix.Down(i_current, l_btns_key, l_mats);
                }
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    i_current = KeyboardMatrix.Left(i_current, l_btns_key, l_mats);
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    i_current = KeyboardMatrix.Right(i_current, l_btns_key, l_mats);
                }
                if (i_current >= 0)
                {
                    if (UIController.Instance.LateUpdate_EnterBtn(UIView.Gallery))
                    {
                        l_btns_key[i_current].a_callback.Invoke();
                    }
                }
            }
            for (int i = 0; i < l_sprs.Count; i++)
            {
                // Gamma 1.1 marks the selected building; all the others are reset to 1.
                l_sprs[i].gammaCorrection = i_current == i ? 1.1f : 1;
            }
            // When the row layout ran, the close button is the last entry of l_btns_key, so its
            // highlight follows that index.
            if (spr_back != null)
                spr_back.gammaCorrection = i_current == l_btns_key.Count - 1 ? 1.1f : 1;
        }
    }

    #endregion

    #region DEBUG

    public List<Sprite> _sprs = new List<Sprite>();
    /// <summary>
    /// Editor tool: every child UI2DSprite, inactive ones included, takes the _sprs entry with the
    /// same sprite name and is resized to it; sprites without a match are left as they are.
    /// </summary>
    [ContextMenu("Convert all")]
    public void d_debug()
    {
        var list = transform.GetComponentsInChildren<UI2DSprite>(true);
        foreach (var _spr in list)
        {
            if (_spr.sprite2D == null)
                continue;
            var sprite = _sprs.Find(__x => __x.name == _spr.sprite2D.name);
            if (sprite == null)
                continue;
            _spr.sprite2D = sprite;
            _spr.MakePixelPerfect();
            _spr.SetSprite2DHeightByAspect();
        }
    }
    #endregion
}
