using UnityEngine;

namespace Beldato.Common
{
    /// <summary>
    /// Keeps the creature on the ground: each frame, after the walking, casts a ray down from above the
    /// creature, puts it on the hit point and turns its up toward the surface normal, keeping its heading.
    /// The creature's own colliders are skipped.
    /// </summary>
    public class Common_SurfaceRotation : MonoBehaviour
    {
        [Tooltip("Height above the creature that the ray starts from.")]
        public float rayHeight = 5f;
        [Tooltip("Length of the ray down.")]
        public float rayLength = 50f;
        [Tooltip("Height of the creature's pivot above the ground.")]
        public float groundOffset = 0f;
        [Tooltip("How fast the up turns to the surface normal; 0 turns at once.")]
        public float alignSpeed = 10f;
        public LayerMask groundLayers = Physics.DefaultRaycastLayers;

        private bool isGrounded;
        private Vector3 groundNormal = Vector3.up;

        public bool Get_IsGrounded() => isGrounded;
        public Vector3 Get_GroundNormal() => groundNormal;

        private void LateUpdate()
        {
            isGrounded = get_GroundHit(out RaycastHit hit);
            if (!isGrounded) return;
            groundNormal = hit.normal;
            transform.position = hit.point + hit.normal * groundOffset;

            // Heading kept: the forward seen from above, lifted onto the surface.
            Vector3 forward = transform.forward;
            Vector3 flat = new Vector3(forward.x, 0f, forward.z);
            if (flat.sqrMagnitude < 1e-6f) flat = Vector3.Cross(transform.right, Vector3.up);
            Vector3 onSurface = flat - Vector3.up * (Vector3.Dot(flat, hit.normal) / Mathf.Max(hit.normal.y, 0.01f));
            Quaternion aligned = Quaternion.LookRotation(onSurface, hit.normal);
            transform.rotation = alignSpeed <= 0f ? aligned : Quaternion.Slerp(transform.rotation, aligned, Mathf.Clamp01(alignSpeed * Time.deltaTime));
        }

        private bool get_GroundHit(out RaycastHit groundHit)
        {
            foreach (RaycastHit hit in Physics.RaycastAll(transform.position + Vector3.up * rayHeight, Vector3.down, rayLength, groundLayers))
            {
                if (hit.transform.IsChildOf(transform)) continue;
                groundHit = hit;
                return true;
            }
            groundHit = default;
            return false;
        }
    }
}
