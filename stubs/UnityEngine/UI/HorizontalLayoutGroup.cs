// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (headless engine stub): places the active children left to
// right by their widths, once the frame's updates are done (where Unity rebuilds the layout).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : UIBehaviour
    {
        void LateUpdate()
        {
            float x = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                var rect = child as RectTransform;
                float width = rect != null ? rect.sizeDelta.x : 0f;
                child.localPosition = new Vector3(x + width / 2f, child.localPosition.y, child.localPosition.z);
                x += width;
            }
        }
    }
}
