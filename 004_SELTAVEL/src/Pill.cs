/*
 * Holds the look of a pill label; setting LabelText stores the string in the serialized field and
 * pushes it to the TextMeshPro text at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Pill : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI text;
        public string LabelText
        {
            get { return labelText; }
            set
            {
                labelText = value;
                // The null check lets the label be set before a text reference is assigned, or
                // without one.
                if (text != null)
                {
                    text.text = labelText;
                }
            }
        }

        [SerializeField] private Color backgroundColor;
        [SerializeField] private Sprite iconSprite;
        [SerializeField] private string labelText;
    }
}
