// Stand-in for UnityEngine.Renderer and MeshRenderer (headless engine stub: holds materials, draws nothing).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        Material shared;
        // The renderer's own instance, made on first read of `material`; an Instantiate'd copy makes its own.
        [NonSerialized] Material instance;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public Material sharedMaterial { get { return shared; } set { shared = value; } }

        /// <summary>The renderer's own copy of its material, made on first read (the shared one is left as it is).</summary>
        public Material material
        {
            get
            {
                if (shared == null) return null;
                if (!ReferenceEquals(instance, shared))
                {
                    instance = shared.Copy();
                    instance.name = shared.name + " (Instance)";
                    shared = instance;
                }
                return shared;
            }
            set { shared = value; }
        }
    }

    public class MeshRenderer : Renderer { }
}
