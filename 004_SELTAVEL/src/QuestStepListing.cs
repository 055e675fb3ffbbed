/*
 * Shows one quest objective as a line of text: Do_SetListing fills it in, Do_CalculateSize fits
 * the height to the text, and Do_CheckIsStepDone polls the objective and switches to doneColor
 * once it completes.
 */
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class QuestStepListing : MonoBehaviour, IRecyclable
    {       
        public QuestObjective objective { get; private set; }

        [SerializeField] private TextMeshProUGUI stepText;
        [SerializeField] private RectTransform stepTextRectT, thisRectT;
        [SerializeField] private Color doneColor, defaultColor;
        
        private bool isDone = false;


        public void Do_SetListing(QuestObjective objective)
        {
            this.objective = objective;

            string outputString = "- ";
            outputString += objective.objectiveText.Get_String();
            if (objective.isOptional) outputString += " (optioneel)";

            stepText.text = outputString;
            stepText.color = defaultColor;
            isDone = false;
        }

        /// <summary>
        /// Call after Do_SetListing, since the height follows the text: a preferred height of 40
        /// gives 50 for both rects.
        /// </summary>
        public void Do_CalculateSize()
        {
            stepTextRectT.sizeDelta = new Vector2(stepTextRectT.sizeDelta.x, stepText.preferredHeight + 10);
            thisRectT.sizeDelta = new Vector2(thisRectT.sizeDelta.x, stepTextRectT.sizeDelta.y);
        }

        public bool Do_CheckIsStepDone()
        {
            bool objective_done = objective.Get_IsComplete();
            // The colour is written only when the state flips, not on every poll.
            if (isDone != objective_done)
            {
                isDone = objective_done;
                stepText.color = (objective_done) ? doneColor : defaultColor;
            }

            return isDone;
        }

        /// <summary>
        /// Clears state for reuse; the text and colour are reset by the next Do_SetListing.
        /// </summary>
        public void Recycle()
        {
            objective = null;
            isDone = false;
        }
    }
}
