// The start: does Unity's part and no more. It declares the scenes, loads the first one, runs frames at a
// fixed step and reads commands, one a line, from a script file or standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null, data = Path.Combine(Directory.GetCurrentDirectory(), "run-data");
        int seed = 1;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else script = args[i];
        }
        var host = new HostSession(data, seed);
        TextReader reader = script == null ? Console.In : new StreamReader(script);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            if (!host.Run(line)) break;
        }
        if (!host.Quitted) host.Run("quit");
        return 0;
    }
}
