/*
 * One clickable entry in the shed list, showing a building's name and blueprint. Pressing it
 * passes the stored data entry to the callback given in Do_SetListing. Do_SetSelected shows an
 * animated selection circle only on the listing whose typeID matches.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Window_Shed_BuildingListing : MonoBehaviour
	{
		[SerializeField] LocalizationText nameText;
		[SerializeField] RawImage blueprintImage;
		[SerializeField] MH_Button button;
		[SerializeField] RectTransform selectionCircleRectT;
		[SerializeField] Image selectionCircleImage;
		[SerializeField] GameObject lockedObject;

		private BuildingDataEntry dataEntry;
		private System.Action<BuildingDataEntry> onPressed;

		private Coroutine selectionCircleRoutine;

		private void Awake()
		{
			button.onButtonPressed.AddListener(on_ButtonPressed);	
		}

		public void Do_SetListing(BuildingDataEntry dataEntry, Texture2D blueprint, System.Action<BuildingDataEntry> onPressed)
		{
			this.dataEntry = dataEntry;
			this.onPressed = onPressed;

			blueprintImage.texture = blueprint;
			nameText.Do_SetText(dataEntry.name);
		}

		public void Do_SetSelected(string typeID)
		{
			bool showSelection = dataEntry.typeID == typeID;
			// Stops any running fill animation first, so two coroutines never write fillAmount at
			// the same time.
			if(selectionCircleRoutine != null)
			{
				StopCoroutine(selectionCircleRoutine);
			}

			selectionCircleRectT.gameObject.SetActive(showSelection);

			if(!showSelection)
			{
				return;
			}

			// Each selection gets a random tilt between -30 and 30 degrees and fills the circle
			// over a random 0.4 to 0.6 seconds with in-out easing.
			selectionCircleRectT.transform.localEulerAngles = new Vector3(0,0,Random.Range(-30f,30f));

			selectionCircleRoutine = StartCoroutine(Coroutines.Lerp(
			l =>
				{
					selectionCircleImage.fillAmount = l;
				},
				Random.Range(.4f,.6f)
				, EaseType.InOut, CalculateType.Unscaled));
		}

		private void on_ButtonPressed()
		{
			onPressed?.Invoke(dataEntry);
		}
	}
}
