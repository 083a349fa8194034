using DG.Tweening;
using GarnoNo;
using UnityEngine;


/// <summary>
/// Loops a mesh colour towards colorToFade and back forever.
/// </summary>
public class MeshColorAnimation : RGMonoBehaviour
{

    [SerializeField] float delay;
    [SerializeField] Color colorToFade = Color.white;
    [SerializeField] bool autoStart = true;
    [SerializeField] float time = 0.2f;
    [SerializeField] Ease easeType = Ease.Linear;

    public void Start()
    {
        if (autoStart)
        {
            StartColorFade();
        }
    }

    public void StartColorFade()
    {
        // The getter reads the mesh's current colour, so the start colour is whatever it is when
        // the fade begins. A fade already running is killed first.
        this.DOKill();
        DOTween.To(HandleDOGetter, HandleDOSetter, colorToFade, time).SetLoops(-1, LoopType.Yoyo).SetEase(easeType).SetDelay(delay).SetTarget(this);
    }

    void OnDestroy()
    {
        this.DOKill();
    }


    void HandleDOSetter(Color pNewValue)
    {
        meshFilter.ChangeMeshColor(pNewValue);
    }
    Color HandleDOGetter()
    {
        return meshFilter.GetMeshColor();
    }

}
