/*
 * Publishes the direction toward the assigned light as the global shader vector _SunDir at start
 * and again after each frame's updates, logging an error once at start if no light is set.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class SetShadowDirection : MonoBehaviour
    {
        public Light sunLight;

        void Start()
        {
            if (sunLight != null)
            {
                Debug.Log($"_SunDir set to: {do_SetShadowDirection()}");
            }
            else
            {
                Debug.LogError("Directional Light not assigned!");
            }
        }

        // Set again each frame, after the sun has turned, so the shadows follow it through the day.
        void LateUpdate()
        {
            if (sunLight != null)
                do_SetShadowDirection();
        }

        Vector3 do_SetShadowDirection()
        {
            // The negated forward axis points from the scene toward the light.
            Vector3 shadowDir = -sunLight.transform.forward;

            // Keeps y away from zero: any magnitude under 0.0001 becomes -0.0001; w is 0, as for a
            // direction.
            if (Mathf.Abs(shadowDir.y) < 0.0001f)
                shadowDir.y = -0.0001f;

            Shader.SetGlobalVector("_SunDir", new Vector4(shadowDir.x, shadowDir.y, shadowDir.z, 0));
            return shadowDir;
        }
    }

}
