using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using MHUtils;

namespace SELTAVEL {
	public class QuestManager : Singleton<QuestManager>, IStartOfDay, IEndOfDay {
		#region Data

		private const string dataKey = "questmanager";

		#endregion
		#region Components

		[Header("UI")]
		[SerializeField] private GameObject uiBase;
		[SerializeField] private GameObject isShowingObject;
		[SerializeField] private GameObject isHidingObject;
		[SerializeField] private MH_Button hideButton;
		[SerializeField] private MH_Button showButton;
		[SerializeField] private QuestListing listingPrefab;
		[SerializeField] private SimpleLayout listingLayout;

		#endregion
		#region Variables

		private SavableList_String unlocks;
		private SavableList_String completedLessons;
		private SavableList_String triggerableQuests;
		private SavableList_String activeQuests;
		private SavableList_String finishedQuests;

		private List<QuestListing> listings;
		private Coroutine goalCheckRoutine;

		private CharacterInstance_Questgiver questGiver;

		public QuestManager() {
			unlocks = new SavableList_String("unlocks");
			completedLessons = new SavableList_String("lessons_completed");
			// A fresh save starts with "quest_start" as its only triggerable quest, so the first
			// quest giver visit has something to offer.
			triggerableQuests = new SavableList_String("quests_triggerable", new List<string>() {
				"quest_start",
			});
			activeQuests = new SavableList_String("quests_active");
			finishedQuests = new SavableList_String("quests_finished");

			listings = new List<QuestListing>();
		}

		#endregion
		#region SaveData

		public void Do_ReadData(SaveFile saveFile) {
			ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
			// The panel is rebuilt after loading, because the listings are not saved and must
			// match the loaded active quest list.
			do_BuildQuestUI();
		}
		public void Do_WriteData(SaveFile saveFile) {
			ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
		}

		#endregion

		protected override void Awake() {
			base.Awake();
			hideButton.onButtonPressed.AddListener(on_HideButton);
			showButton.onButtonPressed.AddListener(on_ShowButton);
		}

		#region Unlocks

		public bool Get_HasUnlock(UnlockType unlockType) {
			// UnlockType.None counts as always unlocked, so content with no requirement passes
			// without a stored key.
			if(unlockType == UnlockType.None) {
				return true;
			}
			var key = unlockType.ToString();
			return unlocks.Get_ContainsValue(key);
		}
		public bool Get_HasBuildingStageUnlocked(int stage) {
			switch(stage) {
				// Stage 0 needs no unlock. Stages above 2 or below 0 are logged and reported as
				// locked.
				case 0: return true;
				case 1: return Get_HasUnlock(UnlockType.Buildings_Stage1);
				case 2: return Get_HasUnlock(UnlockType.Buildings_Stage2);
				default:
					Debug.LogError(stage);
					return false;
			}
		}
		public bool Get_HasBuildingUnlock(UnlockType buildingType, int buildingStage, int shedStage) {
			if(!Get_HasUnlock(buildingType)) {
				return false;
			}
			// Ensure valid stage
			if(!Get_HasBuildingStageUnlocked(buildingStage)) {
				return false;
			}
			// Ensure previous tier is already unlocked except for shed.
			if(buildingType == UnlockType.Buildings_Shed) {
				// A shed may be one stage ahead of the current shed stage, while other buildings
				// may not exceed it. With shedStage 0, a stage 1 shed passes but a stage 1 stable
				// does not.
				if(buildingStage > (shedStage + 1)) {
					return false;
				}
			}
			else {
				if(buildingStage > shedStage) {
					return false;
				}
			}

			return true;
		}

		#endregion
		#region Quests

		public bool Get_IsQuestTriggerable(string id) {
			return triggerableQuests.Get_ContainsValue(id);
		}
		public bool Get_IsQuestActive(string id) {
			return activeQuests.Get_ContainsValue(id);
		}
		public bool Get_IsQuestFinished(string id) {
			return finishedQuests.Get_ContainsValue(id);
		}

		public async Awaitable Do_CompletedLessonsCheck(IEnumerable<string> allCompletedLessons) {
			var check = new HashSet<string>();
			// Check for new completed lessons
			foreach(var lesson in allCompletedLessons) {
				// Lessons already stored in completedLessons are skipped, so repeating this check
				// with the same list produces no windows.
				if(!completedLessons.Get_ContainsValue(lesson)) {
					check.Add(lesson);
				}
			}
			// If no new lessons, return.
			if(check.Count == 0) {
				return;
			}
			// Get unlocks
			LessonUnlock.Get_LessonUnlocks(check, out var unlocksEnum);
			// If any unlocks have no quest, just do unlock.
			var unlocksToTrigger = new HashSet<LessonUnlock>();
			// If player has no active or triggerable quests
			var doQuestQueue = triggerableQuests.length == 0
				&& activeQuests.length == 0;
			LessonUnlock queueStarter = null;
			foreach(var unlock in unlocksEnum) {
				if(!unlock.HasQuest) {
					unlocksToTrigger.Add(unlock);
					continue;
				}
				// If player must start quest queue
				if(doQuestQueue) {
					// determine queue start
					if(queueStarter == null || unlock.questPriority < queueStarter.questPriority) {
						queueStarter = unlock;
					}
				}
			}
			// Add queue start quest if there is one
			if(queueStarter != null) {
				unlocksToTrigger.Add(queueStarter);
			}
			// If there are no new unlocks to display, return.
			if(unlocksToTrigger.Count == 0) {
				return;
			}
			// Pause token instance - only need one!
			ActionToken token = null;
			// The single token is held for the whole sequence of windows and handed back only
			// after the last unlock, so time stays paused across every window and both waits.
			TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref token);
			// Make player wait a few seconds before first unlock.
			await Awaitable.WaitForSecondsAsync(1f);
			// Loop through unlocks list and display
			foreach(var unlock in unlocksToTrigger) {
				// Display new unlock window
				await WindowManager.Instance
					.Do_AddWindow<Window_LessonUnlock>()
					.Do_ShowUnlock(unlock);
				// Mark as completed
				completedLessons.Do_AddValue(unlock.dataCraftID);
				// If lesson has a quest, trigger quest
				if(unlock.HasQuest) {
					Do_AddTriggerableQuest(unlock.questIdentifier);
					continue;
				}
				// Unlock things
				foreach(var unlockType in unlock.immediateUnlocks) {
					Do_AddUnlock(unlockType);
				}

				await Awaitable.WaitForSecondsAsync(1f);
			}
			// Return pause token
			token.Do_Return();
		}
		public void Do_AddTriggerableQuest(string questID) {
			triggerableQuests.Do_AddValue(questID);
			do_CheckQuestGiver(questID);
		}
		public void Do_AcceptQuest(Quest quest) {
			// Remove from triggerable list
			triggerableQuests.Do_RemoveValue(quest.identifier);
			// Hitch onto on quest started action, if any
			quest.onQuestStarted?.Invoke();
			// Check if quest has objectives
			if(!quest.hasObjectives) {
				// Instantly finish quest
				Do_FinishQuest(quest);
				return;
			}
			// Add to active list & build ui
			activeQuests.Do_AddValue(quest.identifier);
			do_BuildQuestUI();
		}
		public void Do_FinishQuest(Quest quest) {
			// Remove from active list
			activeQuests.Do_RemoveValue(quest.identifier);
			// Add to finished list
			finishedQuests.Do_AddValue(quest.identifier);
			// Update active quest ui
			do_BuildQuestUI();
			// Hitch onto quest finished action, if any
			quest.onQuestFinished?.Invoke();
			// Give experience reward
			var exp = quest.Get_ExperienceReward();
			LevelManager.Instance.Do_AddExperience(exp);
			// Analytics upload
			Analytics.Do_LogQuestFinished(quest);
			// Does quest chain onto another quest?
			if(!string.IsNullOrEmpty(quest.nextQuest)) {
				// Chained quests go through the same path as lesson quests, so the quest giver is
				// asked to offer them.
				Do_AddTriggerableQuest(quest.nextQuest);
			}
		}
		public void Do_MakeQuestGiverLeave() {
			if(questGiver == null) {
				return;
			}
			questGiver.Do_Despawn();
			questGiver = null;
		}

		#endregion

		public void Do_AddUnlock(UnlockType unlockType) {
			var key = unlockType.ToString();
			// A repeated unlock returns early, so the money reward and the unicorn are granted
			// only the first time a key is added.
			if(unlocks.Get_ContainsValue(key)) {
				return;
			}
			Debug.Log("New unlock! " + unlockType.ToString());

			// Add to unlocked list
			unlocks.Do_AddValue(key);
			// Special case coin reward
			if(unlockType == UnlockType.Boost_Money1 || unlockType == UnlockType.Boost_Money2) {
				FinanceManager.Instance.Do_AddMoney(20000, FinancialHistoryType.Inc_Reward);
			}
			if(unlockType == UnlockType.Horses_Unicorn) {
				HorseManager.Instance.Do_AddAvailableUnicorn();
			}
		}

		#region Day Control

		public void On_StartOfDay(int day) {
			// Check for goal completions
			if(activeQuests.length > 0) {
				do_StartGoalCheck();
			}

			// Check for available questgiver
			do_CheckQuestGiver(triggerableQuests.value.ToArray());
		}
		public void On_EndOfDay(int day) {
			// Quest giver leaves
			questGiver = null;
			// Stop polling if still doing so
			do_StopGoalCheck();
		}

		#endregion

		private void do_BuildQuestUI() {
			// Fix listings count
			Recycler.MatchCount(activeQuests.length, ref listings, listingPrefab, listingLayout.RectTransform);
			listingLayout.BuildLayout();
			// Set up listings for each active quest
			for(int i = 0; i < activeQuests.length; i++) {
				var identifier = activeQuests.Get_Value(i);
				Debug.Log(i + ": " + identifier);
				// Try to get quest instance from identifier = should not happen...
				if(!Quests.Get_Quest(identifier, out var quest)) {
					listings[i].gameObject.SetActive(false);
					continue;
				}
				// Check & assign title and goal UI text
				listings[i].Do_SetListing(quest);
				// Hide listing if quest is hidden
				listings[i].gameObject.SetActive(!quest.isHidden);
			}
			// Base is visible when there is at least one listing
			uiBase.SetActive(listings.Count != 0);
			// Show UI when quests have been updated
			do_SetIsShowing(true);

			// If there are no active listings, stop goal polling and return
			if(listings.Count == 0) {
				do_StopGoalCheck();
				return;
			}
			// Start goal check polling
			do_StartGoalCheck();
			// Do deferred delayed layout update
			StartCoroutine(Coroutines.EndOfFrame(() => {
				foreach(var listing in listings) {
					listing.Do_CalculateSize();
				}
				listingLayout.BuildLayout();
			}));
		}
		private void do_CheckQuestGiver(params string[] questIDs) {
			// Check for empty triggerable list
			if(triggerableQuests.length == 0) {
				return;
			}
			// Get the questgiver character instance if character is not already spawned.
			if(questGiver == null) {
				// The callback starts the character's behaviour when it is fetched. Later calls in
				// the same day reuse the stored instance.
				questGiver = CharacterManager.Instance.Get_Character<CharacterInstance_Questgiver>(CharacterIdentity.Boss, (character) => character.Do_StartBehaviour());
			}
			// If questgiver is already present, add all available quests to queue.
			foreach(var questID in questIDs) {
				if(Quests.Get_Quest(questID, out var quest)) {
					questGiver.Do_AddQuestToQueue(quest);
				}
			}
			// When questgiver does appear, they will check for available quests.
		}

		private void on_HideButton() {
			do_SetIsShowing(false);
		}
		private void on_ShowButton() {
			do_SetIsShowing(true);
		}
		private void do_SetIsShowing(bool isShowing) {
			isShowingObject.SetActive(isShowing);
			isHidingObject.SetActive(!isShowing);
		}

		#region Goal Check

		private void do_StopGoalCheck() {
			if(goalCheckRoutine != null) {
				StopCoroutine(goalCheckRoutine);
			}
		}
		private void do_StartGoalCheck() {
			do_StopGoalCheck();
			// Any running poll is stopped first, so only one goal check coroutine runs at a time.
			goalCheckRoutine = StartCoroutine(routine_GoalCheck());
		}

		private IEnumerator routine_GoalCheck() {
			var smallWait = new WaitForSeconds(0.5f);
			var bigWait = new WaitForSeconds(3f);
			while(true) {
				for(int i = 0; i < listings.Count; i++) {
					// While time is paused, checking waits, so quests cannot finish during a
					// pause.
					while(TimeManager.Instance.IsTimePaused) {
						yield return smallWait;
					}

					if(!listings[i].Do_CheckIsQuestDone()) {
						yield return smallWait;
					}
					else {
						yield return smallWait;
						// Finishing a quest rebuilds the listings and restarts this routine, so
						// the loop index does not continue over a changed list.
						Do_FinishQuest(listings[i].quest);
					}
				}
				yield return bigWait;
			}
		}

		#endregion
	}
}
