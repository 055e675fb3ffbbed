// Stand-in for the engine's Renderer: it holds its material. Nothing draws. As in the engine, reading `material`
// the first time gives the renderer its own copy of the shared material, so changing it leaves other users alone;
// a renderer that no scene gave a material gets a blank one of its own, as a scene's renderer always has one.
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
                if (!hasOwnMaterial)
                {
                    sharedMaterialValue = sharedMaterialValue != null ? new Material(sharedMaterialValue) : new Material();
                    hasOwnMaterial = true;
                }
                return sharedMaterialValue;
            }
            set => sharedMaterial = value;
        }
    }
}
