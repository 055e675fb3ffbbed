/*
 * Builds quest definitions on demand from a string identifier. Get_Quest maps each known
 * identifier to a private factory that constructs a new Quest with its title, dialogue, reward
 * size, objectives and callbacks; blank or unknown identifiers give null. Quests chain by
 * identifier: a quest names the next one through triggerableQuestDone or by calling
 * QuestManager.Do_AddTriggerableQuest, so those strings must match the switch cases exactly. The
 * callback lambdas reach the singleton managers only when a quest later runs them, not while the
 * quest is being built.
 */
using System;
using SELTAVEL;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public static class Quests
    {
        /// <summary>
        /// Returns a newly built Quest for an exact, case-sensitive match, so two calls never share
        /// an instance; "Quest_Start" or " quest_start" falls through to default and gives null,
        /// and null, empty or whitespace-only input is rejected before the switch.
        /// </summary>
        public static Quest Get_Quest(string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
                return null;

            // Each case string must equal the identifier that its factory passes to Quest, because
            // other quests hand on to these names.
            switch (identifier)
            {
                case "quest_start":
                    return quest_Start();
                case "quest_manure":
                    return quest_Manure();
                case "quest_haystraw":
                    return quest_HayStraw();
                case "quest_horsecare":
                    return quest_HorseCare();
                case "quest_pensioncustomers":
                    return quest_PensionCustomers();
                case "quest_socialmedia":
                    return quest_SocialMedia();
                case "quest_mortgage":
                    return quest_Mortgage();
                case "quest_buyhorses":
                    return quest_BuyHorses();
                case "quest_caregivers":
                    return quest_Caregivers();
                case "quest_trainers":
                    return quest_Trainers();
                case "quest_buyland":
                    return quest_BuyLand();
                case "quest_upgrade":
                    return quest_Upgrade();
                case "quest_decorate":
                    return quest_Decorate();
                default:
                    return null;
            }
        }


        /// <summary>
        /// Try-style wrapper: returns true only when a quest was built, and leaves quest null
        /// otherwise.
        /// </summary>
        public static bool Get_Quest(string identifier, out Quest quest)
        {
            quest = Get_Quest(identifier);
            return (quest != null);
        }


        /// <summary>
        /// Builds the dialogue graph from the leaves up, because each DialogueOption needs its
        /// target Dialogue at construction. The opening dialogue offers two responses: one goes
        /// straight to found_dialogue, which has no options and ends the talk; the other goes to
        /// newfound_dialogue, whose options lead to found_dialogue or back to newfound_dialogue
        /// itself.
        /// </summary>
        private static Quest quest_Start()
        {
            var found_dialogue = new Dialogue(new LocString("Localization_Quests", "[QUEST_START_DIALOGUE_1]"), Array.Empty<DialogueOption>());

            var player_response_0 = new DialogueOption(new LocString("Localization_Quests", "[QUEST_START_OPTION_2]"), found_dialogue);
            var newfound_dialogue_dialogue = new Dialogue(new LocString("Localization_Quests", "[QUEST_START_DIALOGUE_2]"), player_response_0);

            var player_response_1 = new DialogueOption(new LocString("Localization_Quests", "[QUEST_START_OPTION_0]"), found_dialogue);
            var player_response_2 = new DialogueOption(new LocString("Localization_Quests", "[QUEST_START_OPTION_1]"), newfound_dialogue_dialogue);
            // The self-loop can only be added after construction, since player_response_2 needs
            // newfound_dialogue to exist first; without this Add, that dialogue would offer only
            // the path to found_dialogue.
            newfound_dialogue_dialogue.playerResponses.Add(player_response_2);

            // player_response_2 is shared by the opening dialogue and newfound_dialogue, so both
            // hold the same option object.
            var start_dialogue = new Dialogue(new LocString("Localization_Quests", "[QUEST_START_DIALOGUE_0]"), player_response_1, player_response_2);

            // Both objectives track Horses_Total, at 1 and then 2, so they read as consecutive
            // steps; when this quest is done, triggerableQuestDone hands on to quest_manure.
            return new Quest(
                identifier: "quest_start",
                title: new LocString("Localization_Quests", "[QUEST_START_TITLE]"),
                dialogue: start_dialogue,
                reward: QuestReward.Small,
                on_success: () =>
                {
                    // Runs on success: registers the Boss identity as a Pension customer, built
                    // from that identity's name, gender and prefab key, with the remaining
                    // arguments passed as they stand.
                    var pensionIdentity = CharacterIdentity.Boss;                    
                    var data = new CustomerData(pensionIdentity.CharacterName,
                                              pensionIdentity.CharacterGender,
                                              pensionIdentity.Get_PrefabKey(),
                                              CustomerType.Pension,
                                              new Percentage(1000), 2);
                    bool alwaysAccepted = true;
                    // The true flag and the null second argument go to Do_AcceptNewCustomer
                    // unchanged.
                    CustomerManager.Instance.Do_AcceptNewCustomer(data, null, alwaysAccepted);
                },
                triggerableQuestDone: "quest_manure",
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_START_GOAL_0]"), QuestObjectiveType.Horses_Total, QuestValueCheck.EqualOrGreater, 1),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_START_GOAL_1]"), QuestObjectiveType.Horses_Total, QuestValueCheck.EqualOrGreater, 2),
                });
        }


        /// <summary>
        /// Unlike the links that use triggerableQuestDone, this quest queues quest_haystraw from
        /// its success callback, together with the manure service unlock.
        /// </summary>
        private static Quest quest_Manure()
        {
            return new Quest(
                identifier: "quest_manure",
                title: new LocString("Localization_Quests", "[QUEST_MANURE_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_MANURE_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Small,
                on_success: () =>
                {
                    QuestManager.Instance.Do_AddTriggerableQuest("quest_haystraw");
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Service_Manure);
                },
                objectives: new QuestObjective[] {
                        new QuestObjective(new LocString("Localization_Quests", "[QUEST_MANURE_GOAL_0]"), QuestObjectiveType.Manure_EmptiedManure, QuestValueCheck.EqualOrGreater, 1),
                });
        }


        private static Quest quest_HayStraw()
        {
            // One constant feeds the dialogue's two format arguments, both goal texts and both
            // thresholds, so changing it keeps text and checks in step; with 10, hay and straw
            // must each reach at least 10 delivered.
            const int QUESTAMOUNT = 10;

            return new Quest(
                identifier: "quest_haystraw",
                title: new LocString("Localization_Quests", "[QUEST_HAYSTRAW_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_HAYSTRAW_DIALOGUE]", new string[] { QUESTAMOUNT.ToString(), QUESTAMOUNT.ToString() }), Array.Empty<DialogueOption>()),
                reward: QuestReward.Small,
                on_success: () =>
                {
                    // From here on, success callbacks call Do_MakeQuestGiverLeave before adding
                    // unlocks; quest_start and quest_manure do not, and quest_horsecare has no
                    // success callback.
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Service_Delivery);
                },
                triggerableQuestDone: "quest_horsecare",
                objectives: new QuestObjective[] {
                        new QuestObjective(new LocString("Localization_Quests", "[QUEST_HAYSTRAW_GOAL_0]", new string[] { QUESTAMOUNT.ToString() }), QuestObjectiveType.Resource_HayDelivered, QuestValueCheck.EqualOrGreater, QUESTAMOUNT),
                        new QuestObjective(new LocString("Localization_Quests", "[QUEST_HAYSTRAW_GOAL_1]", new string[] { QUESTAMOUNT.ToString() }), QuestObjectiveType.Resource_StrawDelivered, QuestValueCheck.EqualOrGreater, QUESTAMOUNT),
                });
        }


        /// <summary>
        /// With on_success set to null, completing this quest adds no unlocks; its only follow-up
        /// is quest_pensioncustomers through triggerableQuestDone. Both goals count
        /// Horses_CaredFor_ByPlayer, at 1 and then 2.
        /// </summary>
        private static Quest quest_HorseCare()
        {
            return new Quest(
                identifier: "quest_horsecare",
                title: new LocString("Localization_Quests", "[QUEST_HORSECARE_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_HORSECARE_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: null,
                triggerableQuestDone: "quest_pensioncustomers",
                objectives: new QuestObjective[]
                {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_HORSECARE_GOAL_0]"), QuestObjectiveType.Horses_CaredFor_ByPlayer, QuestValueCheck.EqualOrGreater, 1),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_HORSECARE_GOAL_1]"), QuestObjectiveType.Horses_CaredFor_ByPlayer, QuestValueCheck.EqualOrGreater, 2)
                });
        }


        /// <summary>
        /// The only quest here that sets on_done as well as on_success. Its goals mix a boolean
        /// check (Equal to true on Customers_Enable_Pension) with a numeric check (Greater than 1
        /// on Customers_Pension).
        /// </summary>
        private static Quest quest_PensionCustomers()
        {
            return new Quest(
                identifier: "quest_pensioncustomers",
                title: new LocString("Localization_Quests", "[QUEST_PENSIONCUSTOMERS_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_PENSIONCUSTOMERS_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Customers_Pension);
                },
                on_done: () =>
                {
                    // Shows the finished text through Window_Popup, passing its false flag
                    // unchanged.
                    Window_Popup.Show(new LocString("Localization_Quests", "[QUEST_PENSIONCUSTOMERS_FINISHED]"), false);
                },
                objectives: new QuestObjective[]
                {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_PENSIONCUSTOMERS_GOAL_0]"), QuestObjectiveType.Customers_Enable_Pension, QuestValueCheck.Equal, true),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_PENSIONCUSTOMERS_GOAL_1]"), QuestObjectiveType.Customers_Pension, QuestValueCheck.Greater, 1),
                });
        }


        /// <summary>
        /// A single goal compares SocialMedia_Posts with Greater against 0; success unlocks social
        /// media and the first popularity boost.
        /// </summary>
        private static Quest quest_SocialMedia()
        {
            return new Quest(
                identifier: "quest_socialmedia",
                title: new LocString("Localization_Quests", "[QUEST_SOCIALMEDIA_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_SOCIALMEDIA_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.SocialMedia);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Boost_Popularity1);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_SOCIALMEDIA_GOAL_0]"), QuestObjectiveType.SocialMedia_Posts, QuestValueCheck.Greater, 0),
                });
        }


        private static Quest quest_Mortgage()
        {
            // The amount is formatted while the quest is built, not when it runs, so MoneyUI must
            // be usable whenever Get_Quest("quest_mortgage") is called; the one formatted string
            // feeds both the dialogue and the GOAL_0 text.
            const int QUESTAMOUNT = 300000;
            string questAmountString = MoneyUI.Do_FormatMoney(QUESTAMOUNT, true);


            // GOAL_0 displays the formatted amount but checks Resource_MortgageLeft with Greater
            // against 0, not against 300000; only the last two goals pass the extra trailing true.
            // The storage goal compares against 2, while the other building counts compare against
            // 1.
            return new Quest(
                identifier: "quest_mortgage",
                title: new LocString("Localization_Quests", "[QUEST_MORTGAGE_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_MORTGAGE_DIALOGUE]", new string[] { questAmountString }), Array.Empty<DialogueOption>()),
                reward: QuestReward.Large,
                on_success: () =>
                {
                    // Success opens the mortgage and four building types in a single callback.
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Financial_Mortgage);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_StableSmall);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_PaddockSmall);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_ManureStorage);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Storage);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_MORTGAGE_GOAL_0]", new string[] { questAmountString }), QuestObjectiveType.Resource_MortgageLeft, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_MORTGAGE_GOAL_1]"), QuestObjectiveType.Building_Count_Manure, QuestValueCheck.Greater, 1),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_MORTGAGE_GOAL_2]"), QuestObjectiveType.Building_Count_Storage, QuestValueCheck.Greater, 2),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_MORTGAGE_GOAL_3]"), QuestObjectiveType.Building_Count_Stable, QuestValueCheck.Greater, 1, true),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_MORTGAGE_GOAL_4]"), QuestObjectiveType.Building_Count_Paddock, QuestValueCheck.Greater, 1, true),
                });
        }


        /// <summary>
        /// Both goals compare with Greater against 0, one on personal horses and one on field
        /// buildings; success unlocks horse buying and fields.
        /// </summary>
        private static Quest quest_BuyHorses()
        {
            return new Quest(
                identifier: "quest_buyhorses",
                title: new LocString("Localization_Quests", "[QUEST_BUYHORSES_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_BUYHORSES_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Horses_Buy);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Fields);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_BUYHORSES_GOAL_0]"), QuestObjectiveType.Horses_Personal, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_BUYHORSES_GOAL_1]"), QuestObjectiveType.Building_Count_Field, QuestValueCheck.Greater, 0),
                });
        }


        /// <summary>
        /// GOAL_1 sits first in the objectives array and GOAL_0 second, so here the key suffixes do
        /// not follow array position.
        /// </summary>
        private static Quest quest_Caregivers()
        {
            return new Quest(
                identifier: "quest_caregivers",
                title: new LocString("Localization_Quests", "[QUEST_CAREGIVERS_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_CAREGIVERS_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Employees_Caregivers);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_CAREGIVERS_GOAL_1]"), QuestObjectiveType.Employees_TotalVacancies, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_CAREGIVERS_GOAL_0]"), QuestObjectiveType.Employees_Caregivers, QuestValueCheck.Greater, 0)
                });
        }


        /// <summary>
        /// A single goal on Employees_Trainers unlocks two things at once: trainer employees and
        /// rider customers.
        /// </summary>
        private static Quest quest_Trainers()
        {
            return new Quest(
                identifier: "quest_trainers",
                title: new LocString("Localization_Quests", "[QUEST_TRAINERS_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_TRAINERS_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Employees_Trainers);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Customers_Riders);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_TRAINERS_GOAL_0]"), QuestObjectiveType.Employees_Trainers, QuestValueCheck.Greater, 0),
                });
        }


        /// <summary>
        /// The second goal carries the extra trailing true, like the last two mortgage goals;
        /// success unlocks the first ring of land.
        /// </summary>
        private static Quest quest_BuyLand()
        {
            return new Quest(
                identifier: "quest_buyland",
                title: new LocString("Localization_Quests", "[QUEST_BUYLAND_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_BUYLAND_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Small,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.BuyLand_FirstRing);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_BUYLAND_GOAL_0]"), QuestObjectiveType.Land_RealtorVisits, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_BUYLAND_GOAL_1]"), QuestObjectiveType.Land_Purchased, QuestValueCheck.Greater, 0, true)
                });
        }


        /// <summary>
        /// Large reward, as with quest_mortgage; success adds the paint unlock and three building
        /// unlocks.
        /// </summary>
        private static Quest quest_Upgrade()
        {
            return new Quest(
                identifier: "quest_upgrade",
                title: new LocString("Localization_Quests", "[QUEST_UPGRADE_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_UPGRADE_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Large,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Paint);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Stage1);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Stage2);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Shed);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_UPGRADE_GOAL_0]"), QuestObjectiveType.Building_Count_Stage1, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_UPGRADE_GOAL_1]"), QuestObjectiveType.Buildings_Painted, QuestValueCheck.Greater, 0)
                });
        }


        /// <summary>
        /// The last goal is the only one here that pairs Grass with Equal and 0; the other two use
        /// Greater against 0. Success unlocks advanced tiles, decorations and the second popularity
        /// boost.
        /// </summary>
        private static Quest quest_Decorate()
        {
            return new Quest(
                identifier: "quest_decorate",
                title: new LocString("Localization_Quests", "[QUEST_DECORATE_TITLE]"),
                dialogue: new Dialogue(new LocString("Localization_Quests", "[QUEST_DECORATE_DIALOGUE]"), Array.Empty<DialogueOption>()),
                reward: QuestReward.Medium,
                on_success: () =>
                {
                    QuestManager.Instance.Do_MakeQuestGiverLeave();
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Tiles_Advanced);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Buildings_Decoration);
                    QuestManager.Instance.Do_AddUnlock(UnlockType.Boost_Popularity2);
                },
                objectives: new QuestObjective[] {
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_DECORATE_GOAL_0]"), QuestObjectiveType.Tiles_Placed, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_DECORATE_GOAL_1]"), QuestObjectiveType.Building_Count_Decoration, QuestValueCheck.Greater, 0),
                    new QuestObjective(new LocString("Localization_Quests", "[QUEST_DECORATE_GOAL_2]"), QuestObjectiveType.Grass, QuestValueCheck.Equal, 0)
                });
        }
    }
}
