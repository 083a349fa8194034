/*
 * Routes GameManager's camera shake delegates to the sibling Shake component, so invoking
 * OnCameraShake or OnCameraShakeAdd shakes this object.
 */
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

[RequireComponent(typeof(Shake))]
public class ShakeHandler : RGMonoBehaviour
{
    #region Component Caching

    private Shake _shake;

    private Shake shake { get { return _shake ?? (_shake = GetComponent<Shake>()); } }

    #endregion

    private void Start()
    {
        GameManager.Instance.OnCameraShake += shake.StartShake;
        GameManager.Instance.OnCameraShakeAdd += shake.AddShake;
    }
}
