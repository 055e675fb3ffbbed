/*
 * Controls a full-screen overlay through a CanvasGroup alpha. Do_FadeOut tweens to opaque in 0.2 s
 * and Do_FadeIn tweens to transparent in 0.3 s, then deactivates; Do_ShowBlack jumps straight to
 * opaque. Each call stops any running fade first, so the newest call always wins.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class FadeScreen : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        private Coroutine routine;

        /// <summary>
        /// Starts hidden and fully transparent.
        /// </summary>
        private void Awake()
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }

        public void Do_ShowBlack()
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }

            canvasGroup.alpha = 1f;
            gameObject.SetActive(true);
        }

        public void Do_FadeIn()
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }

            gameObject.SetActive(true);
            // Starts from the current alpha, so a fade that interrupts another one continues from
            // where it stopped.
            routine = StartCoroutine(Coroutines.FloatLerp(alpha => canvasGroup.alpha = alpha, canvasGroup.alpha, 0, 0.3f, EaseType.Quadratic_In, onComplete: () =>
            {
                gameObject.SetActive(false);
            }));
        }

        public void Do_FadeOut()
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }

            gameObject.SetActive(true);
            routine = StartCoroutine(Coroutines.FloatLerp(alpha => canvasGroup.alpha = alpha, canvasGroup.alpha, 1, 0.2f, EaseType.Quadratic_Out));
        }
    }
}
