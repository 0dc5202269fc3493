// Stand-in for the post-processing effects Bloom, Vignette, ChromaticAberration and AmbientOcclusion (headless engine stub: hold values, draw nothing).
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter softKnee = new FloatParameter { value = 0.5f };
        public FloatParameter diffusion = new FloatParameter { value = 7f };
    }

    [Serializable]
    public sealed class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }
}
