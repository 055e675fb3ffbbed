namespace SELTAVEL
{
    /// <summary>
    /// A field that saves itself under its key. ReadWriteUtility finds these on an object and
    /// reads or writes them all; a key missing from the save leaves the value as it was.
    /// </summary>
    public abstract class Savable
    {
        public readonly string key;

        protected Savable(string key)
        {
            this.key = key;
        }

        public void Do_Save(SaveFileData saveData)
        {
            saveData.Do_ModifyValue(new SaveFileValue(key, get_StringValue()));
        }

        public bool Do_Load(SaveFileData saveData)
        {
            if (saveData == null || !saveData.Get_Value(key, out string raw) || raw == null)
            {
                return false;
            }

            return do_SetStringValue(raw);
        }

        protected abstract string get_StringValue();

        protected abstract bool do_SetStringValue(string raw);
    }

    /// <summary>
    /// A savable holding one value, which starts at the default it was given.
    /// </summary>
    public abstract class Savable<T> : Savable
    {
        public T value;

        protected Savable(string key, T defaultValue) : base(key)
        {
            value = defaultValue;
        }
    }
}
