// Stand-in for the engine's Camera: Camera.main is the first enabled camera tagged "MainCamera". Nothing renders;
// the projection members map between screen, viewport and world with a plain perspective (or orthographic) view
// over a pixelWidth x pixelHeight screen.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.InstanceID).FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; }
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get; set; } = 1920;
        public int pixelHeight { get; set; } = 1080;
        public float aspect => (float)pixelWidth / pixelHeight;

        public void Render() { }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);

        /// <summary> Half the view's height at distance one (perspective) or in world units (orthographic). </summary>
        float get_HalfHeight() => orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float x = (2f * p.x / pixelWidth - 1f) * get_HalfHeight() * aspect;
            float y = (2f * p.y / pixelHeight - 1f) * get_HalfHeight();
            if (orthographic) return new Ray(transform.position + transform.rotation * new Vector3(x, y, 0f), transform.forward);
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        /// <summary> p.z is the distance in front of the camera. </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float scale = orthographic ? 1f : p.z;
            float x = (2f * p.x / pixelWidth - 1f) * get_HalfHeight() * aspect * scale;
            float y = (2f * p.y / pixelHeight - 1f) * get_HalfHeight() * scale;
            return transform.position + transform.rotation * new Vector3(x, y, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float scale = orthographic ? 1f : local.z;
            float x = local.x / (get_HalfHeight() * aspect * scale);
            float y = local.y / (get_HalfHeight() * scale);
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, local.z);
        }
    }
}
