// Stand-in for UnityEngine.UI.ScrollRect (headless engine stub): holds the normalized scroll position; no layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        float m_VerticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = value; } }
    }
}
