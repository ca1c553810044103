// Scene data of the menu screens (title, settings, language, shop, gallery, achievements): the row
// templates their lists are built from and the scroll panels they sit in, as the scenes held them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The global screens of the "start" scene.</summary>
    static void GlobalScreens(Dictionary<string, GenericMenuViewComponent> screens)
    {
        foreach (string s in new[] { "Start", "Top", "Achievement", "Settings", "IAP", "Theme" }) Buttons(screens[s]);
        // the title's buttons and the single-player panel's buttons each under their panel
        var start = (StartComponent)screens["Start"];
        start.go_title = Child<Transform>(start.gameObject, "go_title").gameObject;
        start.go_sp = Child<Transform>(start.gameObject, "go_sp").gameObject;
        foreach (GenericMenuViewBtn b in new[] { start.btn_sp, start.btn_mp }) b.transform.SetParent(start.go_title.transform, false);
        foreach (GenericMenuViewBtn b in new[] { start.btn_sp_new, start.btn_sp_back, start.btn_sp_cont }) b.transform.SetParent(start.go_sp.transform, false);

        // the top bar's buttons, each under the object that shows or hides it
        var top = (TopComponent)screens["Top"];
        top.go_gallery = Under(top.btn_gallery, "go_gallery");
        top.go_settings = Under(top.btn_settings, "go_settings");
        top.go_home = Under(top.btn_home, "go_home");
        top.go_daily = Under(top.btn_daily, "go_daily");
        top.go_ach = Under(top.btn_ach, "go_ach");
        top.go_theme = Under(top.btn_theme, "go_theme");
        top.go_themeSale = Under(top.btn_themeSale, "go_themeSale");

        var ach = (AchievementComponent)screens["Achievement"];
        ach.scroll_item = ScrollPanel(ach.gameObject, "scroll_item", UIScrollView.Movement.Vertical);
        ach.panel_item = ach.scroll_item.panel;
        ach.grid_item = Child<UIGrid>(ach.scroll_item.gameObject, "grid_item");
        ach.prefab_item = Child<AchievementItemView>(ach.gameObject, "prefab_item");
        ach.prefab_item.btn_reward = Button(ach.prefab_item.gameObject, "btn_reward");
        ach.prefab_item.btn_reward.gameObject.AddComponent<UIButtonColors>();

        // the theme picker's button sets: the select button, and the buy buttons with their prices, each state under its own object
        var theme = (ThemeComponent2)screens["Theme"];
        theme.btnset = ThemeButtons(theme.gameObject, "btnset");
        theme.btn_buyAll = ThemeButtons(theme.gameObject, "btn_buyAll");

        var shop = (ShopComponent)screens["IAP"];
        shop.useNewVerison = true;
        shop.scroll_new = ScrollPanel(shop.gameObject, "scroll_new", UIScrollView.Movement.Vertical);
        shop.table_new = Child<UITable>(shop.scroll_new.gameObject, "table_new");
        shop.grid_bundle = Child<UIGrid>(shop.table_new.gameObject, "grid_bundle");
        shop.grid_ads = Child<UIGrid>(shop.table_new.gameObject, "grid_ads");
        shop.grid_IAP = Child<UIGrid>(shop.table_new.gameObject, "grid_IAP");
        shop.btn_AD_new = Child<Transform>(shop.gameObject, "btn_AD_new").gameObject;
        Button(shop.btn_AD_new, "btn");
        shop.btn_bundle_new = Child<ShopPackageBtn>(shop.gameObject, "btn_bundle_new");
        shop.btn_bundle_new.btn = Button(shop.btn_bundle_new.gameObject, "btn");
        shop.btn_IAP_new = Child<ShopBtn>(shop.gameObject, "btn_IAP_new");
        shop.btn_IAP_new.btn = Button(shop.btn_IAP_new.gameObject, "btn");
    }

    /// <summary>The menu screens of the theme scenes.</summary>
    static void MenuScreens(Dictionary<string, GenericMenuViewComponent> screens)
    {
        foreach (string s in new[] { "Settings_Language", "Gallery", "Gallery_Info" }) Buttons(screens[s]);
        var lang = (SettingsLanguageComponent)screens["Settings_Language"];
        lang.panel = ScrollPanel(lang.gameObject, "panel", UIScrollView.Movement.Vertical).panel;
        lang.grid = Child<UIGrid>(lang.panel.gameObject, "grid");
        lang.prefab_btn = Child<SettingsLanguageBtn>(lang.gameObject, "prefab_btn");
        lang.prefab_btn.btn = Button(lang.prefab_btn.gameObject, "btn");

        // the gallery: one button with its tile per building level, four to a row
        var gallery = (GalleryComponent)screens["Gallery"];
        var info = (GalleryInfoComponent)screens["Gallery_Info"];
        GameObject prefabs = Child<Transform>(info.gameObject, "prefabs").gameObject;
        prefabs.SetActive(false);
        gallery.l_btns = new List<GenericMenuViewBtn>();
        gallery.l_tiles = new List<TileView>();
        gallery.l_unknown = new List<GameObject>();
        gallery.l_new = new List<GameObject>();
        info.l_prefabs = new List<TileView>();
        for (int level = 1; level <= 16; level++)
        {
            GenericMenuViewBtn b = Button(gallery.gameObject, "btn_building" + level);
            gallery.l_btns.Add(b);
            gallery.l_tiles.Add(Child<TileView>(b.gameObject, "tile"));
            gallery.l_unknown.Add(Child<Transform>(b.gameObject, "unknown").gameObject);
            gallery.l_new.Add(Child<Transform>(b.gameObject, "new").gameObject);
            info.l_prefabs.Add(Child<TileView>(prefabs, "building" + level));
        }
        gallery.l_buildingsPerRow = new List<int> { 4, 4, 4, 4 };
        info.btn_info = Child<UIButtonColors>(info.gameObject, "btn_info");
    }

    /// <summary>A new object in the button's place, holding the button.</summary>
    static GameObject Under(Component btn, string name)
    {
        GameObject go = Child<Transform>(btn.transform.parent.gameObject, name).gameObject;
        btn.transform.SetParent(go.transform, false);
        return go;
    }

    static ThemeComponent_Btn ThemeButtons(GameObject parent, string name)
    {
        var t = Child<ThemeComponent_Btn>(parent, name);
        t.go_select = Child<Transform>(t.gameObject, "go_select").gameObject;
        t.btn_select = Button(t.go_select, "btn_select");
        t.go_buy = Child<Transform>(t.gameObject, "go_buy").gameObject;
        t.btn_iap = Button(t.go_buy, "btn_iap");
        t.btn_coin = Button(t.go_buy, "btn_coin");
        t.lbl_iap = Child<UILabel>(t.btn_iap.gameObject, "lbl_iap");
        t.lbl_coin = Child<UILabel>(t.btn_coin.gameObject, "lbl_coin");
        return t;
    }

    /// <summary>A button as the scenes made them: a collider to take the click and its sprite.</summary>
    static GenericMenuViewBtn Button(GameObject parent, string name)
    {
        GenericMenuViewBtn b = Child<GenericMenuViewBtn>(parent, name);
        b.gameObject.AddComponent<Collider>();
        b.gameObject.AddComponent<UISprite>();
        return b;
    }

    /// <summary>Each button field of a screen that the scene set: a button with its collider and sprite.</summary>
    static void Buttons(Component screen)
    {
        foreach (var f in screen.GetType().GetFields())
            if (f.FieldType == typeof(GenericMenuViewBtn) && f.GetValue(screen) == null)
                f.SetValue(screen, Button(screen.gameObject, f.Name));
    }

    /// <summary>A clipped scroll panel: the UIPanel and its UIScrollView on one object.</summary>
    static UIScrollView ScrollPanel(GameObject parent, string name, UIScrollView.Movement movement)
    {
        UIPanel p = Child<UIPanel>(parent, name);
        UIScrollView s = p.gameObject.AddComponent<UIScrollView>();
        s.movement = movement;
        return s;
    }
}
