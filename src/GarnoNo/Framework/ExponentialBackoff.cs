using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Framework
{
    /// <summary>
    /// Retries failed loads after growing delays: 1, 2, 4 ... seconds, at most MaxDelay, in
    /// unscaled time. Each key (an ad unit) counts its own failures until Reset is called.
    /// </summary>
    public class ExponentialBackoff : MonoBehaviour
    {
        private const float MaxDelay = 64f;
        private readonly Dictionary<string, int> failures = new Dictionary<string, int>();

        /// <summary>
        /// Runs retry after the delay due for this key's failure count, then counts one more.
        /// </summary>
        public void Retry(string key, Action retry)
        {
            int count;
            failures.TryGetValue(key, out count);
            failures[key] = count + 1;
            StartCoroutine(RetryAfter(Mathf.Min(Mathf.Pow(2, count), MaxDelay), retry));
        }

        /// <summary>
        /// Called on a successful load so the next failure starts again from the shortest delay.
        /// </summary>
        public void Reset(string key)
        {
            failures.Remove(key);
        }

        private IEnumerator RetryAfter(float delay, Action retry)
        {
            yield return new WaitForSecondsRealtime(delay);
            retry();
        }
    }
}
