/*
 * Shows the detail page for one gallery building, and Init must run first with a 1-based level, as
 * GalleryComponent does before stacking this view. Init spawns that level's tile prefab into the
 * table and fills the labels from localization keys built from the level and the lower-cased
 * theme. It also marks the building seen and sets up a two-slot keyboard list. LateUpdate then
 * handles back, the I/Tab hold that swaps the description for the info text, and arrow-key
 * selection between the info and close slots with the selected slot highlighted.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Ixnonia;

public class GalleryInfoComponent : GenericMenuViewComponent
{
    [Space(20)]
    public List<TileView> l_prefabs;
    [Space(20)]
    public UITable table;

    public UILabel lbl_name;
    public UILabel lbl_region;
    public UILabel lbl_desc;

    [Space(20)]
    public GenericMenuViewBtn btn_close;

    public int i_level;

    [Space(20)]
    public UIButtonColors btn_info;


    int i_current;
    /// <summary>
    /// Whether Enter on slot 0 last showed the info text; LateUpdate toggles it and Init resets it.
    /// </summary>
    bool b_showingArch = false;

    List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
    List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
    /// <summary>
    /// One sprite list per keyboard slot, with slot 0 the info button and slot 1 the close button,
    /// so the highlight follows i_current.
    /// </summary>
    List<List<UISprite>> l_sprs = new List<List<UISprite>>();

    public void Init(int _level)
    {
        i_level = _level;
        b_showingArch = false;


        // Clears the previous building before spawning this one; prefabs are indexed from 0, so
        // level 1 uses l_prefabs[0].
        NGUITools.DestroyChildren(table.transform);
        var tile = Instantiate(l_prefabs[_level - 1]);
        table.transform.SetParentAndResetLocalTransform(tile.transform, true, true);
        tile.SetNight(false);
        // The spawned tile is shown by day with its component disabled, and repositionNow asks the
        // table to lay it out again.
        tile.enabled = false;
        table.repositionNow = true;

        lbl_desc.text = Localization.Get($"building_desc_{_level}_{ThemeController.Instance.s_theme.ToLower()}");
        lbl_name.text = Localization.Get($"building_name_{_level}_{ThemeController.Instance.s_theme.ToLower()}");

        btn_close.SetCallback(UIController.Instance.Back);
        
        // The info button appears only when the level has a non-empty info text; holding it shows
        // that text, and releasing it restores the description.
        btn_info.gameObject.SetActive(!string.IsNullOrEmpty(Localization.Get($"building_info_{_level}_{ThemeController.Instance.s_theme.ToLower()}")));
        btn_info.SetOnPress(() => lbl_desc.text = Localization.Get($"building_info_{_level}_{ThemeController.Instance.s_theme.ToLower()}"));
        btn_info.SetOnRelease(() => lbl_desc.text = Localization.Get($"building_desc_{_level}_{ThemeController.Instance.s_theme.ToLower()}"));

        lbl_region.text = Localization.Get($"building_region_{_level}_{ThemeController.Instance.s_theme.ToLower()}");
    
        // Marks the building as seen, which hides its new marker the next time the gallery opens.
        PlayerData.SetSeenBuilding(_level, ThemeController.Instance.s_theme);


        //SETUP KEYBOARD
        l_btns.Clear();
        // btn_close also fills slot 0 so that the slots line up with l_mats and l_sprs. Slot 0
        // stands for the info button: LateUpdate never calls its callback and toggles the info
        // text instead. Slot 1 is the real close button, with priority 1.
        l_btns.Add(btn_close);
        l_btns.Add(btn_close);
        l_mats.Clear();
	    l_mats.Add(KeyboardMatrix.Both());
        l_mats.Add(KeyboardMatrix.Both().SetPriority(1));
        l_sprs.Clear();
        l_sprs.Add(new List<UISprite>(btn_info.GetComponentsInChildren<UISprite>(true)));
        l_sprs.Add(new List<UISprite>(btn_close.GetComponentsInChildren<UISprite>(true)));
        i_current = -1;
    }


    #region UPDATE

    public void LateUpdate()
    {
        if (!isShowing)
            return;
        if (UIController.Instance.LateUpdate_BackBtn(UIView.Gallery_Info))
            UIController.Instance.Back();
        if (Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.Tab))
        {
            lbl_desc.text = Localization.Get($"building_info_{i_level}_{ThemeController.Instance.s_theme.ToLower()}");
        }
        if (Input.GetKeyUp(KeyCode.I) || Input.GetKeyUp(KeyCode.Tab))
        {
            lbl_desc.text = Localization.Get($"building_desc_{i_level}_{ThemeController.Instance.s_theme.ToLower()}");
        }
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
                if (UIController.Instance.LateUpdate_EnterBtn(UIView.Gallery_Info))
                {
                    // Enter on slot 1 closes the view. Enter on slot 0 toggles b_showingArch and
                    // runs btn_info's onPress or onRelease delegates, so repeated Enter alternates
                    // between the info text and the description.
                    if (i_current != 0)
                        l_btns[i_current].a_callback.Invoke();
                    if (i_current == 0)
                    {
                        b_showingArch = !b_showingArch;
                        if (b_showingArch)
                            EventDelegate.Execute(btn_info.onPress);
                        else
                            EventDelegate.Execute(btn_info.onRelease);
                    }
                }
            }
        }
        // Brightens every sprite of the selected slot to gamma 1.1 and resets the others; while
        // i_current is -1, all of them stay at 1.
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1;
        }
    }

    #endregion

    #region DEBUG

    public List<Sprite> _sprs = new List<Sprite>();
    /// <summary>
    /// Editor tool: each child UI2DSprite, inactive ones included, takes the _sprs entry with the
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
