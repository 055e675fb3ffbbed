/*
 * Keeps groups of components linked by type, so that from any one member the others can be found.
 * Each ReferenceGroup maps a type to at most one MonoBehaviour, and ReferenceLinker holds every
 * group in one static set shared by all callers. A group is started with Do_CreateGroup, grown
 * with Do_AddToGroup and queried with Get_Reference, each finding the group through an instance
 * already in it; Do_DestroyGroup drops it. Matching uses the generic type argument, so an instance
 * is found only when passed under the same type it was added with.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public static class ReferenceLinker
    {
        private static HashSet<ReferenceGroup> referenceGroups = new HashSet<ReferenceGroup>();
        public static bool Get_Reference<T, I>(T checkInstance, out I reference) where T : MonoBehaviour where I: MonoBehaviour
        {
            // Only the first group holding checkInstance is consulted; if that group lacks type I,
            // the search stops with an error.
            foreach (ReferenceGroup referenceGroup in referenceGroups)
            {
                if (referenceGroup.Get_ContainsInstance(checkInstance) == false)
                    continue;
                
                if (referenceGroup.Get_Reference(out reference))
                    return true;

                Debug.LogError($"Reference not found");
                return false;
            }

            Debug.LogError($"No reference group found of checkinstance");
            reference = null;
            return false;
        }

        public static bool Do_DestroyGroup<T>(T checkInstance) where T : MonoBehaviour
        {
            foreach (ReferenceGroup referenceGroup in referenceGroups)
            {
                if (referenceGroup.Get_ContainsInstance(checkInstance) == false)
                    continue;
                // Returning straight after Remove leaves the loop before the enumerator can move
                // on over the changed set.
                referenceGroups.Remove(referenceGroup);
                return true;
            }

            return false;
        }
        
        public static bool Do_CreateGroup<T>(T firstInstance) where T : MonoBehaviour
        {
            foreach (ReferenceGroup referenceGroup in referenceGroups)
            {
                // An instance may start only one group.
                if (referenceGroup.Get_ContainsInstance(firstInstance) == false)
                    continue;
                
                Debug.LogError($"Instance is already part of referencegroup");
                return false;
            }

            ReferenceGroup newGroup = new ReferenceGroup();
            newGroup.Do_AddReference(firstInstance);
            referenceGroups.Add(newGroup);
            return true;
        }

        public static bool Do_AddToGroup<T, I>(T checkInstance, I instance) where T : MonoBehaviour where I : MonoBehaviour
        {
            foreach (ReferenceGroup referenceGroup in referenceGroups)
            {
                if (referenceGroup.Get_ContainsInstance(checkInstance) == false)
                    continue;
                
                // Returns true once a group is found, even if Do_AddReference turns away a
                // duplicate type and logs an error.
                referenceGroup.Do_AddReference(instance);
                return true;
            }

            Debug.LogError($"No reference group found of checkinstance");
            return false;
        }
    }

    public class ReferenceGroup
    {
        public Dictionary<System.Type, MonoBehaviour> references = new Dictionary<System.Type, MonoBehaviour>();

        public bool Get_ContainsInstance<T>(T instance) where T : MonoBehaviour
        {
            // The key is typeof(T), the compile-time type, not instance.GetType(); a component
            // added under a base type is not found when checked as its subclass.
            System.Type type = typeof(T);
            if (references.TryGetValue(type, out MonoBehaviour value) == false)
                return false;
            return value as T == instance;
        }

        public bool Get_Reference<T>(out T instance) where T : MonoBehaviour
        {
            System.Type type = typeof(T);
            if (references.TryGetValue(type, out MonoBehaviour value) == false) {
                instance = null;
                return false;
            }

            instance = value as T;
            return true;
        }

        public bool Do_AddReference<T>(T instance) where T : MonoBehaviour
        {
            System.Type type = typeof(T);
            // One component per type; a second of the same type is turned away, not swapped in.
            if (references.ContainsKey(type)) {
                Debug.LogError("Cannot have more than one reference per type");
                return false;
            }

            references.Add(type, instance);
            return true;
        }
    }

}
