using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One keyed value of a save entry. Values are kept as text, so a save reads the same in JSON
    /// whatever type wrote it.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class SaveFileValue
    {
        [SerializeField, JsonProperty] private string key;
        [SerializeField, JsonProperty] private string value;

        public string Key => key;
        public string Value => value;


        // -KeyPoint- Constructors
        public SaveFileValue() { }

        public SaveFileValue(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public SaveFileValue(string key, int value) : this(key, value.ToString(CultureInfo.InvariantCulture)) { }

        public SaveFileValue(string key, ID value) : this(key, value.Get_IntValue()) { }
    }
}
