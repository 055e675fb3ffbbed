// Stand-in for the engine's Space: whether Transform.Rotate turns about the object's own axes or the world's.
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
