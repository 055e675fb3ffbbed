/*
 * Sizes and styles a clickable text pill. Do_Setup sets the icon and text, sets the left margin
 * from whether there is an icon, measures the text to set the pill's width, applies any colours
 * given, and stores the click action that OnPointerClick later invokes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class TextPill : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] Image background;
        [SerializeField] Image icon;       
        Action clickAction;

        /// <summary>
        /// Each call replaces the earlier setup. A null icon hides the icon object, and a null
        /// clickAction turns clicks off.
        /// </summary>
        public void Do_Setup(string newText, Sprite icon, Color? backgroundColor, Color? textColor, Action clickAction = null)
        {
            this.icon.sprite = icon;
            this.icon.gameObject.SetActive(icon != null);
            
            Vector4 margin = text.margin;
            // In TextMeshPro's margin, x is the left margin and z is the right: 50 on the left
            // leaves room for the icon, 20 otherwise.
            margin.x = icon != null ? 50 : 20;
            margin.z = 20;
            text.margin = margin;
            
            if (text != null)
            {
                text.text = newText;
            }
            
            if (text != null)
            {
                // Rebuilds the text mesh so the new string is laid out before its preferred width
                // is measured.
                text.ForceMeshUpdate();
                // Width is text plus the left and right margins, clamped between 100 and 400; with
                // an icon and 200 of text, 200 + 50 + 20 = 270.
                float width = Mathf.Clamp(text.GetPreferredValues(newText).x + (margin.x + margin.z), 100, 400);

                var thisRectT = GetComponent<RectTransform>();
                Vector2 size = thisRectT.sizeDelta;
                size.x = width;
                // Only the width changes; the height set in the layout is kept.
                thisRectT.sizeDelta = size;
            }
            

            // A null colour keeps the current one; a text colour also tints the icon.
            if (backgroundColor != null) this.background.color = backgroundColor.Value;
            if (textColor != null)
            {
                this.text.color = textColor.Value;
                this.icon.color = textColor.Value;
            }
            
            this.clickAction = clickAction;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            clickAction?.Invoke();
        }
    }
}
