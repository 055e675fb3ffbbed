using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// All entries of a save file under one data key, in the order they were added.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class SaveFileCategory
    {
        [SerializeField, JsonProperty] private string key;
        [SerializeField, JsonProperty] private List<SaveFileData> data = new List<SaveFileData>();

        public string Key => key;
        public int Count => data.Count;


        // -KeyPoint- Constructors
        public SaveFileCategory() { }

        public SaveFileCategory(string key)
        {
            this.key = key;
        }


        // -KeyPoint- Methods
        public void Do_AddData(SaveFileData saveData)
        {
            data.Add(saveData);
        }

        public IEnumerable<SaveFileData> Get_Data()
        {
            return data;
        }
    }
}
