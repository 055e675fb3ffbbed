/*
 * Realtor visits are available only after the first land ring unlock. A due visit spawns the
 * realtor, who talks, opens the sub-grid selector and, after a second line of dialogue, counts the
 * visit and despawns.
 */
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScheduleManager_Realtor : ScheduleManager<ScheduleManager_Realtor, ScheduleData_Realtor>
    {
        private SavableInt realtorVisits = new SavableInt("realtor_visits");
        public int RealtorVisits => realtorVisits.value;

        private CharacterInstance_Human realtor;

        public override string Get_DataKey() => "service_realtor";

        public CharacterIdentity Get_RealtorIdentity() => CharacterIdentity.Salesman;

        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);
            realtor = null;
        }

        protected override GameTime get_PreferredVisitTime() => GameTime.Random(10, 12);
        protected override GameTime get_LatestVisitTime() => new GameTime(18, 0);

        protected override bool get_HasBeenUnlocked() => QuestManager.Instance.Get_HasUnlock(UnlockType.BuyLand_FirstRing);

        protected override void do_Visit(ScheduleData_Realtor serviceData)
        {
            // While a realtor is present and not leaving, further visits are ignored rather than
            // queued.
            if (realtor != null && !realtor.IsLeaving)
                return;
                
            realtor = CharacterManager.Instance.Get_Character<CharacterInstance_Human>(Get_RealtorIdentity(), (character) =>
            {
                LocString locstring_initial = new LocString("Localization_Events", "[REALTOR_DIALOGUE_0]");
                // This runs in the spawn callback: the first dialogue plays with a yellow marker,
                // then the selector opens, and its completion clears the marker and plays the
                // closing dialogue.
                realtor.Do_DialogueRoutine(new Dialogue(locstring_initial), ExclemationState.Yellow, () =>
                {
                    SubGridSelector.Instance.Do_StartSelector(() =>
                    {
                        LocString locstring_postSelection = new LocString("Localization_Events", "[REALTOR_DIALOGUE_1]");

                        realtor.CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
                        AvatarSpeech.Instance.Do_PlayDialogue(realtor, new Dialogue(locstring_postSelection), () =>
                        {
                            // The visit is counted only after the closing dialogue finishes, just
                            // before the realtor despawns.
                            realtorVisits.value++;
                            realtor.Do_Despawn();
                        });
                    });
                }, null, null, null, false);
            });
        }
    }
}
