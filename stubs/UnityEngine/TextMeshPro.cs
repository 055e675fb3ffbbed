// Stand-in for the TextMeshPro package (namespace TMPro): TMP_Text and its UI (TextMeshProUGUI) and world-space
// (TextMeshPro) components hold their string, margin and colour. Nothing renders, so sizes come from a fixed headless
// font measure: each character (rich-text tags left out) is half the font size wide, each line 1.2 font sizes high,
// and text wraps at the rect's width less the left and right margins. TMP_InputField holds its text; setting it
// fires onValueChanged when it changes, Select focuses the field, and Return while focused fires onSubmit.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        const float FontSize = 36f;

        [SerializeField]
        string m_text = string.Empty;
        [SerializeField]
        Vector4 m_margin;

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }

        /// <summary> Left, top, right and bottom margins. </summary>
        public Vector4 margin { get => m_margin; set { m_margin = value; SetVerticesDirty(); } }

        public float preferredWidth => GetPreferredValues(m_text).x;
        public float preferredHeight => GetPreferredValues(m_text).y;

        /// <summary> Size of the given text: its longest line unwrapped, its height wrapped at this rect's width. </summary>
        public Vector2 GetPreferredValues(string text)
        {
            string[] lines = Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty).Split('\n');
            float charWidth = FontSize * 0.5f;
            float wrapWidth = transform is RectTransform rectT ? rectT.rect.width - m_margin.x - m_margin.z : 0f;
            int lineCount = lines.Sum(l => wrapWidth >= charWidth ? Math.Max(1, (int)Math.Ceiling(l.Length * charWidth / wrapWidth)) : 1);
            return new Vector2(lines.Max(l => l.Length) * charWidth, lineCount * FontSize * 1.2f);
        }

        /// <summary> Rebuilds the text mesh; the headless measure is always current, so there is nothing to rebuild. </summary>
        public void ForceMeshUpdate(bool force = false, bool ignoreDisabledGameObjects = false) { }
    }

    /// <summary> Text drawn on a canvas. </summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary> Text drawn as a mesh in the world. </summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        static TMP_InputField focused;

        [SerializeField]
        string m_Text = string.Empty;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onSubmit = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        public bool isFocused => focused == this && isActiveAndEnabled;

        public override void Select()
        {
            base.Select();
            focused = this;
        }

        void Update()
        {
            if (isFocused && Input.GetKeyDown(KeyCode.Return)) onSubmit.Invoke(m_Text);
        }

        void OnDisable()
        {
            if (focused == this) focused = null;
        }
    }
}
