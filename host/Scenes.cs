// The scenes the code loads by name, declared as the project's components at their root with the few
// settings the scenes gave them. Loading one creates these objects; the engine stand-in then fills every
// other still-empty object field with the scene's one instance of that type (of an NGUI or engine type, only
// one under the field's own object) or a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The first scene: InitializationController.Start begins the program from it.</summary>
    public const string First = "init";

    public static void DeclareAll()
    {
        UnityHost.DeclareScene(First, BuildFirst);
        UnityHost.DeclareScene("start", BuildStart);
        foreach (string theme in new[] { "US", "RU", "UK", "HK", "FR" })
        {
            string t = theme;
            UnityHost.DeclareScene("game_" + t, () => BuildTheme(t, false));
            UnityHost.DeclareScene("game_" + t + "_MP", () => BuildTheme(t, true));
        }
    }

    // ---- first scene: the start-up chain and the managers that live for the whole run ----
    static void BuildFirst()
    {
        Kept<InitializationController>();
        PlatformSettings ps = Kept<PlatformSettings>();
        ps.platformInfo = PlatformInfo.Defaults();
        ps.currentBundleID = ps.platformInfo[0].bundleID;
        Kept<PlayerDataController>();
        Kept<ClientServerController>().b_dryRun = true; // the game's HTTP server is not here: its own dry-run switch
        ResourceController res = Kept<ResourceController>();
        res.l_themes = Themes();
        res.l_spr_rocket = Sprites("rocket", 4); // one a seat (i_index 1..4)
        res.l_spr_rocket_big = Sprites("rocket_big", 4);
        res.l_bundle = Bundles();
        MPArt(res);
        Kept<FBController>();
        Kept<SessionController>();
    }

    // ---- "start": the global UI (title, top bar, settings, shop, theme picker) and the theme loader ----
    static void BuildStart()
    {
        UICamera cam = Add<Camera>("UICamera").gameObject.AddComponent<UICamera>();
        UIController_Global g = Add<UIController_Global>("UIController_Global");
        g.cam = cam; // the main UI camera
        g.viewController = g.gameObject.AddComponent<GenericMenuViewController>();
        ViewMap.Apply(g.viewController, true);
        GlobalScreens(Screens(g.viewController, true));
        Add<ThemeController>("ThemeController");
        Add<BannerViewController>("BannerViewController");
        Add<GlobalBGComponent>("GlobalBG");
        // the room connection lives with the global UI: single-player paths (back to title, restore) disconnect it too
        GameObject pun = new GameObject("PUNConnection");
        pun.AddComponent<PUNConnection>();
        pun.AddComponent<PUNConnectionTester>();
    }

    // ---- "game_<theme>" and "game_<theme>_MP": the board, the game and its screens ----
    static void BuildTheme(string theme, bool mp)
    {
        UIController ui = Add<UIController>("UIController");
        ui.viewController = ui.gameObject.AddComponent<GenericMenuViewController>();
        ViewMap.Apply(ui.viewController, false);
        Dictionary<string, GenericMenuViewComponent> screens = Screens(ui.viewController, false);
        ui.comp_ufo_gem = (UFOGemComponent)screens["UFO_Gem"];
        ui.comp_daily_reward = (UFOGemComponent)screens["Daily_Reward"];
        MenuScreens(screens);
        var wheel = (WheelComponent)screens["Wheel"];
        Editor(wheel.gameObject, () => wheel.wheel.trans_wheel = wheel.wheel.transform);

        Add<GameController>("GameController");
        Add<InputController>("InputController");
        EffectsController fx = Add<EffectsController>("EffectsController");
        Effects(fx);
        UfoController ufo = Add<UfoController>("UfoController");
        Add<CMShopBuildingController>("CMShopBuildingController");
        PassViewController pass = Add<PassViewController>("PassViewController");
        Add<EnergyController>("EnergyController");
        ViewController view = Add<ViewController>("ViewController");
        view.tileView_self = Board<TileViewController>("Board", theme);
        view.tileView_self.sky = Environment(view.tileView_self);
        GameScreen((GameComponent)screens["Game"], view.tileView_self);
        EndScreens((GameOverComponent)screens["GameOver"], (ResultComponent)screens["Result"]);
        PopupScreens(ui, screens, ufo);
        if (mp)
        {
            Add<UIController_MP>("UIController_MP");
            MPScreens(screens);
            MPBoardParts(fx.eff, pass, view.tileView_self);
            view.l_tileView_ghost = new List<TileViewController_Ghost>();
            for (int i = 1; i <= 3; i++) view.l_tileView_ghost.Add(GhostBoard("Ghost" + i));
        }
    }

    /// <summary>The screen components of one controller, from ViewMap, each with its own tween groups.</summary>
    static Dictionary<string, GenericMenuViewComponent> Screens(GenericMenuViewController c, bool global)
    {
        var made = new Dictionary<string, GenericMenuViewComponent>();
        foreach (var e in ViewMap.components.Where(x => x.global == global))
        {
            Type t = typeof(GenericMenuViewComponent).Assembly.GetType(e.cls);
            var go = new GameObject(e.type);
            go.transform.SetParent(c.transform, false);
            var comp = (GenericMenuViewComponent)go.AddComponent(t);
            comp.menuViewComponentType = e.type;
            comp.anim = Child<UITweenerAnimation>(go, "anim");
            c.l_allMenuViewComponents.Add(comp);
            made[e.type] = comp;
        }
        return made;
    }

    /// <summary>A board view with its own prefabs; the editor's "Fill pools" step fills its pools once the fields are set.</summary>
    static T Board<T>(string name, string theme) where T : TileViewController
    {
        T b = Add<T>(name);
        GameObject prefabs = Child<Transform>(b.gameObject, "prefabs").gameObject;
        prefabs.SetActive(false);
        b.prefab_tile_building = Child<TileView>(prefabs, "building");
        b.prefab_tile_base = Child<TileView>(prefabs, "base");
        b.prefab_tile_stone = Child<TileView>(prefabs, "stone");
        b.prefab_tile_diamond = Child<TileView>(prefabs, "diamond");
        b.prefab_tile_bomb = Child<TileView>(prefabs, "bomb");
        b.prefab_tile_indicator = Child<TileView>(prefabs, "indicator");
        b.prefab_tile_selector = Child<TileSelectorView>(prefabs, "selector");
        b.trans_tiles = new List<Transform>();
        for (int i = 0; i < 25; i++) b.trans_tiles.Add(Child<Transform>(b.gameObject, "tile" + i));
        for (int i = 0; i < 25; i++) b.trans_tiles[i].localPosition = new Vector3(i % 5 - i / 5, i % 5 + i / 5, 0) * 100f; // cell (x, y) = tile[y*5+x], turned 45 degrees: +x up-right, +y up-left
        TileViewController_Ghost noGhost = Child<TileViewController_Ghost>(prefabs, "no_ghost"); // a tile of this board has no ghost board (stays inactive)
        foreach (TileView t in new[] { b.prefab_tile_building, b.prefab_tile_stone, b.prefab_tile_diamond, b.prefab_tile_bomb }) TilePrefab(t, b, noGhost);
        b.prefab_tile_indicator_tag = Child<ItemDropIndicator_Tag>(prefabs, "tag");
        b.prefab_tile_indicator_hightlight = Child<ItemDropIndicator_Highlight>(prefabs, "highlight");
        b.size_x = b.size_y = 5;
        Editor(b.gameObject, () => { Menu(b, "Fill pools"); Menu(b, "Fill pools indicators"); });
        return b;
    }

    /// <summary>An opponent's 4x4 board view, its pools filled as the scene held them.</summary>
    static TileViewController_Ghost GhostBoard(string name)
    {
        TileViewController_Ghost g = Add<TileViewController_Ghost>(name);
        g.trans_tiles = new List<Transform>();
        for (int i = 0; i < 16; i++) g.trans_tiles.Add(Child<Transform>(g.gameObject, "tile" + i));
        g.pool_buildings = Pool(g, "buildings", 16);
        g.pool_stones = Pool(g, "stones", 16);
        g.pool_diamonds = Pool(g, "diamonds", 16);
        g.pool_bombs = Pool(g, "bombs", 16);
        return g;
    }

    static TileViewController.TileViewPool Pool(TileViewController_Ghost owner, string name, int n)
    {
        GameObject parent = Child<Transform>(owner.gameObject, name).gameObject;
        var pool = new TileViewController.TileViewPool { parent = parent.transform, items = new List<TileView>() };
        for (int i = 0; i < n; i++) pool.items.Add(Child<TileView>(parent, name + i));
        foreach (TileView t in pool.items) t.view_controller_ghost = owner;
        if (name == "bombs") foreach (TileView t in pool.items) BombAnim(t);
        return pool;
    }

    /// <summary>The day-night sky over the board, its night lights and clouds, and the seasons and weather.</summary>
    static UIGradientAnimation Environment(TileViewController board)
    {
        GameObject goSky = new GameObject("sky");
        TweenValue twn = goSky.AddComponent<TweenValue>();
        twn.style = UITweener.Style.Loop;
        UIGradientAnimation sky = goSky.AddComponent<UIGradientAnimation>();
        sky.twn = twn;
        twn.onUpdate.Add(new EventDelegate(sky.UpdateValue));
        sky.curve = AnimationCurve.Linear(0, 0, 1, 1);
        Color morning = new Color(1f, .85f, .7f), day = Color.white, dusk = new Color(1f, .6f, .4f), night = new Color(.3f, .35f, .6f);
        sky.tints = new List<Color> { morning, day, dusk, night, morning };
        sky.tints_tile = new List<Color>(sky.tints);
        sky.tints_tile_android = new List<Color>(sky.tints);
        sky.cloudTints_front = new List<Color>(sky.tints);
        sky.centers = Enumerable.Repeat(new Vector2(0, .5f), 5).ToList();
        UITexture tex = Child<UITexture>(goSky, "sky_texture");
        tex.material = new Material(Shader.Find("Sky/Gradient"));
        sky.tex_sky = sky.tex_sky_gradient = tex.gameObject.AddComponent<SkyGradientTexture>();
        GameObject canvas = Child<Transform>(goSky, "sky_canvas").gameObject;
        canvas.SetActive(false);
        sky.tex_sky_canvas = canvas.AddComponent<SkyCanvasTexture>();
        TileLightSchedules sch = goSky.AddComponent<TileLightSchedules>();
        sch.l_lightSch = new List<TileLightSchedule> { new TileLightSchedule { range_night_start = Range(2.5f, 3f), range_night_end = Range(3.5f, 3.9f) } };
        sch.d_sky = sky;
        sch.d_tile = board;
        board.range_night_start = Range(2.5f, 3f); // the window of the levels past the schedules
        board.range_night_end = Range(3.5f, 3.9f);
        CloudAnimation clouds = goSky.AddComponent<CloudAnimation>();
        clouds.sky = sky;

        EnvironmentController env = Add<EnvironmentController>("environment");
        env.sky = sky;
        env.timeZone = new EnvironmentController_Base.TimeZoneRange
        {
            range_morning = Range(0f, 1.5f), range_dusk = Range(1.5f, 2.5f), range_night = Range(2.5f, 3.5f), range_morning_after_night = Range(3.5f, 4f)
        };
        Transform t = env.transform;
        env.spring = new EnvironmentController.Spring { ps = Particles("spring", t, true) };
        env.summer = new EnvironmentController.Summer { ps = Particles("summer", t, false) };
        env.summerDay = new EnvironmentController.SummerDay { ps = Particles("summerDay", t, true) };
        env.autumn = new EnvironmentController.Autumn { ps = Particles("autumn", t, true) };
        env.winter = new EnvironmentController.Winter { ps = Particles("winter", t, true) };
        env.rain = new EnvironmentController.Rain { ps = Particles("rain", t, true) };
        env.star = new EnvironmentController.Star { ps = Particles("star", t, false) };
        Add<FrameRateController>("FrameRateController");
        Cameras(Add<QualityController>("QualityController"));
        return sky;
    }

    // Seasonal particles tint their material's _Panel through a UIUnityRenderer.
    static ParticleSystem Particles(string name, Transform parent, bool tinted)
    {
        ParticleSystem ps = Child<ParticleSystem>(parent.gameObject, name);
        if (tinted) ps.gameObject.AddComponent<UIUnityRenderer>().material = new Material(Shader.Find("Unlit/Particles"));
        return ps;
    }

    static Range_Float Range(float from, float to) => new Range_Float { from = from, to = to };

    // ---- scene data ----
    static List<ResourceController.ThemeEntry> Themes()
    {
        return new[] { "US", "RU", "UK", "HK", "FR" }.Select(t => new ResourceController.ThemeEntry
        {
            s_ID = t,
            l_tile = Sprites(t + "_tile", 20), l_building = Sprites(t + "_building", 20), l_light = Sprites(t + "_light", 20),
            tile_empty = Blank(t + "_empty"), tile_empty2 = Blank(t + "_empty2"),
            l_spr_stone = Sprites("stone", 5), l_spr_bomb = Sprites("bomb", 5),
            l_spr_indicator_highlight = Sprites("highlight", 5), l_spr_indicator_tag = Sprites("tag", 5),
            color_gem_trail = Color.white, spr_star = Blank("star"),
        }).ToList();
    }

    static List<Sprite> Sprites(string name, int n) =>
        Enumerable.Range(0, n).Select(i => Blank(name + i)).ToList();

    // Missing art is a blank placeholder.
    static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        s.name = name;
        return s;
    }

    // ---- building blocks ----
    static T Add<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static T Kept<T>() where T : Component
    {
        T c = Add<T>(typeof(T).Name);
        UnityEngine.Object.DontDestroyOnLoad(c.gameObject);
        return c;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>Runs an editor step (what the scene's author did with a context menu) once the loaded fields are filled.</summary>
    static void Editor(GameObject on, Action step) => on.AddComponent<EditorStep>().step = step;

    static void Menu(object target, string menu)
    {
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(x => x.GetCustomAttributes(typeof(ContextMenu), true).Cast<ContextMenu>().Any(a => a.menuItem == menu));
        m.Invoke(target, null);
    }
}

/// <summary>Host side: one step of the scene's building, run when the loaded scene wakes up.</summary>
public class EditorStep : MonoBehaviour
{
    public Action step;
    void Awake() { step(); }
}
