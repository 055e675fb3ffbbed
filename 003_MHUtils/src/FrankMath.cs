/*
 * Builds the eased-progress function that Coroutines.Lerp calls each frame. CalcMethod first picks
 * an ease-in curve, taken from the EaseType when it names one and otherwise from the
 * CalculateType. It then wraps that curve as an in, out or in-out shape. The cubic helpers and the
 * colour Remap stand alone.
 */
using UnityEngine;

namespace MHUtils
{
    /// <summary>
    /// Easing curves over progress 0..1 (each gives 0 at 0 and 1 at 1) and the choice of curve for
    /// an EaseType and CalculateType.
    /// </summary>
    public static class FrankMath
    {
        public static float easeInCubic(float x) => x * x * x;
        public static float easeOutCubic(float x) => 1f - Mathf.Pow(1f - x, 3f);
        /// <summary>
        /// The two halves meet at x = 0.5, where both give 0.5, so the curve has no jump.
        /// </summary>
        public static float easeInOutCubic(float x) => x < 0.5f ? 4f * x * x * x : 1f - Mathf.Pow(-2f * x + 2f, 3f) / 2f;

        /// <summary> The color at value between inMin (colorA) and inMax (colorB), clamped. </summary>
        public static Color Remap(float inMin, float inMax, Color colorA, Color colorB, float value)
        {
            // InverseLerp clamps, so values outside inMin..inMax give colorA or colorB. For
            // example, with a range of 0..10, a value of 2.5 gives the colour a quarter of the way
            // to colorB.
            return Color.Lerp(colorA, colorB, Mathf.InverseLerp(inMin, inMax, value));
        }

        /// <summary>
        /// The EaseType gives the direction and, when it names one, the curve; otherwise the
        /// CalculateType gives the curve (see CalculateType).
        /// </summary>
        public static Coroutines.CalcMethod CalcMethod(EaseType easeType, CalculateType calculateType)
        {
            // The CalculateType lookup falls back to the sine curve and never returns null, so
            // easeIn is always set. Linear and None ignore it.
            Coroutines.CalcMethod easeIn = get_EaseIn(easeType) ?? get_EaseIn(calculateType);

            switch(easeType)
            {
                case EaseType.Linear:
                case EaseType.None:
                    return x => x;
                case EaseType.In:
                case EaseType.EaseIn:
                case EaseType.SineIn:
                case EaseType.Quadratic_In:
                case EaseType.QuadIn:
                    // At x of 1 or more the result is pinned to exactly 1, whatever the curve
                    // gives there.
                    return x => x >= 1f ? 1f : easeIn(x);
                case EaseType.Out:
                case EaseType.EaseOut:
                case EaseType.SineOut:
                case EaseType.Sine_Out:
                case EaseType.OutSine:
                case EaseType.Quadratic_Out:
                case EaseType.QuadOut:
                case EaseType.CubicOut:
                case EaseType.QuartOut:
                case EaseType.QuintOut:
                    // Out mirrors the in-curve. With the quadratic curve at x = 0.5, this gives 1
                    // - 0.25 = 0.75.
                    return x => x >= 1f ? 1f : 1f - easeIn(1f - x);
                default:
                    // This branch covers InOut, EaseInOut, Sine, Quadratic, QuadInOut, QUAD_InOut
                    // and CubicInOut. It runs the in-curve at double speed, then the mirrored
                    // curve. With the quadratic curve, x = 0.25 gives 0.125 and x = 0.75 gives
                    // 0.875.
                    return x => x >= 1f ? 1f : x < 0.5f ? easeIn(x * 2f) / 2f : 1f - easeIn(2f - x * 2f) / 2f;
            }
        }

        private static Coroutines.CalcMethod get_EaseIn(EaseType easeType)
        {
            switch(easeType)
            {
                case EaseType.Sine: case EaseType.SineIn: case EaseType.SineOut: case EaseType.Sine_Out: case EaseType.OutSine:
                    // CalculateType.Lerp falls to the sine default.
                    return get_EaseIn(CalculateType.Lerp);
                case EaseType.Quadratic: case EaseType.Quadratic_In: case EaseType.Quadratic_Out:
                case EaseType.QuadIn: case EaseType.QuadOut: case EaseType.QuadInOut: case EaseType.QUAD_InOut:
                    return get_EaseIn(CalculateType.Quadratic);
                case EaseType.CubicOut: case EaseType.CubicInOut:
                    return easeInCubic;
                case EaseType.QuartOut:
                    return x => x * x * x * x;
                case EaseType.QuintOut:
                    return x => x * x * x * x * x;
                default:
                    return null;
            }
        }

        private static Coroutines.CalcMethod get_EaseIn(CalculateType calculateType)
        {
            switch(calculateType)
            {
                case CalculateType.Quadratic: case CalculateType.Smooth2nd:
                    // Quadratic and Smooth2nd share the same curve.
                    return x => x * x;
                case CalculateType.Cubic:
                    return easeInCubic;
                case CalculateType.Polynomial:
                    return x => x * x * x * x;
                case CalculateType.SmootherStep:
                    return x => x * x * x * x * x;
                case CalculateType.Back:
                    // Back dips below 0 before rising to exactly 1 at x = 1; at x = 0.5 it gives
                    // about -0.088. Mirrored by EaseOut, this dip becomes the overshoot past 1
                    // near the end.
                    return x => 2.70158f * x * x * x - 1.70158f * x * x;
                case CalculateType.SmoothDamp:
                    // Without the guard, x = 0 would give 2^-10, about 0.001, rather than 0.
                    return x => x <= 0f ? 0f : Mathf.Pow(2f, 10f * x - 10f);
                default:
                    // Sine ease-in gives 0 at x = 0, 1 at x = 1, and about 0.293 at x = 0.5.
                    return x => 1f - Mathf.Cos(x * Mathf.PI / 2f);
            }
        }
    }
}
