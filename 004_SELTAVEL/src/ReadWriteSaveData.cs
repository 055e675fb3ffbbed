namespace SELTAVEL
{
    /// <summary>
    /// Base for saved data classes: their Savable fields are read and written by
    /// ReadWriteUtility, under the key from Get_DataKey unless the caller gives another.
    /// </summary>
    public abstract class ReadWriteSaveData : IReadWriteSaveData
    {
        public virtual bool Do_ReadData(SaveFileData saveData)
        {
            return ReadWriteUtility.Do_ReadData(this, saveData);
        }

        public virtual bool Do_WriteData(out SaveFileData saveData)
        {
            return Do_WriteData(Get_DataKey(), out saveData);
        }

        public virtual bool Do_WriteData(string dataKey, out SaveFileData saveData)
        {
            return ReadWriteUtility.Do_WriteData(dataKey, this, out saveData);
        }

        public abstract string Get_DataKey();
    }
}
