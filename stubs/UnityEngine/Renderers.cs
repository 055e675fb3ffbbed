// Stand-in for the engine's SpriteRenderer and TrailRenderer (Renderer itself is in Rendering.cs): nothing draws;
// a sprite renderer holds its sprite, a trail renderer the seconds a trail point lives. Headless there are no trail
// points, so Clear has none to remove.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary> Seconds a point of the trail lives. </summary>
        public float time { get; set; } = 5f;

        public void Clear() { }
    }
}
