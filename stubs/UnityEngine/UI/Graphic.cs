// Stand-in for UnityEngine.UI.Graphic (headless engine stub): colour and raycast target; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        internal float crossFadeAlpha = 1f;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        /// <summary>Unity tweens the canvas renderer's alpha; here the target is kept at once.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
    }
}
