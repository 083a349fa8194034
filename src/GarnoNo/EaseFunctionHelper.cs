using System;

namespace GarnoNo
{
    /// <summary>
    /// Easing curves from start (t 0) to end (t 1).
    /// </summary>
    public static class EaseFunctionHelper
    {
        /// <summary>
        /// Overshoots end a little before settling.
        /// </summary>
        public static float EaseOutBack(float start, float end, float t)
        {
            const float s = 1.70158f;
            end -= start;
            t -= 1;
            return end * (t * t * ((s + 1) * t + s) + 1) + start;
        }

        /// <summary>
        /// Springs past end and oscillates down onto it.
        /// </summary>
        public static float EaseOutElastic(float start, float end, float t)
        {
            if (t <= 0) return start;
            if (t >= 1) return end;

            const double period = 0.3;
            double range = end - start;
            return (float)(range * Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period) + end);
        }

        /// <summary>
        /// Slow at both ends, fastest in the middle.
        /// </summary>
        public static float EaseInOutSine(float start, float end, float t)
        {
            return (float)(-(end - start) / 2 * (Math.Cos(Math.PI * t) - 1) + start);
        }
    }
}
