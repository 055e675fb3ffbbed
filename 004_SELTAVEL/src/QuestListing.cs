/*
 * A pooled UI row that shows one quest's name with one step row per objective, and judges from
 * those rows whether the quest is done.
 */
using MHUtils;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

namespace SELTAVEL {
    public class QuestListing : MonoBehaviour, IRecyclable {
        [SerializeField] TextMeshProUGUI questText;
        [SerializeField] RectTransform questTextRectT;
        [SerializeField] QuestStepListing stepListingPrefab;
        [SerializeField] SimpleLayout stepListingLayout;

        public Quest quest { get; private set; }

        List<QuestStepListing> stepListings = new List<QuestStepListing>();

        public void Do_SetListing(Quest quest) {
            this.quest = quest;
            questText.text = quest.questName.Get_String();

            // Grows or shrinks the pooled step rows to exactly objectiveCount under the layout;
            // the loop below then pairs row i with objective i.
            Recycler.MatchCount(quest.objectiveCount, ref this.stepListings, this.stepListingPrefab,
                this.stepListingLayout.RectTransform);

            stepListingLayout.BuildLayout();

            for (int i = 0; i < this.stepListings.Count; i++) {
                this.stepListings[i].Do_SetListing(this.quest.objectives.ElementAt(i));
            }
        }

        /// <summary>
        /// Sizes the step rows first, then sets the title height to its preferred text height plus
        /// 10 (32 becomes 42), and rebuilds the layout last so it picks up the new sizes.
        /// </summary>
        public void Do_CalculateSize() {
            for (int i = 0; i < this.stepListings.Count; i++) {
                this.stepListings[i].Do_CalculateSize();
            }

            questTextRectT.sizeDelta = new Vector2(questTextRectT.sizeDelta.x, questText.preferredHeight + 10);

            stepListingLayout.BuildLayout();
        }

        public bool Do_CheckIsQuestDone() {
            bool done = true;
            foreach (QuestStepListing stepListing in stepListings) {
                // Each step's check runs even for optional steps, but only a failing required step
                // clears done; with no steps the quest counts as done.
                if (!stepListing.Do_CheckIsStepDone() && !stepListing.objective.isOptional)
                    done = false;
            }
            return done;
        }

        public void Recycle() {
            quest = null;
            // Clears the quest and hands the step rows back to the Recycler pool.
            Recycler.Store(ref stepListings);
        }
    }
}
