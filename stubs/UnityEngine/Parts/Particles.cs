// Stand-in for the Unity engine (UnityEngine): particle systems. State only: a system plays for main.duration in
// scaled time (looping ones until stopped); no particles are simulated, emitted ones are only counted.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve m_StartDelay = new MinMaxCurve(0f);
        [SerializeField] private bool m_ShapeEnabled = true;
        [SerializeField] private float m_ShapeRadius = 1f;
        [SerializeField] private int m_MaxParticles = 1000;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startedAt;
        [NonSerialized] private int emitted;

        public bool isPlaying => playing && gameObject.activeInHierarchy && (m_Loop || Time.time - startedAt < m_Duration);
        public int particleCount => emitted;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.isPlaying) { ps.startedAt = Time.time; ps.playing = true; }
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.emitted = 0;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.emitted = 0;
        }

        public void Emit(int count) => emitted = Math.Min(emitted + count, m_MaxParticles);

        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
            public MinMaxCurve startDelay { get { return ps.m_StartDelay; } set { ps.m_StartDelay = value; } }
            public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.m_ShapeEnabled; } set { ps.m_ShapeEnabled = value; } }
            public float radius { get { return ps.m_ShapeRadius; } set { ps.m_ShapeRadius = value; } }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
