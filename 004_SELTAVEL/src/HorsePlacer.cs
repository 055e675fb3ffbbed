/*
 * Drives the one on-screen flow for carrying a horse into a stable box or paddock. Each public
 * entry point first cancels any placement in progress, then sets the required area type and
 * labels. Next, do_Start saves the horse's parent and local transform, holds a time-pause token,
 * disables colliders and pans the camera. Only when the pan finishes does do_StartPlacing enable
 * the buttons and start routine_PickPlace, which checks the area under the camera every frame.
 * Confirming runs on_Place and fires onPlace; cancelling restores the saved transform and fires
 * onCancel.
 */
using MHUtils;
using System.Collections;
using TMPro;
using UnityEngine;

namespace SELTAVEL {
	public class HorsePlacer : SpecialUI<HorsePlacer> {
		[SerializeField] MH_Button cancelButton = null;
		[SerializeField] MH_Button placeButton = null;
		[SerializeField] TextMeshProUGUI placeButtonText = null;
		[SerializeField] HoldButton rotateClockwiseButton = null;
		[SerializeField] HoldButton rotateCounterClockwiseButton = null;
		[SerializeField] Transform canPlacePoint = null;
		[SerializeField] HorsePlacerIndicator canPlaceIndicator = null;
		[SerializeField] Transform horseAirAnchor = null;
		[SerializeField] GameObject stableText = null;
		[SerializeField] GameObject paddockText = null;

		/// <summary>
		/// The area class the horse must land in; null would accept any area.
		/// </summary>
		System.Type placeType;
		System.Action onCancel,
			onPlace;
		Instance_Horse horseToPlace;
		Transform startParent;
		Vector3 startPosition, startScale, startEuler;

		ActionToken stopTimeToken;
		Coroutine placeRoutine,
			moveHorseRoutine;
		bool canPlace;

		ActionTokenGroup disableGridCollidersToken = new ActionTokenGroup();
		ActionTokenGroup disableCharacterCollidersToken = new ActionTokenGroup();
		ActionTokenGroup disableHorseCollidersToken = new ActionTokenGroup();

		protected override void Awake() {
			base.Awake();
			cancelButton.onButtonPressed.AddListener(on_Cancel);
			placeButton.onButtonPressed.AddListener(on_Place);
			rotateClockwiseButton.onHoldButton.AddListener(on_RotateClockwise);
			rotateCounterClockwiseButton.onHoldButton.AddListener(on_RotateCounterClockwise);
			do_SetIsObjectEnabled(false);
			canPlacePoint.gameObject.SetActive(false);
		}

		public void Do_BuyHorse(Instance_Horse horse, int price, System.Action onCancel, System.Action onBuy, bool forceToPlace) {
			// Cancelling first restores any horse still being placed and fires its cancel
			// callback, before the new horse's callbacks overwrite the fields.
			on_Cancel();
			placeType = typeof(HorseArea_Stable);
			stableText.SetActive(true);
			paddockText.SetActive(false);
			// A price of zero shows the plain place label. Otherwise the label is the buy text
			// followed by the formatted price.
			placeButtonText.text = (price == 0) ? "Plaats" : "Koop " + MoneyUI.Do_FormatMoney(price, true);
			cancelButton.gameObject.SetActive(!forceToPlace);
			do_Start(horse, onCancel, onBuy);
		}
		public void Do_MoveHorseToBox(Instance_Horse horse, System.Action onCancel = null, System.Action onPlace = null) {
			on_Cancel();
			placeType = typeof(HorseArea_Stable);
			stableText.SetActive(true);
			paddockText.SetActive(false);
			placeButtonText.text = "Plaats";
			cancelButton.gameObject.SetActive(true);
			do_Start(horse, onCancel, onPlace);
		}
		public void Do_MoveHorseToPaddock(Instance_Horse horse, System.Action onCancel, System.Action onPlace) {
			on_Cancel();
			placeType = typeof(HorseArea_Outside);
			stableText.SetActive(false);
			paddockText.SetActive(true);
			placeButtonText.text = "Plaats";
			cancelButton.gameObject.SetActive(true);
			do_Start(horse, onCancel, onPlace);
		}

		public override void Do_CloseUI() {
			// Closing the UI counts as a cancel, so the horse goes back and onCancel runs.
			on_Cancel();
		}

		void do_Start(Instance_Horse horse, System.Action onCancel, System.Action onPlace) {
			this.onCancel = onCancel;
			this.onPlace = onPlace;
			horseToPlace = horse;
			Debug.Log(horseToPlace);
			// These transform values are restored exactly by on_Cancel.
			horseToPlace.Do_RemoveOutside();

			startParent = horse.transform.parent;
			startPosition = horse.transform.localPosition;
			startScale = horse.transform.localScale;
			startEuler = horse.transform.localEulerAngles;

			// Turned off for the whole placement and turned back on in on_Cancel or at the end of
			// routine_PlaceAnimation.
			horse.Animator.Do_SetListenToPause(false);

			do_SetPlacingMode(true);

			// All controls stay locked while the camera pans. do_StartPlacing unlocks them.
			placeButton.Do_SetInputEnabled(false, true);
			cancelButton.Do_SetInputEnabled(false, true);
			rotateClockwiseButton.gameObject.SetActive(false);
			rotateCounterClockwiseButton.gameObject.SetActive(false);

			CameraControls.Instance.Do_LookAtTransform(horse.transform, null, 1f, EaseType.OutSine, CalculateType.SpeedPerSecond, do_StartPlacing);
		}

		bool get_CanPlace() {
			// Placement needs three things: an area under the point, that area accepting the horse
			// at the indicator position, and the area's class matching placeType.
			bool canPlace = HorseArea.Get_OverlappingArea(canPlacePoint.transform.position, out HorseArea area) &&
				area.Get_CanPlace(horseToPlace, canPlaceIndicator.transform.position) &&
				(placeType == null || area.GetType() == placeType);

			// The button is only changed when its state differs, so it is not reset every frame.
			if (placeButton.Get_IsInputEnabled() != canPlace) {
				placeButton.Do_SetInputEnabled(canPlace, true);
			}

			return canPlace;
		}
		void do_SetIsObjectEnabled(bool isEnabled) {
			this.gameObject.SetActive(isEnabled);
		}
		void do_SetCanPlace(bool canPlace) {
			this.canPlace = canPlace;
			canPlaceIndicator.Do_SetCanPlace(canPlace);
		}
		void do_SetPlacingMode(bool isPlacing) {
			// Both routines are stopped on either transition, so entering or leaving placing mode
			// never leaves a coroutine moving the horse.
			if (placeRoutine != null) {
				StopCoroutine(placeRoutine);
			}
			if (moveHorseRoutine != null) {
				StopCoroutine(moveHorseRoutine);
			}

			do_SetIsObjectEnabled(isPlacing);
			// Hidden in both modes. do_StartPlacing shows it again only after the camera pan.
			canPlacePoint.gameObject.SetActive(false);

			if (isPlacing) {
				// The colliders stay disabled until the tokens are returned in the other branch.
				GridObject.Do_DisableColliders(ref disableGridCollidersToken);
				CharacterModel.Do_DisableColliders(ref disableCharacterCollidersToken);
				Instance_Horse.Do_DisableColliders(ref disableHorseCollidersToken);

				TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref stopTimeToken);
			} else {
				// Returns the tokens taken when placing began.
				disableGridCollidersToken?.Do_Return();
				disableCharacterCollidersToken?.Do_Return();
				disableHorseCollidersToken?.Do_Return();

				ActionToken.Do_Return(ref stopTimeToken);
			}
		}

		void do_StartPlacing() {
			// If we're coming from fullup wallstate, instantly switch to hybrid
			if (WallState.state == WallState.Value.FullUp) {
				WallState.Do_SetWallState(WallState.Value.Hybrid, true);
			}

			placeButton.Do_SetInputEnabled(true, true);
			cancelButton.Do_SetInputEnabled(true, true);
			rotateClockwiseButton.gameObject.SetActive(true);
			rotateCounterClockwiseButton.gameObject.SetActive(true);
			canPlacePoint.gameObject.SetActive(true);
			placeRoutine = StartCoroutine(routine_PickPlace());

			// Reparenting keeps the world pose, and the lerp then carries the horse to the
			// anchor's origin over 0.5.
			horseToPlace.transform.SetParent(horseAirAnchor, true);
			horseToPlace.Animator.Do_StartFlying();
			moveHorseRoutine = StartCoroutine(Coroutines.LocalPositionLerp(horseToPlace.transform, horseToPlace.transform.localPosition, Vector3.zero,
				0.5f, EaseType.OutSine, CalculateType.SpeedPerSecond));
		}
		void on_RotateClockwise() {
			// Holding the button turns the horse 180 degrees per second, so a half-second hold
			// gives 90 degrees.
			horseToPlace.transform.localEulerAngles += new Vector3(0f, 180f * Time.deltaTime, 0f);
		}
		void on_RotateCounterClockwise() {
			horseToPlace.transform.localEulerAngles -= new Vector3(0f, 180f * Time.deltaTime, 0f);
		}
		void on_Cancel() {
			do_SetPlacingMode(false);
			// The placing mode is ended even when no horse is held, so a stray cancel still
			// releases the pause and the collider tokens.
			if (horseToPlace == null) {
				return;
			}

			horseToPlace.Animator.Do_SetListenToPause(true);
			horseToPlace.Animator.Do_SetIdle();

			horseToPlace.transform.SetParent(startParent, false);
			horseToPlace.transform.localPosition = startPosition;
			horseToPlace.transform.localScale = startScale;
			horseToPlace.transform.localEulerAngles = startEuler;
			horseToPlace = null;

			// The callbacks are cleared before invoking, so a callback that starts a new placement
			// keeps its own callbacks, and neither callback can fire twice.
			var cancel = onCancel;
			onCancel = null;
			onPlace = null;
			cancel?.Invoke();
		}
		void on_Place() {
			// With no area under the point, the click is ignored and placement continues.
			if (!HorseArea.Get_OverlappingArea(canPlacePoint.position, out HorseArea overlappingArea)) {
				return;
			}

			placeButton.Do_SetInputEnabled(false, true);
			cancelButton.Do_SetInputEnabled(false, true);
			rotateClockwiseButton.gameObject.SetActive(false);
			rotateCounterClockwiseButton.gameObject.SetActive(false);

			if (overlappingArea is HorseArea_Stable stable) {
				horseToPlace.Do_SetStableArea(stable, false);
			} else if (overlappingArea is HorseArea_Outside paddock) {
				horseToPlace.Do_PlaceOutside(paddock);
			}
			// The world pose is captured before Do_PlaceHorse moves the horse, so the animation
			// can lerp from where it hung to where it landed.
			Vector3 startPosition = horseToPlace.transform.position;
			float startAngle = horseToPlace.transform.eulerAngles.y;
			overlappingArea.Do_PlaceHorse(horseToPlace, canPlaceIndicator.transform.position);
			horseToPlace.Animator.Do_StartFlying();

			if (moveHorseRoutine != null) {
				StopCoroutine(moveHorseRoutine);
			}
			// This disables this object, which is why the landing animation runs through
			// Coroutines.PlayCoroutine instead of this component's StartCoroutine.
			do_SetPlacingMode(false);

			Coroutines.PlayCoroutine(routine_PlaceAnimation(horseToPlace, startPosition, horseToPlace.transform.position, startAngle, horseToPlace.transform.eulerAngles.y));

			horseToPlace = null;

			// When everything is done, call the placed action
			var place = onPlace;
			onCancel = null;
			onPlace = null;
			place?.Invoke();
		}

		IEnumerator routine_PickPlace() {
			do_SetCanPlace(false);
			while (true) {
				// The test point follows the camera, so the player aims by moving the view.
				canPlacePoint.position = CameraControls.Instance.transform.position;

				bool canPlace = get_CanPlace();
				if (canPlace != this.canPlace) {
					do_SetCanPlace(canPlace);
				}
				yield return null;
			}
		}
		IEnumerator routine_PlaceAnimation(Instance_Horse horse, Vector3 startPosition, Vector3 endPosition, float startAngle, float endAngle) {
			// Position and yaw are lerped over 0.5. LerpAngle takes the shorter way round, so 350
			// to 10 degrees turns by 20, not 340.
			return Coroutines.Lerp((l) => {
				horse.transform.position = Vector3.Lerp(startPosition, endPosition, l);
				horse.transform.eulerAngles = new Vector3(0f, Mathf.LerpAngle(startAngle, endAngle, l), 0f);
			}, 0.5f, EaseType.OutSine, CalculateType.SpeedPerSecond, () => {
				horse.Animator.Do_SetListenToPause(true);
				horse.Animator.Do_SetIdle();
			});
		}
	}
}
