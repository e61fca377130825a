// Stand-in for Unity's Renderer: draws nothing; keeps enabled and its materials. Each renderer starts
// with one blank material; reading material (or materials) gives this renderer its own copies, as in
// Unity, while sharedMaterial(s) are the shared ones.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] shared = { new Material((Shader)null) };
        bool instanced;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; else shared = (Material[])shared.Clone(); shared[0] = value; instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; }
        }

        public Material material
        {
            get { return materials.Length > 0 ? shared[0] : null; }
            set { sharedMaterial = value; instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    Material[] own = new Material[shared.Length];
                    for (int i = 0; i < own.Length; i++)
                        own[i] = shared[i] != null ? new Material(shared[i]) : null;
                    shared = own;
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; instanced = true; }
        }
    }
}
