// Stand-in for UnityEngine.Rendering.PostProcessing's ParameterOverride, FloatParameter and BoolParameter (headless engine stub: holds values).
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public abstract class ParameterOverride
    {
        public bool overrideState;
        internal ParameterOverride Copy() { return (ParameterOverride)MemberwiseClone(); }
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public static implicit operator T(ParameterOverride<T> prop) { return prop.value; }
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
}
