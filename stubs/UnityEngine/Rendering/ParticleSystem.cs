// Stand-in for UnityEngine.ParticleSystem (its modules, MinMaxCurve, MinMaxGradient, EmitParams) and ParticleSystemRenderer (headless engine stub: holds values, draws nothing).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Settings (fields, so Instantiate copies them); the modules read and write these.
        float m_Duration = 5f;
        bool m_Loop = true;
        bool m_PlayOnAwake = true;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxGradient m_StartColor = Color.white;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = 10f;
        bool m_VelocityEnabled;
        MinMaxCurve m_VelocityX = 0f, m_VelocityY = 0f, m_VelocityZ = 0f;

        public uint randomSeed { get; set; }

        // Play state: not copied by Instantiate (a copy starts as its prefab would when it awakes).
        class Playback
        {
            public int mode;                // 0: as playOnAwake says since `start`; 1: playing since `start`; 2: stopped; 3: paused at `progress`
            public float start, progress, aliveUntil;
        }
        static readonly ConditionalWeakTable<ParticleSystem, Playback> runs = new ConditionalWeakTable<ParticleSystem, Playback>();
        Playback Run { get { return runs.GetValue(this, s => new Playback { start = Time.time }); } }

        internal override void OnAdded() { runs.AddOrUpdate(this, new Playback { start = Time.time }); }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        bool Running(float start) { return m_Loop || Time.time < start + m_Duration + m_StartLifetime.constantMax; }
        bool Emitting(Playback p)
        {
            if (p.mode == 0) return m_PlayOnAwake && Running(p.start);
            return p.mode == 1 && Running(p.start);
        }

        /// <summary>True while the system runs (a non-looping one for duration plus startLifetime) or emitted particles live.</summary>
        public bool isPlaying { get { Playback p = Run; return Emitting(p) || Time.time < p.aliveUntil; } }

        public void Play()
        {
            ForTree(ps =>
            {
                Playback p = ps.Run;
                if (p.mode == 3) { p.mode = 1; p.start = Time.time - p.progress; }
                else if (!ps.Emitting(p)) { p.mode = 1; p.start = Time.time; }
            });
        }

        public void Stop()
        {
            ForTree(ps =>
            {
                Playback p = ps.Run;
                if (ps.Emitting(p)) p.aliveUntil = Math.Max(p.aliveUntil, Time.time + ps.m_StartLifetime.constantMax);
                p.mode = 2;
            });
        }

        /// <summary>Removes the particles; the play state stays.</summary>
        public void Clear() { ForTree(ps => ps.Run.aliveUntil = 0f); }

        /// <summary>Fast-forwards by t seconds from the start, then pauses (Play goes on from there).</summary>
        public void Simulate(float t)
        {
            ForTree(ps => { Playback p = ps.Run; p.mode = 3; p.progress = t; });
        }

        public void Emit(int count)
        {
            if (count <= 0) return;
            Playback p = Run;
            p.aliveUntil = Math.Max(p.aliveUntil, Time.time + m_StartLifetime.constantMax);
        }
        public void Emit(EmitParams emitParams, int count) { Emit(count); }

        // Like Unity's withChildren default: the call reaches the particle systems below this one too.
        void ForTree(Action<ParticleSystem> action)
        {
            action(this);
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                if (!ReferenceEquals(ps, this)) action(ps);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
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
            public bool enabled { get { return ps.m_VelocityEnabled; } set { ps.m_VelocityEnabled = value; } }
            public MinMaxCurve x { get { return ps.m_VelocityX; } set { ps.m_VelocityX = value; } }
            public MinMaxCurve y { get { return ps.m_VelocityY; } set { ps.m_VelocityY = value; } }
            public MinMaxCurve z { get { return ps.m_VelocityZ; } set { ps.m_VelocityZ = value; } }
            public float xMultiplier { get { return ps.m_VelocityX.multiplier; } set { ps.m_VelocityX.multiplier = value; } }
            public float yMultiplier { get { return ps.m_VelocityY.multiplier; } set { ps.m_VelocityY.multiplier = value; } }
            public float zMultiplier { get { return ps.m_VelocityZ.multiplier; } set { ps.m_VelocityZ.multiplier = value; } }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;

            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }

            /// <summary>The constant (Unity keeps it in constantMax).</summary>
            public float constant { get { return constantMax; } set { constantMax = value; } }

            // What a module's xMultiplier reads and writes: the constant, or the upper bound scaling both bounds.
            internal float multiplier
            {
                get { return constantMax; }
                set
                {
                    if (mode == ParticleSystemCurveMode.TwoConstants && constantMax != 0f) constantMin *= value / constantMax;
                    constantMax = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradient;

            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = color; colorMax = color; gradient = null; }
            public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; gradient = null; }
            public MinMaxGradient(Gradient gradient) { mode = ParticleSystemGradientMode.Gradient; colorMin = colorMax = Color.white; this.gradient = gradient; }

            /// <summary>The colour (Unity keeps it in colorMax).</summary>
            public Color color { get { return colorMax; } set { colorMax = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }

    public enum ParticleSystemCurveMode { Constant, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors }

    public class ParticleSystemRenderer : Renderer { }
}
