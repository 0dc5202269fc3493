// Stand-in for UnityEngine.Renderer and MeshRenderer (headless engine stub: holds materials, draws nothing).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Which renderer made a material instance by reading `material`. Kept outside the fields: an
        // Instantiate'd copy shares the reference but, as in Unity, makes its own instance on first read.
        static readonly ConditionalWeakTable<Material, Renderer> instances = new ConditionalWeakTable<Material, Renderer>();

        bool isEnabled = true;
        Material shared;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public Material sharedMaterial { get { return shared; } set { shared = value; } }

        /// <summary>The renderer's own copy of its material, made on first read (the shared one is left as it is).</summary>
        public Material material
        {
            get
            {
                if (shared == null) return null;
                Renderer maker;
                if (!instances.TryGetValue(shared, out maker) || !ReferenceEquals(maker, this))
                {
                    Material copy = shared.Copy();
                    copy.name = shared.name + " (Instance)";
                    instances.Add(copy, this);
                    shared = copy;
                }
                return shared;
            }
            set { shared = value; }
        }
    }

    public class MeshRenderer : Renderer { }
}
