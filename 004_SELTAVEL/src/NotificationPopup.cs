/*
 * Shows a timed notification toast. Do_SetPopup sizes it to its text, shows the camera button only
 * when there is a focus point, and calls onTimerFinished after 5 s. Move and fade animations share
 * one routine field, so starting one stops the other, and a finished fade-out stores the popup
 * back into Recycler.
 */
using System;
using UnityEngine;
using MHUtils;
using TMPro;

namespace SELTAVEL
{
    public class NotificationPopup : MonoBehaviour
    {
        [SerializeField] RectTransform thisRectT;
        [SerializeField] LocalizationText text;
        [SerializeField] TextMeshProUGUI tmp;
        [SerializeField] MH_Button cameraButton;
        [SerializeField] CanvasGroup canvasGroup;

        Vector2 savedPosition;
        Coroutine routine;
        Notification notification;

        void Awake()
        {
            cameraButton.onButtonPressed.AddListener(on_CameraButton);
        }

        // Set Popup
        public void Do_SetPopup(Notification notification, float maxWidth, System.Action onTimerFinished)
        {
            this.notification = notification;
            // Width is set to the maximum first so the preferred sizes are measured against it;
            // then width becomes text + 20, capped at maxWidth, and height text + 15, at least 50.
            // For example, preferred 150×20 with a maximum of 300 gives 170×50.
            thisRectT.sizeDelta = Vector2.zero.SetX(maxWidth);
            text.Do_SetText(notification.Text);
            thisRectT.sizeDelta = new Vector2(Mathf.Min(tmp.preferredWidth + 20, maxWidth), Mathf.Max(tmp.preferredHeight + 15, 50));

            // Resets alpha because a recycled popup may have faded out.
            canvasGroup.alpha = 1f;
            cameraButton.gameObject.SetActive(notification.FocusPoint != null);

            // The timer is not kept in routine, so a fade or move does not cancel it.
            StartCoroutine(Coroutines.InvokeAction(5f, onTimerFinished));
        }

        // Set Position
        public void Do_SavePosition()
        {
            savedPosition = thisRectT.anchoredPosition;
        }
        public void Do_MoveToPosition()
        {
            if (routine != null)
                StopCoroutine(routine);
            // Lerps from the saved pre-layout position to the position the rebuilt layout gave it,
            // over 0.3 s.
            routine = StartCoroutine(Coroutines.AnchoredPositionLerp(thisRectT, savedPosition, thisRectT.anchoredPosition, 0.3f, EaseType.Sine, CalculateType.Overwrite));
        }

        // Fading
        public void Do_FadeOut()
        {
            do_Fade(false, do_Store);
        }
        public void Do_FadeIn()
        {
            do_Fade(true, null);
        }

        /// <summary>
        /// Fades alpha between 0 and 1 over 0.1 s, then calls onComplete.
        /// </summary>
        void do_Fade(bool fadeIn, Action onComplete)
        {
            if (routine != null)
                StopCoroutine(routine);
            routine = StartCoroutine(Coroutines.FloatLerp(
                (f) =>
                {
                    canvasGroup.alpha = f;
                },
                fadeIn ? 0f : 1f,
                fadeIn ? 1f : 0f,
                0.1f,
                fadeIn ? EaseType.SineIn : EaseType.SineOut,
                CalculateType.Overwrite, onComplete));
        }

        void do_Store()
        {
            // Runs only when a fade-out finishes.
            Recycler.Store(this);
        }

        // Events
        void on_CameraButton()
        {
            if (notification.FocusPoint == null)
                return;

            CameraControls.Instance.Do_TrackTransform(notification.FocusPoint, notification.FocusZoom);
        }
    }
}
