/*
 * Represents one quest condition: Get_IsComplete reads a live game value from one of several
 * manager singletons, chosen by objectiveType, and compares it with a target using valueCheck. The
 * target is kept both as the public string valueToCheckAgainst and as the private int intValue
 * that the checks actually read. Newtonsoft.Json serializes public fields by default but not this
 * private one, so on_Deserialized rebuilds intValue from the string after loading. The int and
 * bool constructors fill both forms, while the string constructor fills only the string.
 */
using Newtonsoft.Json;
using MHUtils;
using System.Runtime.Serialization;

namespace SELTAVEL {
    public class QuestObjective {
        public LocString objectiveText;
        public QuestObjectiveType objectiveType;
        public QuestValueCheck valueCheck;
        /// <summary>
        /// The target in text form; numeric and boolean objectives need it to parse as an int or as
        /// True/False for the checks to see it after loading.
        /// </summary>
        public string valueToCheckAgainst;

        /// <summary>
        /// Optional objectives do not hold back completion in QuestListing.Do_CheckIsQuestDone.
        /// </summary>
        public bool isOptional;

        /// <summary>
        /// The numeric target read by do_IntCheck and do_BoolCheck; booleans are stored as 1 for
        /// true and 0 for false. The string constructor does not set it, so it stays 0 unless
        /// deserialization fills it.
        /// </summary>
        private int intValue;

        public QuestObjective() {
        }

        /// <summary>
        /// Runs after Json.NET fills the public fields. An integer string such as 12 gives 12, and
        /// True or false in any letter case gives 1 or 0. Anything else leaves intValue as it was,
        /// which is 0 on a fresh object. Integer parsing is tried first, so 1 and 0 are read as
        /// numbers, with the same result as the booleans.
        /// </summary>
        [OnDeserialized]
        private void on_Deserialized(StreamingContext context) {
            if (int.TryParse(valueToCheckAgainst, out int parsedInt))
                intValue = parsedInt;
            else if (bool.TryParse(valueToCheckAgainst, out bool parsedBool))
                intValue = parsedBool ? 1 : 0;
        }
        /// <summary>
        /// String form: only valueToCheckAgainst is set, so intValue stays 0 until on_Deserialized
        /// runs.
        /// </summary>
        public QuestObjective(LocString objectiveText, QuestObjectiveType objectiveType, QuestValueCheck valueCheck, string valueToCheckAgainst, bool isOptional = false) {
            this.objectiveText = objectiveText;
            this.objectiveType = objectiveType;
            this.valueCheck = valueCheck;
            this.valueToCheckAgainst = valueToCheckAgainst;
            this.isOptional = isOptional;
        }

        /// <summary>
        /// Int form: stores the number both as text and in intValue, so the checks work without
        /// deserialization.
        /// </summary>
        public QuestObjective(LocString objectiveText, QuestObjectiveType objectiveType, QuestValueCheck valueCheck, int valueToCheckAgainst, bool isOptional = false) {
            this.objectiveText = objectiveText;
            this.objectiveType = objectiveType;
            this.valueCheck = valueCheck;
            this.valueToCheckAgainst = valueToCheckAgainst.ToString();
            this.intValue = valueToCheckAgainst;
            this.isOptional = isOptional;
        }

        /// <summary>
        /// Bool form: bool.ToString gives True or False, which on_Deserialized can parse back, and
        /// intValue becomes 1 or 0.
        /// </summary>
        public QuestObjective(LocString objectiveText, QuestObjectiveType objectiveType, QuestValueCheck valueCheck, bool valueToCheckAgainst, bool isOptional = false) {
            this.objectiveText = objectiveText;
            this.objectiveType = objectiveType;
            this.valueCheck = valueCheck;
            this.valueToCheckAgainst = valueToCheckAgainst.ToString();
            this.intValue = valueToCheckAgainst ? 1 : 0;
            this.isOptional = isOptional;
        }

        /// <summary>
        /// Each case asks one manager singleton for its current figure and passes it to the
        /// matching check. Counts and amounts go through do_IntCheck, and the two Customers_Enable
        /// cases go through do_BoolCheck. Nothing is cached, so the answer follows the game state
        /// at the moment of the call.
        /// </summary>
        public bool Get_IsComplete() {
            switch (objectiveType) {
                case QuestObjectiveType.Building_Count_Total:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount());
                // The stage cases pass the stage number 0, 1 or 2 to the count query; the typed
                // cases below each count one building class through the generic overload.
                case QuestObjectiveType.Building_Count_Stage0:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount(0));
                case QuestObjectiveType.Building_Count_Stage1:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount(1));
                case QuestObjectiveType.Building_Count_Stage2:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount(2));
                case QuestObjectiveType.Building_Count_Storage:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_Storage>());
                case QuestObjectiveType.Building_Count_Stable:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_Stable>());
                case QuestObjectiveType.Building_Count_Paddock:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_Paddock>());
                case QuestObjectiveType.Building_Count_Field:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_Field>());
                case QuestObjectiveType.Building_Count_Decoration:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_Decoration>());
                case QuestObjectiveType.Building_Count_Manure:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_ManureStorage>());
                case QuestObjectiveType.Building_Count_UnderConstruction:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingCount<Instance_UnderConstruction>());
                case QuestObjectiveType.Buildings_Painted:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_BuildingsPaintedCount());

                // Only the current stored amount is compared; the maximum-storage output is not
                // used.
                case QuestObjectiveType.Resource_Hay:
                    MHUtils.Singleton<BuildingManager>.Instance.Get_StorageNumbers(StorageType.Hay, out int hayCount, out int totalMaximumStorage);
                    return do_IntCheck(hayCount);
                case QuestObjectiveType.Resource_Straw:
                    MHUtils.Singleton<BuildingManager>.Instance.Get_StorageNumbers(StorageType.Straw, out int strawCount, out int totalMaximumStorage2);
                    return do_IntCheck(strawCount);
                case QuestObjectiveType.Resource_TotalDeliveries:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Delivery>.Instance.TotalDeliveries);
                case QuestObjectiveType.Resource_TotalSpeedDeliveries:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Delivery>.Instance.TotalSpeedDeliveries);
                case QuestObjectiveType.Resource_HayDelivered:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Delivery>.Instance.Get_DeliveredGoodsCount(StorageType.Hay));
                case QuestObjectiveType.Resource_StrawDelivered:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Delivery>.Instance.Get_DeliveredGoodsCount(StorageType.Straw));
                case QuestObjectiveType.Resource_Money:
                    return do_IntCheck(
                        MHUtils.Singleton<FinanceManager>.Instance.Money);
                case QuestObjectiveType.Resource_MoneyUnclaimed:
                    return do_IntCheck(
                        MHUtils.Singleton<FinanceManager>.Instance.Get_UnclaimedMoney());
                case QuestObjectiveType.Resource_MortgageTotal:
                    return do_IntCheck(
                        MHUtils.Singleton<FinanceManager>.Instance.Get_TotalMortgageValue());
                case QuestObjectiveType.Resource_MortgageLeft:
                    return do_IntCheck(
                        MHUtils.Singleton<FinanceManager>.Instance.Get_TotalMortgageValueLeft());

                case QuestObjectiveType.Customers_Pension:
                    return do_IntCheck(
                        MHUtils.Singleton<CustomerManager>.Instance.Get_CustomerCount(CustomerType.Pension));
                case QuestObjectiveType.Customers_Riders:
                    return do_IntCheck(
                        MHUtils.Singleton<CustomerManager>.Instance.Get_CustomerCount(CustomerType.Rider));
                // Goes through do_BoolCheck, so the target must be a boolean, stored as intValue 1
                // or 0.
                case QuestObjectiveType.Customers_Enable_Pension:
                    return do_BoolCheck(
                        MHUtils.Singleton<CustomerManager>.Instance.Get_IsAcceptingCustomers(CustomerType.Pension));
                case QuestObjectiveType.Customers_Enable_Riders:
                    return do_BoolCheck(
                        MHUtils.Singleton<CustomerManager>.Instance.Get_IsAcceptingCustomers(CustomerType.Rider));

                case QuestObjectiveType.Horses_Pension:
                    return do_IntCheck(
                        MHUtils.Singleton<HorseManager>.Instance.Get_HorseCount(HorseType.Pension));
                case QuestObjectiveType.Horses_Personal:
                    return do_IntCheck(
                        MHUtils.Singleton<HorseManager>.Instance.Get_HorseCount(HorseType.Personal));
                case QuestObjectiveType.Horses_Total:
                    return do_IntCheck(
                        MHUtils.Singleton<HorseManager>.Instance.Get_HorseCount());

                case QuestObjectiveType.Employees_Caregivers:
                    return do_IntCheck(
                        MHUtils.Singleton<EmployeeManager>.Instance.Get_EmployeeHiredCount(EmployeeType.Caregiver));
                case QuestObjectiveType.Employees_Trainers:
                    return do_IntCheck(
                        MHUtils.Singleton<EmployeeManager>.Instance.Get_EmployeeHiredCount(EmployeeType.Trainer));
                case QuestObjectiveType.Employees_Total:
                    return do_IntCheck(
                        MHUtils.Singleton<EmployeeManager>.Instance.Get_EmployeeHiredCount());

                case QuestObjectiveType.Player_Level:
                    return do_IntCheck(
                        MHUtils.Singleton<LevelManager>.Instance.Get_Level());
                case QuestObjectiveType.Player_Experience:
                    return do_IntCheck(
                        MHUtils.Singleton<LevelManager>.Instance.Get_TotalExperience());

                // Compares the month of the current date, the current day counter, or the hour of
                // the current time.
                case QuestObjectiveType.Time_Month:
                    return do_IntCheck(
                        MHUtils.Singleton<TimeManager>.Instance.CurrentDate.month);
                case QuestObjectiveType.Time_Day:
                    return do_IntCheck(
                        MHUtils.Singleton<TimeManager>.Instance.CurrentDay);
                case QuestObjectiveType.Time_Hour:
                    return do_IntCheck(
                        MHUtils.Singleton<TimeManager>.Instance.CurrentTime.Hour);

                case QuestObjectiveType.Grass:
                    return do_IntCheck(
                        MHUtils.Singleton<GrassManager>.Instance.GrassCount);

                case QuestObjectiveType.Tiles:
                    return do_IntCheck(
                        MHUtils.Singleton<TileManager>.Instance.Get_TileCount());
                case QuestObjectiveType.Tiles_Placed:
                    return do_IntCheck(
                        MHUtils.Singleton<TileManager>.Instance.Get_TilesPlaced());

                case QuestObjectiveType.Manure_StoredAmount:
                    return do_IntCheck(
                        MHUtils.Singleton<BuildingManager>.Instance.Get_ManureCount());
                case QuestObjectiveType.Manure_EmptyingVisits:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Manure>.Instance.TotalVisits);
                case QuestObjectiveType.Manure_EmptyingSpeedVisits:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Manure>.Instance.TotalSpeedVisits);
                case QuestObjectiveType.Manure_EmptiedStorages:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Manure>.Instance.TotalStoragesEmptied);
                case QuestObjectiveType.Manure_EmptiedManure:
                    return do_IntCheck(
                        MHUtils.Singleton<ScheduleManager_Manure>.Instance.TotalManureEmptied);

                case QuestObjectiveType.Horses_CaredFor:
                    return do_IntCheck(
                        MHUtils.Singleton<HorseManager>.Instance.Get_CaredForHorses());
                case QuestObjectiveType.Horses_CaredFor_ByPlayer:
                    return do_IntCheck(
                        MHUtils.Singleton<HorseManager>.Instance.Get_CaredForHorsesByPlayer());

                case QuestObjectiveType.SocialMedia_Posts:
                    return do_IntCheck(
                        MHUtils.Singleton<CustomerManager>.Instance.Get_TotalSocialMediaPosts());

                case QuestObjectiveType.Employees_TotalVacancies:
                    return do_IntCheck(
                        MHUtils.Singleton<EmployeeManager>.Instance.Get_TotalVacanciesCount());

                case QuestObjectiveType.Land_RealtorVisits:
                    return do_IntCheck(MHUtils.Singleton<ScheduleManager_Realtor>.Instance.RealtorVisits);
                case QuestObjectiveType.Land_Purchased:
                    // Land purchases are measured as the number of unlocked sub-grids.
                    return do_IntCheck(MHUtils.Singleton<GridManager>.Instance.UnlockedSubGrids);

                // Any objective type without a case logs that type as an error and counts as
                // incomplete, so a new QuestObjectiveType value needs its own case here.
                default:
                    UnityEngine.Debug.LogError(this.objectiveType);
                    return false;
            }
        }

        /// <summary>
        /// Equality-only text comparison: a match satisfies Equal, EqualOrLess and EqualOrGreater,
        /// a mismatch satisfies only NotEqual, and Less or Greater never pass. No case in
        /// Get_IsComplete calls it.
        /// </summary>
        bool do_StringCheck(string value) {
            if (value != valueToCheckAgainst)
                return valueCheck == QuestValueCheck.NotEqual;
            else
                return valueCheck == QuestValueCheck.Equal
                    || valueCheck == QuestValueCheck.EqualOrLess
                    || valueCheck == QuestValueCheck.EqualOrGreater;
        }

        /// <summary>
        /// Compares the live value with intValue three ways, then accepts the checks that fit that
        /// outcome. Example: target 3 with EqualOrGreater gives true for 5 (greater side) and for 3
        /// (equal side) but false for 2 (less side). NotEqual passes on both unequal sides.
        /// </summary>
        bool do_IntCheck(int value) {
            if (value < intValue)
                return valueCheck == QuestValueCheck.Less
                    || valueCheck == QuestValueCheck.EqualOrLess
                    || valueCheck == QuestValueCheck.NotEqual;
            else if (value > intValue)
                return valueCheck == QuestValueCheck.Greater
                    || valueCheck == QuestValueCheck.EqualOrGreater
                    || valueCheck == QuestValueCheck.NotEqual;
            else
                return valueCheck == QuestValueCheck.Equal
                    || valueCheck == QuestValueCheck.EqualOrLess
                    || valueCheck == QuestValueCheck.EqualOrGreater;
        }

        /// <summary>
        /// Reads the target as true only when intValue is exactly 1, so any other stored value
        /// means false. Example: target True (intValue 1) while the game reports false, so the
        /// values differ and only NotEqual passes. Less and Greater never pass, and EqualOrLess and
        /// EqualOrGreater behave as Equal.
        /// </summary>
        bool do_BoolCheck(bool value) {
            bool checkBool = intValue == 1;
            if (value != checkBool)
                return valueCheck == QuestValueCheck.NotEqual;
            else
                return valueCheck == QuestValueCheck.Equal
                    || valueCheck == QuestValueCheck.EqualOrLess
                    || valueCheck == QuestValueCheck.EqualOrGreater;
        }
    }
}
