/*
 * Calls a stored callback once the object has stayed still for 1.5 seconds, once five seconds have
 * passed, or 1 to 2 seconds after a final target hit. AutoDestroy must run first to store the
 * callback; without one, DestroyThis does nothing.
 */
using GarnoNo;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AutoDestroyer : RGMonoBehaviour
{
    private UnityAction onDestroyAction;

    public void AutoDestroy(UnityAction onDestroy)
    {
        onDestroyAction = onDestroy;
        StartCoroutine(AutoDestroyRoutine());
        StartCoroutine(AutoDestroyTimerRoutine(5f));
    }

    public void OnFinalTargetHit()
    {
        // Cancels both pending routines so only the new random timer ends the object.
        StopAllCoroutines();
        StartCoroutine(AutoDestroyTimerRoutine(Random.Range(1f, 2f)));
    }

    IEnumerator AutoDestroyRoutine()
    {
        float timer = 0f;

        Vector3 pos = transform.position;

        float animTime = 1.5f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;

            // Drifting more than 0.5 units from the anchor moves the anchor and restarts the
            // stillness count.
            if (Vector3.Distance(transform.position, pos) > 0.5f)
            {
                timer = 0f;
                pos = transform.position;
            }

            yield return null;
        }

        DestroyThis();
    }

    IEnumerator AutoDestroyTimerRoutine(float time)
    {
        yield return new WaitForSeconds(time);
        DestroyThis();
    }

    public void DestroyThis()
    {
        if (onDestroyAction == null) return;
        onDestroyAction.Invoke();
    }
}
