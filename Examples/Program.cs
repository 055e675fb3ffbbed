using System;
using System.IO;

/// <summary> One short example per library part: dotnet run --project Examples -- PART [ARGS]. </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string part = args.Length > 0 ? args[0] : "";
        switch (part)
        {
            case "openfile": return Example_OpenFile(args.Length > 1 ? args[1] : "");
            default:
                Console.WriteLine("usage: dotnet run --project Examples -- openfile FILE");
                return 1;
        }
    }

    /// <summary> 002: opens the file with the system's default program (here the stand-in xdg-open in stubs/). </summary>
    static int Example_OpenFile(string file)
    {
        string opener = Path.Combine(UnityEngine.Application.projectRoot, "stubs", "xdg-open");
        Environment.SetEnvironmentVariable("PATH", opener + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        bool opened = Telrevia.NativeOpenFile.NativeOpenFile.Open(file == "" ? "" : Path.GetFullPath(file));
        Console.WriteLine($"NativeOpenFile.Open({file}) returned {opened}");
        System.Threading.Thread.Sleep(500);
        return opened ? 0 : 1;
    }
}
