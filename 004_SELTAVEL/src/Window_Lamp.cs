/*
 * Lamp window that relies entirely on the base building window.
 */
namespace SELTAVEL
{
    public class Window_Lamp : Window_Building
    {

    }
}
