// Scene data of the in-game popups: the UFO flyer on the game screen, the reward wheel's panels and
// the button groups the popups switch between, as the theme scenes held them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    static void PopupScreens(UIController ui, Dictionary<string, GenericMenuViewComponent> screens, UfoController ufo)
    {
        ui.trail_gem = Trail(ui.gameObject, "trail_gem");
        ui.trail_coin = Trail(ui.gameObject, "trail_coin");
        ui.trail_new_building = Trail(ui.gameObject, "trail_new_building");

        // The flyer: a button under its own holder on the game screen, flying for 8 s ("Play").
        var game = (GameComponent)screens["Game"];
        GameObject holder = Child<Transform>(game.gameObject, "ufo").gameObject;
        game.btn_ufo = Child<GenericMenuViewBtn>(holder, "btn_ufo");
        ufo.go_ufo = game.btn_ufo.gameObject;
        ufo.twn = game.btn_ufo.gameObject.AddComponent<TweenPosition>();
        ufo.twn.duration = 8f;
        ufo.anim = ufo.gameObject.AddComponent<UITweenerAnimation>();
        ufo.anim.l_animations.Add(new UITweenerAnimation.Animation { name = "Play", twns = new List<UITweener> { ufo.twn } });
        ufo.go_finger = Child<Transform>(holder, "finger").gameObject;
        ufo.twn_finger = ufo.go_finger.AddComponent<TweenScale>();

        // The wheel: the spin button in the free panel, the ad button in the ad panel, the ask panel.
        var wheel = (WheelComponent)screens["Wheel"];
        wheel.go_noAD = Child<Transform>(wheel.gameObject, "noAD").gameObject;
        wheel.btn = Child<GenericMenuViewBtn>(wheel.go_noAD, "btn_spin");
        wheel.go_AD = Child<Transform>(wheel.gameObject, "AD").gameObject;
        wheel.btn_AD = Child<GenericMenuViewBtn>(wheel.go_AD, "btn_AD");
        wheel.go_AD_close = Child<Transform>(wheel.gameObject, "AD_close").gameObject;
        wheel.btn_AD_close = Child<GenericMenuViewBtn>(wheel.go_AD_close, "btn_AD_close");
        wheel.go_ask = Child<Transform>(wheel.gameObject, "ask").gameObject;
        wheel.btn_yes = Child<GenericMenuViewBtn>(wheel.go_ask, "btn_yes");
        wheel.btn_no = Child<GenericMenuViewBtn>(wheel.go_ask, "btn_no");
        wheel.wheel = Child<WheelController>(wheel.gameObject, "wheel");
        for (int i = 0; i < 5; i++)
        {
            UISprite spr = Child<UISprite>(wheel.wheel.gameObject, "reward" + i);
            wheel.wheel.l_spr_rewards.Add(spr);
            wheel.wheel.l_lbl_rewards.Add(Child<UILabel>(spr.gameObject, "lbl_reward" + i));
        }

        // The level-clear popups: their OK and ad buttons, the ad button's sprite greyed when no ad is ready.
        foreach (string s in new[] { "CM_Achi_Building", "CM_Achi_Score" })
        {
            PopupBtn(screens[s], "btn_ok");
            PopupBtn(screens[s], "btn_ad");
        }
        BuildingShop((CMBuyBuildingComponent)screens["CM_BuyBuilding"]);

        // The popups' two layouts.
        PopupPanels(screens["Popup"], "go_yes", "go_ad", "btn_ad");
        PopupPanels(screens["Popup_Gem"], "go_Yes", "go_AD", "btn_AD");

        // The building previews the shop cells, the level-clear popup and the headstart offer copy.
        var info = (GalleryInfoComponent)screens["Gallery_Info"];
        ui.comp_gallery_info = info;
        Add<GalleryInfoComponent>("GalleryInfo_prefabs").l_prefabs = info.l_prefabs;
        ((HeadstartComponent_Upgrade)screens["Headstart_Upgrade"]).l_prefabs = info.l_prefabs;
    }

    /// <summary>The building shop: its grid, and the cell template (inactive) each cell is copied from.</summary>
    static void BuildingShop(CMBuyBuildingComponent shop)
    {
        UIGrid grid = Child<UIGrid>(shop.gameObject, "grid");
        SceneField(shop, "grid", grid);
        SceneField(shop, "tr_cellparent", grid.transform);
        CMBuyBuildingCell cell = Child<CMBuyBuildingCell>(shop.gameObject, "cellPrefab");
        cell.gameObject.SetActive(false);
        SceneField(shop, "cellPrefab", cell);
        GameObject buy = Child<Transform>(cell.gameObject, "go_buy").gameObject;
        SceneField(cell, "go_buy", buy);
        SceneField(cell, "lbl_buycost", Child<UILabel>(buy, "lbl_buycost"));
        PopupBtn(cell, "btn_Click");
    }

    /// <summary>A popup's two layouts: yes (or the ad) and no in the double panel, OK in the single one.</summary>
    static void PopupPanels(Component p, string go_yes, string go_ad, string btn_ad)
    {
        foreach (string l in new[] { "lbl_msg", "lbl_gem" }) // the message first, as the popups list their labels
            if (p.GetType().GetField(l) != null) SceneField(p, l, Child<UILabel>(p.gameObject, l));
        GameObject two = Panel(p, "go_double", p.gameObject), one = Panel(p, "go_single", p.gameObject);
        GameObject yes = Panel(p, go_yes, two), ad = Panel(p, go_ad, two);
        SceneField(p, "btn_yes", Child<GenericMenuViewBtn>(yes, "btn_yes"));
        SceneField(p, "lbl_yes", Child<UILabel>(yes, "lbl_yes"));
        SceneField(p, btn_ad, Child<GenericMenuViewBtn>(ad, btn_ad));
        SceneField(p, "btn_no", Child<GenericMenuViewBtn>(two, "btn_no"));
        SceneField(p, "lbl_no", Child<UILabel>(two, "lbl_no"));
        SceneField(p, "btn_ok", Child<GenericMenuViewBtn>(one, "btn_ok"));
        SceneField(p, "lbl_ok", Child<UILabel>(one, "lbl_ok"));
    }

    static GameObject Panel(Component p, string field, GameObject parent)
    {
        GameObject go = Child<Transform>(parent, field).gameObject;
        SceneField(p, field, go);
        return go;
    }

    static void SceneField(object owner, string field, object value) =>
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);

    /// <summary>A popup's button as a scene object: a sprite and a collider taking the click.</summary>
    static GameObject PopupBtn(object owner, string field)
    {
        GameObject b = Child<UISprite>(((Component)owner).gameObject, field).gameObject;
        b.AddComponent<Collider>();
        SceneField(owner, field, b);
        return b;
    }

    /// <summary>A fly-trail: its particles and the 0.8 s flight ("Eff") of its holder.</summary>
    static TrailVFX Trail(GameObject parent, string name)
    {
        TrailVFX t = Child<TrailVFX>(parent, name);
        t.trans_parent = Child<Transform>(t.gameObject, "parent");
        t.ps = new[] { Child<ParticleSystem>(t.trans_parent.gameObject, "ps") };
        t.twn = t.trans_parent.gameObject.AddComponent<TweenPositionVariant>();
        t.twn.duration = 0.8f;
        t.anim = t.gameObject.AddComponent<UITweenerAnimation>();
        t.anim.l_animations.Add(new UITweenerAnimation.Animation { name = TrailVFX.EFF, twns = new List<UITweener> { t.twn } });
        return t;
    }

    /// <summary>The bundle offers' posters: one entry a bundle the game recommends, its art by name.</summary>
    static List<ResourceController.IAPBundleEntry> Bundles()
    {
        var l = new List<ResourceController.IAPBundleEntry>();
        foreach (string id in new[] { "bundle1", "bundle2", "bundle3", "doubleGem", "headstartBuilding", "freeItemFiveTimes", "freeItemTwoTimesSale", "freeItemTwoTimesUpgradeSale" })
            l.Add(new ResourceController.IAPBundleEntry { ID = id, s_tex_poster_path = id + "_poster", s_poster_title = id + "_title", s_poster_desc = id + "_desc" });
        return l;
    }
}
