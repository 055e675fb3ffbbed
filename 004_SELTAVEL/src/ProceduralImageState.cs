/*
 * Holds one image's sizing values; the constructor makes width and height positive and clamps
 * falloff, border and pixel size to at least zero, keeping the radius as given. Writing the public
 * fields directly skips these clamps.
 */
using UnityEngine;

namespace SELTAVEL
{
    internal struct ProceduralImageState
    {
        public float Width;
        public float Height;
        public float FallOffDistance;
        public Vector4 Radius;
        public float BorderWidth;
        public float PixelSize;

        public ProceduralImageState(float width, float height, float fallOffDistance, float pixelSize,
            Vector4 radius, float borderWidth)
        {
            this.Width = Mathf.Abs(width);
            this.Height = Mathf.Abs(height);
            this.FallOffDistance = Mathf.Max(0, fallOffDistance);
            this.Radius = radius;
            this.BorderWidth = Mathf.Max(borderWidth, 0);
            this.PixelSize = Mathf.Max(0, pixelSize);
        }
    }
}
