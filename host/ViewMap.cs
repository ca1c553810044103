// Scene data of the menu framework: which component types each view shows, and the type each
// screen component carries. The scene declarations put it into the controllers with Apply.
using System.Collections.Generic;

public static class ViewMap
{
    /// <summary>
    /// Views of UIController's GenericMenuViewController, with the component types each shows.
    /// A component type is the view's own name unless listed otherwise; "Top" is the shared top bar,
    /// "MP_Top" the MP screens' bar with the MP coins.
    /// </summary>
    public static readonly Dictionary<string, string[]> views = new Dictionary<string, string[]>
    {
        { "Start", new[] { "Start", "Top" } },
        { "Game", new[] { "Game", "Top" } },
        { "Game_mp", new[] { "Game", "Game_mp", "Top" } },
        { "GameOver", new[] { "GameOver" } },
        { "Result", new[] { "Result" } },
        { "Theme", new[] { "Theme" } },
        { "Theme_Loading_Game", new[] { "Theme_Loading_Game" } },
        { "IAP", new[] { "IAP" } },
        { "Settings", new[] { "Settings" } },
        { "Settings_Language", new[] { "Settings_Language" } },
        { "Gallery", new[] { "Gallery" } },
        { "Gallery_Info", new[] { "Gallery_Info" } },
        { "Achievement", new[] { "Achievement" } },
        { "Popup", new[] { "Popup" } },
        { "Popup_Gem", new[] { "Popup_Gem" } },
        { "Popup_MP", new[] { "Popup_MP" } },
        { "Popup_Bundle", new[] { "Popup_Bundle" } },
        { "Popup_Rating", new[] { "Popup_Rating" } },
        { "Popup_Comment", new[] { "Popup_Comment" } },
        { "UFO_Gem", new[] { "UFO_Gem" } },
        { "UFO_IAP", new[] { "UFO_IAP" } },
        { "Daily_Reward", new[] { "Daily_Reward" } },
        { "Wheel", new[] { "Wheel" } },
        { "Headstart_DC", new[] { "Headstart_DC" } },
        { "Headstart_Upgrade", new[] { "Headstart_Upgrade" } },
        { "Connecting", new[] { "Connecting" } },
        { "Logging_In", new[] { "Logging_In" } },
        { "Webview", new[] { "Webview" } },
        { "CP_Quit", new[] { "CP_Quit" } },
        { "CM_Achi_Score", new[] { "CM_Achi_Score" } },
        { "CM_Achi_Building", new[] { "CM_Achi_Building" } },
        { "CM_BuyBuilding", new[] { "CM_BuyBuilding" } },
        { "CM_About", new[] { "CM_About" } },
        { "CM_StopCollectingDialog", new[] { "CM_StopCollectingDialog" } },
        { "MP_Top", new[] { "MP_Top" } },
        { "MP_Main", new[] { "MP_Main", "Top", "MP_Top" } },
        { "MP_Char", new[] { "MP_Char", "Top", "MP_Top" } },
        { "MP_Skin", new[] { "MP_Skin", "Top", "MP_Top" } },
        { "MP_Lobby", new[] { "MP_Lobby" } },
        { "MP_Join", new[] { "MP_Join" } },
        { "MP_Search", new[] { "MP_Search" } },
        { "MP_Start", new[] { "MP_Start" } },
        { "MP_Result", new[] { "MP_Result" } },
        { "MP_Result_Place", new[] { "MP_Result_Place", "Top" } },
        { "MP_Result_Char", new[] { "MP_Result_Char", "MP_Top" } },
        { "MP_Result_Lvl", new[] { "MP_Result_Lvl" } },
        { "MP_WinBonus", new[] { "MP_WinBonus" } },
        { "Surv_Result", new[] { "Surv_Result" } },
        { "Surv_Char", new[] { "Surv_Char" } },
        { "Screen_Main", new[] { "Screen_Main" } },
    };

    /// <summary>
    /// One screen component object per entry: its class, its menuViewComponentType, and whether it lives
    /// under UIController_Global (persistent scene; its controller's l_allMenuViewComponents) or in the
    /// theme/MP scenes (UIController's controller). UFOGemComponent has two objects (comp_ufo_gem and
    /// comp_daily_reward). "GenericMenuViewComponent" entries are plain panels with no script of their own.
    /// </summary>
    public static readonly (string cls, string type, bool global)[] components =
    {
        ("StartComponent", "Start", true),
        ("TopComponent", "Top", true),
        ("AchievementComponent", "Achievement", true),
        ("SettingsComponent", "Settings", true),
        ("ShopComponent", "IAP", true),
        ("ThemeComponent2", "Theme", true),
        ("PopupPackageComponent", "Popup_Bundle", true),

        ("GameComponent", "Game", false),
        ("GameOverComponent", "GameOver", false),
        ("ResultComponent", "Result", false),
        ("SettingsLanguageComponent", "Settings_Language", false),
        ("GalleryComponent", "Gallery", false),
        ("GalleryInfoComponent", "Gallery_Info", false),
        ("PopupComponent", "Popup", false),
        ("PopupGemComponent", "Popup_Gem", false),
        ("MPComponent_Popup", "Popup_MP", false),
        ("PopupRatingComponent", "Popup_Rating", false),
        ("PopupCommentComponent", "Popup_Comment", false),
        ("UFOGemComponent", "UFO_Gem", false),
        ("UFOGemComponent", "Daily_Reward", false),
        ("UFOIAPComponent", "UFO_IAP", false),
        ("WheelComponent", "Wheel", false),
        ("HeadstartComponent_DC", "Headstart_DC", false),
        ("HeadstartComponent_Upgrade", "Headstart_Upgrade", false),
        ("WebviewComponent", "Webview", false),
        ("CPQuitComponent", "CP_Quit", false),
        ("CMAchiScoreComponent", "CM_Achi_Score", false),
        ("CMAchiComponent", "CM_Achi_Building", false),
        ("CMBuyBuildingComponent", "CM_BuyBuilding", false),
        ("CMAboutComponent", "CM_About", false),
        ("CMStopCollectingComponent", "CM_StopCollectingDialog", false),
        ("MPComponent_Top", "MP_Top", false),
        ("MPComponent_Surv", "Game_mp", false),
        ("MPComponent_Main", "MP_Main", false),
        ("MPComponent_Char", "MP_Char", false),
        ("MPComponent_Skin", "MP_Skin", false),
        ("MPComponent_Lobby", "MP_Lobby", false),
        ("MPComponent_Join", "MP_Join", false),
        ("MPComponent_Search", "MP_Search", false),
        ("MPComponent_Start", "MP_Start", false),
        ("MPComponent_Result", "MP_Result", false),
        ("MPComponent_Result_Place", "MP_Result_Place", false),
        ("MPComponent_Result_Char", "MP_Result_Char", false),
        ("MPComponent_Result_Lvl", "MP_Result_Lvl", false),
        ("MPComponent_SurvResult", "Surv_Result", false),
        ("SelectCharComponent", "Surv_Char", false),
        ("GenericMenuViewComponent", "Theme_Loading_Game", false),
        ("GenericMenuViewComponent", "Connecting", false),
        ("GenericMenuViewComponent", "Logging_In", false),
        ("GenericMenuViewComponent", "MP_WinBonus", false),
        ("GenericMenuViewComponent", "Screen_Main", false),
    };

    /// <summary>
    /// Puts the view list into a controller: UIController's (global false) gets every view above;
    /// UIController_Global's (global true) gets none, as nothing is pushed on it: it only holds the
    /// global components, hides them at its Start and lends them to UIController (SetMenuViewActive).
    /// </summary>
    public static void Apply(GenericMenuViewController c, bool global)
    {
        c.l_views = new List<GenericMenuViewController.View>();
        if (global)
            return;
        foreach (KeyValuePair<string, string[]> kv in views)
            c.l_views.Add(new GenericMenuViewController.View { view = kv.Key, l_components = new List<string>(kv.Value) });
    }
}
