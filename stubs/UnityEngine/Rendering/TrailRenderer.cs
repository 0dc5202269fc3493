// Stand-in for UnityEngine.TrailRenderer (headless engine stub: holds the trail's settings, draws nothing).
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        /// <summary>Seconds a trail point lasts.</summary>
        public float time = 5f;
        public Gradient colorGradient = new Gradient();

        /// <summary>Removes the trail's points (there are none to draw here).</summary>
        public void Clear() { }
    }
}
