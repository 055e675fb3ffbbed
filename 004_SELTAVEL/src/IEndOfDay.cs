namespace SELTAVEL
{
    /// <summary>
    /// Told by GameManagerBase when the day ends, before the day counter moves on, so day is still
    /// the day that ends.
    /// </summary>
    public interface IEndOfDay
    {
        void On_EndOfDay(int day);
    }
}
