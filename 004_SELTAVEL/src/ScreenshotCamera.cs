/*
 * Captures screenshots from a dedicated camera. The two preset methods only open the screenshot
 * window with a size, a resolution cap and whether to include UI. That window then calls
 * Do_TakeScreenshot, which renders into a new render texture, reads it into a Texture2D and scales
 * it down when it is larger than the cap.
 */
using System;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScreenshotCamera : Singleton<ScreenshotCamera>
    {
        protected const TextureFormat textureFormat = TextureFormat.ARGB32;
        protected const bool mipChain = false;

        [SerializeField] private Camera camera;

        protected RenderTexture renderTexture;

        public void Do_TakePortfolioScreenshot(Action<Texture2D> onScreenshotted)
        {
            Vector2Int screenshotSize = new Vector2Int(Screen.width, Screen.height);
            int maxResolution = 1024;
            bool includeUI = true;

            Singleton<ScreenshotCamera_UI>.Instance.Do_ShowScreenshotCamera(onScreenshotted, screenshotSize, maxResolution, includeUI);
        }

        public void Do_TakeSocialMediaScreenshot(Action<Texture2D> onScreenshotted)
        {
            // The shot is a square half the screen height: on a 1080-pixel screen that is 540 ×
            // 540, later scaled to 512 × 512.
            int size = Mathf.RoundToInt(Screen.height * 0.5f);
            Vector2Int screenshotSize = new Vector2Int(size, size);
            int maxResolution = 512;
            bool includeUI = false;

            Singleton<ScreenshotCamera_UI>.Instance.Do_ShowScreenshotCamera(onScreenshotted, screenshotSize, maxResolution, includeUI);
        }

        public Texture2D Do_TakeScreenshot(Vector2Int screenshotSize, int maxResolution, bool includeUI)
        {
            do_CreateRenderTexture(screenshotSize.x, screenshotSize.y);

            Texture2D screenshotTexture = do_RenderToTexture(includeUI);
            screenshotTexture = do_ResizeTexture(screenshotTexture, maxResolution);

            if (renderTexture != null)
                Destroy(renderTexture);

            return screenshotTexture;
        }

        protected void do_CreateRenderTexture(int width, int height)
        {
            renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        }
        protected Texture2D do_RenderToTexture(bool includeUI)
        {
            // The canvas camera is set only when UI is wanted and is reset to null afterwards.
            CanvasObject.Do_SetCamera(includeUI ? camera : null);

            camera.targetTexture = renderTexture;
            // The camera is enabled just for this manual Render call and then disabled again.
            camera.enabled = true;
            camera.Render();
            camera.enabled = false;

            // ReadPixels copies from the active render texture, so the previous one is saved and
            // restored around the read.
            RenderTexture prevRT = RenderTexture.active;
            RenderTexture.active = renderTexture;
            Texture2D outputTexture = new Texture2D
            (
                renderTexture.width,
                renderTexture.height,
                textureFormat,
                mipChain
            );
            outputTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            outputTexture.Apply();
            outputTexture.name = DateTime.UtcNow.ToString();
            RenderTexture.active = prevRT;

            CanvasObject.Do_SetCamera(null);
            return outputTexture;
        }
        private Texture2D do_ResizeTexture(Texture2D texture, int maxResolution)
        {
            Vector2Int textureSize = new Vector2Int(texture.width, texture.height);
            // The scale fits both sides within the cap: 1920 × 1080 with a cap of 1024 gives
            // min(0.533, 0.948) = 0.533, so 1024 × 576. A scale of 1 or more returns the texture
            // unchanged.
            float scale = Mathf.Min(maxResolution / (float)textureSize.x, maxResolution / (float)textureSize.y);

            if (scale >= 1)
                return texture;

            Vector2Int size = new Vector2Int(Mathf.RoundToInt(textureSize.x * scale), Mathf.RoundToInt(textureSize.y * scale));

            // Blit draws the whole texture into the smaller render texture, and reading it back
            // gives the downscaled copy.
            do_CreateRenderTexture(size.x, size.y);

            RenderTexture prevRT = RenderTexture.active;
            RenderTexture.active = renderTexture;
            Graphics.Blit(texture, renderTexture);

            Texture2D outputTexture = new Texture2D
            (
            renderTexture.width,
            renderTexture.height,
            textureFormat,
            mipChain
            );
            outputTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            outputTexture.Apply();
            outputTexture.name = DateTime.UtcNow.ToString();

            RenderTexture.active = prevRT;

            return outputTexture;
        }
    }
}
