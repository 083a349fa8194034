using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Base for scene singletons. Instance finds the live object of type T, so it works whether or
    /// not a subclass runs this Awake; it is null when no such object exists, and a destroyed one
    /// is looked up again.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Registers this object as the instance unless a live one is already known.
        /// </summary>
        protected void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
        }
    }
}
