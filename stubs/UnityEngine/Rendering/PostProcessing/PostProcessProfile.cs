// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessProfile (headless engine stub: a list of effect settings).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>Adds an enabled effect of type T; an effect of that type may be there only once.</summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            if (HasSettings<T>()) throw new InvalidOperationException("Effect already exists in the stack");
            T effect = Activator.CreateInstance<T>();
            effect.name = typeof(T).Name;
            effect.enabled.value = true;
            settings.Add(effect);
            return effect;
        }

        public bool HasSettings<T>() where T : PostProcessEffectSettings { return settings.Any(s => s.GetType() == typeof(T)); }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            return (T)settings.FirstOrDefault(s => s.GetType() == typeof(T));
        }

        /// <summary>The effect of type T, or false (and null) when the profile has none.</summary>
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = GetSetting<T>();
            return outSetting != null;
        }

        internal PostProcessProfile Copy()
        {
            var copy = new PostProcessProfile { name = name };
            foreach (PostProcessEffectSettings s in settings) copy.settings.Add(s.Copy());
            return copy;
        }
    }
}
