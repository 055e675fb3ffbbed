using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Shows a LocString in the text component on the same object. A text set up in the scene keeps
    /// its table and key in locString and is looked up when enabled, so it shows the loaded
    /// tables; Do_SetText replaces it from code.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizationText : MonoBehaviour
    {
        [SerializeField] private LocString locString;

        private TMP_Text textComponent;

        private void OnEnable()
        {
            do_UpdateText();
        }

        public void Do_SetText(LocString text)
        {
            locString = text ?? LocString.Null;
            do_UpdateText();
        }

        /// <summary>
        /// Fills {0} of the current text, keeping its table and key.
        /// </summary>
        public void Do_SetParameter(params string[] parameters)
        {
            locString = new LocString(locString?.localizationFileName, locString?.key, parameters);
            do_UpdateText();
        }

        private void do_UpdateText()
        {
            if (locString == null)
                return;
            get_TextComponent().text = locString.Get_String();
        }

        private TMP_Text get_TextComponent()
        {
            if (textComponent == null)
                textComponent = GetComponent<TMP_Text>();
            return textComponent;
        }
    }
}
