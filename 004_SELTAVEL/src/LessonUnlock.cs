/*
 * Holds a fixed table of lessons, each keyed by a dataCraftID string, and lets callers look
 * lessons up by one ID, by a set of IDs, or all at once. A lesson either grants a list of
 * UnlockType values at once, or points to a quest through questIdentifier and questPriority. Each
 * constructor fills one of these and leaves the other empty. The private Lessons property builds
 * the table anew on every access, so all three lookups hand out fresh instances that share no
 * state between calls.
 */
using MHUtils;
using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL {
    /// <summary>
    /// One entry of the lesson table: title is a plain string, while lessonName and
    /// lessonDescription are LocString keys in the Localization_Unlocks table.
    /// </summary>
    public class LessonUnlock {
        public string title;
        /// <summary>
        /// The lookup key for all three static getters, compared by exact ordinal string equality.
        /// </summary>
        public string dataCraftID;
        public string lessonBadgeKey;
        public LocString lessonName;
        public LocString lessonDescription;
        /// <summary>
        /// The quest constructor stores an empty array here rather than null, so a loop over it
        /// does nothing for quest lessons.
        /// </summary>
        public UnlockType[] immediateUnlocks;
        /// <summary>
        /// Holds a quest identifier string such as quest_buyland for quest lessons; the
        /// immediate-unlock constructor sets it to string.Empty.
        /// </summary>
        public string questIdentifier;
        /// <summary>
        /// In the shown table the eight quest lessons use priorities 0 through 7, each once.
        /// Immediate-unlock lessons also get 0, the same as the social media quest, so HasQuest,
        /// not this value, tells the two kinds apart.
        /// </summary>
        public int questPriority;

        /// <summary>
        /// Treats null and empty alike, so a lesson given a null questIdentifier also reports no
        /// quest.
        /// </summary>
        public bool HasQuest => !string.IsNullOrEmpty(questIdentifier);

        /// <summary>
        /// Immediate-unlock form: questIdentifier becomes string.Empty and questPriority 0, so
        /// HasQuest is false.
        /// </summary>
        public LessonUnlock(string title, string dataCraftID, string lessonBadgeKey, LocString lessonName, LocString lessonDescription,
            UnlockType[] immediateUnlocks) {
            this.title = title;
            this.dataCraftID = dataCraftID;
            this.lessonBadgeKey = lessonBadgeKey;
            this.lessonName = lessonName;
            this.lessonDescription = lessonDescription;
            this.immediateUnlocks = immediateUnlocks;
            this.questIdentifier = string.Empty;
            this.questPriority = 0;
        }

        /// <summary>
        /// Quest form: no unlocks are granted directly, and immediateUnlocks is set to an empty
        /// array.
        /// </summary>
        public LessonUnlock(string title, string dataCraftID, string lessonBadgeKey, LocString lessonName, LocString lessonDescription,
            string questIdentifier, int questPriority) {
            this.title = title;
            this.dataCraftID = dataCraftID;
            this.lessonBadgeKey = lessonBadgeKey;
            this.lessonName = lessonName;
            this.lessonDescription = lessonDescription;
            this.questIdentifier = questIdentifier;
            this.questPriority = questPriority;
            this.immediateUnlocks = new UnlockType[0];
        }

        /// <summary>
        /// Scans a freshly built table, and the first entry whose ID matches wins; on a miss the
        /// out value is null and the result false. Because Lessons is rebuilt per call, the
        /// returned object is a new instance each time, so changes made to it are not seen by later
        /// lookups.
        /// </summary>
        public static bool Get_LessonUnlock(string dataCraftID, out LessonUnlock lessonUnlock) {
            foreach (var lesson in Lessons) {
                if (lesson.dataCraftID == dataCraftID) {
                    lessonUnlock = lesson;
                    return true;
                }
            }
            lessonUnlock = null;
            return false;
        }
        
        /// <summary>
        /// Collects every table entry whose ID appears in dataCraftIDs, then reports success only
        /// if the number found equals the number of IDs asked for. Example: two known IDs give 2 ==
        /// 2, true; one known and one unknown give 1 == 2, false, though the known lesson is still
        /// returned. A repeated ID also gives false, since the table yields it once: {x, x} finds 1
        /// against 2. An empty request returns an empty set and true.
        /// </summary>
        public static bool Get_LessonUnlocks(IEnumerable<string> dataCraftIDs, out IEnumerable<LessonUnlock> lessonUnlocks) {
            LessonUnlock[] lessons = Lessons;
            // LessonUnlock does not override equality, so the set compares by reference and never
            // merges two table entries.
            HashSet<LessonUnlock> lessonUnlockList = new HashSet<LessonUnlock>();
            foreach (var lesson in lessons) {
                // dataCraftIDs is enumerated once per table entry here and again for the count
                // below, so a lazily evaluated sequence is re-run each time.
                if (dataCraftIDs.Contains(lesson.dataCraftID))
                    lessonUnlockList.Add(lesson);
            }
            lessonUnlocks = lessonUnlockList;
            return lessonUnlocks.Count() == dataCraftIDs.Count();
        }
        
        /// <summary>
        /// Always succeeds; the out value is the whole freshly built table of 18 entries, in
        /// declaration order.
        /// </summary>
        public static bool Get_AllLessonUnlocks(out IEnumerable<LessonUnlock> lessonUnlocks) {
            lessonUnlocks = Lessons;
            return true;
        }

        /// <summary>
        /// Expression-bodied, so every read constructs the array and all its LessonUnlock objects
        /// again. Order matters to Get_LessonUnlock, which returns the first match, and to
        /// Get_AllLessonUnlocks, which returns the array as built. Entries that pass an UnlockType
        /// array use the immediate form; entries that pass a string and an int use the quest form.
        /// </summary>
        private static LessonUnlock[] Lessons => new[]{
            new LessonUnlock("Marketing: SWOT, ondernemerschap", "9111e501363f4c87820e54f0341b02ba", "marketing_swot",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_MARKETING_SWOT]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_MARKETING_SWOT]"),
                new UnlockType[] {
                    UnlockType.Boost_Money1
                }),
            new LessonUnlock("Marketing: Social media, pr", "83fd1474ce6f494c92cba60f271a1e71", "marketing_socialmedia",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_MARKETING_SOCIALMEDIA]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_MARKETING_SOCIALMEDIA]"),
                "quest_socialmedia", 0),
            new LessonUnlock(
                "Financiëel: Kostprijsberekening", "a3a46653993348d7bd5f458f1e763cfc", "financieel_kostprijsberekening",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_FINANCE_KOSTPRIJS]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_FINANCE_KOSTPRIJS]"),
                "quest_mortgage", 2),
            new LessonUnlock("Wetgeving: I&R", "ae88361d37344ec8bccf7e0c8ae4973e", "wetgeving_ienr",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_WETGEVING_IENR]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_WETGEVING_IENR]"),
                "quest_buyhorses", 3),
            new LessonUnlock("Personeel 1", "ae9e690cdbec4ac9a2ce81e0f35f897e", "personeel_1",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_PERSONEEL_1]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_PERSONEEL_1]"),
                "quest_caregivers", 1),
            new LessonUnlock("Personeel 2", "e78b4bf931e84c2094abdb5e7cebd162", "personeel_2",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_PERSONEEL_2]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_PERSONEEL_2]"),
                "quest_trainers", 4),
            new LessonUnlock("Voorraadbeheer: Inkopen", "7b2408479c0a4e459b9f5f2b632bf72d", "voorraadbeheer_inkopen",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_VOORRAAD_INKOPEN]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_VOORRAAD_INKOPEN]"),
                new UnlockType[] {
                    UnlockType.Service_Delivery_Discount
                }),
            new LessonUnlock("Voorraadbeheer: Leveranciers", "7d61b51c5e3742f0b88d4893a2c99407", "voorraadbeheer_leveranciers",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_VOORRAAD_LEVERANCIERS]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_VOORRAAD_LEVERANCIERS]"),
                new UnlockType[] {
                    UnlockType.Service_Delivery_Speed
                }),
            new LessonUnlock("Voorraadbeheer: Voorraadbeheer", "767516d51a6b404baaf0c7ab350c11d2", "voorraadbeheer_voorraadbeheer",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_VOORRAAD_BEHEER]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_VOORRAAD_BEHEER]"),
                new UnlockType[] {
                    UnlockType.Boost_Storage_Capacity
                }),
            new LessonUnlock("Wetgeving: Mestwetgeving", "9a48d4776e194cfdbe04fa1e7b8b31b4", "wetgeving_mestwetgeving",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_WETGEVING_MEST]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_WETGEVING_MEST]"),
                new UnlockType[] {
                    UnlockType.Service_Manure_Speed
                }),
            new LessonUnlock("BTW 1", "f13fb625131d44b0b36dd8cf5de3a828", "financieel_btw1",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_FINANCE_BTW1]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_FINANCE_BTW1]"),
                new UnlockType[] {
                    UnlockType.Buildings_StableBig
                }),
            new LessonUnlock("BTW 2", "9801a8af4b884be3ab5c733402b97a4d", "financieel_btw2",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_FINANCE_BTW2]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_FINANCE_BTW2]"),
                new UnlockType[] {
                    UnlockType.Buildings_PaddockBig
                }),
            new LessonUnlock("Financiëel: Facturering", "c8bb498f01a841c5b0d4d5809cac284e", "financieel_facturering", 
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_FINANCE_FACTURERING]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_FINANCE_FACTURERING]"), "quest_buyland", 7),
            new LessonUnlock("Financiëel: Financiële overzichten", "5bb3f698ffe448ec98b8823d18b0a810", "financieel_overzichten",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_FINANCE_ADMINISTRATIE]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_FINANCE_ADMINISTRATIE]"),
                new UnlockType[] {
                    UnlockType.BuyLand_SecondRing
                }),
            new LessonUnlock("Zorgsystemen", "d98a9f731d9d474592e0ab8de74da45b", "welzijn_zorgsystemen",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_WELZIJN_ZORGSYSTEMEN]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_WELZIJN_ZORGSYSTEMEN]"),
                new UnlockType[] {
                    UnlockType.Horses_Discount,
                    UnlockType.Boost_Horse_Health1,
                    UnlockType.Boost_Horse_Happiness1,
                    UnlockType.Boost_CustomerSatisfaction1
                }),
            new LessonUnlock("Dierwelzijn", "44a1ecf42bd64291893d8766de08bea3", "welzijn_dierwelzijn",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_WELZIJN_DIERENWELZIJN]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_WELZIJN_DIERENWELZIJN]"),
                new UnlockType[] {
                    UnlockType.Horses_Unicorn,
                    UnlockType.Boost_Horse_Health2,
                    UnlockType.Boost_Horse_Happiness2,
                    UnlockType.Boost_CustomerSatisfaction2
                }),
            new LessonUnlock("USP, Bedrijfspositie", "41fcd380f98d438cba86739ab9d034d7", "marketing_usp",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_MARKETING_USP]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_MARKETING_USP]"), "quest_upgrade", 5),
            new LessonUnlock("Marketingmix", "1b50a9a7841343d1b6e24b142d5d0557", "marketing_mix",
                new LocString("Localization_Unlocks", "[UNLOCK_TITLE_MARKETING_MIX]"),
                new LocString("Localization_Unlocks", "[UNLOCK_DESCRIPTION_MARKETING_MIX]"), "quest_decorate", 6),
        };
    }
}
