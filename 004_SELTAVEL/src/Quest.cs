/*
 * Describes one quest: its localized name, dialogue, reward tier, the callbacks run when it starts
 * and finishes, the identifier of the quest that follows, and its objectives. A quest is built
 * through the full constructor, through a shorthand with a different parameter order that forwards
 * to it, or through Hidden, which makes a nameless quest with no dialogue and no reward.
 * Get_ExperienceReward turns the reward tier into experience points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using Newtonsoft.Json;

namespace SELTAVEL {
    public class Quest {
        public string identifier;

        public LocString questName;
        public Dialogue dialogue;
        public QuestReward reward;
        public bool isHidden;

        public Action onQuestStarted;
        public Action onQuestFinished;
        public string nextQuest;

        /// <summary>
        /// Declared as IEnumerable: the constructor stores a List copy here, while Hidden stores
        /// the params array as given.
        /// </summary>
        public IEnumerable<QuestObjective> objectives;

        public bool hasObjectives => !FrankUtility.Get_IsEmptyCollection(objectives);
        
        /// <summary>
        /// Returns 0 whenever hasObjectives is false and otherwise counts the objectives;
        /// QuestListing uses it to size its step rows.
        /// </summary>
        public int objectiveCount {
            get {
                if (!hasObjectives)
                    return 0;
                else
                    return objectives.Count();
            }
        }

        public Quest() {
        }

        public Quest(
            string identifier,
            LocString questName,
            Dialogue dialogue,
            QuestReward reward,
            Action onQuestStarted,
            Action onQuestFinished,
            string nextQuest,
            params QuestObjective[] objectives) {
            this.identifier = identifier;
            this.questName = questName;
            this.dialogue = dialogue;
            this.reward = reward;
            this.isHidden = false;
            this.onQuestStarted = onQuestStarted;
            this.onQuestFinished = onQuestFinished;
            this.nextQuest = nextQuest;
            // Copies the params array into a new list, so later changes to the caller's array do
            // not reach the quest.
            this.objectives = objectives.ToList();
        }

        /// <summary>
        /// The form Quests builds its quests with: on_success runs when the quest is accepted (it
        /// grants what the objectives need), on_done when it is finished, and triggerableQuestDone
        /// names the quest that follows.
        /// </summary>
        public Quest(string identifier, LocString title, Dialogue dialogue, QuestReward reward, Action on_success,
            string triggerableQuestDone = null, Action on_done = null, params QuestObjective[] objectives)
            : this(identifier, title, dialogue, reward, on_success, on_done, triggerableQuestDone, objectives) {
        }

        /// <summary>
        /// Hidden quests get LocString.Null as name, no dialogue and QuestReward.NONE, so
        /// Get_ExperienceReward gives them 0.
        /// </summary>
        public static Quest Hidden(
            string identifier,
            Action onQuestStarted,
            Action onQuestFinished,
            string nextQuest,
            params QuestObjective[] objectives) {
            return new Quest() {
                identifier = identifier,
                questName = LocString.Null,
                dialogue = null,
                reward = QuestReward.NONE,
                isHidden = true,
                onQuestStarted = onQuestStarted,
                onQuestFinished = onQuestFinished,
                nextQuest = nextQuest,
                objectives = objectives
            };
        }

        /// <summary>
        /// Maps each reward tier to a fixed amount; for example, Medium gives 55 and Humongous 250.
        /// NONE and any tier not listed fall to the default and give 0.
        /// </summary>
        public int Get_ExperienceReward() {
            switch (reward) {
                case QuestReward.Tiny:
                    return 10;
                case QuestReward.Small:
                    return 20;
                case QuestReward.Medium:
                    return 55;
                case QuestReward.Large:
                    return 120;
                case QuestReward.Humongous:
                    return 250;
                default:
                    return 0;
            }
        }
    }
}
