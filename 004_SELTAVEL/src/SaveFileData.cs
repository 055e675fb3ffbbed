using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One entry of a save file: a data key and its values, each under its own key.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class SaveFileData
    {
        [SerializeField, JsonProperty] private string key;
        [SerializeField, JsonProperty] private List<SaveFileValue> values = new List<SaveFileValue>();

        public string Key => key;


        // -KeyPoint- Constructors
        public SaveFileData() { }

        public SaveFileData(string key)
        {
            this.key = key;
        }

        public SaveFileData(string key, IEnumerable<SaveFileValue> values) : this(key)
        {
            foreach (SaveFileValue value in values)
            {
                Do_ModifyValue(value);
            }
        }


        // -KeyPoint- Methods
        /// <summary>
        /// Replaces the value with the same key, or adds it when there is none.
        /// </summary>
        public void Do_ModifyValue(SaveFileValue value)
        {
            int index = values.FindIndex(v => v.Key == value.Key);
            if (index < 0)
            {
                values.Add(value);
                return;
            }

            values[index] = value;
        }

        public bool Get_Value(string key, out string value)
        {
            SaveFileValue found = values.Find(v => v.Key == key);
            value = found?.Value;
            return found != null;
        }

        public string Get_Value(string key, string defaultValue)
        {
            return Get_Value(key, out string value) ? value : defaultValue;
        }
    }
}
