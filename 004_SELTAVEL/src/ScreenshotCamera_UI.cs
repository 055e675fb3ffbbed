/*
 * Modal screenshot window. Do_ShowScreenshotCamera stores the request, takes a pause token, sizes
 * the preview to the shot's aspect ratio and opens with the preview hidden and Accept disabled.
 * Taking a shot captures through ScreenshotCamera and animates the preview in. Accept passes the
 * texture to the caller's callback and Close passes null; both hide the window and return the
 * token.
 */
using System;
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScreenshotCamera_UI : Singleton<ScreenshotCamera_UI>
    {
        [SerializeField] private GameObject baseObject;
        [SerializeField] private MH_Button takeScreenshotButton;
        [SerializeField] private MH_Button closeButton;
        [SerializeField] private MH_Button acceptButton;

        [SerializeField] private GameObject previewBase;
        [SerializeField] private UnityEngine.UI.RawImage previewImage;
        [SerializeField] private RectTransform previewImageRectT;
        [SerializeField] private RectTransform previewImageParentRectT;
        [SerializeField] private RectTransform previewRectT;
        [SerializeField] private CanvasGroup previewCanvasGroup;

        private Action<Texture2D> onScreenshotted;
        private Vector2Int screenshotSize;
        private int maxResolution;
        private bool includeUI;
        private ActionToken freezeTimeToken;

        private Texture2D screenshotTexture;
        private Coroutine previewRoutine;

        protected override void Awake()
        {
            base.Awake();

            takeScreenshotButton.onButtonPressed.AddListener(on_TakeScreenshot);
            acceptButton.onButtonPressed.AddListener(on_AcceptButton);
            closeButton.onButtonPressed.AddListener(on_CloseButton);

            // Listeners are registered before the object is deactivated, so the window starts
            // hidden but ready.
            gameObject.SetActive(false);
        }

        public void Do_ShowScreenshotCamera(Action<Texture2D> onScreenshotted, Vector2Int screenshotSize, int maxResolution, bool includeUI)
        {
            this.onScreenshotted = onScreenshotted;
            this.screenshotSize = screenshotSize;
            this.maxResolution = maxResolution;
            this.includeUI = includeUI;

            TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref freezeTimeToken);

            float aspectRatio = screenshotSize.x / (float)screenshotSize.y;
            // Width follows the shot's aspect ratio at the current preview height: a 1920 × 1080
            // request with a preview 300 units tall gives about 533 wide.
            float width = previewImageRectT.rect.height * aspectRatio;
            previewImageRectT.sizeDelta = new Vector2(width, previewImageRectT.sizeDelta.y);

            Vector2 size = previewImageRectT.rect.size;
            // The parent frame adds 32 units of width and 64 of height around the image.
            size.x += 32;
            size.y += 64;
            previewImageParentRectT.sizeDelta = size;

            gameObject.SetActive(true);

            previewBase.SetActive(false);

            // Accept stays disabled until a screenshot has been taken.
            acceptButton.Do_SetInputEnabled(false, true);
        }

        private void on_TakeScreenshot()
        {
            // The window is hidden while capturing so it is not rendered into the image, then
            // shown again.
            baseObject.SetActive(false);

            screenshotTexture = ScreenshotCamera.Instance.Do_TakeScreenshot(screenshotSize, maxResolution, includeUI);

            previewImage.texture = screenshotTexture;
            previewBase.SetActive(true);
            baseObject.SetActive(true);

            acceptButton.Do_SetInputEnabled(true, true);

            // Stops a running preview animation before starting a new one, so repeated shots do
            // not overlap.
            if (previewRoutine != null)
                StopCoroutine(previewRoutine);

            // Over 0.5 seconds the preview fades in, slides up 50 units and grows from 90% to full
            // size.
            previewRoutine = StartCoroutine(Coroutines.RoutineBlocksLerp(0.5f, EaseType.EaseIn, CalculateType.Cubic, null,

                new FloatRoutineBlock((f) =>
                {
                    previewCanvasGroup.alpha = f;

                }, 0, 1),

                new Vector2RoutineBlock((v2) =>
                {
                    previewRectT.anchoredPosition = v2;

                }, new Vector2(0, -50), new Vector2(0, 0))

                , new Vector3RoutineBlock((v3) =>
                {
                    previewRectT.localScale = v3;

                }, new Vector3(0.9f, 0.9f, 1), new Vector3(1, 1, 1))
            ));
        }
        private void on_AcceptButton()
        {
            // Without a screenshot, Accept behaves like Close and reports null.
            if (screenshotTexture == null)
            {
                on_CloseButton();
                return;
            }

            previewImage.texture = null;
            gameObject.SetActive(false);
            onScreenshotted?.Invoke(screenshotTexture);
            ActionToken.Do_Return(ref freezeTimeToken);
        }
        private void on_CloseButton()
        {
            previewImage.texture = null;
            gameObject.SetActive(false);
            onScreenshotted?.Invoke(null);
            ActionToken.Do_Return(ref freezeTimeToken);
        }
    }
}
