using System;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A text named by a localization table and a key, with optional parameters that replace {0},
    /// {1}... in the table's text. It is looked up when shown, so it follows the loaded tables. A
    /// SKIP string holds text that is shown as given and never looked up.
    /// </summary>
    [Serializable]
    public class LocString
    {
        public string localizationFileName;
        public string key;
        public string[] parameters;
        [SerializeField] private bool skip;

        /// <summary>
        /// No table and no key: shows as an empty text.
        /// </summary>
        public static LocString Null => new LocString();

        public bool IsNull => !skip && string.IsNullOrEmpty(key);
        public bool IsSkipped => skip;

        public LocString()
        {
        }

        public LocString(string localizationFileName, string key, params string[] parameters)
        {
            this.localizationFileName = localizationFileName;
            this.key = key;
            this.parameters = parameters;
        }

        public static LocString SKIP(string text)
        {
            return new LocString(null, text) { skip = true };
        }

        public static LocString SKIP(object value)
        {
            return SKIP(value?.ToString());
        }

        /// <summary>
        /// The looked-up text with its parameters filled in. A key missing from its table (or a
        /// table that is not loaded) shows the key itself, so the gap is visible on screen.
        /// </summary>
        public string Get_String()
        {
            if (skip)
                return key ?? string.Empty;
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            if (!LocalizationManager.Get_Text(localizationFileName, key, out string text))
            {
                Debug.LogWarning($"Localization key not found: {localizationFileName} {key}");
                text = key;
            }

            return get_Formatted(text);
        }

        public override string ToString()
        {
            return Get_String();
        }

        private string get_Formatted(string text)
        {
            if (parameters == null)
                return text;
            for (int i = 0; i < parameters.Length; i++)
            {
                text = text.Replace("{" + i + "}", parameters[i]);
            }
            return text;
        }
    }
}
