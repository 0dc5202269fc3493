// Stand-in for UnityEngine.UI.Image (headless engine stub): sprite, colour and fill amount.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
