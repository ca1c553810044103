// Scene data of the multiplayer part: the characters' art and the MP screens' objects, as the scenes held them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The first scene's art for multiplayer: each character's images (one a skin) and the flasks (one a seat).</summary>
    static void MPArt(ResourceController res)
    {
        res.l_chars = Enumerable.Range(1, Chars.ids.Length).Select(i => new ResourceController.CharEntry
        {
            i_ID = i, l_basic = Textures("c" + i + "_basic", 3), l_full = Textures("c" + i + "_full", 3),
            l_circle = Textures("c" + i + "_circle", 3), l_small = Textures("c" + i + "_small", 3),
        }).ToList();
        res.l_spr_flaskA = Sprites("flaskA", 4);
        res.l_spr_flaskB = Sprites("flaskB", 4);
        res.l_spr_flaskC = Sprites("flaskC", 4);
    }

    // A skill entry: its name, the details opened by "Details" and closed by "Details_Close", the level rows "Details_Active"
    // shows (one a character level, hidden while closed), "Close" fading the entry while another's details are open, the demo button in its holder.
    static MPComponent_Char_Skill_Item SkillItem(GameObject parent, string name)
    {
        var item = Child<MPComponent_Char_Skill_Item>(parent, name);
        GameObject go = item.gameObject;
        Child<UILabel>(go, "lbl_skill").text = name;
        item.btn_details = Button(go, "btn_details");
        item.btn_details_close = Button(go, "btn_details_close");
        TweenScale demo = Child<TweenScale>(go, "demo"); // shown with the details, like the level rows
        item.btn_demo = Button(demo.gameObject, "btn_demo");
        TweenScale details = Child<TweenScale>(go, "details"), close = details.gameObject.AddComponent<TweenScale>();
        item.twn_details = details;
        details.from = close.to = new Vector3(1f, 0f, 1f);
        TweenScale rows = Child<TweenScale>(details.gameObject, "rows");
        rows.gameObject.SetActive(false);
        item.l_lvl_highlight_lbls = Enumerable.Range(1, 10).Select(l => new MPComponent_Char_Skill_Item.LvlHighlight { i_lvl = l, lbl = Child<UILabel>(rows.gameObject, "lbl_lvl" + l) }).ToList();
        item.anim = go.AddComponent<UITweenerAnimation>();
        foreach (var (n, t) in new (string, UITweener)[] { ("Details", item.twn_details), ("Details_Close", close), ("Details_Active", rows), ("Close", Faded(go)) })
        {
            t.duration = 0.3f;
            item.anim.l_animations.Add(new UITweenerAnimation.Animation { name = n, twns = { t } });
        }
        item.anim.Get("Details_Active").twns.Add(demo);
        return item;
    }

    static TweenColor Faded(GameObject go)
    {
        TweenColor t = go.AddComponent<TweenColor>();
        t.to = new Color(1f, 1f, 1f, 0f);
        return t;
    }

    static List<Texture2D> Textures(string name, int n) =>
        Enumerable.Range(0, n).Select(i => new Texture2D(2, 2) { name = name + i }).ToList();

    /// <summary>The MP screens' lists: one skill list a character, one heart a point of energy.</summary>
    static void MPScreens(Dictionary<string, GenericMenuViewComponent> screens)
    {
        var chr = (MPComponent_Char)screens["MP_Char"];
        GameObject go = chr.gameObject;
        chr.l_skill = Enumerable.Range(1, Chars.ids.Length).Select(i => Child<MPComponent_Char_Skill_List>(go, "skill_c" + i)).ToList();
        foreach (MPComponent_Char_Skill_List list in chr.l_skill) // one entry a skill: the demos name two for c1 and c2, three for c3 and c4
            list.l_items = Enumerable.Range(0, list.name == "skill_c3" || list.name == "skill_c4" ? 3 : 2).Select(j => SkillItem(list.gameObject, list.name + "_" + j)).ToList();
        chr.l_energy_full = Enumerable.Range(0, 3).Select(i => Child<UISprite>(go, "energy_full" + i)).ToList();
        chr.l_energy_used = Enumerable.Range(0, 3).Select(i => Child<UISprite>(go, "energy_used" + i)).ToList();
        chr.l_energy_empty = Enumerable.Range(0, 3).Select(i => Child<UISprite>(go, "energy_empty" + i)).ToList();
        chr.ps_refill_big = Enumerable.Range(0, 3).Select(i => Child<ParticleSystem>(go, "ps_refill_big" + i)).ToList();
        chr.ps_refill = Enumerable.Range(0, 3).Select(i => Child<ParticleSystem>(go, "ps_refill" + i)).ToList();

        var skin = (MPComponent_Skin)screens["MP_Skin"];
        // the action buttons, each inside the holder that shows it, and the skin entry's buy buttons inside theirs
        foreach (var (holder, btn) in new[] { ("go_char_unlock", "btn_char_unlock"), ("go_char_energy", "btn_char_energy_refill"), ("go_char_app", "btn_char_app"), ("go_next", "btn_next") })
            SceneField(skin, btn, Button(Panel(skin, holder, skin.gameObject), btn));
        MPComponent_Skin_Btn entry = skin.prefab_char_btn = Child<MPComponent_Skin_Btn>(skin.gameObject, "prefab_char_btn");
        GameObject buy = Panel(entry, "go_buy", entry.gameObject);
        foreach (var (holder, btn) in new[] { ("go_buy_IAP", "btn_buy"), ("go_buy_mpCoin", "btn_buy_coin"), ("go_watch_AD", "btn_ad") })
            SceneField(entry, btn, Button(Panel(entry, holder, buy), btn));
        skin.l_char_energy_left = Enumerable.Range(0, 3).Select(i => Child<UISprite>(skin.gameObject, "energy_left" + i)).ToList();
        skin.ps_refill = Enumerable.Range(0, 3).Select(i => Child<ParticleSystem>(skin.gameObject, "ps_refill" + i)).ToList();

        var lobby = (MPComponent_Lobby)screens["MP_Lobby"];
        lobby.l_go_player_empty = Enumerable.Range(1, 4).Select(i => Child<Transform>(lobby.gameObject, "empty" + i).gameObject).ToList();
        lobby.l_display = Enumerable.Range(1, 4).Select(i => Child<MPComponent_Lobby_PlayerDisplay>(lobby.gameObject, "player" + i)).ToList();
        lobby.go_start = Child<Transform>(lobby.gameObject, "start").gameObject; // the host's buttons and the joiner's, each shown with its holder
        lobby.go_join = Child<Transform>(lobby.gameObject, "join").gameObject;
        (lobby.btn_cancel, lobby.btn_join_cancel, lobby.btn_join_forceStart) = (Button(lobby.go_start, "btn_cancel"), Button(lobby.go_join, "btn_join_cancel"), Button(lobby.go_join, "btn_join_forceStart"));
        lobby.btn_start = Child<GenericMenuViewBtn>(lobby.go_start, "btn_start"); // the host's start: its collider and colours follow the seats
        lobby.btn_start.gameObject.AddComponent<Collider>();
        lobby.btn_start.gameObject.AddComponent<UIButtonColors>();
        lobby.go_room_no = Child<Transform>(lobby.gameObject, "room_no").gameObject; // the room number shows with its holder only
        lobby.lbl_room_no = Child<UILabel>(lobby.go_room_no, "lbl_room_no");

        var main = (MPComponent_Main)screens["MP_Main"]; // the name field, its own (the join screen has the other one)
        main.input_name = Child<UIInput>(main.gameObject, "input_name");
        main.input_name.label = Child<UILabel>(main.input_name.gameObject, "lbl_input_name");
        var join = (MPComponent_Join)screens["MP_Join"]; // the room id is read from the input's own label
        join.input_pw = Child<UIInput>(join.gameObject, "input_pw");
        join.lbl_pw = join.input_pw.label = Child<UILabel>(join.input_pw.gameObject, "lbl_pw");

        // the in-match bar: the own entry, one a opponent, and one status line a seat (0 the own)
        var surv = (MPComponent_Surv)screens["Game_mp"];
        surv.scoreViewSelf = Child<DebugMPView>(surv.gameObject, "score_self");
        surv.l_scoreViewsOthers = Enumerable.Range(1, 3).Select(i => Child<DebugMPView>(surv.gameObject, "score_other" + i)).ToList();
        surv.l_statusView = Enumerable.Range(0, 4).Select(i => Child<StatusView_mp>(surv.gameObject, "status" + i)).ToList();

        // the result page: one row a place, one rematch vote a seat
        var result = (MPComponent_Result)screens["MP_Result"];
        result.l_display = Many<MPComponent_Result_PlayerDisplay>(result.gameObject, "place", 4);
        foreach (MPComponent_Result_PlayerDisplay row in result.l_display) row.lbl_reward = Child<UILabel>(Panel(row, "go_reward", row.gameObject), "lbl_reward"); // the reward shows with its holder
        result.l_vote = Many<UISprite>(result.gameObject, "vote", 4);
    }

    /// <summary>
    /// The match's moving parts: the pieces flying between boards, the effects of stones, bombs, flasks and rockets
    /// (one a board where they play on a board: 0 the own, 1-3 the opponents'), and the bomb's ticking animation.
    /// </summary>
    static void MPBoardParts(EffectsContainer eff, PassViewController pass, TileViewController board)
    {
        GameObject go = eff.gameObject;
        pass.l_pool = Enumerable.Range(0, 8).Select(i => Child<PassView>(pass.gameObject, "pass" + i)).ToList();
        eff.bomb = new EffectsContainer.Bomb { ps_bombs = Many<ParticleSystem>(go, "bomb", 4) };
        eff.stoneMinus = new EffectsContainer.StoneMinus { l_vfx = Many<StoneMinusVFX>(go, "stoneMinus", 8) };
        foreach (StoneMinusVFX v in eff.stoneMinus.l_vfx) v.anim = PlayAnim(v.gameObject);
        eff.stoneCombine = new EffectsContainer.StoneCombine { l_vfx = Many<StoneReduceVFX>(go, "stoneCombine", 8) };
        eff.stoneCombine2 = new EffectsContainer.StoneCombine2 { l_vfx = Many<StoneReduceVFX>(go, "stoneCombine2", 8) };
        eff.flaskA = new EffectsContainer.FlaskA { ps_flaskA = Many<FlaskAVFX>(go, "flaskA", 8), ps_flaskA_self = Many<FlaskAVFX>(go, "flaskA_self", 8) };
        eff.flaskB = new EffectsContainer.FlaskB { ps_flaskB = Many<FlaskBVFX>(go, "flaskB", 4) };
        eff.flaskC = new EffectsContainer.FlaskC { ps_flaskC = Many<FlaskCVFX>(go, "flaskC", 4) };
        eff.rocket = new EffectsContainer.Rocket
        {
            rocket_big = Many<Animator>(go, "rocket_big", 4), spr_rocket_big = Many<UI2DSprite>(go, "spr_rocket_big", 4),
            rocket_small = Many<Animator>(go, "rocket_small", 4),
        };
        if (eff.combine == null) // a merge on the own board
        {
            eff.combine = new EffectsContainer.Combine { l_vfx = Many<Transform>(go, "combine", 8).Select(t => PlayAnim(t.gameObject)).ToList() };
        }
        BombAnim(board.prefab_tile_bomb);
    }

    static List<T> Many<T>(GameObject parent, string name, int n) where T : Component =>
        Enumerable.Range(0, n).Select(i => Child<T>(parent, name + i)).ToList();

    // A pooled effect's one tween animation, "Play".
    static UITweenerAnimation PlayAnim(GameObject go)
    {
        UITweenerAnimation a = go.AddComponent<UITweenerAnimation>();
        TweenScale t = go.AddComponent<TweenScale>();
        t.duration = 0.8f;
        a.l_animations.Add(new UITweenerAnimation.Animation { name = "Play", twns = { t } });
        return a;
    }

    // A bomb tile's ticking animation, its first clip the default one.
    static void BombAnim(TileView bomb)
    {
        bomb.anim_bomb = bomb.gameObject.AddComponent<Animation>();
        bomb.anim_bomb.clip = new AnimationClip { name = "BombAnimation1" };
    }
}
