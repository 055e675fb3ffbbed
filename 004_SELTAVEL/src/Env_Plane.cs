/*
 * Swaps the ground plane's material by camera distance and season. While enabled, it listens to
 * the camera's distance event and turns the distance into a level of detail from 0 to 2. It then
 * picks the first PlaneMaterials entry whose lod and season both match.
 */
using System;
using UnityEngine;

namespace SELTAVEL
{
    public class Env_Plane : MonoBehaviour
    {
        [SerializeField]
        private Renderer planeRenderer;
        [SerializeField]
        private PlaneMaterials[] placeMaterials;

        private int currentLOD;
        private int currentSeason;

        private void OnEnable()
        {
            CameraControls.onDistanceChange.AddListener(do_SetPlane);
        }

        private void OnDisable()
        {
            CameraControls.onDistanceChange.RemoveListener(do_SetPlane);
        }

        public void Do_ForceSeason(int season)
        {
            // Setting the field to something other than season makes the equality check in
            // do_SetPlane see a change, so the material is reapplied even when season is already
            // current.
            currentSeason = season + 1;
            do_SetPlane(currentLOD, season);
        }

        private int get_LOD(float cameraDistance)
        {
            // The absolute value is used, so -75 gives level 1 just as 75 does; 60 itself already
            // gives 1, and 100 gives 2.
            cameraDistance = Mathf.Abs(cameraDistance);

            if (cameraDistance < 60f)
            {
                return 0;
            }
            else if (cameraDistance < 100f)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        private Material get_Material()
        {
            foreach (PlaneMaterials placeMaterial in placeMaterials)
            {
                if (placeMaterial.lod == currentLOD && placeMaterial.season == currentSeason)
                {
                    return placeMaterial.material;
                }
            }

            // When no entry matches, this logs the pair and the renderer is given a null material.
            Debug.LogError($"{currentLOD}, {currentSeason}");
            return null;
        }

        private void do_SetPlane(float cameraDistance)
        {
            do_SetPlane(get_LOD(cameraDistance), currentSeason);
        }

        private void do_SetPlane(int newLOD, int newSeason)
        {
            // Both fields start at 0, so a request for level 0 and season 0 makes no change until
            // one of them has differed.
            if (newLOD == currentLOD && newSeason == currentSeason)
            {
                return;
            }

            currentLOD = newLOD;
            currentSeason = newSeason;

            do_SetPlaneMaterial();
        }

        private void do_SetPlaneMaterial()
        {
            Material material = get_Material();
            planeRenderer.sharedMaterial = material;
        }

        [Serializable]
        private class PlaneMaterials
        {
            public int lod;
            public int season;
            public Material material;
        }
    }
}
