// Stand-in support for the SDK stand-ins under stubs/Sdk (no real product): delivers their callbacks in the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sdk
{
    /// <summary>
    /// A hidden DontDestroyOnLoad behaviour, made again lazily when it is gone (Host.Reset), that runs
    /// the posted callbacks in its next Update, as native SDKs answer on Unity's main thread. It also holds
    /// the SDKs' session flags (loaded ads, initialized), so they go with it when the host resets.
    /// </summary>
    internal class SdkLoop : MonoBehaviour
    {
        private static SdkLoop instance;

        [NonSerialized] private readonly List<Action> pending = new List<Action>();
        [NonSerialized] private readonly HashSet<string> flags = new HashSet<string>();

        private static SdkLoop Live
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("SdkLoop");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SdkLoop>();
                }
                return instance;
            }
        }

        public static void Post(Action action)
        {
            Live.pending.Add(action);
        }

        public static bool Has(string flag)
        {
            return instance != null && instance.flags.Contains(flag);
        }

        /// <summary>Sets or clears a flag; returns whether it was set before.</summary>
        public static bool Set(string flag, bool on)
        {
            return on ? !Live.flags.Add(flag) : instance != null && instance.flags.Remove(flag);
        }

        private void Update()
        {
            // Callbacks posted while these run wait for the next frame.
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                Action action = pending[0];
                pending.RemoveAt(0);
                action();
            }
        }
    }
}
