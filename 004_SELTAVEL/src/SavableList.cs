using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELTAVEL
{
    /// <summary>
    /// A savable list, saved as a JSON array. It starts as a copy of its default, so changing the
    /// list never changes the default.
    /// </summary>
    public abstract class SavableList<T> : Savable<List<T>>
    {
        public int length => value.Count;

        protected SavableList(string key, List<T> defaultValue) : base(key, defaultValue != null ? new List<T>(defaultValue) : new List<T>()) { }

        public bool Get_ContainsValue(T item)
        {
            return value.Contains(item);
        }

        public T Get_Value(int index)
        {
            return value[index];
        }

        public void Do_AddValue(T item)
        {
            value.Add(item);
        }

        public void Do_RemoveValue(T item)
        {
            value.Remove(item);
        }

        protected override string get_StringValue()
        {
            return JsonConvert.SerializeObject(value);
        }

        protected override bool do_SetStringValue(string raw)
        {
            List<T> parsed = JsonConvert.DeserializeObject<List<T>>(raw);
            if (parsed == null)
            {
                return false;
            }

            value = parsed;
            return true;
        }
    }
}
