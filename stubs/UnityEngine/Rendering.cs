// Stand-in for the engine's Renderer: it holds its material. Nothing draws. As in the engine, reading `material`
// the first time gives the renderer its own copy of the shared material, so changing it leaves other users alone.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material sharedMaterialValue;
        private bool hasOwnMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => sharedMaterialValue;
            set { sharedMaterialValue = value; hasOwnMaterial = false; }
        }

        public Material material
        {
            get
            {
                if (!hasOwnMaterial && sharedMaterialValue != null)
                {
                    sharedMaterialValue = new Material(sharedMaterialValue);
                    hasOwnMaterial = true;
                }
                return sharedMaterialValue;
            }
            set => sharedMaterial = value;
        }
    }
}
