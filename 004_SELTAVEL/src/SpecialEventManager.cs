/*
 * Runs one-off story events at the start of set days: day 5 plays the dog event and day 8 plays
 * the lawnmower event, while the end of day does nothing. Each event asks CharacterManager for its
 * characters through callbacks, plays a two-option dialogue and records the choice in a flag. The
 * dialogue's end callback then reads that flag to either open the build window or send the
 * characters away. Cancelling the build plays one more line before everyone leaves.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	public class SpecialEventManager : Singleton<SpecialEventManager>, IStartOfDay, IEndOfDay
	{
		/// <summary>
		/// Days are matched exactly, so any other day starts no event.
		/// </summary>
		public void On_StartOfDay(int day)
		{
			switch(day)
			{
				case 5:

					do_PlayDogEvent();
					break;

				case 8:

					do_PlayLawnmowerEvent();
					break;
			}
		}

		public void On_EndOfDay(int day)
		{

		}

		void do_PlayDogEvent()
		{
			// Both start as null and are filled in by the spawn callbacks; the lambdas capture
			// these locals, so later callbacks see the delivered instances.
			CharacterInstance_Dog dog = null;
			CharacterInstance_Human doctor = null;
			Dialogue dialogue = Get_Dialogue(out DialogueOption yesOption);
			// Set by the option callback when the player answers, before the dialogue end callback
			// reads it.
			bool willTakeDog = false;
			
			// The dog arrives at 7:00 and the doctor at 7:40; the dialogue end callback uses dog,
			// so the dog must be delivered first.
			Singleton<CharacterManager>.Instance.Get_Character<CharacterInstance_Dog>(CharacterIdentity.Dog, new GameTime(7, 0), dogInstance =>
			{
				dog = dogInstance;
				dog.Do_Spawn(true);
			});

			Singleton<CharacterManager>.Instance.Get_Character<CharacterInstance_Human>(CharacterIdentity.Doctor, new GameTime(7, 4), doctorInstance =>
			{
				doctor = doctorInstance;
				// autoLeaveAfterDialogue is false, so every branch of the end callback must
				// despawn the doctor and the dog itself.
				doctor.Do_DialogueRoutine(dialogue, ExclemationState.Blue, () =>
				{
					if(!willTakeDog)
					{
						// Leave

						doctor.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
						doctor.Do_Despawn();
						dog.Do_Despawn();
					}
					else
					{
						// Spawn dog

						Window_Shed.Do_Build(BuildingDatabase.Get_Entry("doghouse"), building =>
						{
							(building as Instance_Doghouse).Do_KickStartDog();
							// After a doghouse is built, the dog in it is kick-started, the doctor
							// leaves and the visiting dog is self-destructed instead of despawned.
							doctor.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
							doctor.Do_Despawn();
							dog.Do_SelfDestruct();
						}, () =>
						{
							// Cancel build, doctor leaves

							var replacmentDialogue = new Dialogue(new LocString("Localization_Events", "[EVENT_DOG_DIALOGUE_3]"), new DialogueOption[0]);
							// When the build is cancelled, the doctor says a closing line, and
							// only when it ends do the doctor and dog leave.
							Singleton<AvatarSpeech>.Instance.Do_PlayDialogue(doctor, replacmentDialogue, () =>
							{
								// Leave

								doctor.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
								doctor.Do_Despawn();
								dog.Do_Despawn();
							}, true);
						}, true);
					}
				}, option => willTakeDog = (option == yesOption), autoLeaveAfterDialogue: false);
			});
		}

		/// <summary>
		/// Builds the opening line with a yes and a no option, each leading to its own reply;
		/// yesOption is handed back so the chosen option can be compared against that exact
		/// instance.
		/// </summary>
		static Dialogue Get_Dialogue(out DialogueOption yesOption)
		{
			var dialogue = new Dialogue(new LocString("Localization_Events", "[EVENT_DOG_DIALOGUE_0]"), new DialogueOption[0]);
			yesOption = new DialogueOption(new LocString("Localization_Events", "[EVENT_DOG_OPTION_0]"), new Dialogue(new LocString("Localization_Events", "[EVENT_DOG_DIALOGUE_1]"), new DialogueOption[0]));
			var noOption = new DialogueOption(new LocString("Localization_Events", "[EVENT_DOG_OPTION_1]"), new Dialogue(new LocString("Localization_Events", "[EVENT_DOG_DIALOGUE_2]"), new DialogueOption[0]));
			dialogue.playerResponses.Add(yesOption);
			dialogue.playerResponses.Add(noOption);
			return dialogue;
		}

		void do_PlayLawnmowerEvent()
		{
			CharacterInstance_Human salesman = null;
			// Only formatted into the salesman's opening line as money; nothing in this method
			// charges it.
			int costs = 200;
			Dialogue dialogue = Get_Dialogue(out DialogueOption yesOption);
			bool willBuyLawnmower = false;

			Singleton<CharacterManager>.Instance.Get_Character<CharacterInstance_Human>(CharacterIdentity.Salesman, new GameTime(8, 2), instance =>
			{
				salesman = instance;

				// Dialogue
				salesman.Do_DialogueRoutine(dialogue, ExclemationState.Blue, () =>
				{
					// On Dialogue End

					// Unlock consideration
					Singleton<QuestManager>.Instance.Do_AddUnlock(UnlockType.Buildings_Lawnmower);

					// The lawnmower unlock above is added whatever the player answered.
					if(willBuyLawnmower)
					{
						// Showcase purchase menu
						Window_Shed.Do_Build(BuildingDatabase.Get_Entry("lawnmowerbase"), building =>
						{
							// The building is built during the day, after the start-of-day call
							// that began this event, so it is given the current day's start-of-day
							// call directly.
							building.On_StartOfDay(Singleton<TimeManager>.Instance.CurrentDay);

							// Every exit path makes the salesman non-interactable, clears his
							// indicator and despawns him.
							salesman.CharacterModel.Do_SetInteractable(false);
							salesman.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
							salesman.Do_Despawn();
						}, () =>
						{
							// cancel purchase, leave

							var replacmentDialogue = new Dialogue(new LocString("Localization_Events", "[EVENT_LAWNMOWER_DIALOGUE_3]"), new DialogueOption[0]);
							Singleton<AvatarSpeech>.Instance.Do_PlayDialogue(salesman, replacmentDialogue, () => 
							{
								// Leave

								salesman.CharacterModel.Do_SetInteractable(false);
								salesman.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
								salesman.Do_Despawn();
							}, false);
						}, false);
					}
					else
					{
						salesman.CharacterModel.Do_SetInteractable(false);
						salesman.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
						salesman.Do_Despawn();
					}

				}, option => willBuyLawnmower = (option == yesOption), autoLeaveAfterDialogue: false);
			});

			// This local function shadows the class's static Get_Dialogue, so the call at the top
			// of the method builds the lawnmower lines, and it captures costs for the price.
			Dialogue Get_Dialogue(out DialogueOption yesOption)
			{
				var dialogue = new Dialogue(new LocString("Localization_Events", "[EVENT_LAWNMOWER_DIALOGUE_0]", new string[] {costs.Do_FormatMoney(true)}), new DialogueOption[0]);
				yesOption = new DialogueOption(new LocString("Localization_Events", "[EVENT_LAWNMOWER_OPTION_0]"), new Dialogue(new LocString("Localization_Events", "[EVENT_LAWNMOWER_DIALOGUE_1]"), new DialogueOption[0]));
				var noOption = new DialogueOption(new LocString("Localization_Events", "[EVENT_LAWNMOWER_OPTION_1]"), new Dialogue(new LocString("Localization_Events", "[EVENT_LAWNMOWER_DIALOGUE_2]"), new DialogueOption[0]));
				dialogue.playerResponses.Add(yesOption);
				dialogue.playerResponses.Add(noOption);
				return dialogue;
			}
		}
	}
}
