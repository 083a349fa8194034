/*
 * Spawns a pooled particle explosion at a point and calls Deactivate once its particles stop
 * playing.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;

public class ExplosionParticleHandler : PoolableObject
{
    private const float baseScale = 2f;

    public static void ExplosionAt(Vector2 pos, float scale = 1)
    {
        
        ExplosionParticleHandler explosion = ObjectPooler.Instance.GetPooledObject<ExplosionParticleHandler>();
        explosion.transform.position = pos;
        // The base scale of 2 multiplies the requested one, so scale 1.5 gives a uniform 3.
        explosion.transform.localScale = baseScale * scale * Vector3.one;
        explosion.PlayExplosion();
    }

    void PlayExplosion()
    {
        particleSystem.Play();

        StartCoroutine(PlayRoutine());
    }

    IEnumerator PlayRoutine()
    {
        // Checked each frame; Deactivate runs only after the particle system reports it has
        // stopped.
        yield return new WaitWhile(() => particleSystem.isPlaying);
        Deactivate();
    }

    public override void CleanUp()
    {
        
    }

    public override void Init()
    {

    }
}
