// Starts the program as a player would: the host process with a script of commands, in a data folder of
// its own (a fresh one unless a test passes the folder of an earlier run), and returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

public static class HostRun
{
    public static string NewDataFolder() => Directory.CreateTempSubdirectory("host-data-").FullName;

    public static string Run(string script, string dataFolder = null, int seed = 1)
    {
        dataFolder = dataFolder ?? NewDataFolder();
        string file = Path.Combine(dataFolder, "script.txt");
        File.WriteAllText(file, script);
        var psi = new ProcessStartInfo("dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), file, "--data", dataFolder, "--seed", seed.ToString() })
            psi.ArgumentList.Add(a);
        using (Process p = Process.Start(psi))
        {
            var err = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(240000)) { p.Kill(true); throw new TimeoutException("host did not finish:\n" + output); }
            return output + err.Result;
        }
    }

    /// <summary>The program in this process (its scene declarations, as the host runs them), driven by host commands.</summary>
    public static HostSession Session(string script, int seed = 1)
    {
        var s = new HostSession(NewDataFolder(), seed);
        foreach (string line in script.Split('\n')) s.Run(line);
        return s;
    }

    /// <summary>Ends an in-process run as closing the program does: quit, then every object destroyed (OnDisable,
    /// OnDestroy), so none of this run's listeners stays on the game's static events for the next run.</summary>
    public static void End(HostSession s)
    {
        s.Run("quit");
        foreach (UnityEngine.GameObject go in UnityEngine.UnityHost.AllObjects.Where(g => g.transform.parent == null).ToList()) UnityEngine.Object.DestroyImmediate(go);
    }

    /// <summary>Drops the listeners an earlier session's objects left on these classes' static delegates and events.</summary>
    public static void ClearEvents(params Type[] types)
    {
        const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        foreach (Type t in types)
            foreach (var f in t.GetFields(all))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || t.GetEvent(f.Name, all) != null)) f.SetValue(null, null);
    }

    /// <summary>Title, single player, new game: the host commands that reach a fresh single-player board.</summary>
    public const string ToSinglePlayer = "wait 3\nkey Escape\nwait 1\ntap StartComponent.btn_sp\nwait 1\ntap PopupComponent.btn_yes\nwait 1";
}
