// Stand-in for the Unity engine (UnityEngine): particle systems. State only: a looping system (the engine's default)
// plays until stopped, another stops by itself once its duration has passed in scaled time; no particles are simulated.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve _startDelay = new MinMaxCurve(0f);
        [SerializeField] private float _shapeRadius = 1f;
        [SerializeField] private bool looping = true;
        [SerializeField] private float duration = 5f;
        [NonSerialized] private bool playing;
        [NonSerialized] private float playedAt;

        /// <summary>
        /// This stub stops counting a non-looping system as playing the moment its duration has
        /// passed, while in Unity isPlaying stays true as long as its emitted particles are alive.
        /// </summary>
        public bool isPlaying => playing && gameObject.activeInHierarchy && (looping || Time.time < playedAt + duration);

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = true;
                ps.playedAt = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient startColor { get { return ps._startColor; } set { ps._startColor = value; } }
            public MinMaxCurve startDelay { get { return ps._startDelay; } set { ps._startDelay = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public float radius { get { return ps._shapeRadius; } set { ps._shapeRadius = value; } }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only a constant value is kept here, whereas Unity's MinMaxCurve also has curve and
            /// random-between-two modes.
            /// </summary>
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
