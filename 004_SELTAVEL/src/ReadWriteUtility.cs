using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELTAVEL
{
    /// <summary>
    /// Reads and writes an object's Savable fields (its own and its base classes', public or
    /// not) under a data key, and lists of IReadWriteSaveData under theirs.
    /// </summary>
    public static class ReadWriteUtility
    {
        private static readonly Dictionary<Type, FieldInfo[]> savableFields = new Dictionary<Type, FieldInfo[]>();


        // -KeyPoint- Object <-> SaveFileData
        /// <summary>
        /// Returns false when there is no data; savables whose key is missing keep their value.
        /// </summary>
        public static bool Do_ReadData(object instance, SaveFileData saveData)
        {
            if (saveData == null)
            {
                return false;
            }

            foreach (Savable savable in get_Savables(instance))
            {
                savable.Do_Load(saveData);
            }
            return true;
        }

        public static bool Do_WriteData(object instance, SaveFileData saveData)
        {
            foreach (Savable savable in get_Savables(instance))
            {
                savable.Do_Save(saveData);
            }
            return true;
        }

        public static bool Do_WriteData(string dataKey, object instance, out SaveFileData saveData)
        {
            saveData = new SaveFileData(dataKey);
            return Do_WriteData(instance, saveData);
        }


        // -KeyPoint- Object <-> SaveFile
        /// <summary>
        /// Reads the first entry under the key; returns false, leaving every value as it was, when
        /// the save has none.
        /// </summary>
        public static bool Do_ReadData(string dataKey, object instance, SaveFile saveFile)
        {
            if (!saveFile.Get_FirstSaveData(dataKey, out SaveFileData saveData))
            {
                return false;
            }

            return Do_ReadData(instance, saveData);
        }

        public static void Do_WriteData(string dataKey, object instance, SaveFile saveFile)
        {
            Do_WriteData(dataKey, instance, out SaveFileData saveData);
            saveFile.Do_AddData(saveData);
        }


        // -KeyPoint- Lists <-> SaveFile
        /// <summary>
        /// One new T for each entry under the key; entries that T declines to read are left out.
        /// </summary>
        public static IEnumerable<T> Do_ReadData<T>(string dataKey, SaveFile saveFile) where T : IReadWriteSaveData, new()
        {
            List<T> list = new List<T>();
            foreach (SaveFileData saveData in saveFile.Get_AllSaveData(dataKey))
            {
                T item = new T();
                if (item.Do_ReadData(saveData))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Each item goes under its own data key; items that decline to write are left out.
        /// </summary>
        public static void Do_WriteData<T>(IEnumerable<T> list, SaveFile saveFile) where T : IReadWriteSaveData
        {
            foreach (T item in list)
            {
                if (item.Do_WriteData(out SaveFileData saveData))
                {
                    saveFile.Do_AddData(saveData);
                }
            }
        }

        public static void Do_WriteData<T>(IEnumerable<T> list, string dataKey, SaveFile saveFile) where T : IReadWriteSaveData
        {
            foreach (T item in list)
            {
                if (item.Do_WriteData(dataKey, out SaveFileData saveData))
                {
                    saveFile.Do_AddData(saveData);
                }
            }
        }


        // -KeyPoint- Reflection
        private static IEnumerable<Savable> get_Savables(object instance)
        {
            return get_SavableFields(instance.GetType())
                .Select(field => field.GetValue(instance) as Savable)
                .Where(savable => savable != null);
        }

        private static FieldInfo[] get_SavableFields(Type type)
        {
            lock (savableFields)
            {
                if (savableFields.TryGetValue(type, out FieldInfo[] found))
                {
                    return found;
                }

                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Savable).IsAssignableFrom(field.FieldType))
                        {
                            fields.Add(field);
                        }
                    }
                }
                return savableFields[type] = fields.ToArray();
            }
        }
    }
}
