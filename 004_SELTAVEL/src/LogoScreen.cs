/*
 * Shows the logo screen once per run of the app, for at least the minimum time and at most the
 * maximum. A click after the minimum fades it out early. The logo fades first, then the backdrop,
 * and then the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
	public class LogoScreen : MonoBehaviour
	{
		[SerializeField] private float minVisibilityTime = 1f;
		[SerializeField] private float maxVisibilityTime = 6f;
		[Space]
		[SerializeField] private CanvasGroup logoGroup;
		[SerializeField] private CanvasGroup backGroup;

		// Session wide data
		private static bool hasSeenLogos;

		// Start
		private void Start()
		{
			// Static flag, so later loads of this screen hide at once.
			if (hasSeenLogos)
			{
				gameObject.SetActive(false);
				return;
			}
			else
				hasSeenLogos = true;

			StartCoroutine(routine_LogoScreen());
		}
		private void do_FadeOut()
		{
			// Stops the logo routine itself, so a click cannot start a second fade.
			StopAllCoroutines();

			do_Fade(logoGroup, 0.3f, delegate ()
			{
				do_Fade(backGroup, 0.1f, delegate ()
				{
					gameObject.SetActive(false);
				});
			});
		}
		private void do_Fade(CanvasGroup group, float time, System.Action onComplete)
		{
			StartCoroutine(MHUtils.Coroutines.FloatLerp(
				delegate (float f)
				{
					group.alpha = f;
				},
				1, 0,
				time,
				MHUtils.EaseType.EaseIn, MHUtils.CalculateType.Delayed,
				onComplete));
		}
		private IEnumerator routine_LogoScreen()
		{
			// Wait for minimum time
			yield return new WaitForSeconds(minVisibilityTime);

			// Wait for MAX or Input
			float timer = 0;
			// Counts only the time after the minimum wait: with 1 and 6 it waits up to 5 more
			// seconds.
			while (timer < maxVisibilityTime - minVisibilityTime)
			{
				// Check for input
				if (Input.GetMouseButtonDown(0))
					do_FadeOut();

				// Next
				timer += Time.deltaTime;
				yield return null;
			}

			// Close
			do_FadeOut();
		}
	}
}
