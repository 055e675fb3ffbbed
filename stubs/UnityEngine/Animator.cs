// Stand-in for the engine's Animator: headless, it plays no animation; it keeps the parameters the code sets
// (floats, integers, bools) and its playback speed, so their values can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary> Playback speed multiplier; 0 freezes the animation. </summary>
        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInteger(string name, int value) => integers[name] = value;
        public void SetBool(string name, bool value) => bools[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public int GetInteger(string name) => integers.TryGetValue(name, out int v) ? v : 0;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }
}
