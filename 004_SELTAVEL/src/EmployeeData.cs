namespace SELTAVEL
{
    /// <summary>
    /// A caregiver or trainer: the character, the job and the level (1 to 3) that sets both how
    /// much work they do and what they cost.
    /// </summary>
    public abstract class EmployeeData : CharacterData
    {
        /// <summary>
        /// Weekly salary at level 1; each level above adds half of it.
        /// </summary>
        public const int baseWeeklySalary_Caregiver = 350;
        public const int baseWeeklySalary_Trainer = 490;

        /// <summary>
        /// Care capacity a caregiver spends per day at level 1; each level adds the same again.
        /// </summary>
        public const int careCapacityPerLevel = 20;

        protected SavableEnum<EmployeeType> employeeType = new SavableEnum<EmployeeType>("employee_type");
        protected SavableInt level = new SavableInt("level", 1);

        public EmployeeType EmployeeType => employeeType.EnumValue;
        public int Level => level.value;

        /// <summary>
        /// For example, a level 3 caregiver earns 350 + 2 * 175 = 700 a week.
        /// </summary>
        public int WeeklySalary
        {
            get
            {
                int baseSalary = EmployeeType == EmployeeType.Trainer ? baseWeeklySalary_Trainer : baseWeeklySalary_Caregiver;
                return baseSalary + (Level - 1) * baseSalary / 2;
            }
        }

        protected EmployeeData() { }
        protected EmployeeData(ID id, string characterName, Gender characterGender, int characterVariant, EmployeeType employeeType, int level)
            : base(id, characterName, characterGender, characterVariant)
        {
            this.employeeType.EnumValue = employeeType;
            this.level.value = UnityEngine.Mathf.Clamp(level, 1, 3);
        }

        /// <summary>
        /// A caregiver's care capacity for a day, or a trainer's ride blocks per day.
        /// </summary>
        public int Get_Productivity()
        {
            if (EmployeeType == EmployeeType.Trainer)
                return RideBlock.blocksPerDay;
            return careCapacityPerLevel * Level;
        }

        protected static CharacterType get_CharacterType(EmployeeType employeeType)
        {
            return employeeType == EmployeeType.Trainer ? CharacterType.Employee_Trainer : CharacterType.Employee_Caregiver;
        }
    }
}
