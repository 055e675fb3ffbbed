/*
 * Saves a string as it is; loading takes any stored text, an empty one included, and never fails
 * once a value is found.
 */
namespace SELTAVEL
{
    public class SavableString : Savable<string>
    {
        public SavableString(string key, string defaultValue = "") : base(key, defaultValue) { }

        protected override string get_StringValue()
        {
            return value;
        }

        protected override bool do_SetStringValue(string raw)
        {
            value = raw;
            return true;
        }
    }
}
