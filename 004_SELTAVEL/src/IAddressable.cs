/*
 * Contract for objects that report a string key for a prefab.
 */
namespace SELTAVEL
{
    public interface IAddressable
    {
        string Get_PrefabKey();
    }
}
