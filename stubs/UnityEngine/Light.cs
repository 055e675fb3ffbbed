// Stand-in for the engine's Light: nothing is lit headless; a light is its transform (the direction it shines
// along is transform.forward), its colour and its intensity.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }
}
