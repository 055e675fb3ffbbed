/*
 * Switches every tracked canvas object to screen-space-camera rendering with the given camera.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
public class CanvasObject : TrackInstances <CanvasObject> {
    [SerializeField] private Canvas canvas;

    public static void Do_SetCamera (Camera camera) {
        foreach (CanvasObject obj in _instanceList) {
            obj.canvas.renderMode = RenderMode.ScreenSpaceCamera;
            obj.canvas.worldCamera = camera;
        }
    }
}
}
