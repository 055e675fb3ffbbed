using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's start, as the engine would start the game: registers the scenes, loads the first one and runs the
/// engine loop on typed commands, one a line: wait SECONDS, click NAME [FRACTION], hold NAME SECONDS, type NAME TEXT,
/// key KEYCODE [SECONDS], scroll AMOUNT, tap X Z, screen, quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        using IDisposable standIns = GameScenes.Do_StartStandIns();
        Console.WriteLine($"[Player] web stand-in at {Environment.GetEnvironmentVariable("ENGINE_WEB_SERVER")}");
        GameScenes.Do_Register();
        string scene = args.Length > 0 ? args[0] : SELTAVEL.SceneLoader.menuScene;
        if (!Application.CanStreamedLevelBeLoaded(scene)) { Console.WriteLine($"[Player] no scene named {scene}"); return 1; }
        SceneManager.LoadScene(scene);
        EngineLoop.Do_Frame();
        Console.WriteLine($"[Player] scene {SceneManager.GetActiveScene().name} started");
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null) Do_Command(line);
        Console.WriteLine("[Player] stopped");
        return 0;
    }

    /// <summary> Carries out one typed command; false when it can't be read, names no active object, reaches nothing or is unknown. </summary>
    public static bool Do_Command(string line)
    {
        // A note after " #" (as the README's sessions carry) is no part of the command.
        if (line.IndexOf(" #") is int note and >= 0) line = line.Substring(0, note);
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        float? a, b;
        switch (words[0])
        {
            case "wait": if (!get_Number(words, 1, true, out a)) return false; EngineLoop.Do_RunSeconds(a ?? 1f); return true;
            case "click": return get_Number(words, 2, true, out a) && Do_WithObject(words, go => Do_Click(go, a));
            case "hold": return get_Number(words, 2, false, out a) && Do_WithObject(words, go => Do_Hold(go, a.Value));
            case "type": return Do_Type(line.Trim().Split(' ', 3));
            case "key":
                if (words.Length < 2 || !Enum.TryParse(words[1], true, out KeyCode key)) { Console.WriteLine($"[Player] {line.Trim()} names no key"); return false; }
                if (!get_Number(words, 2, true, out a)) return false;
                Do_Key(key, a ?? 0f);
                return true;
            case "scroll": if (!get_Number(words, 1, false, out a)) return false; Do_Scroll(a.Value); return true;
            case "tap":
                return get_Number(words, 1, false, out a, NumberStyles.Integer) && get_Number(words, 2, false, out b, NumberStyles.Integer)
                    && Do_TapGround(new Vector2Int((int)a, (int)b));
            case "screen": Do_PrintScreen(); return true;
            case "quit": Application.Quit(); return true;
            default: Console.WriteLine($"[Player] unknown command: {words[0]}"); return false;
        }
    }

    /// <summary> The command's word at that index read as a number (null where an optional one is left out); false, saying so, where it is missing or is not one. </summary>
    static bool get_Number(string[] words, int index, bool optional, out float? number, NumberStyles style = NumberStyles.Float)
    {
        number = null;
        if (index >= words.Length && optional) return true;
        if (index < words.Length && float.TryParse(words[index], style, CultureInfo.InvariantCulture, out float read)) { number = read; return true; }
        string kind = style == NumberStyles.Integer ? "a whole number" : "a number";
        Console.WriteLine(index < words.Length ? $"[Player] {words[index]} in {string.Join(' ', words)} is not {kind}" : $"[Player] {string.Join(' ', words)} lacks {kind}");
        return false;
    }

    /// <summary> Runs the action on the active object of that name, then one frame; the action says whether it reached something. </summary>
    static bool Do_WithObject(string[] words, Func<GameObject, bool> action)
    {
        string name = words.Length > 1 ? words[1] : "";
        GameObject go = Do_Find(name);
        if (go == null) return false;
        bool reached = action(go);
        EngineLoop.Do_Frame();
        if (!reached) Console.WriteLine($"[Player] {name} takes no input now");
        return reached;
    }

    /// <summary>
    /// The active object of that name; PARENT/NAME picks the one under a parent of that name, NAME#N the Nth of the
    /// objects that fit (from 1, in the order they were made). Says so where none fits or N is not a number.
    /// </summary>
    static GameObject Do_Find(string path)
    {
        string[] nth = path.Split('#');
        string[] names = nth[0].Split('/');
        int n = 1;
        if (nth.Length > 1 && !int.TryParse(nth[1], out n)) { Console.WriteLine($"[Player] {nth[1]} in {path} is not a number"); return null; }
        GameObject go = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.InstanceID)
            .Where(t => t.name == names[^1] && Get_HasAncestors(t.parent, names, names.Length - 2))
            .Select(t => t.gameObject).ElementAtOrDefault(n - 1);
        if (go == null) Console.WriteLine($"[Player] no active object named {path}");
        return go;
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
    /// A UI object gets pointer down, up and click (at that fraction across it, else at its centre) where a raycast
    /// can hit it; an object of the world (a building, a horse) gets the tap that a ray at it would give.
    /// </summary>
    static bool Do_Click(GameObject go, float? fraction)
    {
        if (go.GetComponentInParent<IEventSystemHandler>() == null) return Do_Tap(go, go.transform.position);
        return EventSystem.Do_Click(go, fraction.HasValue ? get_PointAcross(go, fraction.Value) : (Vector2?)null);
    }

    /// <summary> The screen point at that fraction across the object's rect, halfway up. </summary>
    static Vector2 get_PointAcross(GameObject go, float fraction)
    {
        Vector3[] corners = new Vector3[4];
        ((RectTransform)go.transform).GetWorldCorners(corners);
        float y = (corners[0].y + corners[1].y) / 2f;
        return new Vector2(Mathf.Lerp(corners[0].x, corners[2].x, fraction), y);
    }

    /// <summary> A UI object pressed, held that many seconds of game time, and released over it. </summary>
    static bool Do_Hold(GameObject go, float seconds)
    {
        PointerEventData press = EventSystem.Do_PointerDown(go);
        if (ReferenceEquals(press.pointerPress, null)) return false;
        EngineLoop.Do_RunSeconds(seconds);
        EventSystem.Do_PointerUp(go, press);
        return true;
    }

    /// <summary> A key pressed for one frame, or held that many seconds of game time. </summary>
    static void Do_Key(KeyCode key, float seconds)
    {
        if (seconds <= 0f) { Input.Do_PressKey(key); EngineLoop.Do_Frame(); return; }
        Input.Do_HoldKey(key);
        EngineLoop.Do_RunSeconds(seconds);
        Input.Do_ReleaseKey(key);
        EngineLoop.Do_Frame();
    }

    /// <summary> The mouse wheel turned by that many notches, over the middle of the screen. </summary>
    static void Do_Scroll(float amount)
    {
        Input.Do_SetMouse(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Input.Do_Scroll(amount);
        EngineLoop.Do_Frame();
    }

    /// <summary>
    /// A tap on a world object, as the InputManager hands it on: a ray at the object hits its own collider, so the
    /// object's TouchableEvents (its own, else the first below it) take it, else the nearest parent's: start, end, then
    /// pressed. Nothing takes it while the InputManager's input is disabled (an open window) or where that
    /// TouchableEvents is inactive (its collider object off).
    /// </summary>
    static bool Do_Tap(GameObject go, Vector3 worldPosition)
    {
        if (!get_TakesInput()) return false;
        SELTAVEL.TouchableEvents events = go.GetComponentInChildren<SELTAVEL.TouchableEvents>(true) ?? go.GetComponentInParent<SELTAVEL.TouchableEvents>();
        if (events == null || !events.isActiveAndEnabled) return false;
        events.OnStartTouch(worldPosition);
        events.OnEndTouch();
        events.OnPressed();
        return true;
    }

    static bool get_TakesInput() => SELTAVEL.InputManager.Instance.currentInputPhase != SELTAVEL.InputManager.InputPhase.DISABLED;

    /// <summary>
    /// tap X Z: a tap on the ground at that grid square. The open tile brush's input surface lies over the ground and
    /// takes it; else the building standing on the square does; else it falls on bare ground.
    /// </summary>
    static bool Do_TapGround(Vector2Int square)
    {
        Vector3 point = SELTAVEL.GridManager.Instance.Get_GridPositionToWorldPosition(square, true);
        SELTAVEL.GridTilePlacer placer = UnityEngine.Object.FindFirstObjectByType<SELTAVEL.GridTilePlacer>();
        bool reached = placer != null
            ? Do_Tap(placer.GetComponentInChildren<SELTAVEL.TouchableEvents>().gameObject, point)
            : SELTAVEL.GridObject.Get_GridObjectAtPosition(square, out SELTAVEL.GridObject gridObject) && Do_Tap(gridObject.gameObject, point);
        EngineLoop.Do_Frame();
        if (!reached) Console.WriteLine($"[Player] the tap at {square.x} {square.y} " + (get_TakesInput() ? "falls on bare ground" : "reaches nothing: the game takes no input now"));
        return reached;
    }

    /// <summary> type NAME TEXT: selects the named input field and sets its text, as typing would. </summary>
    static bool Do_Type(string[] words)
    {
        return Do_WithObject(words, go =>
        {
            TMPro.TMP_InputField field = go.GetComponent<TMPro.TMP_InputField>();
            if (field == null) { Console.WriteLine($"[Player] {go.name} has no input field"); return false; }
            field.Select();
            field.text = words.Length > 2 ? words[2] : "";
            return true;
        });
    }

    /// <summary> Prints where the main camera is, then the active objects as a tree with their texts and partly filled images (bars): the renderer's stand-in. </summary>
    static void Do_PrintScreen()
    {
        if (Camera.main != null) Console.WriteLine($"(main camera at {Camera.main.transform.position})");
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.activeInHierarchy))
            Do_PrintObject(root.transform, 0);
        foreach (var global in Shader.Get_GlobalVectors()) Console.WriteLine($"shader global {global.Key}: {global.Value}");
    }

    static void Do_PrintObject(Transform t, int depth)
    {
        TMPro.TMP_Text text = t.GetComponent<TMPro.TMP_Text>();
        UnityEngine.UI.Image image = t.GetComponent<UnityEngine.UI.Image>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && text.text != "" ? $": \"{text.text}\"" : "")
            + (image != null && image.fillAmount < 1f ? FormattableString.Invariant($" [fill {image.fillAmount:0.##}]") : ""));
        foreach (Transform child in t) if (child.gameObject.activeSelf) Do_PrintObject(child, depth + 1);
    }
}
