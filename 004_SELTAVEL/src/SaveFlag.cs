namespace SELTAVEL
{
    /// <summary>
    /// A flag stored under a string key, kept by LogicManager.
    /// </summary>
    public class SaveFlag : ReadWriteSaveData
    {
        // -KeyPoint- Keys
        public const string dataKey = "saveflag";


        // -KeyPoint- Variables
        private SavableString key = new SavableString("key");
        private SavableBool flag = new SavableBool("flag");

        // -KeyPoint- Properties
        public string Key => key.value;
        public bool Flag => flag.BoolValue;


        // -KeyPoint- Constructors
        public SaveFlag() { }

        public SaveFlag(string key, bool flag)
        {
            this.key.value = key;
            this.flag.BoolValue = flag;
        }


        // -KeyPoint- Implementation: ReadWriteSaveData
        public override string Get_DataKey()
        {
            return dataKey;
        }


        // -KeyPoint- Methods
        public void Set_Flag(bool flag)
        {
            this.flag.BoolValue = flag;
        }
    }
}
