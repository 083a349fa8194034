/*
 * Pooled shatter effect. The static helper takes an instance from the pool, positions it and sets
 * its start color, then plays it. A coroutine calls Deactivate once the particles stop.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

public class TargetShatterParticle : PoolableObject
{
    public static void ShatterParticleAt(Vector3 pos, Color color)
    {
        var shatter = ObjectPooler.Instance.GetPooledObject<TargetShatterParticle>(string.Empty);
        // Offsets the effect 0.15 up and 0.1 along -z from the hit position.
        shatter.transform.position = pos + Vector3.up* 0.15f + Vector3.back * 0.1f;
        var main = shatter.particleSystem.main;
        main.startColor = color;
        shatter.Initialize();
    }

    void Initialize()
    {
        particleSystem.Play();
        StartCoroutine(PlayRoutine());
    }

    IEnumerator PlayRoutine()
    {
        // Waits until the system has stopped playing, so a looping system would never be
        // deactivated here.
        yield return new WaitUntil(()=> !particleSystem.isPlaying );
        Deactivate();
    }
    
    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }
}
