/*
 * Plays a pooled glass-shatter particle effect 0.25 units above a point. A coroutine waits until
 * the particle system stops and then returns the object to the pool.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

public class GlassShatterParticle : PoolableObject
{
    public static void ShatterParticleAt(Vector3 pos)
    {
        GlassShatterParticle glassShatterParticle =
            ObjectPooler.Instance.GetPooledObject<GlassShatterParticle>(string.Empty);
        glassShatterParticle.transform.position = pos + Vector3.up * 0.25f;
        glassShatterParticle.Initialize();
    }

    void Initialize()
    {
        particleSystem.Play();
        StartCoroutine(PlayRoutine());
    }

    IEnumerator PlayRoutine()
    {
        yield return new WaitUntil(() => !particleSystem.isPlaying);
        Deactivate();
    }

    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }
}
