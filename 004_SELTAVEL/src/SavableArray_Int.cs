using System;
using Newtonsoft.Json;

namespace SELTAVEL
{
    /// <summary>
    /// A savable fixed-size int array, indexed by position or by an enum, and also used as a row
    /// of IDs. Loading fills the slots the array already has, so an array sized before the read
    /// keeps its size; an empty array takes the saved size.
    /// </summary>
    public class SavableArray_Int : Savable<int[]>
    {
        public SavableArray_Int(string key) : base(key, new int[0]) { }

        /// <summary>
        /// One slot for each value of the enum.
        /// </summary>
        public SavableArray_Int(string key, Type enumType) : base(key, new int[Enum.GetValues(enumType).Length]) { }

        public int Get_Value(Enum index)
        {
            return value[Convert.ToInt32(index)];
        }

        public bool Get_BoolValue(Enum index)
        {
            return Get_Value(index) != 0;
        }

        public ID Get_IDValue(int index)
        {
            return new ID(value[index]);
        }

        public void Do_SetIDValue(int index, ID id)
        {
            value[index] = id.Get_IntValue();
        }

        /// <summary>
        /// Calls the action for every slot holding an ID; empty slots are skipped.
        /// </summary>
        public void Do_IterateIDs(Action<ID> action)
        {
            foreach (int id in value)
            {
                if (id != ID.nullValue)
                {
                    action(new ID(id));
                }
            }
        }

        protected override string get_StringValue()
        {
            return JsonConvert.SerializeObject(value);
        }

        protected override bool do_SetStringValue(string raw)
        {
            int[] parsed = JsonConvert.DeserializeObject<int[]>(raw);
            if (parsed == null)
            {
                return false;
            }

            if (value == null || value.Length == 0)
            {
                value = parsed;
                return true;
            }

            Array.Copy(parsed, value, Math.Min(parsed.Length, value.Length));
            return true;
        }
    }
}
