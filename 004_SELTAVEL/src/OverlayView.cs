/*
 * Caches the CanvasGroup, which RequireComponent guarantees on this object, once in Awake.
 */
using UnityEngine;

namespace SELTAVEL
{
    [RequireComponent(typeof(CanvasGroup))]
    public class OverlayView : MonoBehaviour
    {        
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }
}
