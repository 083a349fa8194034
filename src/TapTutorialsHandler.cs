/*
 * Shows the tap hints forever: each pass shuffles the list, then starts each hint 0.3 s after the
 * previous one so neighbouring hints overlap.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GarnoNo;
using UnityEngine;

public class TapTutorialsHandler : RGMonoBehaviour
{
    [SerializeField]
    List<TapTutorialHandler> tapTutorials;
    float tapDuration = 0.325f;

    public void StartTapAnimations()
    {
        // Each call starts another independent loop.
        StartCoroutine(TapRoutine());
    }

    private IEnumerator TapRoutine()
    {
        while (true)
        {
            tapTutorials.Shuffle();
            foreach (var item in tapTutorials)
            {
                item.Appear(tapDuration);
                // 0.325 - 0.025 = 0.3 s, so the next hint begins slightly before the previous one
                // finishes fading in.
                yield return new WaitForSeconds(tapDuration - 0.025f);
            }
        }
    }
}
