/*
 * Finds the first item in a sequence whose prefab key equals the given key and returns true with
 * it, or logs the key and returns false with the default value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public static class AddressableUtility
    {
        public static bool Get_Prefab<T>(string key, IEnumerable<T> prefabs, out T prefab)
            where T : IAddressable
        {
            foreach (T prefabOption in prefabs)
            {
                if (prefabOption.Get_PrefabKey() == key)
                {
                    prefab = prefabOption;
                    return true;
                }
            }
            Debug.LogError(key);
            prefab = default(T);
            return false;
        }
    }
}
