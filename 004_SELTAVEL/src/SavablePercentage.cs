/*
 * Stores a percentage as whole points in the inherited int, and shows it as points, as a fraction
 * of 1 or as a Percentage built from the points.
 */
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Saves a percentage as its points, where 1000 points is 100%.
    /// </summary>
    public class SavablePercentage : SavableInt
    {
        public int PointsValue
        {
            get { return value; }
            set { this.value = value; }
        }

        public float PercentageValue
        {
            get { return value / 1000f; }
            // Rounds to the nearest point: 0.1234 becomes 123 points, and reading it back gives
            // 0.123.
            set { this.value = Mathf.RoundToInt(value * 1000f); }
        }

        public Percentage Percentage => new Percentage(value);

        public SavablePercentage(string key, float defaultPercentage = 0f) : base(key, Mathf.RoundToInt(defaultPercentage * 1000f)) { }
    }
}
