/*
 * Base for the modal windows that WindowManager stacks. Showing slides the panel 50 units in from
 * above or below while it fades in, optionally after waiting one animation length; hiding slides
 * and fades it out and can destroy it at the end. A raycast blocker covers the window during these
 * changes. Close requests, whether from the close button or from pressing and releasing outside
 * the panel, are ignored for half a second after the window is enabled, and otherwise go through
 * WindowManager.Do_CloseWindow.
 */
using MHUtils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SELTAVEL
{
	public abstract class Window : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private const float					doubleClickProtectionTime = 0.3f;
		private const float					closeButtonProtectionTime = 0.5f;
		private const float					animateDistance = 50f;

		[Header("Window")]

		[SerializeField]
		private string			prefabKey;
		[SerializeField]
		private RectTransform	thisFullRect;
		[SerializeField]
		private RectTransform	windowRect;
		[SerializeField]
		private CanvasGroup		canvasGroup;
		[SerializeField]
		private GameObject		raycastBlocker;
		[SerializeField]
		private MH_Button		closeButton;

		private Coroutine		windowRoutine;
		private float			enableTime;
		private bool			isClosing = false;
		/// <summary>
		/// Once this is true it stays true for the life of the object; Do_ShowWindow does not clear
		/// it.
		/// </summary>
		private bool			destroyAfterHide;

		private bool			isPointerDown = false;


		protected virtual void	Awake()
		{
			closeButton.onButtonPressed.AddListener(on_CloseButton);
		}
		protected virtual void	OnEnable()
		{
			enableTime = Time.time;
		}

		public string		Get_PrefabKey()
		{
			return prefabKey;
		}
		public virtual void	Do_ShowWindow(bool delay, bool animateFromUp)
		{
			isClosing = false;

			// set for animation
			gameObject.SetActive(true);

			Do_DoubleClickProtection();

			if (windowRoutine != null)
			{
				// Stops any hide animation in progress, which also cancels the destroy that
				// animation would have done at its end.
				StopCoroutine(windowRoutine);
			}

			canvasGroup.alpha = 0;

			// animation
			if (!delay)
			{
				do_HandleShowWindow();
				return;
			}

			windowRoutine = StartCoroutine(Coroutines.InvokeAction(WindowManager.animateTime, () =>
			{
				do_HandleShowWindow();
			}));

			void	do_HandleShowWindow()
			{
				windowRoutine = StartCoroutine(Coroutines.RoutineBlocksLerp(WindowManager.animateTime, EaseType.CubicInOut, CalculateType.Lerp, null, 
				new Vector2RoutineBlock((v2) => windowRect.anchoredPosition = v2, new Vector2(windowRect.anchoredPosition.x, animateFromUp ? animateDistance : -animateDistance), new Vector2(windowRect.anchoredPosition.x, 0f)),
				new FloatRoutineBlock((f) => canvasGroup.alpha = f, 0, 1f)));
			}
		}
		public void			Do_HideWindow(bool goUp, bool destroyAfterHide)
		{
			// A later call can turn destruction on but never off: hiding with true and then with
			// false still destroys. This check comes before the isClosing check, so a repeat call
			// during closing can still ask for destruction.
			if (!this.destroyAfterHide)
			{
				this.destroyAfterHide = destroyAfterHide;
			}

			if (isClosing)
			{
				return;
			}

			isClosing = true;

			// The blocker stays on after hiding; only the Do_DoubleClickProtection routine started
			// by the next Do_ShowWindow switches it off.
			raycastBlocker.SetActive(true);

			if (windowRoutine != null)
			{
				StopCoroutine(windowRoutine);
			}

			windowRoutine = StartCoroutine(Coroutines.RoutineBlocksLerp(WindowManager.animateTime, EaseType.CubicOut, CalculateType.Lerp, () =>
			{
				if (this.destroyAfterHide)
				{
					Do_Destroy();
				}
			}, new Vector2RoutineBlock((v2) => windowRect.anchoredPosition = v2, windowRect.anchoredPosition, new Vector2(windowRect.anchoredPosition.x, goUp ? animateDistance : -animateDistance)),
			new FloatRoutineBlock((f) => canvasGroup.alpha = f, 1, 0f)));
		}
		public void			Do_DoubleClickProtection()
		{
			StartCoroutine(routine());
			IEnumerator		routine()
			{
				raycastBlocker.SetActive(true);
				yield return new WaitForSeconds(doubleClickProtectionTime);
				raycastBlocker.SetActive(false);
			}
        }
		public virtual void	Do_Destroy()
		{
			Destroy(gameObject);
		}

		protected virtual void	on_CloseButton()
		{
			on_Close();
		}
		protected virtual bool	on_Close()
		{
			// Returns false and does nothing when the window was enabled less than 0.5 s ago;
			// enabled at 10.0 and clicked at 10.3 is ignored.
			if (Time.time - enableTime < closeButtonProtectionTime)
			{
				return false;
			}

			do_Close();
			return true;
		}
		protected virtual void	do_Close()
		{
			Singleton<WindowManager>.Instance.Do_CloseWindow(this);
		}

		public void	OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (Time.time - enableTime < closeButtonProtectionTime)
			{
				return;
			}
			// Presses inside the window panel are ignored; only presses on the surrounding area
			// are recorded.
			if (RectTransformUtility.RectangleContainsScreenPoint(windowRect, eventData.position))
			{
				return;
			}

			isPointerDown = true;
		}
		public void	OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (!isPointerDown)
			{
				return;
			}

			if (RectTransformUtility.RectangleContainsScreenPoint(windowRect, eventData.position))
			{
				return;
			}

			on_CloseButton();
		}
	}
}
