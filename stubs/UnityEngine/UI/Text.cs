// Stand-in for UnityEngine.UI.Text (headless engine stub): the string and colour, no font rendering.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string m_Text = string.Empty;

        public Text() { m_Color = Color.black; }

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
