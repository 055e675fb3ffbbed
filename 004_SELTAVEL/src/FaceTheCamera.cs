/*
 * Turns this object to match the main camera's viewing direction, either when the camera rotates
 * or on every managed update, as chosen by behaviour. The OnCameraRotate mode subscribes to the
 * static CameraControls rotation event and aligns once on enable. The Update mode registers with
 * UpdateManager at high priority instead. OnDisable undoes whichever registration matches the
 * current behaviour, so behaviour must not change while the component is enabled.
 */
using MHUtils;
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL
{
    public class FaceTheCamera : MonoBehaviour, IManagedUpdate, IRotatable
    {
        public enum Behaviour { NONE, OnCameraRotate, Update }
        [SerializeField] Behaviour behaviour = Behaviour.OnCameraRotate;

        //------------------------------------------------------------------
        // Mono
        //------------------------------------------------------------------
        protected virtual void OnEnable()
        {
            if (behaviour == Behaviour.NONE)
            {
                return;
            }

            if (behaviour == Behaviour.OnCameraRotate)
            {
                // Without a CameraControls instance the event is not used and no initial alignment
                // happens.
                if (Singleton<CameraControls>.Instance == null)
                {
                    return;
                }

                CameraControls.onRotationChange.AddListener(on_CameraRotation);
                Do_FaceCamera();
            }
            else if(behaviour == Behaviour.Update)
            {
                Singleton<UpdateManager>.Instance.Do_AddUpdate(this, UpdateManager.Priority.High);
            }
        }

        protected virtual void OnDisable()
        {
            if (behaviour == Behaviour.NONE)
            {
                return;
            }

            if (behaviour == Behaviour.OnCameraRotate)
            {
                if (Singleton<CameraControls>.Instance == null)
                {
                    return;
                }

                CameraControls.onRotationChange.RemoveListener(on_CameraRotation);
            }
            else if (behaviour == Behaviour.Update)
            {
                Singleton<UpdateManager>.Instance.Do_RemoveUpdate(this, UpdateManager.Priority.High);
            }
        }

        //------------------------------------------------------------------
        // Methods
        //------------------------------------------------------------------
        [ContextMenu("Face camera"), Button("Face camera")]
        public void Do_FaceCamera()
        {
            // This copies the camera's forward vector rather than looking at the camera, so every
            // such object stays parallel to the view.
            transform.forward = Camera.main.transform.forward;
        }

        public void On_Rotate(int rotation)
        {
            Do_FaceCamera();
        }
        void on_CameraRotation(float angle)
        {
            Do_FaceCamera();
        }

        public void On_ManagedUpdate()
        {
            Do_FaceCamera();
        }
    }
}
