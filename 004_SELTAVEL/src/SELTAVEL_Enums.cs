/*
 * Game-wide enumerations covering modes, buildings, storage, computer programs, finances, VAT,
 * events, customers, mortgages, employees, characters and horse care and state. Most start with a
 * NONE member at 0 so an unassigned field reads as none; BuildingType, NotificationType,
 * EmployeeType, Gender and HorseType start directly with a real member instead.
 */
namespace SELTAVEL
{
    public enum GameMode
    {
        NONE,
        Default,
        Demo
    }

    public enum BuildingType
    {
        House,
        Shed,
        Board,
        Register,
        Storage,
        Stable_Small,
        Stable_Big,
        Paddock_Small,
        Paddock_Big,
        Field,
        Decoration,
        Mailbox,
        Doghouse
    }

    public enum StorageType
    {
        NONE,
        Hay,
        Straw
    }

    public enum ComputerProgram
    {
        NONE,
        SocialMedia,
        Info,
        Employees,
        Financials,
        Bank,
        Certificates,
        Deliveries,
        Customers,
        Portfolio,
        Lessons
    }

    public enum FinancialHistoryType
    {
        NONE,
        /// <summary>
        /// Because None reuses 0, it consumes no number: CHEAT is 1 and Exp_Rec_Wage is 2.
        /// </summary>
        None = NONE,
        CHEAT,
        Exp_Rec_Wage,
        Exp_Firing,
        Exp_Construction,
        Exp_Rec_Hay,
        Exp_Rec_Straw,
        Exp_BuyHorse,
        Exp_Rec_MortgagePayment,
        Exp_Rec_MortgageInterest,
        Exp_Rec_Energy,
        Exp_Rec_Insurance,
        Exp_Other,
        Inc_Rec_Pension,
        Inc_Rec_Riders,
        Inc_SellHorse,
        Inc_Loan,
        Inc_Other,
        Inc_Certificate,
        /// <summary>
        /// The Exp_ and Inc_ members are interleaved here; new members belong at the end, since
        /// moving one renumbers everything after it.
        /// </summary>
        Exp_Doctor,
        Exp_Permit,
        Exp_BuyLand,
        Exp_Delivery,
        Exp_Rec_ManureRemoval,
        Exp_Vacancy,
        Inc_Grandma,
        Inc_Reward,
        Exp_VAT
    }

    public enum VatType
    {
        NONE,
        Nine,
        TwentyOne,
        TwentyOneTwoThirds
    }

    public enum EventType
    {
        NONE,
        PriceChange_Hay,
        PriceChange_Straw,
        PriceChange_Construction,
        PriceChange_Horses,
        EmployeeAbsent_Caregiver,
        Cost_Doctor,
        Cost_Permit
    }

    public enum CustomerType
    {
        NONE,
        Pension,
        Rider
    }

    public enum MortgageType
    {
        NONE,
        Annuity,
        Linear
    }

    public enum MortgagePhase
    {
        NONE,
        Open,
        Repaying,
        Closed
    }

    public enum NotificationType
    {
        Info,
        Warning
    }

    public enum EmployeeType
    {
        Caregiver,
        Trainer
    }

    public enum ComplaintType
    {
        NONE,
        BitExpensive,
        VeryExpensive,
        Unaffordable,
        NoRideAvailable,
        HorseNotCaredFor
    }

    public enum CharacterType
    {
        NONE,
        NPC,
        Customer_Pension,
        Customer_Rider,
        Employee_Caregiver,
        Employee_Trainer
    }

    public enum Gender
    {
        Male,
        Female
    }

    public enum GrandmaVisitReason
    {
        NONE,
        /// <summary>
        /// Bailout is pinned to 10, leaving 1 to 9 unused, so its value does not depend on members
        /// declared before it.
        /// </summary>
        Bailout = 10,
    }

    public enum HorseCareType
    {
        NONE,
        PrimaryFood,
        PowerFood,
        Water,
        RemoveManure,
        PlaceStraw,
        Brush,
        Dentist,
        HoofSmith,
        Deworming,
        OutsideTime,
    }

    public enum HorseCarePhase
    {
        NONE,
        Satisfied,
        NeedsAttention,
        Overdue,
        Neglected,
        /// <summary>
        /// None and Null are aliases of NONE with value 0; Neglected stays 4 regardless.
        /// </summary>
        None = NONE,
        Null = NONE
    }

    public enum ExclemationState
    {
        NONE,
        Blue,
        Yellow,
        Orange,
        Red
    }

    public enum LetterStatus
    {
        NONE,
        Delivered,
        Read
    }

    public enum HorseType
    {
        Personal,
        Pension,
        /// <summary>
        /// EQ is another name for Personal, value 0, which is also the default since this enum has
        /// no NONE.
        /// </summary>
        EQ = Personal
    }

    public enum HorseState
    {
        NONE,
        InStable,
        InPaddock,
        InField
    }
}
