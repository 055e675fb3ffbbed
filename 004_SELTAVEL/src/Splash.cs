/*
 * Fades a canvas group in over fadeTime, holds it fully visible for showTime, then fades it out
 * and hides the object, so a caller yielding routine_Play plays splashes one after another.
 */
using System.Collections;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// One splash screen: fades in, stays for showTime, fades out.
	/// </summary>
	public class Splash : MonoBehaviour
	{
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private float showTime = 2f;
		[SerializeField] private float fadeTime = 0.3f;

		private void Awake()
		{
			// Starts transparent and inactive, so the splash stays unseen until routine_Play
			// switches it on.
			canvasGroup.alpha = 0;
			gameObject.SetActive(false);
		}

		public IEnumerator routine_Play()
		{
			gameObject.SetActive(true);
			yield return Coroutines.FloatLerp(alpha => canvasGroup.alpha = alpha, 0, 1, fadeTime, EaseType.Quadratic_In);
			yield return new WaitForSeconds(showTime);
			yield return Coroutines.FloatLerp(alpha => canvasGroup.alpha = alpha, 1, 0, fadeTime, EaseType.Quadratic_In);
			gameObject.SetActive(false);
		}
	}
}
