// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessEffectSettings (headless engine stub: holds an effect's values).
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { overrideState = true, value = false };

        /// <summary>A copy with its own parameters, as Instantiate makes of a settings asset.</summary>
        internal PostProcessEffectSettings Copy()
        {
            var copy = (PostProcessEffectSettings)ShallowCopy();
            for (System.Type t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var p = f.GetValue(this) as ParameterOverride;
                    if (p != null) f.SetValue(copy, p.Copy());
                }
            return copy;
        }
    }
}
