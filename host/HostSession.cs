// One run of the program: the scenes declared, the first scene loaded, and the host's commands
// (wait, key, tap, swipe, type, show, quit) turned into frames and input. Tests drive it the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class HostSession
{
    public const float FrameStep = 1f / 30f;
    public bool Quitted { get; private set; }

    public HostSession(string dataFolder, int seed)
    {
        UnityHost.Reset(dataFolder, seed);
        Scenes.DeclareAll();
        UnityHost.LoadScene(Scenes.First, false);
        Frames(1);
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n && !Quitted; i++)
        {
            UnityHost.Frame(FrameStep);
            if (UnityHost.QuitRequested) Run("quit");
        }
    }

    public void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameStep))); }

    /// <summary>Runs one command line; false once the program has quit.</summary>
    public bool Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return !Quitted;
        string cmd = line.Split(' ')[0].ToLowerInvariant();
        string arg = line.Length > cmd.Length ? line.Substring(cmd.Length).Trim() : "";
        Console.WriteLine("> " + line);
        switch (cmd)
        {
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "key":
                Input.HostKeyPress((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Frames(2);
                break;
            case "tap": Tap(arg); Frames(1); break;
            case "swipe": Swipe(arg); break;
            case "type": Input.HostType(arg); Frames(1); break;
            case "show": Console.Write(Show()); break;
            case "quit":
                if (!Quitted) { UnityHost.Quit(); Quitted = true; }
                return false;
            default: Console.WriteLine("unknown command: " + cmd); break;
        }
        return !Quitted;
    }

    /// <summary>An NGUI click on Component.field: OnClick sent to that object, if it is active.</summary>
    public bool Tap(string target)
    {
        int dot = target.IndexOf('.');
        string typeName = dot < 0 ? target : target.Substring(0, dot);
        // an active one, on a screen that is showing first
        Component owner = Live(typeName).Where(c => c.gameObject.activeInHierarchy).OrderByDescending(OnShowingScreen).FirstOrDefault() ?? Live(typeName).FirstOrDefault();
        if (owner == null) { Console.WriteLine("tap: no " + typeName); return false; }
        GameObject go = owner.gameObject;
        if (dot >= 0)
        {
            object v = owner;
            foreach (string part in target.Substring(dot + 1).Split('.')) v = Member(v, part);
            go = v is GameObject g ? g : (v as Component)?.gameObject;
        }
        if (go == null || !go.activeInHierarchy) { Console.WriteLine("tap: " + target + " is not on screen"); return false; }
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static bool OnShowingScreen(Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
            if (t.GetComponents<Component>().Any(s => Member(s, "isShowing") is true)) return true;
        return false;
    }

    /// <summary>A mouse drag on the board. The board is drawn turned by 45 degrees, so UP is up and to the left.</summary>
    public void Swipe(string dir)
    {
        Vector2 d;
        switch (dir.ToUpperInvariant())
        {
            case "UP": d = new Vector2(-1, 1); break;
            case "RIGHT": d = new Vector2(1, 1); break;
            case "DOWN": d = new Vector2(1, -1); break;
            default: d = new Vector2(-1, -1); break;
        }
        Vector3 from = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        for (int i = 0; i <= 4; i++)
        {
            Input.HostMouse(from + (Vector3)(d * 60f * i), true);
            Frames(1);
        }
        Input.HostMouse(from + (Vector3)(d * 240f), false);
        Frames(2);
    }

    /// <summary>What the screen holds: the views on the stack, the active screens with their labels, the board.</summary>
    public string Show()
    {
        var sb = new StringBuilder();
        foreach (string ctl in new[] { "UIController_Global", "UIController" })
        {
            var views = new List<string>();
            foreach (Component c in Live(ctl).Where(c => ((Behaviour)c).isActiveAndEnabled))
                if (Member(Member(c, "viewController"), "l_menuStack") is IEnumerable stack)
                    foreach (object s in stack) views.Add(Convert.ToString(Member(s, "view")));
            sb.AppendLine(ctl + " views: [" + string.Join(", ", views) + "]");
        }
        foreach (Component screen in LiveDerived("GenericMenuViewComponent").Where(c => c.gameObject.activeInHierarchy && Member(c, "isShowing") is true))
        {
            sb.Append("screen " + screen.GetType().Name + ":");
            foreach (Component label in screen.GetComponentsInChildren<Component>(false).Where(c => c.GetType().Name == "UILabel"))
            {
                string text = Convert.ToString(Member(label, "text"));
                if (!string.IsNullOrEmpty(text)) sb.Append(" [" + label.name + "=" + text.Replace("\n", "\\n") + "]");
            }
            sb.AppendLine();
        }
        object env = Static("EnvironmentController_Base", "Instance"); // the theme scene's sky and environment, and the lit buildings
        if (env != null) sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "environment: sky={0:0.00} time={1} season={2}{3} weather={4} lit={5}", Member(Member(env, "sky"), "current"), Member(env, "currentTimeOfDay"), Member(env, "currentSeason"), (bool)Member(env, "b_season_active") ? "" : "(hidden)", Member(env, "currentWeather"), Live("TileView").Count(t => t.gameObject.activeInHierarchy && (bool)Member(t, "b_showingNight"))));
        object map = Member(Member(Member(Static("GameController", "Instance"), "gc_tileMap"), "self_tileMap"), "ll_tiles");
        if (map is IList cols && cols.Count > 0)
        {
            int sx = cols.Count, sy = ((IList)cols[0]).Count;
            sb.AppendLine("board (top row y max, x across from 0; level, 0 empty; UP slides to the top row, RIGHT to the right column):");
            foreach (string row in Rows(cols)) sb.AppendLine(row);
            // The board view's tiles by cell: level, or "-" for none; "?" after one that is not drawn at that cell.
            object board = Member(Static("ViewController", "Instance"), "tileView_self");
            if (Member(board, "tileViews") is Array tv)
            {
                sb.AppendLine("view (same layout; on screen +x is up-right, +y up-left):");
                for (int y = sy - 1; y >= 0; y--)
                {
                    var row = new List<string>();
                    for (int x = 0; x < sx; x++)
                    {
                        var t = tv.GetValue(x, y) as Component;
                        var at = (Transform)board.GetType().GetMethod("trans_tile").Invoke(board, new object[] { x, y });
                        bool there = t != null && t.gameObject.activeInHierarchy && Vector3.Distance(t.transform.position, at.position) < 0.01f;
                        row.Add(t == null ? "-".PadLeft(4) : (Convert.ToString(Member(t, "i_lvl")) + (there ? "" : "?")).PadLeft(4));
                    }
                    sb.AppendLine(string.Join("", row));
                }
                if (Member(board, "b_showingSelection") is bool picking && picking) // an item's cells, picked with the arrow keys
                    sb.AppendLine("selecting cells (x, y): " + Member(board, "v2_selected_1") + " " + Member(board, "v2_selected_2"));
            }
        }
        // In a match, the opponents' boards (the game's ghost players), side by side in seat order.
        object ghost = Member(Static("GameController", "Instance"), "gc_ghost");
        if (Member(ghost, "l_IDs") is IList ids && ids.Count > 0 && Static("GameController", "Instance") is object gc && Convert.ToString(Member(gc, "m_mode")) == "Survival")
        {
            var boards = new List<List<string>>();
            foreach (object id in ids)
                if (Member(Member(ghost.GetType().GetMethod("GetPlayer").Invoke(ghost, new[] { id }), "tileMap"), "ll_tiles") is IList g && g.Count > 0)
                    boards.Add(Rows(g));
            sb.AppendLine("opponents' boards (" + string.Join(", ", ids.Cast<object>()) + "):");
            for (int r = 0; boards.Count > 0 && r < boards.Max(b => b.Count); r++)
                sb.AppendLine(string.Join("   |", boards.Select(b => r < b.Count ? b[r] : ""))) ;
        }
        return sb.ToString();
    }

    // A board's rows, top row (y max) first, x across; each cell's level.
    static List<string> Rows(IList cols)
    {
        var rows = new List<string>();
        int sy = ((IList)cols[0]).Count;
        for (int y = sy - 1; y >= 0; y--)
            rows.Add(string.Concat(Enumerable.Range(0, cols.Count).Select(x => Convert.ToString(Member(((IList)cols[x])[y], "level")).PadLeft(4))));
        return rows;
    }

    // Live components whose type has this name, and those whose type derives from a type of this name.
    public static IEnumerable<Component> Live(string typeName) =>
        UnityHost.AllObjects.SelectMany(g => g.GetComponents<Component>()).Where(c => c != null && c.GetType().Name == typeName);

    public static IEnumerable<Component> LiveDerived(string typeName) =>
        UnityHost.AllObjects.SelectMany(g => g.GetComponents<Component>()).Where(c =>
        {
            for (Type t = c?.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
            return false;
        });

    public static object Member(object o, string name)
    {
        if (o == null) return null;
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo fi = t.GetField(name, f);
            if (fi != null) return fi.GetValue(o);
            PropertyInfo pi = t.GetProperty(name, f);
            if (pi != null) return pi.GetValue(o);
        }
        return null;
    }

    public static object Static(string typeName, string name)
    {
        // the game's types loaded beside this class first (a test may run a session on its own copies)
        Type t = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(HostSession).Assembly).Assemblies
            .Concat(AppDomain.CurrentDomain.GetAssemblies()).Select(a => a.GetType(typeName)).FirstOrDefault(x => x != null);
        if (t == null) return null;
        const BindingFlags f = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        FieldInfo fi = t.GetField(name, f);
        if (fi != null) return fi.GetValue(null);
        return t.GetProperty(name, f)?.GetValue(null);
    }
}
