/*
 * Defines a rectangle, centred on this object, in which tree positions are rejected.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class Env_Tree_Exclude : MonoBehaviour
    {
        [SerializeField] private Vector2 areaSize = new Vector2(10, 10);

        public bool Get_IsInsideArea(Vector2 position)
        {
            Vector2 offset = areaSize * 0.5f;
            Vector3 localPosition = transform.localPosition;

            // The x of position is compared with local x and its y with local z, and the edges
            // count as inside: a size of 10 at local x 2 covers x from -3 to 7.
            return position.x >= localPosition.x - offset.x && position.x <= localPosition.x + offset.x && position.y >= localPosition.z - offset.y && position.y <= localPosition.z + offset.y;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(new Vector3(0f, 0.05f, 0f), new Vector3(areaSize.x, 0.1f, areaSize.y));
        }
    }
}
