using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's start, as the engine would start the game: registers the scenes, loads the first one and runs the
/// engine loop on typed commands, one a line: wait SECONDS, click NAME, type NAME TEXT, key KEYCODE, screen, quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        using IDisposable standIns = GameScenes.Do_StartStandIns();
        GameScenes.Do_Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : SELTAVEL.SceneLoader.menuScene);
        EngineLoop.Do_Frame();
        Console.WriteLine($"[Player] scene {SceneManager.GetActiveScene().name} started");
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null) Do_Command(line);
        Console.WriteLine("[Player] stopped");
        return 0;
    }

    /// <summary> Carries out one typed command; false when it names no active object or is unknown. </summary>
    public static bool Do_Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "wait": EngineLoop.Do_RunSeconds(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1f); return true;
            case "click": return Do_WithObject(words, Do_Click);
            case "type": return Do_Type(words.Length > 1 ? words[1] : "");
            case "key": Input.Do_PressKey(Enum.Parse<KeyCode>(words.Length > 1 ? words[1] : "None", true)); EngineLoop.Do_Frame(); return true;
            case "screen": Do_PrintScreen(); return true;
            case "quit": Application.Quit(); return true;
            default: Console.WriteLine($"[Player] unknown command: {words[0]}"); return false;
        }
    }

    /// <summary> Runs the action on the active object of that name, then one frame. </summary>
    static bool Do_WithObject(string[] words, Action<GameObject> action)
    {
        string name = words.Length > 1 ? words[1].Trim() : "";
        GameObject go = Do_Find(name);
        if (go == null) { Console.WriteLine($"[Player] no active object named {name}"); return false; }
        action(go);
        EngineLoop.Do_Frame();
        return true;
    }

    /// <summary> The active object of that name; PARENT/NAME picks the one under a parent of that name. </summary>
    static GameObject Do_Find(string path)
    {
        string[] names = path.Split('/');
        foreach (Transform t in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.InstanceID))
            if (t.name == names[^1] && Get_HasAncestors(t.parent, names, names.Length - 2)) return t.gameObject;
        return null;
    }

    static bool Get_HasAncestors(Transform at, string[] names, int i)
    {
        for (; i >= 0; at = at.parent)
        {
            if (at == null) return false;
            if (at.name == names[i]) i--;
        }
        return true;
    }

    /// <summary>
    /// A UI object gets pointer down, up and click; an object of the world (a building, a horse) gets the tap that the
    /// InputManager's raycast hands its touchables: start, end and pressed.
    /// </summary>
    static void Do_Click(GameObject go)
    {
        if (go.GetComponentInParent<UnityEngine.EventSystems.IEventSystemHandler>() != null)
        {
            UnityEngine.EventSystems.EventSystem.Do_Click(go);
            return;
        }
        foreach (SELTAVEL.ITouchable touchable in go.GetComponentsInChildren<SELTAVEL.ITouchable>())
        {
            touchable.Input_OnStartTouch(go.transform.position);
            touchable.Input_OnEndTouch();
            touchable.Input_OnPressed();
        }
    }

    /// <summary> type NAME TEXT: selects the named input field and sets its text, as typing would. </summary>
    static bool Do_Type(string rest)
    {
        string[] parts = rest.Split(' ', 2);
        return Do_WithObject(new[] { "type", parts[0] }, go =>
        {
            TMPro.TMP_InputField field = go.GetComponent<TMPro.TMP_InputField>();
            if (field == null) { Console.WriteLine($"[Player] {go.name} has no input field"); return; }
            field.Select();
            field.text = parts.Length > 1 ? parts[1] : "";
        });
    }

    /// <summary> Prints the active objects as a tree with their texts: the renderer's stand-in. </summary>
    static void Do_PrintScreen()
    {
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.activeInHierarchy))
            Do_PrintObject(root.transform, 0);
    }

    static void Do_PrintObject(Transform t, int depth)
    {
        TMPro.TMP_Text text = t.GetComponent<TMPro.TMP_Text>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && text.text != "" ? $": \"{text.text}\"" : ""));
        foreach (Transform child in t) if (child.gameObject.activeSelf) Do_PrintObject(child, depth + 1);
    }
}
