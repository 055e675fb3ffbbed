/*
 * Bobs an icon with RhythmManager.BounceCount and turns it toward the main camera's rotation. On
 * enable it caches the camera's direction, snaps to it and subscribes to CameraControls rotation
 * events to refresh the cache. Update then eases the rotation toward the cached value, so camera
 * movement without such an event is not followed.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class WorldIcon : MonoBehaviour
    {
        readonly Vector3 minPosition = Vector3.zero;
        readonly Vector3 maxPosition = new Vector3(0f, 0.25f, 0f);

        [SerializeField] Transform moveTransform = null;
        [SerializeField] Transform rotateTransform = null;

        Vector3 cameraForward;
        Quaternion cameraQuaternion;

        //------------------------------------------------------------------
        // Mono
        //------------------------------------------------------------------
        private void OnEnable()
        {
            on_CameraRotation(0f);
            rotateTransform.forward = cameraForward;
            CameraControls.onRotationChange.AddListener(on_CameraRotation);
        }

        private void OnDisable()
        {
            CameraControls.onRotationChange.RemoveListener(on_CameraRotation);
        }

        void on_CameraRotation(float angle)
        {
            cameraForward = Camera.main.transform.forward;
            cameraQuaternion = Camera.main.transform.rotation;
        }

        private void Update()
        {
            moveTransform.localPosition = Vector3.Lerp(minPosition, maxPosition, RhythmManager.BounceCount);
            // Quaternion.Lerp with 5 × deltaTime closes about 8% of the remaining angle per frame
            // at 60 frames per second, giving a smooth catch-up rather than a snap.
            rotateTransform.rotation = Quaternion.Lerp(rotateTransform.rotation, cameraQuaternion, 5f * Time.deltaTime);
        }
    }
}
