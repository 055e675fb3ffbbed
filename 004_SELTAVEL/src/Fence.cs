using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The fence of a paddock or field: its colour materials can be painted, like a GridBuilding's.
    /// </summary>
    public class Fence : MonoBehaviour
    {
        [SerializeField] private InstancedSharedMaterial[] colorMaterials;
        [SerializeField] private Color defaultColor;

        public bool Get_CanBeColored() => colorMaterials != null && colorMaterials.Length > 0;
        public Color Get_DefaultColor() => defaultColor;

        public Color Get_MaterialColor()
        {
            return Get_CanBeColored() ? colorMaterials[0].Get_MaterialColor() : defaultColor;
        }

        /// <summary>
        /// Gives the fence its own material copies, so painting it leaves other fences alone.
        /// </summary>
        public void Do_SetFence()
        {
            foreach (InstancedSharedMaterial material in colorMaterials)
            {
                material.Do_SetMaterial();
            }
        }

        /// <summary>
        /// An empty (null) colour falls back to the default colour.
        /// </summary>
        public void Do_SetMaterialColor(Color color)
        {
            if (SavableColor.Get_IsNullColor(color)) color = defaultColor;

            foreach (InstancedSharedMaterial material in colorMaterials)
            {
                material.Do_SetMaterialColor(color);
            }
        }
    }
}
