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
                // Points from the scene toward the light.
                Vector3 shadowDir = -sunLight.transform.forward;

                // Keeps y at least 0.0001 in size; a horizontal light gets a small negative y.
                if (Mathf.Abs(shadowDir.y) < 0.0001f)
                    shadowDir.y = -0.0001f;

                Debug.Log($"_SunDir set to: {shadowDir}");

                // Set once in Start, so later rotation of the light is not picked up.
                Shader.SetGlobalVector("_SunDir", new Vector4(shadowDir.x, shadowDir.y, shadowDir.z, 0));
            }
            else
            {
                Debug.LogError("Directional Light not assigned!");
            }
        }
    }

}
