/*
 * Shows or hides every tracked interactable through one static switch, and instances enabled later
 * pick up the current state in OnEnable. Disabled instances stay tracked, so the switch can turn
 * them back on.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
	public class GameInteractable : TrackInstances<GameInteractable> {
		private static bool isEnabled = true;

		public static void Do_SetEnabled (bool enabled) {
			isEnabled = enabled;
			foreach (GameInteractable i in _instanceList) {
				i.on_InteractableStateChange(enabled);
			}
		}

		protected override bool trackDisabledInstances => true;

		protected override void OnEnable () {
			base.OnEnable();
			on_InteractableStateChange(isEnabled);
		}

		private void on_InteractableStateChange (bool enabled) {
			gameObject.SetActive(enabled);
		}
	}
}
