/*
 * Animates a ScrollRect to its bottom over half a second when ScrollToBottom is called. A new call
 * stops any running animation and restarts from the current position, so only one animation drives
 * the scroll position at a time.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL.PortfolioApp.Components
{
    public class ScrollDownButton : MonoBehaviour
    {
        [SerializeField]
        [Required]
        private ScrollRect scrollRect;

        private Coroutine animationCoroutine;

        public void ScrollToBottom()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
            }

            animationCoroutine = StartCoroutine(AnimateScrollToBottom());
        }

        private IEnumerator AnimateScrollToBottom()
        {
            if (scrollRect == null)
            {
                Debug.LogError("ScrollRect is not assigned.");
                yield break;
            }

            float duration = 0.5f; // Duration of the scroll animation
            float elapsedTime = 0f;
            // In a ScrollRect a verticalNormalizedPosition of 0 is the bottom of the content, so
            // the lerp runs from the current value down to 0.
            float startPosition = scrollRect.verticalNormalizedPosition;

            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                float t = Mathf.Clamp01(elapsedTime / duration);
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(startPosition, 0f, t);
                yield return null;
            }

            scrollRect.verticalNormalizedPosition = 0f;
        }
    }
}
