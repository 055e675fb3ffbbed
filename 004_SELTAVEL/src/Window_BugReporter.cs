using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.Unity;
using MHUtils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SELTAVEL
{
	/// <summary>
	/// Sends the report text, with the current save attached while the toggle is on. Submitting
	/// blocks the window until the popup appears.
	/// </summary>
	public class Window_BugReporter : Window
	{
		[Header("Bug Reporter")]
		[SerializeField] 
		private TMPro.TMP_InputField	inputField;
		[SerializeField]
		private ToggleButton			includeSaveFileToggle;
		[SerializeField]
		private MH_Button				submitButton;
		[SerializeField]
		private GameObject				blocker;

		protected override void Awake()
		{
			base.Awake();

			// The blocker also keeps repeated submits out while uploads are awaited.
			blocker.SetActive(false);

			submitButton.onButtonPressed.AddListener(on_SubmitButton);

			// Defaults to on.
			includeSaveFileToggle.Do_SetSelected(true);
		}

		private async void	on_SubmitButton()
		{
			blocker.SetActive(true);

			// serialize savefile
			var saveFile = GameSession.isInGame ? Singleton<GameManagerBase>.Instance.Get_Save() : SessionManager.Get_PlayerSaveFile();
			byte[] saveFileBytes = SaveFile.Do_SerializeToBytes(saveFile);

			// make node
			var bugReport = DataCraft.CreateUserNode<BugReportNode>();
			bugReport.User = NodeReference<Telrevia.DataCraft.NodeModels.UserNode>.Create(SessionManager.user);
			bugReport.Report = inputField.text;
			bugReport.AppVersion = Application.version;
			bugReport.Platform = Application.platform.ToString();
			bugReport.Date = System.DateTime.Now;
			bugReport.Save = DataCraftFile.CreateEmpty(bugReport, "Save");
			
			// save node
			await DataCraft.ImmediateSaveNewNodeAsync(bugReport);

			// upload file
			if (includeSaveFileToggle.Get_IsSelected())
				await bugReport.Save.UploadFileAsync(saveFileBytes, "stable_success_savefile.json", bugReport);

			// show pop up
			Window_Popup.Show(new LocString("Localization_Windows", "[WIN_BUGREPORT_THANK]"), true);
		}
	}
}
