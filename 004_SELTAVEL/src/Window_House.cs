/*
 * Shows a house using only the shared building window behaviour.
 */
namespace SELTAVEL
{
    public class Window_House : Window_Building
    {
        public void Do_SetWindow(Instance_House house)
        {
            base.Do_SetWindow(house);
        }
    }
}
