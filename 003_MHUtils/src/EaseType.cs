namespace MHUtils
{
    /// <summary>
    /// The shape of an eased lerp: a direction (In starts slow, Out ends slow, InOut both) and, for
    /// the named ones, the curve; EaseIn/EaseOut/EaseInOut and In/Out/InOut take their curve from
    /// the CalculateType. Linear and None follow time as it is.
    /// </summary>
    public enum EaseType
    {
        Linear,
        None,
        In,
        Out,
        InOut,
        EaseIn,
        EaseOut,
        EaseInOut,
        Sine,
        SineIn,
        SineOut,
        Sine_Out,
        OutSine,
        Quadratic,
        Quadratic_In,
        Quadratic_Out,
        QuadIn,
        QuadOut,
        QuadInOut,
        QUAD_InOut,
        CubicOut,
        CubicInOut,
        QuartOut,
        QuintOut,
    }
}
