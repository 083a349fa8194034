/*
 * Pulses the mesh's color forever between its starting color and that color blended toward black
 * by targetValueV (0 gives black, 1 leaves it unchanged). Each half-cycle takes animTime seconds.
 */
using UnityEngine;
using DG.Tweening;
using GarnoNo;

public class Darken : RGMonoBehaviour
{
    [SerializeField]
    private float animTime;
    [SerializeField]
    private float targetValueV;

    private void Start()
    {
        DOTween.To(HandleDOGetter, HandleDOSetter, Color.Lerp(Color.black, meshFilter.GetMeshColor(), targetValueV) , animTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }
    private void HandleDOSetter(Color pNewValue)
    {
        meshFilter.ChangeMeshColor(pNewValue);
    }

    private Color HandleDOGetter()
    {
        return meshFilter.GetMeshColor();
    }
}
