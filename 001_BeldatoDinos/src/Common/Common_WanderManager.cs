using System.Collections.Generic;
using UnityEngine;

namespace Beldato.Common
{
    /// <summary>
    /// The area creatures wander in: a box of areaSize around this object (height ignored), and the
    /// creatures registered with it. Creatures under this object, or with no manager of their own,
    /// register themselves on Start.
    /// </summary>
    public class Common_WanderManager : MonoBehaviour
    {
        [Tooltip("Size of the wander area (x and z) around this object's position.")]
        public Vector3 areaSize = new Vector3(20f, 0f, 20f);

        private readonly List<Common_WanderScript> creatures = new List<Common_WanderScript>();

        public IReadOnlyList<Common_WanderScript> Get_Creatures() => creatures;

        public void Do_Register(Common_WanderScript creature)
        {
            if (!creatures.Contains(creature)) creatures.Add(creature);
        }

        public void Do_Unregister(Common_WanderScript creature) => creatures.Remove(creature);

        /// <summary> A random point inside the area, at the manager's height. </summary>
        public Vector3 Get_RandomPoint()
        {
            Vector3 center = transform.position;
            return new Vector3(center.x + Random.Range(-0.5f, 0.5f) * areaSize.x, center.y, center.z + Random.Range(-0.5f, 0.5f) * areaSize.z);
        }

        /// <summary> Whether the point lies inside the area, seen from above. </summary>
        public bool Get_Contains(Vector3 point)
        {
            Vector3 center = transform.position;
            return Mathf.Abs(point.x - center.x) <= areaSize.x * 0.5f + 0.001f && Mathf.Abs(point.z - center.z) <= areaSize.z * 0.5f + 0.001f;
        }
    }
}
