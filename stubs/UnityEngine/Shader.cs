// Stand-in for the engine's Shader: nothing is drawn, so a global shader property is a named value kept for
// whoever reads it back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();

        public static void SetGlobalVector(string name, Vector4 value) => globalVectors[name] = value;
        public static Vector4 GetGlobalVector(string name) => globalVectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero;
        /// <summary> The global vectors set so far (stand-in helper: the Player's screen prints them). </summary>
        public static IEnumerable<KeyValuePair<string, Vector4>> Get_GlobalVectors() => globalVectors;
    }
}
