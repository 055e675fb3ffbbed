/*
 * Enumerates three lesson states, Sent, Busy and Started, valued zero to two.
 */
namespace SELTAVEL.PortfolioApp
{
    public enum LessonProgression
    {
        Sent,
        Busy,
        Started,
    }
}
