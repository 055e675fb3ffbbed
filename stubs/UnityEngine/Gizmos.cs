// Stand-in for the engine's Gizmos, the editor's scene-view drawing: nothing renders here, so drawing is a no-op;
// the colour and matrix the code sets are kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
