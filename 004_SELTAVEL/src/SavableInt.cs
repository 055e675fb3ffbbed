/*
 * Saves an int as invariant-culture digits and reads it back with int.TryParse; text out of int
 * range or not a whole number fails and keeps the old value.
 */
using System.Globalization;

namespace SELTAVEL
{
    public class SavableInt : Savable<int>
    {
        public SavableInt(string key, int defaultValue = 0) : base(key, defaultValue) { }

        protected override string get_StringValue()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        protected override bool do_SetStringValue(string raw)
        {
            if (!int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
            {
                return false;
            }

            value = parsed;
            return true;
        }
    }
}
