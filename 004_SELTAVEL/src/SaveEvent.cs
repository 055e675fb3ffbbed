namespace SELTAVEL
{
    /// <summary>
    /// A saved game event as the event dashboard lists it: its EventType number, texts, the
    /// experience it needs, its weight, duration in days, cost and percentage.
    /// </summary>
    public class SaveEvent : ReadWriteSaveData
    {
        // -KeyPoint- Keys
        public const string dataKey = "event";


        // -KeyPoint- Variables
        private SavableInt type = new SavableInt("type");
        private SavableString title = new SavableString("title");
        private SavableString description = new SavableString("description");
        private SavableInt requiredExperience = new SavableInt("required_exp");
        private SavableInt weight = new SavableInt("weight");
        private SavableInt duration = new SavableInt("duration");
        private SavableInt cost = new SavableInt("cost");
        private SavableInt percentage = new SavableInt("percentage");

        // -KeyPoint- Properties
        public int Type => type.value;
        public string Title => title.value;
        public string Description => description.value;
        public int RequiredExperience => requiredExperience.value;
        public int Weight => weight.value;
        public int Duration => duration.value;
        public int Cost => cost.value;
        public int Percentage => percentage.value;


        // -KeyPoint- Implementation: ReadWriteSaveData
        public override string Get_DataKey()
        {
            return dataKey;
        }
    }
}
