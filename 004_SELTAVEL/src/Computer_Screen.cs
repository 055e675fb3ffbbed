using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// One program of the computer. Showing activates it, lets the program fill itself in
	/// on_BeforeShow and fades it in; hiding fades it out and deactivates it. Instant skips the
	/// fades.
	/// </summary>
	public class Computer_Screen : MonoBehaviour
	{
		private const float fadeTime = 0.15f;

		[Header("Screen")]
		[SerializeField] private ComputerProgram program;
		[SerializeField] private CanvasGroup canvasGroup;

		private Coroutine routine;

		public ComputerProgram Program => program;

		protected virtual void Awake()
		{
		}

		public void Do_ShowScreen(bool instant)
		{
			do_StopRoutine();

			// Activated first so Awake has run before the program fills itself in.
			gameObject.SetActive(true);
			on_BeforeShow();

			if (instant)
			{
				canvasGroup.alpha = 1f;
				return;
			}
			routine = Coroutines.PlayCoroutine(Coroutines.FloatLerp(f => canvasGroup.alpha = f, 0f, 1f, fadeTime, EaseType.EaseOut));
		}

		public void Do_HideScreen(bool instant)
		{
			do_StopRoutine();

			// An inactive screen has nothing to fade out.
			if (instant || !gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
				return;
			}
			routine = Coroutines.PlayCoroutine(Coroutines.FloatLerp(f => canvasGroup.alpha = f, canvasGroup.alpha, 0f, fadeTime, EaseType.EaseIn,
				onComplete: () => gameObject.SetActive(false)));
		}

		protected virtual void on_BeforeShow()
		{
		}

		private void do_StopRoutine()
		{
			if (routine != null) Coroutines.StopCoroutine(routine);
			routine = null;
		}
	}
}
