namespace SELTAVEL
{
    /// <summary>
    /// A day stored under a string key, kept by LogicManager.
    /// </summary>
    public class SaveDate : ReadWriteSaveData
    {
        // -KeyPoint- Keys
        public const string dataKey = "savedate";


        // -KeyPoint- Variables
        private SavableString key = new SavableString("key");
        private SavableInt day = new SavableInt("day");

        // -KeyPoint- Properties
        public string Key => key.value;
        public int Day => day.value;
        public GameDate Date => new GameDate(day.value);


        // -KeyPoint- Constructors
        public SaveDate() { }

        public SaveDate(string key, int day)
        {
            this.key.value = key;
            this.day.value = day;
        }


        // -KeyPoint- Implementation: ReadWriteSaveData
        public override string Get_DataKey()
        {
            return dataKey;
        }


        // -KeyPoint- Methods
        public void Set_Day(int day)
        {
            this.day.value = day;
        }
    }
}
