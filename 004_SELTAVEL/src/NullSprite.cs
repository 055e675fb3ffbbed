/*
 * Loads the default_procedural sprite from Resources on first use and caches it; a failed load is
 * retried on the next call.
 */
using UnityEngine;

namespace SELTAVEL 
{
    public static class NullSprite
    {
        private static Sprite _instance;

        public static Sprite Instance()
        {
            if (_instance == null) 
            {
                _instance = Resources.Load<Sprite>("default_procedural");
            }
            return _instance;
        }
    }
}
