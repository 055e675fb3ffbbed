/*
 * Adds three saved integers to the shared horse data: the day the listing starts, how many days it
 * runs and the asking price. Each is set once by the full constructor and then only read through
 * its property.
 */
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A horse offered for sale on the board: listed on day AvailableSince for AvailableFor days
    /// at Price. Buying turns it into a HorseData_Stabled under the same ID.
    /// </summary>
    public class HorseData_Available : HorseData
    {
        public const string dataKey = "horse_available";

        protected SavableInt        availableSince                          = new SavableInt("available_since");
        protected SavableInt        availableFor                            = new SavableInt("available_for");
        protected SavableInt        price                                   = new SavableInt("price");

        public int                  AvailableSince                          { get { return availableSince.value; } }
        public int                  AvailableFor                            { get { return availableFor.value; } }
        public int                  Price                                   { get { return price.value; } }

        public HorseData_Available() : base() { }
        /// <summary>
        /// The base constructor runs first and draws the new ID, name, gender and a variant from
        /// variantRange, whose upper bound is excluded. This body then sets only the three listing
        /// fields.
        /// </summary>
        public HorseData_Available(HorseType type, Vector2Int variantRange, int baseProductivity, int availableSince, int availableFor, int price) : base(type, variantRange, baseProductivity)
        {
            this.availableSince.value                       = availableSince;
            this.availableFor.value                         = availableFor;
            this.price.value                                = price;
        }

        /// <summary>
        /// Every offered horse reports this one shared key rather than a key of its own.
        /// </summary>
        public override string Get_DataKey()
        {
            return dataKey;
        }
    }
}
