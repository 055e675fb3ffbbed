/*
 * Singleton panel that shows save data as pretty-printed JSON in a scrollable text box, hidden
 * until something is logged.
 */
using UnityEngine;
using MHUtils;
using TMPro;

namespace SELTAVEL
{
	public class SaveFileLog : Singleton<SaveFileLog>
	{
		[SerializeField] MH_Button closeButton;
		[SerializeField] TextMeshProUGUI text;
		[SerializeField] RectTransform textRect;
		[SerializeField] UnityEngine.UI.ScrollRect scrollRect;

		/// <summary>
		/// base.Awake registers this as the singleton before the panel hides itself and wires up
		/// its close button.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			this.gameObject.SetActive(false);

			closeButton.onButtonPressed.AddListener(on_CloseButton);
		}


		/// <summary>
		/// The three overloads chain: save-data writer, then SaveFileData, then JSON text, then
		/// display.
		/// </summary>
		public void Do_Log(IReadWriteSaveData instance)
		{
			instance.Do_WriteData(out SaveFileData saveFileData);

			Do_Log(saveFileData);
		}

		public void Do_Log(SaveFileData saveFileData)
		{
			string json = JsonUtility.ToJson(saveFileData, prettyPrint: true);

			Do_Log(json);
		}

		public void Do_Log(string json)
		{
			text.text = json;
			// Forces the text mesh to rebuild so preferredHeight measures the new JSON before the
			// content rect is resized to it.
			text.ForceMeshUpdate(force: false, ignoreDisabledGameObjects: false);
			textRect.sizeDelta = new Vector2(textRect.sizeDelta.x, text.preferredHeight);
			// A normalized position of 1 scrolls to the top of the content.
			scrollRect.verticalNormalizedPosition = 1f;
			this.gameObject.SetActive(true);
		}

		void on_CloseButton()
		{
			this.gameObject.SetActive(false);
		}
	}
}
