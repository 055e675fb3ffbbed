using System;

namespace SELTAVEL
{
    /// <summary>
    /// Saves the enum by name, so reordering the enum keeps old saves readable.
    /// </summary>
    public class SavableEnum<T> : Savable<T> where T : struct, Enum
    {
        public T EnumValue
        {
            get { return value; }
            set { this.value = value; }
        }

        public SavableEnum(string key, T defaultValue = default) : base(key, defaultValue) { }

        protected override string get_StringValue()
        {
            return value.ToString();
        }

        protected override bool do_SetStringValue(string raw)
        {
            if (!Enum.TryParse(raw, out T parsed))
            {
                return false;
            }

            value = parsed;
            return true;
        }
    }
}
