// Stand-in for the DataCraft client library: its root namespace, which ID, InputManager, Instance_Stable and
// Instance_Storage import without calling anything in it.
namespace DataCraft
{
    internal static class DataCraftNamespace { }
}
