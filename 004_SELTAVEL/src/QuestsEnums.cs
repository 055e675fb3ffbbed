/*
 * Enumerations used by quests: the quest kind, a comparison mode for checking a value, a reward
 * size, the quantity an objective reads, and the feature an unlock grants. Members take implicit
 * sequential values from zero, apart from the None alias.
 */
namespace SELTAVEL
{
    /// <summary>
    /// Has no NONE member, so a default or unset value reads as Build.
    /// </summary>
    public enum QuestType
    {
        Build,
        Upgrade,
        Lening
    }

    public enum QuestValueCheck
    {
        /// <summary>
        /// NONE is 0, the default of an unassigned field; the six comparisons follow as 1 to 6.
        /// </summary>
        NONE,
        Equal,
        EqualOrGreater,
        EqualOrLess,
        Greater,
        Less,
        NotEqual
    }

    public enum QuestReward
    {
        /// <summary>
        /// Sizes are ordered by value, Tiny 1 up to Humongous 5.
        /// </summary>
        NONE,
        Tiny,
        Small,
        Medium,
        Large,
        Humongous,
    }

    public enum QuestObjectiveType
    {
        /// <summary>
        /// Values are positional, so inserting a member mid-list renumbers every later one; Unity
        /// serializes enum fields by their integer value, so stored objectives would then point at
        /// different members.
        /// </summary>
        NONE,
        Building_Count_Total,
        Building_Count_Stage0,
        Building_Count_Stage1,
        Building_Count_Stage2,
        Building_Count_Storage,
        Building_Count_Stable,
        Building_Count_Paddock,
        Building_Count_Field,
        Building_Count_Decoration,
        Building_Count_Manure,
        Building_Count_Silo,
        Building_Count_SaddleRoom,
        Building_Count_UnderConstruction,
        Buildings_Painted,
        Resource_Hay,
        Resource_Straw,
        Resource_TotalDeliveries,
        Resource_TotalSpeedDeliveries,
        Resource_HayDelivered,
        Resource_StrawDelivered,
        Resource_PowerFood,
        Resource_Money,
        Resource_MoneyUnclaimed,
        Resource_MortgageTotal,
        Resource_MortgageLeft,
        Customers_Pension,
        Customers_Riders,
        Customers_Enable_Pension,
        Customers_Enable_Riders,
        Horses_Pension,
        Horses_Personal,
        Horses_Total,
        Horses_CaredFor,
        Horses_CaredFor_ByPlayer,
        Employees_Caregivers,
        Employees_Trainers,
        Employees_Total,
        Employees_TotalVacancies,
        Player_Level,
        Player_Experience,
        Time_Month,
        Time_Day,
        Time_Hour,
        Grass,
        Tiles,
        Tiles_Placed,
        Manure_StoredAmount,
        Manure_EmptyingVisits,
        Manure_EmptyingSpeedVisits,
        Manure_EmptiedStorages,
        Manure_EmptiedManure,
        SocialMedia_Posts,
        Land_RealtorVisits,
        Land_Purchased,
    }

    public enum UnlockType
    {
        NONE,
        Boost_CustomerSatisfaction1,
        Boost_CustomerSatisfaction2,
        Boost_Popularity1,
        Boost_Popularity2,
        Boost_Appeal1,
        Boost_Appeal2,
        Boost_Horse_Happiness1,
        Boost_Horse_Happiness2,
        Boost_Horse_Health1,
        Boost_Horse_Health2,
        Boost_Money1,
        Boost_Money2,
        Boost_Storage_Capacity,
        Buildings_Decoration,
        Buildings_Doghouse,
        Buildings_Fields,
        Buildings_Lawnmower,
        Buildings_Mailbox,
        Buildings_ManureStorage,
        Buildings_PaddockBig,
        Buildings_PaddockSmall,
        Buildings_Shed,
        Buildings_StableBig,
        Buildings_StableSmall,
        Buildings_Storage,
        Buildings_Windmill,
        Buildings_Stage1,
        Buildings_Stage2,
        Buildings_Paint,
        BuyLand_FirstRing,
        BuyLand_SecondRing,
        Customers_Pension,
        Customers_Riders,
        Employees_Caregivers,
        Employees_Trainers,
        Financial_Mortgage,
        Horses_Buy,
        Horses_Discount,
        Horses_Unicorn,
        Service_Manure,
        Service_Manure_Speed,
        Service_Delivery,
        Service_Delivery_Speed,
        Service_Delivery_Discount,
        Tiles_Advanced,
        SocialMedia,
        /// <summary>
        /// An alias with the same value 0 as NONE, adding no new number; either name parses to the
        /// same value.
        /// </summary>
        None = NONE
    }
}
