using System;
using System.Globalization;

namespace SELTAVEL
{
    /// <summary>
    /// What a save tells about itself: the day, the level and when it was saved.
    /// </summary>
    public class SaveFileInfo : ReadWriteSaveData
    {
        // -KeyPoint- Keys
        public const string dataKey = "savefileinfo";


        // -KeyPoint- Variables
        private SavableInt day = new SavableInt("day");
        private SavableInt level = new SavableInt("level");
        private SavableString saveDate = new SavableString("savedate");

        // -KeyPoint- Properties
        public int Day => day.value;
        public int Level => level.value;
        public string SaveDate => saveDate.value;


        // -KeyPoint- Constructors
        public SaveFileInfo() { }

        public SaveFileInfo(int day, int level)
        {
            this.day.value = day;
            this.level.value = level;
        }


        // -KeyPoint- Implementation: ReadWriteSaveData
        public override string Get_DataKey()
        {
            return dataKey;
        }


        // -KeyPoint- Methods
        /// <summary>
        /// Stamps the current UTC time, in round-trip format.
        /// </summary>
        public void Do_SetSaveDate()
        {
            saveDate.value = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }
    }
}
