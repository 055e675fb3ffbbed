/*
 * Runs the example named by the first command-line argument and returns that example's exit code.
 * A missing or unknown name prints the usage line and returns 1. Only openfile reads a second
 * argument, the file to open.
 */
using System;
using System.IO;

/// <summary> One short example per library part: dotnet run --project Examples -- EXAMPLE [ARGS]. </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // No argument becomes the empty name, which falls through to the default case.
        string example = args.Length > 0 ? args[0] : "";
        switch (example)
        {
            case "openfile": return Example_OpenFile(args.Length > 1 ? args[1] : "");
            case "audio": return Examples.AudioExample.Run();
            case "pathfinding": return Examples.PathFindingExample.Run();
            case "windows": return Examples.WindowsExample.Run();
            case "ui": return Examples.UIExample.Run();
            case "recycler": return Examples.RecyclerExample.Run();
            case "eventstack": return Examples.EventStackExample.Run();
            case "dinos": return Examples.DinosExample.Run();
            default:
                Console.WriteLine("usage: dotnet run --project Examples -- openfile FILE | audio | pathfinding | windows | ui | recycler | eventstack | dinos");
                return 1;
        }
    }

    /// <summary> 002: opens the file with the system's default program (here the stand-in xdg-open in stubs/). </summary>
    static int Example_OpenFile(string file)
    {
        string opener = Path.Combine(UnityEngine.Application.projectRoot, "stubs", "xdg-open");
        // The opener path goes before the existing PATH, so a search by name tries it ahead of any
        // other entry.
        Environment.SetEnvironmentVariable("PATH", opener + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        // An empty name is passed on as empty. Any other name is first made absolute against the
        // current directory, so a relative name does not depend on where the opener runs.
        bool opened = Telrevia.NativeOpenFile.NativeOpenFile.Open(file == "" ? "" : Path.GetFullPath(file));
        Console.WriteLine($"NativeOpenFile.Open({file}) returned {opened}");
        System.Threading.Thread.Sleep(500);
        return opened ? 0 : 1;
    }
}
