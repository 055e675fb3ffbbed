/*
 * Colours a button's graphics from a stored palette: Do_ApplyColors picks one ButtonColorsSet,
 * either the disabled set or a fresh blend of the default and pressed sets, and that set paints
 * each of the four graphic groups with its own colour. The asset itself is never changed by
 * applying, since the blend is a new set built on each call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MHUtils
{
    /// <summary>
    /// Colour palette of an MH_ButtonColored: a set for the default, pressed and disabled looks, blended by the
    /// button's press value.
    /// </summary>
    public class ButtonColors : ScriptableObject
    {
        [SerializeField] public ButtonColorsSet defaultSet = new ButtonColorsSet();
        /// <summary>
        /// Pressed is a darker version of the default look, so pressing dims the base and shadow
        /// colours (base 0.9 to 0.81, shadow 0.5 to 0.45).
        /// </summary>
        [SerializeField] public ButtonColorsSet pressedSet = new ButtonColorsSet(new Color(0.9f, 0.9f, 0.9f, 1f), new Color(0.9f, 0.9f, 0.9f, 1f), new Color(0.81f, 0.81f, 0.81f, 1f), new Color(0.45f, 0.45f, 0.45f, 1f));
        [SerializeField] public ButtonColorsSet disabledSet = new ButtonColorsSet(new Color(0.6f, 0.6f, 0.6f, 1f), new Color(0.8f, 0.8f, 0.8f, 1f), new Color(0.7f, 0.7f, 0.7f, 1f), new Color(0.4f, 0.4f, 0.4f, 1f));

        /// <summary>
        /// Disabled shows the disabled set; otherwise the default set blends toward the pressed set by pressedLerp.
        /// </summary>
        public void Do_ApplyColors(Graphic[] contentGraphics, Graphic[] highlightGraphics, Graphic[] baseGraphics, Graphic[] shadowGraphics, float pressedLerp, bool isEnabled)
        {
            // Disabled ignores pressedLerp entirely. Color.Lerp clamps t, so a pressedLerp below 0
            // or above 1 acts as 0 or 1. For example, at pressedLerp 0.5 the base channel blends
            // from 0.9 to 0.81 and gives 0.855.
            ButtonColorsSet set = isEnabled ? ButtonColorsSet.Get_Lerp(defaultSet, pressedSet, pressedLerp) : disabledSet;
            set.Do_ApplyColors(contentGraphics, highlightGraphics, baseGraphics, shadowGraphics);
        }
    }

    /// <summary>
    /// One look of a button: a colour for each of its four graphic groups.
    /// </summary>
    [System.Serializable]
    public class ButtonColorsSet
    {
        /// <summary>
        /// These values are the look of defaultSet, which uses the parameterless constructor.
        /// </summary>
        public Color contentColor = Color.white;
        public Color highlightColor = Color.white;
        public Color baseColor = new Color(0.9f, 0.9f, 0.9f, 1f);
        public Color shadowColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        public ButtonColorsSet() { }

        public ButtonColorsSet(Color contentColor, Color highlightColor, Color baseColor, Color shadowColor)
        {
            this.contentColor = contentColor;
            this.highlightColor = highlightColor;
            this.baseColor = baseColor;
            this.shadowColor = shadowColor;
        }

        /// <summary>
        /// Blends each of the four colours channel by channel, alpha included, and returns a new
        /// set so neither input is altered.
        /// </summary>
        public static ButtonColorsSet Get_Lerp(ButtonColorsSet from, ButtonColorsSet to, float t)
        {
            return new ButtonColorsSet(Color.Lerp(from.contentColor, to.contentColor, t), Color.Lerp(from.highlightColor, to.highlightColor, t),
                Color.Lerp(from.baseColor, to.baseColor, t), Color.Lerp(from.shadowColor, to.shadowColor, t));
        }

        public void Do_ApplyColors(Graphic[] contentGraphics, Graphic[] highlightGraphics, Graphic[] baseGraphics, Graphic[] shadowGraphics)
        {
            do_ApplyColor(contentGraphics, contentColor);
            do_ApplyColor(highlightGraphics, highlightColor);
            do_ApplyColor(baseGraphics, baseColor);
            do_ApplyColor(shadowGraphics, shadowColor);
        }

        private static void do_ApplyColor(Graphic[] graphics, Color color)
        {
            // A null group or a null entry is skipped, so a button may leave any group empty.
            if (graphics == null)
                return;

            foreach (Graphic graphic in graphics)
                if (graphic != null)
                    graphic.color = color;
        }
    }
}
