/*
 * Shows the object and plays its particle system, then hides the object again once the particles
 * stop.
 */
using System.Collections;
using UnityEngine;
using GarnoNo;

public class BossShine : RGMonoBehaviour
{
    public void Shine()
    {
        gameObject.SetActive(true);

        StartCoroutine(ShineRoutine());
    }

    private IEnumerator ShineRoutine()
    {
        particleSystem.Play();
        yield return new WaitWhile(()=> particleSystem.isPlaying);
        
        this.gameObject.SetActive(false);
    }
}
