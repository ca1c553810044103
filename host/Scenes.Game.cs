// Scene data of the single-player game screen: what its objects held in the theme scenes.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The game screen: its board view, and the item buttons each with the collider its button carries.</summary>
    static void GameScreen(GameComponent game, TileViewController board)
    {
        game.view = board;
        GameObject go = game.gameObject;
        game.twn_score = (game.lbl_score = Child<UILabel>(go, "lbl_score")).gameObject.AddComponent<TweenLabel>();
        game.twn_hscore = (game.lbl_hscore = Child<UILabel>(go, "lbl_hscore")).gameObject.AddComponent<TweenLabel>();
        game.twn_coins = (game.lbl_coins = Child<UILabel>(go, "lbl_coins")).gameObject.AddComponent<TweenLabel>();
        game.twn_score.enabled = game.twn_hscore.enabled = game.twn_coins.enabled = false; // played by the script only
        game.go_tutorial = Child<Transform>(go, "go_tutorial").gameObject;
        game.lbl_tutorial = Child<UILabel>(game.go_tutorial, "lbl_tutorial");
        game.go_double_coin = Child<Transform>(go, "go_double_coin").gameObject;
        game.lbl_double_coin = Child<UILabel>(game.go_double_coin, "lbl_double_coin");
        game.go_power = Child<Transform>(go, "go_power").gameObject;
        game.btn_rewind = PowerBtn(game.go_power, "btn_rewind");
        game.btn_remove = PowerBtn(game.go_power, "btn_remove");
        game.btn_remove2 = PowerBtn(game.go_power, "btn_remove2");
        game.btn_upgrade = PowerBtn(game.go_power, "btn_upgrade");
        // The confirm bar: each of its buttons sits in a panel of its own that the game shows or hides.
        game.go_confirm = Child<Transform>(go, "go_confirm").gameObject;
        game.btn_confirm = Child<GenericMenuViewBtn>(Child<Transform>(game.go_confirm, "yes").gameObject, "btn_confirm");
        game.btn_confirm_cancel = Child<GenericMenuViewBtn>(Child<Transform>(game.go_confirm, "no").gameObject, "btn_confirm_cancel");
        game.go_desc_select = Child<Transform>(go, "go_desc_select").gameObject;
        game.spr_desc_select = Child<UISprite>(game.go_desc_select, "spr_desc_select");
        game.lbl_desc_select = Child<UILabel>(game.go_desc_select, "lbl_desc_select");
    }

    /// <summary>
    /// The theme scene's cameras (the start scene's UI camera is off): the game camera and the UI camera, each taking
    /// NGUI's input while it is on; the quality setting chooses which one draws the UI.
    /// </summary>
    static void Cameras(QualityController q)
    {
        q.cam_game = Add<Camera>("GameCamera");
        q.cam_game.gameObject.AddComponent<UICamera>();
        q.cam_UI = Add<Camera>("UICamera");
        q.cam_UI.gameObject.AddComponent<UICamera>();
    }

    /// <summary>The game-over and result screens: each button draws its own sprite (the keyboard highlight).</summary>
    static void EndScreens(GameOverComponent over, ResultComponent result)
    {
        over.btn_return = SpriteBtn(over.gameObject, "btn_return");
        over.btn_shareScreenshot = SpriteBtn(over.gameObject, "btn_shareScreenshot");
        result.btn_home = SpriteBtn(result.gameObject, "btn_home");
        result.btn_retry = SpriteBtn(result.gameObject, "btn_retry");
        result.btn_share = SpriteBtn(result.gameObject, "btn_share");
    }

    static GenericMenuViewBtn SpriteBtn(GameObject parent, string name)
    {
        GenericMenuViewBtn b = Child<GenericMenuViewBtn>(parent, name);
        b.gameObject.AddComponent<UISprite>();
        return b;
    }

    /// <summary>The board's effects: the coin that rises from a merge that pays gems (a pool of five, each playing "Play").</summary>
    static void Effects(EffectsController fx)
    {
        fx.eff = Child<EffectsContainer>(fx.gameObject, "eff");
        fx.eff.coin = new EffectsContainer.Coin { l_vfx = new System.Collections.Generic.List<UITweenerAnimation>() };
        for (int i = 0; i < 5; i++)
        {
            UITweenerAnimation a = Child<UITweenerAnimation>(fx.eff.gameObject, "coin" + i);
            TweenScale t = a.gameObject.AddComponent<TweenScale>();
            t.duration = 0.8f;
            a.l_animations.Add(new UITweenerAnimation.Animation { name = "Play", twns = { t } });
            fx.eff.coin.l_vfx.Add(a);
        }
    }

    /// <summary>A tile prefab of a board: its board, and its "Move" and "Swap" animations, the tweens that carry it from one cell to another.</summary>
    static void TilePrefab(TileView t, TileViewController board, TileViewController_Ghost noGhost)
    {
        t.view_controller = board;
        t.view_controller_ghost = noGhost;
        t.twn_move = t.gameObject.AddComponent<TweenTransform>();
        t.twn_swap = t.gameObject.AddComponent<TweenTransformVariant>();
        t.anim = t.gameObject.AddComponent<UITweenerAnimation>();
        t.anim.l_animations.Add(new UITweenerAnimation.Animation { name = "Move", twns = { t.twn_move } });
        t.anim.l_animations.Add(new UITweenerAnimation.Animation { name = "Swap", twns = { t.twn_swap } });
    }

    static DebugTestUIPowerBtn PowerBtn(GameObject parent, string name)
    {
        DebugTestUIPowerBtn p = Child<DebugTestUIPowerBtn>(parent, name);
        p.btn = Child<GenericMenuViewBtn>(p.gameObject, "btn");
        p.btn.gameObject.AddComponent<Collider>();
        p.go_cost = Child<Transform>(p.gameObject, "cost").gameObject;
        p.lbl_cost = Child<UILabel>(p.go_cost, name + "_cost");
        p.go_free = Child<Transform>(p.gameObject, "free").gameObject;
        p.lbl_free = Child<UILabel>(p.go_free, name + "_free");
        return p;
    }
}
