/*
 * Contract receiving an integer rotation through a single callback method.
 */
namespace SELTAVEL
{
    public interface IRotatable
    {
        void On_Rotate(int rotation);
    }
}
