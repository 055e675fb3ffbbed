namespace SELTAVEL
{
    /// <summary>
    /// An employee on the payroll since a day; paid weekly by the FinanceManager.
    /// </summary>
    public class EmployeeData_Hired : EmployeeData
    {
        public const string dataKey = "employee_hired";

        private SavableInt hiredOnDay = new SavableInt("hired_on");

        public int HiredOnDay => hiredOnDay.value;
        public GameDate HiredOnDate => new GameDate(hiredOnDay.value);

        public EmployeeData_Hired() { }
        /// <summary>
        /// Keeps the applicant's ID, look, name, job and level.
        /// </summary>
        public EmployeeData_Hired(EmployeeData_Available available, int hiredOnDay, int level)
            : base(available.Get_ID(), available.CharacterName, available.CharacterGender, available.CharacterVariant, available.EmployeeType, level)
        {
            this.hiredOnDay.value = hiredOnDay;
        }

        public override string Get_DataKey() => dataKey;

        /// <summary>
        /// Firing costs one week's salary.
        /// </summary>
        public int Get_FireCost() => WeeklySalary;
    }
}
