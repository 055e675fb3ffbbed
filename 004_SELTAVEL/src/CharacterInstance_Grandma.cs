/*
 * Runs a grandma visit: it logs the visit and shows a dialogue chosen by the visit reason, and for
 * a bailout it starts the bailout only when the player picked the yes option.
 */
using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
    public class CharacterInstance_Grandma : CharacterInstance_Human
    {
        private GrandmaVisitReason visitReason;

        public void Do_SetVisitReason(GrandmaVisitReason visitReason)
        {
            this.visitReason = visitReason;
        }

        public override void Do_StartBehaviour()
        {
            Singleton<ScheduleManager_Grandma>.Instance.Do_LogVisit();

            Dialogue dialogueToShow = null;
            ExclemationState exclemationState = ExclemationState.NONE;
            // The option callback sets this while the dialogue runs, and the finish callback reads
            // it; both lambdas share this one local.
            DialogueOption selectedOption = null;

            DialogueOption bailOutYesOption = new DialogueOption(new LocString("Localization_Grandma", "[GRANDMA_VISIT_BAILOUT_YES_OPTION]"), new Dialogue(new LocString("Localization_Grandma", "[GRANDMA_VISIT_BAILOUT_YES_RESPONSE]")));
            DialogueOption bailOutNoOption = new DialogueOption(new LocString("Localization_Grandma", "[GRANDMA_VISIT_BAILOUT_NO_OPTION]"), new Dialogue(new LocString("Localization_Grandma", "[GRANDMA_VISIT_BAILOUT_NO_RESPONSE]")));

            if (visitReason == GrandmaVisitReason.Bailout)
            {
                dialogueToShow = new Dialogue(new LocString("Localization_Grandma", "[GRANDMA_VISIT_BAILOUT_DIALOGUE]"));
                dialogueToShow.playerResponses.Add(bailOutYesOption);
                dialogueToShow.playerResponses.Add(bailOutNoOption);
                exclemationState = ExclemationState.Orange;
            }
            else
            {
                // Any reason other than Bailout logs an error but still shows an error dialogue
                // with a red mark, so the visit completes.
                Debug.LogError("Unknown grandma visit reason: " + visitReason);

                dialogueToShow = new Dialogue(new LocString("Localization", "[ERROR]"));
                exclemationState = ExclemationState.Red;
            }

            Do_DialogueRoutine(dialogueToShow, exclemationState, 
                () =>
                {
                    // Compares by reference with the option built above, so picking no, or
                    // finishing without a choice, does nothing.
                    if(selectedOption == bailOutYesOption)
                    {
                        Singleton<ScheduleManager_Grandma>.Instance.Do_Bailout();
                    }
                },
                option =>
                {
                    selectedOption = option;
                });
        }


    }
}
