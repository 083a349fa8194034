/*
 * Base class for UI panels. It lazily caches the CanvasGroup, sets it fully opaque in Start, and
 * offers empty virtual hooks for the appear and disappear phases.
 */
using GarnoNo;
using UnityEngine;

public class BaseUIHandler : RGMonoBehaviour
{
    CanvasGroup _cg;
    protected CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());

    protected void Start()
    {
        cg.alpha = 1;
    }

    public virtual void AppearStarted()
    {

    }
    public virtual void AppearCompleted()
    {

    }
    public virtual void DisappearStarted()
    {

    }
    public virtual void DisappearCompleted()
    {

    }
}
