/*
 * Shows the GameObjects in listingFor only while the camera is close enough to middlePoint and
 * zoomed in far enough. Start subscribes to the CameraControls move and zoom events for each
 * enabled check, and every event re-runs the same test. OnDestroy removes the same listeners. The
 * test also runs once at start, so the objects begin in the right state.
 */
using NaughtyAttributes;
using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
    public class CameraFocusListener : MonoBehaviour
    {
        [SerializeField] private Transform middlePoint;
        
        [SerializeField] private bool usePositionThreshold = true;
        [ShowIf("usePositionThreshold")]
        [SerializeField] private float positionThreshold = 10;
        
        [SerializeField] private bool useZoomThreshold = true;
        [ShowIf("useZoomThreshold")] 
        [SerializeField] private float zoomThreshold = 60;
        
        [SerializeField] private GameObject[] listeningFor;
        

        private void Start()
        {
            if(usePositionThreshold)
            {
                CameraControls.onPositionChange.AddListener(on_CameraMove); 
            }

            if (useZoomThreshold)
            {
                CameraControls.onDistanceChange.AddListener((on_CameraZoom));
            }
            Do_CheckThreshold();
        }

        /// <summary>
        /// Removal reads the same flags that Start used, so the flags must not change at runtime or
        /// the listeners removed will not match the ones added.
        /// </summary>
        private void OnDestroy()
        {
            if(usePositionThreshold)
            {
                CameraControls.onPositionChange.RemoveListener(on_CameraMove); 
            }

            if (useZoomThreshold)
            {
                CameraControls.onDistanceChange.RemoveListener(on_CameraZoom);
            }
        }

        public void Do_CheckThreshold()
        {
            do_SetEnabled(get_IsWithinThreshold());
        }

        private bool get_IsWithinThreshold()
        {
            var position = middlePoint.position;
            // A disabled check counts as passed, so with both checks off the objects always stay
            // active. Position compares middlePoint's x and z with the camera's 2D position, so
            // height is ignored. Zoom negates the distance: a distance of -40 becomes 40, which is
            // under 60 and passes.
            return (usePositionThreshold == false || Vector2.Distance(new Vector2(position.x, position.z), Singleton<CameraControls>.Instance.Get_CameraPosition()) < positionThreshold) && 
                   (useZoomThreshold == false || -Singleton<CameraControls>.Instance.Get_CameraDistance() < zoomThreshold);
        }

        private void do_SetEnabled(bool withinThreshold)
        {
            for(int i = 0; i < listeningFor.Length; i++)
            {
                // Each entry must be assigned, because a null element throws here.
                listeningFor[i].gameObject.SetActive(withinThreshold);
            }
        }
        
        private void on_CameraMove(Vector2 position)
        {
            Do_CheckThreshold();
        }

        private void on_CameraZoom(float distance)
        {
            Do_CheckThreshold();
        }
    }
}
