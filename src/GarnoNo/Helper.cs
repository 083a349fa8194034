using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GarnoNo
{
    /// <summary>
    /// Small maths, random and device helpers.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Aspect ratio (height over width) above which an iPhone has the notched screen.
        /// </summary>
        private const float IPhoneXAspect = 2f;

        /// <summary>
        /// True on an iPhone with the tall notched screen (iPhone X and later).
        /// </summary>
        public static bool IsIPhoneX =>
            Application.platform == RuntimePlatform.IPhonePlayer && (float)Screen.height / Screen.width > IPhoneXAspect;

        /// <summary>
        /// Angle of the direction in degrees, anticlockwise from +x: right 0, up 90, down -90.
        /// </summary>
        public static float DirectionToDegree(this Vector2 direction)
        {
            return (float)(Math.Atan2(direction.y, direction.x) * 180.0 / Math.PI);
        }

        /// <summary>
        /// Picks an index 0..n-1 with chance proportional to its priority (negative counts as 0);
        /// -1 when no priority is above 0.
        /// </summary>
        public static int GetPriorityRandomIndex(int[] priorities)
        {
            int total = 0;
            foreach (int priority in priorities)
            {
                total += Math.Max(priority, 0);
            }

            if (total <= 0) return -1;

            int pick = Random.Range(0, total);
            for (int i = 0; i < priorities.Length; i++)
            {
                pick -= Math.Max(priorities[i], 0);
                if (pick < 0) return i;
            }

            return -1;
        }

        /// <summary>
        /// Time since the Unix epoch (UTC).
        /// </summary>
        public static TimeSpan CurrentTimeSpan()
        {
            return DateTime.UtcNow - DateTime.UnixEpoch;
        }

        /// <summary>
        /// Unclamped linear interpolation: t 0 gives a, t 1 gives b.
        /// </summary>
        public static double Lerp(double a, double b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
