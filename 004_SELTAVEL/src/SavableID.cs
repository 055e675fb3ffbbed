/*
 * Stores an ID as its integer, written and parsed with the invariant culture. It starts as
 * ID.Null, and text that is not a whole int leaves the current ID in place.
 */
using System.Globalization;

namespace SELTAVEL
{
    /// <summary>
    /// Saves an ID as its number, under "id" unless another key is given.
    /// </summary>
    public class SavableID : Savable<ID>
    {
        public ID IdValue
        {
            get { return value; }
            set { this.value = value; }
        }

        public SavableID() : this(ID.idKey) { }

        public SavableID(string key) : base(key, ID.Null) { }

        protected override string get_StringValue()
        {
            return value.Get_IntValue().ToString(CultureInfo.InvariantCulture);
        }

        protected override bool do_SetStringValue(string raw)
        {
            // NumberStyles.Integer allows a leading sign and surrounding spaces, but no decimals
            // or thousands separators.
            if (!int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
            {
                return false;
            }

            value = new ID(parsed);
            return true;
        }
    }
}
