/*
 * Keeps a stack of open windows made from prefabs, with the last entry being the one on screen.
 * Adding the first window opens the manager, which darkens the background and takes tokens that
 * disable input and pause time; adding another hides the current top window instead. Closing a
 * window removes it and shows the one beneath it again, and closing the last one returns the
 * tokens and fades the background out. All windows close at the end of each day.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using MHUtils;
using System.Linq;

namespace SELTAVEL
{
	public class WindowManager : Singleton<WindowManager>, IEndOfDay
	{
		public const float				animateTime = 0.4f;
		static public UnityEvent		onWindowAdded { get; private set; } = new UnityEvent();

		[SerializeField]
		private Window[]				prefabs;
		[SerializeField]
		private CanvasGroup				darkenImage;

		private List<Window>			windows = new List<Window>();
		private ActionToken				freezeTimeToken;
		private ActionToken				disableInputToken;

		private Coroutine				darkenRoutine;

		protected override void			Awake()
		{
			base.Awake();

			// hide gui
			gameObject.SetActive(false);
			darkenImage.alpha = 0;
		}


		/// <summary>
		/// The prefab is found by matching each prefab's key against the class name of T, so
		/// Window_Board needs the key Window_Board. A type with no match logs an error and returns
		/// null.
		/// </summary>
		public T		Do_AddWindow<T>(bool destroyCurrentWindow = false) where T : Window
		{
			var prefab = get_Prefab<T>();
			return do_CreateWindow(prefab, destroyCurrentWindow);
		}
		public void		Do_CloseAll()
		{
			if (windows.Count == 0)
			{
				return;
			}

			// close all immediately except for the first one
			var first = windows[0];
			// Works from the end down to index 1. With three windows, index 2 and then index 1 are
			// destroyed; the first is kept so it can animate out while the background fades.
			for (int i = 1; i < windows.Count; i++)
			{
				windows[windows.Count - i].Do_Destroy();
			}
			// Clearing here means the Do_CloseWindow call below finds nothing to remove, sees an
			// empty list and hides the manager while the first window animates out.
			windows.Clear();

			// show the first one
			Do_CloseWindow(first);
		}
		public void		Do_CloseWindow(Window window, bool immediate = false)
		{
			if (window == null)
			{
				return;
			}

			windows.Remove(window);

			if (immediate)
			{
				window.Do_Destroy();
			}
			else
			{
				window.Do_HideWindow(false, true);
			}
			
			if (windows.Count == 0)
			{
				do_HideWindowManager();
			}
			else
			{
				// The reshow is delayed so the window beneath appears only after the closing one
				// has animated out.
				windows.Last().Do_ShowWindow(true, true);
			}
		}
		public void		Do_CloseMostRecent()
		{
			if (windows.Count == 0)
			{
				return;
			}

			Do_CloseWindow(windows.Last());
		}

		public void	On_EndOfDay(int day)
		{
			Do_CloseAll();
		}

		static private string	get_PrefabKey(Type type)
		{
			return type.Name;
		}
		private T               get_Prefab<T>() where T : Window
        {
            var key = get_PrefabKey(typeof(T));

            foreach (var item in prefabs)
            {
                if (item.Get_PrefabKey() == key)
                {
                    return item as T;
                }
            }

            Debug.LogError(key);
            return null;
        }
		private T		do_CreateWindow<T>(T prefab, bool destroyCurrentWindow) where T : Window
		{
			if (prefab == null)
			{
				return null;
			}

			// True when a window is already shown; it is also passed as the delay flag, so the new
			// window enters only after the old one has slid away.
			bool didShowWindow = windows.Count > 0;

			if (!didShowWindow)
			{
				// show
				do_ShowWindowManager();
			}
			else
			{
				var window = windows.Last();

				// hide last window
				windows.Last().Do_HideWindow(true, destroyCurrentWindow);

				// remove the instantly destroyed window from the list
				// so that the new window doesn't follow the last window
				// but is instead correctly placed on the bottom for showing
				if (destroyCurrentWindow)
				{
					windows.Remove(window);
				}
			}

			// create window
			var newWindow = Instantiate(prefab, transform);

			var rectT = newWindow.GetComponent<RectTransform>();
			// These four settings stretch the new window to fill the manager's rect.
			rectT.anchorMin = Vector2.zero;
			rectT.anchorMax = Vector2.one;
			rectT.offsetMin = Vector2.zero;
			rectT.offsetMax = Vector2.zero;

			// add to list
			windows.Add(newWindow);

			// invoke
			onWindowAdded?.Invoke();

			// show
			newWindow.Do_ShowWindow(didShowWindow, false);

			return newWindow;
		}

		private void	do_ShowWindowManager()
		{
			gameObject.SetActive(true);
			
			// disable input
			Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInputToken);

			// freeze time
			Singleton<TimeManager>.Instance.pauseTokenKeeper.Do_RefreshToken(ref freezeTimeToken);

			if (darkenRoutine != null)
			{
				StopCoroutine(darkenRoutine);
			}
			// The fade starts from the current alpha, so a fade-out in progress turns around
			// without a jump.
			darkenRoutine = StartCoroutine(Coroutines.FloatLerp((alpha) => darkenImage.alpha = alpha, darkenImage.alpha, 1f, WindowManager.animateTime, EaseType.CubicInOut, CalculateType.Lerp_Unscaled));
		}
		private void	do_HideWindowManager()
		{
			// return tokens
			ActionToken.Do_Return(ref disableInputToken);
			ActionToken.Do_Return(ref freezeTimeToken);

			if (darkenRoutine != null)
			{
				StopCoroutine(darkenRoutine);
			}
			// The object is deactivated only when the fade-out finishes, so the fade stays visible
			// until then.
			darkenRoutine = StartCoroutine(Coroutines.FloatLerp((f) => darkenImage.alpha = f, darkenImage.alpha, 0f, WindowManager.animateTime, EaseType.CubicOut, CalculateType.Lerp_Unscaled, () =>
			{
				gameObject.SetActive(false);
			}));
		}
	}
}
