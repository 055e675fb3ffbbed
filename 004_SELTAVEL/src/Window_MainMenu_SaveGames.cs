using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The player's save in the main menu: its day, level and save date with a continue button, and a
	/// new game button. Both start the game scene.
	/// </summary>
	public class Window_MainMenu_SaveGames : Window
	{
		[Header("Save Games")]
		[SerializeField] private GameObject saveListing;
		[SerializeField] private TextMeshProUGUI dayText;
		[SerializeField] private TextMeshProUGUI levelText;
		[SerializeField] private TextMeshProUGUI dateText;
		[SerializeField] private MH_Button continueButton;
		[SerializeField] private MH_Button newGameButton;

		private SaveFile saveFile;

		protected override void Awake()
		{
			base.Awake();

			continueButton.onButtonPressed.AddListener(on_ContinueButton);
			newGameButton.onButtonPressed.AddListener(on_NewGameButton);
		}

		/// <summary>
		/// An empty or missing save shows only the new game button.
		/// </summary>
		public void Do_SetWindow()
		{
			saveFile = SessionManager.Get_PlayerSaveFile();
			bool hasSave = saveFile != null && !saveFile.Get_IsEmpty();
			saveListing.SetActive(hasSave);
			if (!hasSave)
			{
				return;
			}

			SaveFileInfo info = new SaveFileInfo();
			ReadWriteUtility.Do_ReadData(SaveFileInfo.dataKey, info, saveFile);
			dayText.text = info.Day.ToString();
			levelText.text = info.Level.ToString();
			dateText.text = System.DateTime.TryParse(info.SaveDate, null, System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime date)
				? date.ToLocalTime().ToString("g") : string.Empty;
		}

		private void on_ContinueButton()
		{
			GameSession.Do_StartSession(saveFile, GameMode.Default);
		}

		/// <summary>
		/// An empty save loads the new-game template in the game scene.
		/// </summary>
		private void on_NewGameButton()
		{
			GameSession.Do_StartSession(new SaveFile(), GameMode.Default);
		}
	}
}
