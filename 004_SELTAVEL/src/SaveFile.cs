using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A whole save: categories of entries, each under a data key. It travels as UTF-8 JSON bytes.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class SaveFile
    {
        [SerializeField, JsonProperty] private List<SaveFileCategory> categories = new List<SaveFileCategory>();


        // -KeyPoint- Constructors
        public SaveFile() { }

        public SaveFile(IEnumerable<SaveFileCategory> categories)
        {
            this.categories = new List<SaveFileCategory>(categories);
        }


        // -KeyPoint- Get
        /// <summary>
        /// A save without a single entry counts as empty, so loading it starts a new game.
        /// </summary>
        public bool Get_IsEmpty()
        {
            return categories == null || categories.All(c => c == null || c.Count == 0);
        }

        public IEnumerable<SaveFileCategory> Get_Categories()
        {
            return categories;
        }

        public IEnumerable<SaveFileData> Get_AllSaveData(string key)
        {
            return categories.Where(c => c.Key == key).SelectMany(c => c.Get_Data());
        }

        public bool Get_FirstSaveData(string key, out SaveFileData saveData)
        {
            saveData = Get_AllSaveData(key).FirstOrDefault();
            return saveData != null;
        }


        // -KeyPoint- Set
        public void Do_AddData(SaveFileData saveData)
        {
            get_Category(saveData.Key).Do_AddData(saveData);
        }

        /// <summary>
        /// Files the entries under the given key, whatever their own key; an empty list still
        /// leaves the category in the save.
        /// </summary>
        public void Do_AddData(string key, IEnumerable<SaveFileData> saveData)
        {
            SaveFileCategory category = get_Category(key);
            foreach (SaveFileData data in saveData)
            {
                category.Do_AddData(data);
            }
        }

        private SaveFileCategory get_Category(string key)
        {
            SaveFileCategory category = categories.Find(c => c.Key == key);
            if (category == null)
            {
                category = new SaveFileCategory(key);
                categories.Add(category);
            }
            return category;
        }


        // -KeyPoint- Serialization
        public static byte[] Do_SerializeToBytes(SaveFile saveFile)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(saveFile));
        }

        public static SaveFile Do_DeserializeFromBytes(byte[] data)
        {
            return JsonConvert.DeserializeObject<SaveFile>(Encoding.UTF8.GetString(data));
        }
    }
}
