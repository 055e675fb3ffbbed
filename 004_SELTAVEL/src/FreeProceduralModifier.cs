/*
 * Supplies four fixed corner radii to a procedural image, ignoring the rect size; setting Radii
 * marks the graphic's vertices dirty so it redraws, and inspector edits clamp negatives to zero.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class FreeProceduralModifier : ProceduralImage.Modifier
    {
        [SerializeField]
        Vector4 radii = new Vector4();

        public Vector4 Radii
        {
            get { return radii; }
            set
            {
                radii = value;
                this.Graphic.SetVerticesDirty();
            }
        }

        public override Vector4 CalculateRadius(Rect rect)
        {
            return radii;
        }

        protected void OnValidate()
        {
            radii.x = Mathf.Max(0, radii.x);
            radii.y = Mathf.Max(0, radii.y);
            radii.z = Mathf.Max(0, radii.z);
            radii.w = Mathf.Max(0, radii.w);
        }
    }
}
