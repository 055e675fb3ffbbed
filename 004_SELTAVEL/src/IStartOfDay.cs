namespace SELTAVEL
{
    /// <summary>
    /// Told by GameManagerBase when a new day starts, after the end-of-day screen.
    /// </summary>
    public interface IStartOfDay
    {
        void On_StartOfDay(int day);
    }
}
