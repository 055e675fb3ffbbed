/*
 * Drives MH_Button and ImageViewer with simulated pointer, mouse and scroll input and checks the
 * numbers they settle on. The button fires its event on release only, and its pressed scale eases
 * back afterwards. The viewer fits a texture into its frame, clamps the scroll zoom between 0.5
 * and 5, and eases the image back inside the frame once the mouse is released.
 */
using System.Reflection;
using MHUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary> 003: the buttons answer pointer events and animate; the image viewer keeps zoom and position within its bounds. </summary>
    public class MHUtils_UITests : EngineTest
    {
        [Fact]
        public void Button_press_fires_once_and_the_press_animation_returns()
        {
            MH_Button button = new GameObject("Button", typeof(RectTransform), typeof(Image)).AddComponent<MH_Button>();
            // MH_Button creates the animateAnchor child itself when it is added, so Find succeeds
            // right away.
            Transform anchor = button.transform.Find("animateAnchor");
            int pressed = 0;
            button.onButtonPressed.AddListener(() => pressed++);

            PointerEventData press = EventSystem.Do_PointerDown(button.gameObject);
            EngineLoop.Do_RunSeconds(0.2f);
            // After 0.2 seconds held down, the anchor reaches the pressed scale, and nothing has
            // fired on press.
            Assert.Equal(new Vector3(0.95f, 0.9f, 1f), anchor.localScale);
            Assert.Equal(0, pressed);

            EventSystem.Do_PointerUp(button.gameObject, press);
            Assert.Equal(1, pressed);
            EngineLoop.Do_RunSeconds(0.3f);
            // The press animation has returned after 0.3 seconds, and the event still fired only
            // once.
            Assert.Equal(Vector3.one, anchor.localScale);
            Assert.Equal(1, pressed);
        }

        [Fact]
        public void Image_viewer_clamps_zoom_and_eases_back_within_its_frame()
        {
            RectTransform canvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform)).transform;
            canvas.sizeDelta = new Vector2(800f, 600f);
            // An 800 × 600 canvas centred at (400, 300) spans screen x from 0 to 800, so the 600
            // wide frame centred in it spans x 100 to 700.
            canvas.position = new Vector3(400f, 300f, 0f);
            ImageViewer viewer = new GameObject("Viewer", typeof(RectTransform)).AddComponent<ImageViewer>();
            viewer.transform.SetParent(canvas, false);
            RectTransform frame = (RectTransform)viewer.transform.Find("frameRectT");
            frame.sizeDelta = new Vector2(600f, 400f);
            RawImage image = viewer.transform.Find("rawImage").GetComponent<RawImage>();
            image.transform.SetParent(frame, false);
            // imageRectT is private, so it is pointed at the reparented image through reflection.
            typeof(ImageViewer).GetField("imageRectT", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewer, image.rectTransform);
            viewer.Do_SetTexture(new Texture2D(1200, 600));
            viewer.Do_SetInputEnabled(true);
            // Fitted: min((600 - 128) / 1200, (400 - 128) / 600) of the texture, centred in the frame (screen 100..700).
            Assert.Equal(472f, image.rectTransform.rect.width, 3);
            Assert.Equal(164f, world_corners(image.rectTransform)[0].x, 3);

            Input.Do_SetMouse(new Vector2(400f, 300f));
            Input.Do_MouseDown(0);
            EngineLoop.Do_Frame();
            for (int i = 0; i < 12; i++) { Input.Do_Scroll(1f); EngineLoop.Do_Frame(); }
            // Twelve scroll steps push the zoom past its top, and it stops at 5.
            Assert.Equal(5f, image.transform.localScale.x);

            // Drags far right, 300 per frame up to x 3400, to show that release eases the image
            // back.
            for (int i = 1; i <= 10; i++) { Input.Do_SetMouse(new Vector2(400f + 300f * i, 300f)); EngineLoop.Do_Frame(); }
            Input.Do_MouseUp(0);
            EngineLoop.Do_RunSeconds(0.5f);
            // Wider than the frame: its left edge rests 64 inside the frame's left edge.
            Assert.Equal(164f, world_corners(image.rectTransform)[0].x, 3);

            Input.Do_SetMouse(new Vector2(400f, 300f));
            Input.Do_MouseDown(0);
            EngineLoop.Do_Frame();
            for (int i = 0; i < 12; i++) { Input.Do_Scroll(-1f); EngineLoop.Do_Frame(); }
            // Scrolling down stops at 0.5.
            Assert.Equal(0.5f, image.transform.localScale.x);
            Input.Do_MouseUp(0);
            EngineLoop.Do_RunSeconds(0.5f);
            // Zoomed below the fitted size: back to scale 1, centred again.
            Assert.Equal(1f, image.transform.localScale.x);
            Assert.Equal(164f, world_corners(image.rectTransform)[0].x, 3);
            // The right edge is 164 + 472 = 636, the fitted width again.
            Assert.Equal(636f, world_corners(image.rectTransform)[2].x, 3);
        }

        /// <summary>
        /// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so index 0
        /// gives the left edge and index 2 the right edge.
        /// </summary>
        static Vector3[] world_corners(RectTransform rectT)
        {
            Vector3[] corners = new Vector3[4];
            rectT.GetWorldCorners(corners);
            return corners;
        }
    }
}
