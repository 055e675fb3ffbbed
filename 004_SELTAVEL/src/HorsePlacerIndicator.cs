/*
 * Placement marker that scales in when enabled, then pulses its size and scrolls its texture in
 * time with the rhythm counters, coloured by whether the current spot is valid.
 */
using MHUtils;
using System.Collections;
using UnityEngine;

namespace SELTAVEL {
	public class HorsePlacerIndicator : MonoBehaviour {
		[SerializeField] Transform spawnAnchor = null;
		[SerializeField] Transform indicatorTransform = null;
		[SerializeField] Renderer indicatorRenderer = null;
		[SerializeField] Color canPlaceColor;
		[SerializeField] Color cannotPlaceColor;

		void OnEnable() {
			StartCoroutine(Coroutines.ScaleSpawn(spawnAnchor));

			StartCoroutine(routine_Animation());
		}

		public void Do_SetCanPlace(bool canPlace) {
			indicatorRenderer.material.color = canPlace ? canPlaceColor : cannotPlaceColor;
		}

		IEnumerator routine_Animation() {
			Vector3 minScale = new Vector3(0.9f, 0.9f, 0.9f);
			Vector3 maxScale = new Vector3(1f, 1f, 1f);
			while (true) {
				// Vector3.Lerp clamps its factor to 0–1, so the scale stays between 0.9 and 1
				// whatever BounceCount holds.
				indicatorTransform.localScale = Vector3.Lerp(minScale, maxScale, RhythmManager.BounceCount);
				indicatorRenderer.material.mainTextureOffset = new Vector2(0f, RhythmManager.FourCount * 0.5f);

				yield return null;
			}
		}
	}
}
