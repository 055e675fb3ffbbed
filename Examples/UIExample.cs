/*
 * Drives each custom UI control through simulated pointer, mouse and wheel input and the engine
 * loop, printing what it sees and folding each expectation into one flag. The run returns 0 only
 * if every check holds. Controls are placed on one canvas by offsets from its centre. Private
 * serialized fields are filled by reflection where a scene would set them. Each wait is chosen to
 * fall inside or after a control's animation, so the checks depend on those timings.
 */
using System;
using System.Reflection;
using MHUtils;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Examples
{
    /// <summary>
    /// 003 UI: buttons, toggles and sliders answer pointer events and animate; the loader cycles its frames until
    /// interrupted; the image viewer fits a texture, zooms within its limits and eases back into its frame.
    /// A screen-space canvas of 800x600 covers the screen, so screen pixels and canvas units are the same.
    /// </summary>
    public static class UIExample
    {
        public static int Run()
        {
            bool ok = true;
            // With size 800x600 and centre (400, 300), the canvas runs from screen (0, 0) to (800,
            // 600). A child at local (-200, 150) therefore sits at screen (200, 450).
            Transform canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
            ((RectTransform)canvas).sizeDelta = new Vector2(800f, 600f);
            canvas.position = new Vector3(400f, 300f, 0f);

            Console.WriteLine("-- MH_Button");
            MH_Button button = new_ui<MH_Button>(canvas, "PlayButton", new Vector2(-200f, 150f), new Vector2(160f, 60f));
            Transform anchor = button.transform.Find("animateAnchor");
            int pressed = 0;
            button.onButtonPressed.AddListener(() => pressed++);
            // The returned event data is handed back to Do_PointerUp, so the release pairs with
            // this press.
            PointerEventData press = EventSystem.Do_PointerDown(button.gameObject);
            EngineLoop.Do_RunSeconds(0.2f);
            Console.WriteLine($"held: scale {anchor.localScale}, pressed {pressed}x");
            // While the button is held it is scaled down and nothing has fired: the listener runs
            // on release.
            ok &= anchor.localScale.x < 1f && pressed == 0;
            EventSystem.Do_PointerUp(button.gameObject, press);
            EngineLoop.Do_Frames(3);
            Console.WriteLine($"released: pressed {pressed}x, overshoot scale {anchor.localScale}");
            // The peak is read three frames after release, inside the overshoot; 0.3 s later the
            // scale must be exactly one.
            float peak = anchor.localScale.y;
            EngineLoop.Do_RunSeconds(0.3f);
            Console.WriteLine($"settled: scale {anchor.localScale}");
            ok &= pressed == 1 && peak > 1f && anchor.localScale == Vector3.one;

            Console.WriteLine("-- MH_ButtonColored");
            MH_ButtonColored colored = new_ui<MH_ButtonColored>(canvas, "ColoredButton", new Vector2(0f, 150f), new Vector2(160f, 60f));
            ButtonColors colors = ScriptableObject.CreateInstance<ButtonColors>();
            Image baseImage = new_ui<Image>(colored.transform, "Base", Vector2.zero, new Vector2(160f, 60f));
            set_field(colored, "baseGraphics", new Graphic[] { baseImage });
            // With a 0.1 s colour animation, the 0.2 s and 0.3 s waits both end after it, so exact
            // colour equality can be checked.
            set_field(colored, "colorAnimateTime", 0.1f);
            colored.Do_SetButtonColors(colors);
            Color before = baseImage.color;
            int coloredPressed = 0;
            colored.onButtonPressed.AddListener(() => coloredPressed++);
            press = EventSystem.Do_PointerDown(colored.gameObject);
            EngineLoop.Do_RunSeconds(0.2f);
            Console.WriteLine($"held: base colour {before} -> {baseImage.color}");
            ok &= baseImage.color == colors.pressedSet.baseColor;
            EventSystem.Do_PointerUp(colored.gameObject, press);
            EngineLoop.Do_RunSeconds(0.3f);
            Console.WriteLine($"released: pressed {coloredPressed}x, base colour back to {baseImage.color}");
            ok &= baseImage.color == before;
            colored.Do_SetInputEnabled(false);
            Console.WriteLine($"input disabled: base colour {baseImage.color}");
            // No frame runs between disabling input and this check, so the disabled colour must be
            // applied at once.
            ok &= coloredPressed == 1 && baseImage.color == colors.disabledSet.baseColor;

            Console.WriteLine("-- MH_Toggle / MH_SliderToggle");
            MH_Toggle toggle = new_ui<MH_Toggle>(canvas, "Toggle", new Vector2(200f, 150f), new Vector2(80f, 40f));
            bool toggledTo = false;
            toggle.onToggled.AddListener(on => toggledTo = on);
            // The click goes to the child named button, not to the toggle's own object.
            EventSystem.Do_Click(toggle.transform.Find("button").gameObject);
            EngineLoop.Do_RunSeconds(0.3f);
            Console.WriteLine($"clicked: selected {toggle.IsSelected}, onToggled({toggledTo})");
            ok &= toggle.IsSelected && toggledTo;
            MH_SliderToggle sliderToggle = new_ui<MH_SliderToggle>(canvas, "SliderToggle", new Vector2(200f, 50f), new Vector2(80f, 40f));
            Image leftMask = sliderToggle.transform.Find("leftMask").GetComponent<Image>();
            EventSystem.Do_Click(sliderToggle.transform.Find("button").gameObject);
            EngineLoop.Do_RunSeconds(0.25f);
            float halfWay = leftMask.fillAmount;
            EngineLoop.Do_RunSeconds(0.35f);
            Console.WriteLine($"slider toggle clicked: left fill {halfWay:0.00} after 0.25 s, {leftMask.fillAmount:0.00} after 0.6 s");
            // The fill must lie strictly between 0 and 1 at 0.25 s and be exactly 1 at 0.6 s. So
            // the slide lasts longer than 0.25 s and at most 0.6 s.
            ok &= sliderToggle.IsSelected && halfWay > 0f && halfWay < 1f && leftMask.fillAmount == 1f;

            Console.WriteLine("-- MH_Slider");
            MH_Slider slider = new_ui<MH_Slider>(canvas, "Slider", new Vector2(0f, 0f), new Vector2(400f, 20f));
            RectTransform rail = (RectTransform)slider.transform.Find("railRectT");
            // The slider sits at the canvas centre, so the 400-wide rail spans screen x 200..600.
            // Pressing at 300 gives (300 - 200) / 400 = 0.25; releasing at 500 gives 0.75.
            rail.sizeDelta = new Vector2(400f, 20f);
            float slid = -1f, stopped = -1f;
            slider.onSlideValue.AddListener(v => slid = v);
            slider.onStoppedSliding.AddListener(v => stopped = v);
            // The value is read with no frame run, so the press alone must set it.
            EventSystem.Do_PointerDown(slider.gameObject, new Vector2(300f, 300f));
            Console.WriteLine($"pressed at x 300 of a rail from 200 to 600: value {slid:0.00}");
            ok &= Mathf.Approximately(slid, 0.25f);
            Input.Do_SetMouse(new Vector2(900f, 300f));
            EngineLoop.Do_Frame();
            Console.WriteLine($"dragged past the right end: value {slid:0.00}, fill {slider.transform.Find("fillImage").GetComponent<Image>().fillAmount:0.00}");
            Input.Do_SetMouse(new Vector2(500f, 300f));
            EngineLoop.Do_Frame();
            Input.Do_MouseUp(0);
            EngineLoop.Do_Frame();
            Console.WriteLine($"dragged to x 500 and released: stopped at {stopped:0.00}");
            ok &= Mathf.Approximately(stopped, 0.75f);

            Console.WriteLine("-- MH_Loader");
            GameObject loaderObject = new GameObject("Loader", typeof(RectTransform));
            // The object is inactive when the loader is added, so its frames come from the JSON
            // before the component wakes on SetActive(true).
            loaderObject.SetActive(false);
            MH_Loader loader = loaderObject.AddComponent<MH_Loader>();
            // Three frames, pure red, green and blue; channels left out of the JSON keep their
            // default of 0.
            JsonConvert.PopulateObject("{ 'frames': [ { 'color': { 'r': 1, 'a': 1 }, 'pivot': { 'x': 0.5, 'y': 0 }, 'scale': 1 }, "
                + "{ 'color': { 'g': 1, 'a': 1 }, 'pivot': { 'x': 0.5, 'y': 0 }, 'scale': 1 }, { 'color': { 'b': 1, 'a': 1 }, 'pivot': { 'x': 0.5, 'y': 0 }, 'scale': 1 } ] }",
                loader, new JsonSerializerSettings { ContractResolver = new SerializedFields.SerializedFieldsResolver() });
            Image bigBar = loaderObject.transform.Find("bigBar").GetComponent<Image>();
            loaderObject.SetActive(true);
            string seen = "";
            for (int i = 0; i < 4; i++)
            {
                // Sampling half a second into each one-second round shows the current frame; the
                // samples are printed, not checked.
                EngineLoop.Do_RunSeconds(0.5f);
                seen += $" {color_name(bigBar.color)}(fill {bigBar.fillAmount:0.00})";
                EngineLoop.Do_RunSeconds(0.5f);
            }
            Console.WriteLine($"frames at each half round:{seen}");
            bool interrupted = false;
            loader.Do_InteruptRoutine(() => interrupted = true);
            EngineLoop.Do_RunSeconds(1.1f);
            Console.WriteLine($"interrupted: callback {interrupted}, loader active {loaderObject.activeSelf}");
            ok &= interrupted && !loaderObject.activeSelf;

            Console.WriteLine("-- ImageViewer");
            ImageViewer viewer = new GameObject("Viewer", typeof(RectTransform)).AddComponent<ImageViewer>();
            viewer.transform.SetParent(canvas, false);
            RectTransform frame = (RectTransform)viewer.transform.Find("frameRectT");
            // The frame is centred at screen (400, 300), so at 600x400 it spans x 100..700 and y
            // 100..500.
            frame.sizeDelta = new Vector2(600f, 400f);
            RawImage rawImage = viewer.transform.Find("rawImage").GetComponent<RawImage>();
            rawImage.transform.SetParent(frame, false);
            set_field(viewer, "imageRectT", rawImage.rectTransform);
            viewer.Do_SetTexture(new Texture2D(1200, 600));
            viewer.Do_SetInputEnabled(true);
            // The checks below expect the fitted left edge at 100 + 64 = 164. Centred, that leaves
            // 472x272 of room. Fitting the 2:1 image there is limited by width, at 472x236.
            Console.WriteLine($"fitted 1200x600 into 600x400 less 64 padding: {rect_text(rawImage.rectTransform)}");
            Input.Do_SetMouse(new Vector2(400f, 300f));
            Input.Do_MouseDown(0);
            EngineLoop.Do_Frame();
            for (int i = 0; i < 12; i++) { Input.Do_Scroll(1f); EngineLoop.Do_Frame(); }
            Console.WriteLine($"12 wheel notches in: scale {rawImage.transform.localScale.x:0.00} (max 5)");
            // Twelve notches end exactly at 5, so the zoom is clamped there rather than stepping
            // past it.
            ok &= rawImage.transform.localScale.x == 5f;
            // Ten frames, each moving the mouse 300 to the right, drag 3000 px in all, far past
            // the frame.
            for (int i = 1; i <= 10; i++) { Input.Do_SetMouse(new Vector2(400f + 300f * i, 300f)); EngineLoop.Do_Frame(); }
            Console.WriteLine($"dragged 3000 px right: {rect_text(rawImage.rectTransform)}");
            Input.Do_MouseUp(0);
            EngineLoop.Do_RunSeconds(0.5f);
            Vector3[] image = corners(rawImage.rectTransform), bounds = corners(frame);
            Console.WriteLine($"released: eased back to {rect_text(rawImage.rectTransform)}; the frame is {rect_text(frame)}");
            // After easing back, the zoomed image's left edge rests at the frame's left plus the
            // 64 padding.
            ok &= Mathf.Approximately(image[0].x, bounds[0].x + 64f);

            Input.Do_SetMouse(new Vector2(400f, 300f));
            Input.Do_MouseDown(0);
            EngineLoop.Do_Frame();
            for (int i = 0; i < 12; i++) { Input.Do_Scroll(-1f); EngineLoop.Do_Frame(); }
            float zoomedOut = rawImage.transform.localScale.x;
            Input.Do_MouseUp(0);
            EngineLoop.Do_RunSeconds(0.5f);
            Console.WriteLine($"12 notches out: scale {zoomedOut:0.00} (min 0.5); released: back to {rawImage.transform.localScale.x:0.00}, {rect_text(rawImage.rectTransform)}");
            // Zooming out stops at 0.5. On release the scale returns to 1 and the left edge to
            // 164, the fitted position.
            ok &= zoomedOut == 0.5f && rawImage.transform.localScale.x == 1f && Mathf.Approximately(corners(rawImage.rectTransform)[0].x, 164f);

            Console.WriteLine(ok ? "UI example: all results as expected" : "UI example: a result was not as expected");
            return ok ? 0 : 1;
        }

        /// <summary> A UI object under the parent at a local position, with the component added (its serialized fields filled). </summary>
        static T new_ui<T>(Transform parent, string name, Vector2 position, Vector2 size) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = size;
            go.transform.localPosition = position;
            // An Image is added first unless T is Image itself. T is then fetched if present or
            // else added, so asking for Image returns the one AddComponent makes here.
            if (typeof(T) != typeof(Image)) go.AddComponent<Image>();
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary> Sets a serialized field by name, as a scene file would. </summary>
        static void set_field(object target, string field, object value)
        {
            // Each level searches only its own declared fields, so private fields of base classes
            // are reached too. The first match is set, and a name no level declares is ignored.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(target, value); return; }
        }

        static Vector3[] corners(RectTransform rectT)
        {
            Vector3[] c = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 is
            // the lower-left corner and 2 the upper-right.
            rectT.GetWorldCorners(c);
            return c;
        }

        static string rect_text(RectTransform rectT)
        {
            Vector3[] c = corners(rectT);
            // Those two corners give the x and y ranges, rounded to whole units.
            return $"screen x {c[0].x:0}..{c[2].x:0}, y {c[0].y:0}..{c[2].y:0}";
        }

        /// <summary>
        /// Red is tested before green and blue, so the first channel above 0.5 names the colour;
        /// any other colour prints as is.
        /// </summary>
        static string color_name(Color c) => c.r > 0.5f ? "red" : c.g > 0.5f ? "green" : c.b > 0.5f ? "blue" : c.ToString();
    }
}
