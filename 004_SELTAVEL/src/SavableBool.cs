/*
 * Holds a bool that saves as "true" or "false" and loads through bool.TryParse, which also accepts
 * other casings such as "TRUE".
 */
namespace SELTAVEL
{
    public class SavableBool : Savable<bool>
    {
        public bool BoolValue
        {
            get { return value; }
            set { this.value = value; }
        }

        public SavableBool(string key, bool defaultValue = false) : base(key, defaultValue) { }

        protected override string get_StringValue()
        {
            return value ? "true" : "false";
        }

        protected override bool do_SetStringValue(string raw)
        {
            // Text that is not a bool returns false and leaves the current value as it was.
            if (!bool.TryParse(raw, out bool parsed))
            {
                return false;
            }

            value = parsed;
            return true;
        }
    }
}
