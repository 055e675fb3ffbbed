namespace MHUtils
{
    /// <summary>
    /// How an eased lerp is calculated: the curve for EaseTypes that name only a direction
    /// (Quadratic, Cubic, Polynomial = quartic, Back = overshoot, SmoothDamp = exponential,
    /// Smooth2nd = quadratic, SmootherStep = quintic; the others a sine curve), and how its time is
    /// counted: Unscaled and Lerp_Unscaled on unscaled time, so it runs while the game is paused,
    /// the others on scaled time.
    /// </summary>
    public enum CalculateType
    {
        Lerp,
        Lerp_Unscaled,
        Unscaled,
        Overwrite,
        Delayed,
        Multiple,
        CodeOptimized,
        SpeedPerSecond,
        Quadratic,
        Cubic,
        Polynomial,
        Back,
        SmoothDamp,
        Smooth2nd,
        SmootherStep,
    }
}
