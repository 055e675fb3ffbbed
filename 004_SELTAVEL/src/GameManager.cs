using MHUtils;
using System.Collections.Generic;
using SELTAVEL.PortfolioApp;

#if UNITY_EDITOR
using NaughtyAttributes;
#endif

namespace SELTAVEL {
	public class GameManager : GameManagerBase {
		public const string saveFileName = "StableSuccess_SaveFile";
		public const string saveDateKey = "savedate";

#if UNITY_EDITOR
		[UnityEngine.SerializeField] private EditorSaveFile copySaveFile;
#endif

		private GameMode gameMode;

		protected void Start () {
			SaveFile file;
			GameSession.Get_SaveFile(out file, out gameMode);

			do_LoadSaveFile(file, LoadType.Simulated);

			do_StartSimulation();
		}

		public override void Do_SaveGameState() {
			if(gameMode != GameMode.Default) { return; }
			SessionManager.Do_Save(do_CreateSaveFile());
		}

		protected override async UnityEngine.Awaitable do_CheckNewCompletedLessons() {
			const float LessonRequestTime = 50f;

			// what are the lessons completed in the app?
			List<LesNode> completedLessons = await LessonUtility.GetCompletedLessonsAsync(LessonRequestTime);

			// opted for a hashset to prevent duplicates
			HashSet<string> completedId = new HashSet<string>();
			foreach (var lesson in completedLessons) completedId.Add(lesson.AppIdentifier);

			await QuestManager.Instance.Do_CompletedLessonsCheck(completedId);
		}

#if UNITY_EDITOR
		[Button("Copy online- to editor save")]
		protected void do_CopySaveFile () {
			SaveFile saveFile = SessionManager.Get_PlayerSaveFile();
			copySaveFile.Do_Save(saveFile);
		}

		[Button("Copy edittor- to online save")]
		protected void do_CopySaveFile2 () {
			SessionManager.Do_Save(copySaveFile.Get());
		}
#endif
	}
}
