// Shared by the tests: one run of the app as the example starts it, on a fresh copy of the sample data.
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestKit
{
    public static Runner Start(params string[] lines)
    {
        var runner = new Runner(Runner.CopySampleData(), echo: false);
        runner.Execute("tap 575 1890"); // the overlay's 清空Log button: the log starts empty
        runner.Run(lines);
        return runner;
    }

    // The lines printed by the last `screen` line of the run.
    public static string[] Screen(this Runner r)
    {
        int start = r.Output.FindLastIndex(l => l == "> screen");
        return r.Output.Skip(start + 1).TakeWhile(l => !l.StartsWith("> ")).ToArray();
    }

    // A line of the debug log overlay (TestUI.Log), as `screen` shows it now.
    public static bool Logged(this Runner r, string text)
    {
        r.Frame();
        r.Execute("screen");
        return r.Screen().Any(l => l.StartsWith("label: ") && l.Contains(text));
    }

    public static bool Printed(this Runner r, string text) => r.Output.Any(l => l.Contains(text));
}
