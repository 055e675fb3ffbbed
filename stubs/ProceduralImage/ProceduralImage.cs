// Stand-in for the procedural (rounded-corner) image package: ProceduralImage, an Image whose corner radii come from
// a modifier component on the same object, and ProceduralImage.Modifier, the base of those modifiers (the project
// writes its own, FreeProceduralModifier). The callers reach it as `ProceduralImage.Modifier` with only
// `using UnityEngine;`, so the type stands in namespace UnityEngine. Nothing renders, so no mesh is built.
using UnityEngine.UI;

namespace UnityEngine
{
    public class ProceduralImage : Image
    {
        /// <summary> Works out the four corner radii of the image on its object from the image's rect. </summary>
        public abstract class Modifier : MonoBehaviour
        {
            /// <summary> The graphic (the ProceduralImage) on the same object, whose mesh the radii shape. </summary>
            protected Graphic Graphic => GetComponent<Graphic>();

            public abstract Vector4 CalculateRadius(Rect imageRect);
        }
    }
}
