/*
 * Keeps a Unity Color and turns it into four comma-separated floats and back, always with the
 * invariant culture, so a locale that writes decimals with a comma cannot break the split.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Saves a colour as "r,g,b,a". A fully transparent black counts as no colour.
    /// </summary>
    public class SavableColor : Savable<Color>
    {
        public Color colorValue
        {
            get { return value; }
            set { this.value = value; }
        }

        public bool isNull => Get_IsNullColor(value);

        public SavableColor(string key, Color defaultValue) : base(key, defaultValue) { }

        public static bool Get_IsNullColor(Color color)
        {
            return color.r == 0f && color.g == 0f && color.b == 0f && color.a == 0f;
        }

        protected override string get_StringValue()
        {
            // The "R" format writes each channel so it parses back to the same float; (1, 0.5, 0,
            // 1) saves as "1,0.5,0,1".
            return string.Join(",", new[] { value.r, value.g, value.b, value.a }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)));
        }

        protected override bool do_SetStringValue(string raw)
        {
            string[] parts = raw.Split(',');
            float[] channels = new float[4];
            // Anything but exactly four parts fails before any parsing, so "1,0,0" is rejected and
            // the colour stays unchanged.
            if (parts.Length != 4)
            {
                return false;
            }
            for (int i = 0; i < 4; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out channels[i]))
                {
                    return false;
                }
            }

            // Set only after all four channels parse, so a bad channel never leaves a half-changed
            // colour.
            value = new Color(channels[0], channels[1], channels[2], channels[3]);
            return true;
        }
    }
}
