// Stand-in for UnityEngine.TrailRenderer (headless engine stub: holds the trail's settings, draws nothing).
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        Gradient gradient = new Gradient();

        /// <summary>Seconds a trail point lasts.</summary>
        public float time { get; set; } = 5f;

        /// <summary>Read and written as copies, like Unity's.</summary>
        public Gradient colorGradient
        {
            get { return Copy(gradient); }
            set { gradient = value == null ? new Gradient() : Copy(value); }
        }

        /// <summary>Removes the trail's points (there are none to draw here).</summary>
        public void Clear() { }

        static Gradient Copy(Gradient g)
        {
            var c = new Gradient();
            c.SetKeys(g.colorKeys, g.alphaKeys);
            return c;
        }
    }
}
