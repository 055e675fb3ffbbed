using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Plays the splash screens one after another, then calls back. With no list set, the Splash
	/// components under this object play in their order.
	/// </summary>
	public class SplashPlayer : MonoBehaviour
	{
		[SerializeField] private List<Splash> splashes = new List<Splash>();

		private void Start()
		{
			if (splashes.Count == 0)
			{
				splashes.AddRange(GetComponentsInChildren<Splash>(true));
			}
		}

		public void Do_PlaySplashes(Action onComplete)
		{
			StartCoroutine(routine_PlaySplashes(onComplete));
		}

		/// <summary>
		/// A removed splash never plays, for example one whose image could not be downloaded.
		/// </summary>
		public void Do_RemoveSplash(Splash splash)
		{
			splashes.Remove(splash);
			if (splash != null)
			{
				splash.gameObject.SetActive(false);
			}
		}

		private IEnumerator routine_PlaySplashes(Action onComplete)
		{
			foreach (Splash splash in splashes.ToArray())
			{
				if (splash != null)
				{
					yield return splash.routine_Play();
				}
			}

			onComplete?.Invoke();
		}
	}
}
