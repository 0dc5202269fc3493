// Stand-in for UnityEngine's Gradient, GradientColorKey and GradientAlphaKey (engine stub for the headless build).
namespace UnityEngine
{
    [System.Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [System.Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Blends linearly between keys and holds the end keys outside them; new Gradient() is opaque white.
    [System.Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys =
            { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys =
            { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = SortedColors(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = SortedAlphas(value); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortedColors(colorKeys);
            m_AlphaKeys = SortedAlphas(alphaKeys);
        }

        private static GradientColorKey[] SortedColors(GradientColorKey[] keys)
        {
            GradientColorKey[] k = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            System.Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
            return k;
        }

        private static GradientAlphaKey[] SortedAlphas(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] k = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            System.Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
            return k;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
                else
                {
                    int i = 1;
                    while (m_ColorKeys[i].time < time) i++;
                    GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
                    float span = k1.time - k0.time;
                    c = span <= 0f ? k1.color : Color.LerpUnclamped(k0.color, k1.color, (time - k0.time) / span);
                }
            }
            float a = 1f;
            n = m_AlphaKeys.Length;
            if (n > 0)
            {
                if (time <= m_AlphaKeys[0].time) a = m_AlphaKeys[0].alpha;
                else if (time >= m_AlphaKeys[n - 1].time) a = m_AlphaKeys[n - 1].alpha;
                else
                {
                    int i = 1;
                    while (m_AlphaKeys[i].time < time) i++;
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
                    float span = k1.time - k0.time;
                    a = span <= 0f ? k1.alpha : k0.alpha + (k1.alpha - k0.alpha) * ((time - k0.time) / span);
                }
            }
            c.a = a;
            return c;
        }
    }
}
