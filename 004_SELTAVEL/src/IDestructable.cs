/*
 * Contract with one parameterless method that triggers the object's self-destruction.
 */
namespace SELTAVEL
{
    public interface IDestructable
    {
        void Do_SelfDestruct();
    }
}
