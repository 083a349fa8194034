/*
 * Scales time per group of objects: a general multiplier applies to every delta, and the player
 * and enemy multipliers stack on top of it.
 */
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Class to control time scale for each class
    /// </summary>
    public class TimeManager
    {
        public static float GeneralTimeMultiplier = 1f;
        public static float EnemyTimeMultiplier = 1f;
        public static float PlayerTimeMultiplier = 1f;

        #region Private 
        protected static TimeManager _instance;
        #endregion
        protected TimeManager() { }

        protected static TimeManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimeManager();
                }
                return _instance;
            }
        }

        public static float DeltaTime { get { return Time.deltaTime * GeneralTimeMultiplier; } }
        public static float FixedDeltaTime { get { return Time.fixedDeltaTime * GeneralTimeMultiplier; } }
        /// <summary>
        /// The multipliers chain: general 0.5 and player 2 leave the player's delta at the raw
        /// Time.deltaTime; FixedDeltaTime uses only the general multiplier.
        /// </summary>
        public static float PlayerDeltaTime { get { return DeltaTime * PlayerTimeMultiplier; } }
        public static float EnemyDeltaTime { get { return DeltaTime * EnemyTimeMultiplier; } }
    }
}
