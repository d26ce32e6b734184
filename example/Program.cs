// The start: does the Android host's part. It builds the scenes, runs the frame loop and turns a
// script of user and device events into input (see Runner for the script lines).
using System;
using System.IO;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--help" || args[i] == "-h")
            {
                Console.WriteLine("usage: dotnet run --project example -- [--data DIR] [SCRIPT]");
                Console.WriteLine("  runs scene 0, then the script's lines (a file, or standard input); see example/demo.txt");
                return 0;
            }
            else script = args[i];
        }
        if (data == null)
        {
            data = Runner.CopySampleData();
            Console.WriteLine("data: " + data);
        }
        var runner = new Runner(data);
        var lines = script == null ? ReadStdin() : File.ReadAllLines(script);
        foreach (var line in lines)
        {
            if (runner.Quit) break;
            runner.Execute(line);
        }
        return 0;
    }

    static System.Collections.Generic.IEnumerable<string> ReadStdin()
    {
        string line;
        while ((line = Console.ReadLine()) != null) yield return line;
    }
}
