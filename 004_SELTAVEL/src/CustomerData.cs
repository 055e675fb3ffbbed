/*
 * Holds one customer's state in savable fields, each under its own key, on top of the identity
 * kept by CharacterData. The parameterless constructor leaves every field at its savable default.
 * The other public constructors either take an explicit identity or draw a random gender, name,
 * look and difficulty. HorseCount is how many horses the customer brings, while horseIDs holds
 * only those already placed, so it can be shorter. The joined day and strikes are changed from
 * outside through the contract methods.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A customer: a boarder who keeps horses in the stables, or a rider who books rides on the
    /// fields. Difficulty is how demanding the customer is about price and care.
    /// </summary>
    public class CustomerData : CharacterData
    {
        /// <summary>
        /// The key CustomerManager uses to read and write its list of customers.
        /// </summary>
        public const string dataKey = "customer";

        private SavableEnum<CustomerType> customerType = new SavableEnum<CustomerType>("customer_type");
        private SavablePercentage customerDifficulty = new SavablePercentage("difficulty");
        private SavableInt horseCount = new SavableInt("horse_count");
        private SavableList_Int horseIDs = new SavableList_Int("horses");
        private SavableInt joinedDay = new SavableInt("joined_day");
        private SavableInt strikes = new SavableInt("strikes");

        public CustomerType CustomerType => customerType.EnumValue;
        public Percentage CustomerDifficulty => customerDifficulty.Percentage;
        public int HorseCount => horseCount.value;
        public int JoinedDay => joinedDay.value;
        public GameDate JoinedDate => new GameDate(joinedDay.value);
        public int Strikes => strikes.value;

        public CustomerData() { }
        public CustomerData(string characterName, Gender characterGender, string prefabKey, CustomerType customerType, Percentage customerDifficulty, int horseCount)
            : base(IDGenerator.Instance.Get_NewID(), characterName, characterGender, prefabKey)
        {
            do_SetCustomer(customerType, customerDifficulty, horseCount);
        }
        /// <summary>
        /// A random newcomer of the given type: random gender, look, name and difficulty.
        /// </summary>
        public CustomerData(CustomerType customerType, int horseCount)
            : this(customerType, horseCount, CharacterManager.Get_RandomGender(get_CharacterType(customerType))) { }
        /// <summary>
        /// The gender is drawn once and passed in, so the random name and the random look both use
        /// the same gender.
        /// </summary>
        private CustomerData(CustomerType customerType, int horseCount, Gender gender)
            : base(IDGenerator.Instance.Get_NewID(), CharacterIdentity.Get_RandomName(gender), gender, CharacterManager.Get_RandomCharacterVariant(get_CharacterType(customerType)))
        {
            // Range with ints excludes the maximum, so the difficulty is 0 to 1000 points, the
            // same range the clamp allows.
            do_SetCustomer(customerType, new Percentage(UnityEngine.Random.Range(0, 1001)), horseCount);
        }

        public override string Get_DataKey() => dataKey;

        #region Horses
        /// <summary>
        /// Slots of horses not placed yet give ID.Null.
        /// </summary>
        public ID Get_HorseID(int index)
        {
            // The bound is the number of stored IDs, not HorseCount, so a loop up to HorseCount
            // gets ID.Null for slots not yet placed.
            if (index < 0 || index >= horseIDs.length)
                return ID.Null;
            return new ID(horseIDs.Get_Value(index));
        }
        public bool Get_OwnsHorse(ID horseID) => horseIDs.Get_ContainsValue(horseID.Get_IntValue());

        public void Do_AddHorse(ID horseID)
        {
            // A horse already owned is skipped, so adding it twice keeps a single entry.
            if (!Get_OwnsHorse(horseID))
                horseIDs.Do_AddValue(horseID.Get_IntValue());
        }
        #endregion

        #region Contract
        public void Do_SetJoinedDay(int day) => joinedDay.value = day;
        /// <summary>
        /// There is no cap here; CustomerManager compares the total with strikesToLeave.
        /// </summary>
        public void Do_AddStrikes(int amount) => strikes.value += amount;
        public void Do_ClearStrikes() => strikes.value = 0;
        #endregion

        private void do_SetCustomer(CustomerType customerType, Percentage customerDifficulty, int horseCount)
        {
            this.customerType.EnumValue = customerType;
            // Points outside 0 to 1000 are clamped, for example 1200 is stored as 1000.
            this.customerDifficulty.PointsValue = Mathf.Clamp(customerDifficulty.PointsValue, 0, 1000);
            this.horseCount.value = horseCount;
        }

        private static CharacterType get_CharacterType(CustomerType customerType)
        {
            // Every type other than Rider gets the pension character type.
            return customerType == CustomerType.Rider ? CharacterType.Customer_Rider : CharacterType.Customer_Pension;
        }
    }
}
