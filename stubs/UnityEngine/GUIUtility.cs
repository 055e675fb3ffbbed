// Stand-in for the engine's GUIUtility clipboard: with no desktop, the copied text is kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
