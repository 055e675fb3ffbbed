// Stand-in for the engine's ParticleSystem: no particles are simulated; Play starts the system (and, by default,
// the particle systems below it) only while its object is active, as the engine does.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying => playing && gameObject.activeInHierarchy;

        public void Play(bool withChildren = true)
        {
            if (!withChildren) { playing = gameObject.activeInHierarchy; return; }
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
                system.playing = system.gameObject.activeInHierarchy;
        }
    }
}
