namespace SELTAVEL
{
    /// <summary>
    /// The horse animator's "State" values. Walk with Vertical 0 is standing idle.
    /// </summary>
    public enum HorseStates
    {
        Walk,
        HeadDown,
        HeadShake,
        KnockedOut
    }
}
