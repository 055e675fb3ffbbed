using MHUtils;

namespace SELTAVEL
{
    /// <summary>
    /// Hands out IDs that are unique within a save: it counts up from the last one given and
    /// saves that count, so a loaded game goes on where it left off. 0 is never given; it means
    /// no ID.
    /// </summary>
    public class IDGenerator : SingletonCreator<IDGenerator>
    {
        // -KeyPoint- Keys
        public const string dataKey = "idgenerator";


        // -KeyPoint- Variables
        private SavableInt lastID = new SavableInt("last_id", ID.nullValue);


        // -KeyPoint- Saving
        /// <summary>
        /// A save without the entry starts the count again.
        /// </summary>
        public void Do_ReadData(SaveFile saveFile)
        {
            lastID.value = ID.nullValue;
            ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }


        // -KeyPoint- Get
        public ID Get_NewID()
        {
            lastID.value++;
            return new ID(lastID.value);
        }
    }
}
