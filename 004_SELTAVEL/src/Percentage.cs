using System;
using System.Globalization;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A percentage kept in points, where 1000 points is 100%: new Percentage(90) is 9%, and
    /// new Percentage(0.09f) is the same.
    /// </summary>
    [Serializable]
    public struct Percentage
    {
        [SerializeField] private int points;

        public int PointsValue
        {
            get { return points; }
            set { points = value; }
        }

        public float PercentageValue => points / 1000f;

        public Percentage(int points)
        {
            this.points = points;
        }

        public Percentage(float percentage)
        {
            points = Mathf.RoundToInt(percentage * 1000f);
        }

        /// <summary>
        /// "9%", or "9.0%" with the decimal shown.
        /// </summary>
        public string Get_PercentageString(bool showDecimal = false)
        {
            float value = points / 10f;
            return (showDecimal ? value.ToString("0.0", CultureInfo.InvariantCulture) : Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture)) + "%";
        }
    }
}
