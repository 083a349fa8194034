/*
 * Lazily caches this object's CanvasGroup; its Start and Update do nothing.
 */
using DG.Tweening;
using UnityEngine;
using GarnoNo;

public class AutoModeTutorialHandler : RGMonoBehaviour
{
    CanvasGroup _cg;
    CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());

    void Start()
    {

    }

    void Update()
    {
        
    }
}
