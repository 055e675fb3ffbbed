namespace SELTAVEL
{
    /// <summary>
    /// An applicant who answered a vacancy on a day and can be hired.
    /// </summary>
    public class EmployeeData_Available : EmployeeData
    {
        public const string dataKey = "employee_available";

        private SavableInt availableSinceDay = new SavableInt("available_since");

        public EmployeeData_Available() { }
        /// <summary>
        /// A new applicant with a random look and name for the job.
        /// </summary>
        public EmployeeData_Available(EmployeeType employeeType, int availableSinceDay, int level)
            : this(employeeType, availableSinceDay, level, CharacterManager.Get_RandomGender(get_CharacterType(employeeType))) { }
        private EmployeeData_Available(EmployeeType employeeType, int availableSinceDay, int level, Gender gender)
            : base(IDGenerator.Instance.Get_NewID(), CharacterIdentity.Get_RandomName(gender), gender, CharacterManager.Get_RandomCharacterVariant(get_CharacterType(employeeType)), employeeType, level)
        {
            this.availableSinceDay.value = availableSinceDay;
        }

        public override string Get_DataKey() => dataKey;
    }
}
