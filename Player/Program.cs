using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's start, as the engine would start the game: registers the scenes, loads the first one and runs the
/// engine loop on typed commands, one a line: wait SECONDS, screen, quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        SceneManager.Do_RegisterScene("Empty", () => { });
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Empty");
        EngineLoop.Do_Frame();
        Console.WriteLine($"[Player] scene {SceneManager.GetActiveScene().name} started");
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "wait": EngineLoop.Do_RunSeconds(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1f); break;
                case "screen": Do_PrintScreen(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine($"[Player] unknown command: {words[0]}"); break;
            }
        }
        Console.WriteLine("[Player] stopped");
        return 0;
    }

    /// <summary> Prints the active objects as a tree: the renderer's stand-in. </summary>
    static void Do_PrintScreen()
    {
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.activeInHierarchy))
            Do_PrintObject(root.transform, 0);
    }

    static void Do_PrintObject(Transform t, int depth)
    {
        Console.WriteLine(new string(' ', depth * 2) + t.name);
        foreach (Transform child in t) if (child.gameObject.activeSelf) Do_PrintObject(child, depth + 1);
    }
}
