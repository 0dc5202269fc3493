// Stand-in for UnityEngine.Canvas and CanvasGroup (headless engine stub): value holders, nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float planeDistance = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
