/*
 * Defines a tab-style UI Toolkit element usable from UXML, with its label text and hover colour
 * both settable as attributes. The constructor builds its look, a child label and its pointer
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace SELTAVEL
{
    [UxmlElement]
    public partial class UITabButton : VisualElement
    {
        [UxmlAttribute]
        public string Label { get => _labelText; set { _labelText = value; if (_label != null) _label.text = value; } }
        private string _labelText = "Tab Button";

        [UxmlAttribute]
        public Color AccentColor { get; set; } = Color.yellow;

        private readonly Label _label;

        public UITabButton()
        {
            RegisterCallback<ClickEvent>(evt => { Debug.Log("WAAUUUUWWWW"); });
            RegisterCallback<MouseOverEvent>((MouseOverEvent evt) =>
            {
                Debug.Log("MOUSE OVER");
                style.backgroundColor = AccentColor;
            });
            RegisterCallback<MouseLeaveEvent>((MouseLeaveEvent evt) =>
            {
                style.backgroundColor = Color.white;
            });
            style.backgroundColor = new StyleColor(new Color(1, 1, 1, 1));
            style.borderTopLeftRadius = 5;
            style.borderTopRightRadius = 5;
            style.minHeight = 60;
            style.minWidth = 120;
            style.borderTopWidth = 5;
            style.borderTopColor = new Color(1, 1, 0, 1);
            
            // UXML attribute values are applied after the constructor, so the label starts with
            // the default text and is then updated through the Label setter.
            _label = new Label(Label)
            {
                style =
                {
                    unityFontStyleAndWeight = FontStyle.Bold,
                    unityTextAlign = TextAnchor.MiddleCenter,
                    flexGrow = 1,
                }
            };
            Add(_label);
        }
        
        void OnMouseEnter(MouseOverEvent evt)
        {
            Debug.Log("MOUSE OVER");
            style.backgroundColor = AccentColor;
        }
        
        void OnMouseLeave(MouseLeaveEvent evt)
        {
            style.backgroundColor = Color.white;
        }
    }
}
