/*
 * Plain C# class, not a MonoBehaviour, with only an empty constructor.
 */
namespace SELTAVEL.PortfolioApp
{
    public class TabItemView
    {
        public TabItemView()
        {
        }
    }
}
