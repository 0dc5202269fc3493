// Stand-in for UnityEngine.ParticleSystem (its modules, MinMaxCurve, MinMaxGradient, EmitParams) and ParticleSystemRenderer (headless engine stub: holds values, draws nothing).
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Settings (fields, so Instantiate copies them); the modules read and write these.
        float m_Duration = 5f;
        float m_StartLifetime = 5f;
        MinMaxGradient m_StartColor = Color.white;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = 10f;
        float m_VelocityZ;

        public uint randomSeed { get; set; }

        // Play state: not copied by Instantiate.
        [NonSerialized] bool playing;
        [NonSerialized] float aliveUntil;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        /// <summary>True while the system plays or emitted particles live.</summary>
        public bool isPlaying { get { return playing || Time.time < aliveUntil; } }

        /// <summary>
        /// This only sets a flag: it never emits anything, and unlike Unity's Play it does not also
        /// play child systems.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop()
        {
            if (playing) aliveUntil = Math.Max(aliveUntil, Time.time + m_StartLifetime);
            playing = false;
        }
        /// <summary>Removes the particles; the play state stays.</summary>
        public void Clear() { aliveUntil = 0f; }
        /// <summary>Fast-forwards and pauses (Play goes on from there).</summary>
        public void Simulate(float t) { playing = false; }
        /// <summary>
        /// This creates no particles: a positive count only keeps isPlaying true for one start
        /// lifetime from now, where Unity spawns count particles.
        /// </summary>
        public void Emit(int count) { if (count > 0) aliveUntil = Math.Max(aliveUntil, Time.time + m_StartLifetime); }
        /// <summary>
        /// emitParams is ignored here, unlike Unity, which applies its overrides to the emitted
        /// particles.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) { Emit(count); }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public float zMultiplier { get { return ps.m_VelocityZ; } set { ps.m_VelocityZ = value; } }
        }

        public struct EmitParams { }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant }; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
