/*
 * Shows the in-game hour and minute, redrawn on each minute step, and the date, redrawn each time
 * the clock is enabled.
 */
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	public class Computer_Clock : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI timeHourText;
		[SerializeField] private TextMeshProUGUI timeMinuteText;
		[SerializeField] private LocalizationText dateText;

		private void Start()
		{
			TimeManager.onNewMinuteStep.AddListener(Do_UpdateTime);
		}

		private void OnEnable()
		{
			Do_UpdateDate();
		}

		public void Do_UpdateTime()
		{
			// The 00 format pads single digits, so 9 shows as 09.
			timeHourText.text = TimeManager.Instance.CurrentTime.Hour.ToString("00");
			timeMinuteText.text = TimeManager.Instance.CurrentTime.Minute.ToString("00");
		}

		public void Do_UpdateDate()
		{
			dateText.Do_SetText(TimeManager.Instance.CurrentDate.Get_Text());
			// A date refresh also redraws the time, so enabling the clock shows both at once.
			Do_UpdateTime();
		}
	}
}
