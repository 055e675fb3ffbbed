/*
 * Keeps two persisted lists of keyed entries: dates, stored as day counts, and boolean flags.
 * Getters scan the list linearly and return the first entry whose key matches, or a fallback when
 * none does. Setters update a matching entry in place or append a new one, so keys stay unique as
 * long as they are written only through these setters. Do_ReadData replaces both lists wholesale
 * from the save file, and Do_WriteData writes them back.
 */
using MHUtils;
using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL
{
    public class LogicManager : Singleton<LogicManager>
    {
        // -KeyPoint- Variables
        private List<SaveDate> savedDates = new List<SaveDate>();
        private List<SaveFlag> savedFlags = new List<SaveFlag>();




        // -KeyPoint- Saving
        public void Do_ReadData(SaveFile saveFile)
        {
            // These literal keys have to match the keys the entries are written under, or loading
            // finds nothing and the lists come back empty.
            savedDates = ReadWriteUtility.Do_ReadData<SaveDate>("savedate", saveFile).ToList();
            savedFlags = ReadWriteUtility.Do_ReadData<SaveFlag>("saveflag", saveFile).ToList();
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            ReadWriteUtility.Do_WriteData(savedDates, saveFile);
            ReadWriteUtility.Do_WriteData(savedFlags, saveFile);
        }



        // -KeyPoint- Get
        public bool Get_SavedDate(string key, out GameDate date)
        {
            // Search data
            foreach (SaveDate saveDate in savedDates)
            {
                // Found
                if (saveDate.Key == key)
                {
                    date = saveDate.Date;
                    return true;
                }
            }

            // Not found
            date = GameDate.Null;
            // GameDate.Null marks a missing key, so callers should check the return value first.
            return false;
        }

        public bool Get_SavedDay(string key, out int day)
        {
            // Search data
            foreach (SaveDate saveDate in savedDates)
            {
                // Found
                if (saveDate.Key == key)
                {
                    day = saveDate.Day;
                    return true;
                }
            }

            // Not found
            day = -1;
            return false;
        }

        public bool Get_SavedFlag(string key, bool defaultValue = false)
        {
            // Search data
            foreach (SaveFlag saveFlag in savedFlags)
            {
                // Found
                if (saveFlag.Key == key)
                {
                    return saveFlag.Flag;
                }
            }

            // Not found
            return defaultValue;
        }



        // -KeyPoint- Set
        public void Do_SaveDate(string key, GameDate value)
        {
            // Stored as a total day count, so this is the same entry that Get_SavedDay and
            // Get_SavedDate read back.
            Do_SaveDate(key, value.Get_TotalDays());
        }

        /// <summary>
        /// Always returns true, whether an existing entry is updated or a new one is added.
        /// </summary>
        public bool Do_SaveDate(string key, int day)
        {
            // Search data
            foreach (SaveDate saveDate in savedDates)
            {
                // Replace
                if (saveDate.Key == key)
                {
                    saveDate.Set_Day(day);
                    return true;
                }
            }

            // Not found, create new
            savedDates.Add(new SaveDate(key, day));
            return true;
        }

        public bool Do_SaveFlag(string key, bool flag = true)
        {
            // Search data
            foreach (SaveFlag saveFlag in savedFlags)
            {
                // Replace
                if (saveFlag.Key == key)
                {
                    saveFlag.Set_Flag(flag);
                    return true;
                }
            }

            // Not found, create new
            savedFlags.Add(new SaveFlag(key, flag));
            return true;
        }
    }
}
