// Starts the program as a player would: the host process with a script of commands, in a data folder of
// its own (a fresh one unless a test passes the folder of an earlier run), and returns what it printed.
using System;
using System.Diagnostics;
using System.IO;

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
}
