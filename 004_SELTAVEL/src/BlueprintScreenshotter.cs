/*
 * Inspector-driven tool that spawns each prefab from buildings in turn, centres it at the origin
 * and saves a PNG of it under the persistent data path. Start disables game interaction, sets
 * walls to FullUp and spawns the first building. After that, the buttons rotate the building, snap
 * it (which also advances) or skip it. currentIndex and building carry state between these steps,
 * and the camera is moved whenever a slider value changes.
 */
using MHUtils;
using NaughtyAttributes;
using System;
using System.IO;
using UnityEngine;

namespace SELTAVEL
{
    public class BlueprintScreenshotter : MonoBehaviour
    {
        [SerializeField]
        private CameraControls cameraControls;

        [SerializeField]
        private Instance_Building[] buildings;

        [SerializeField]
        private Vector2Int resolution;

        [Range(-10, 10), OnValueChanged(nameof(do_SetCamera))]
        [SerializeField]
        private float positionX;

        [Range(-10, 10), OnValueChanged(nameof(do_SetCamera))]
        [SerializeField]
        private float positionY;

        [Range(0, 1.0f), OnValueChanged(nameof(do_SetCamera))]
        [SerializeField]
        private float zoom = 0.8f;

        private int currentIndex;

        private Instance_Building building;

        private void Start()
        {
            GameInteractable.Do_SetEnabled(false);
            WallState.Do_SetWallState(false, WallState.Value.FullUp);
            do_SpawnNext();
            cameraControls.Do_SetCamera(new Vector2(positionX - positionY, positionY - positionX), zoom, 0);
        }

        [Button("Rotate", EButtonEnableMode.Always)]
        private void do_Rotate()
        {
            if (building == null)
                return;

            building.Movement.Do_Rotate();
            // Rotation can move the middle point, so the building is re-centred by setting its
            // movement root to the negated local offset of that point.
            building.Movement.transform.position = -building.Movement.Get_MiddlePoint().localPosition;
        }

        [Button("Take Screenshot", EButtonEnableMode.Always)]
        private void do_Snap()
		{
            Texture2D texture = MHUtils.Singleton<ScreenshotCamera>.Instance.Do_TakeScreenshot(resolution, resolution.x, false);
            string path = $"{Application.persistentDataPath}/blueprint_{building.Get_PrefabKey()}.png";
            File.WriteAllBytes(path, texture.EncodeToPNG());
            Debug.Log(path);

            do_SpawnNext();
		}

        [Button("Next", EButtonEnableMode.Always)]
        private void do_SpawnNext()
        {
            if (building != null)
                Destroy(building.gameObject);

            // After the last prefab, the current building is still destroyed but nothing new is
            // spawned. The field then holds a destroyed object, which Unity's null check treats as
            // null, so Rotate does nothing.
            if (currentIndex >= buildings.Length) // Done!
                return;

            building = Instantiate(buildings[currentIndex]);
            building.Movement.transform.position = -building.Movement.Get_MiddlePoint().localPosition;

            currentIndex++;
        }

        private void do_SetCamera()
        {
            cameraControls.Do_SetCamera(new Vector2(positionX - positionY, positionX + positionY), zoom, 0);
        }
    }
}
