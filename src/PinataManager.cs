/*
 * On Start, spawns one randomly chosen pinata template under this object, initializes it and hooks
 * its hit event to a flash. The flash fades the flash material's alpha from 0.5 to 0 over 0.25
 * seconds. Every frame, it also scrolls the rainbow material's texture vertically.
 */
using System.Collections.Generic;
using DG.Tweening;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public class PinataManager : MonoSingleton<PinataManager>
{
    [SerializeField] Material rainbowPinataMat;
    [SerializeField] Material pinataFlashMat;
    [SerializeField] List<PinataHandler> pinataTemplates;
    public bool WillLoad;
    PinataHandler currentPinata;

     Tween currentTween;

    [SerializeField] float rainbowSpeed = 1f;
    void Awake()
    {

    }

    void Start()
    {
        var template = pinataTemplates.GetRandom();
        
        currentPinata = Instantiate(template);
        currentPinata.transform.SetParent(this.transform);
        currentPinata.Initialize();
        currentPinata.OnPinataHit += FlashEffect;
    }

    void Update()
    {
         // Repeat wraps the offset into the range 0 to 1, so the scroll loops.
         rainbowPinataMat.SetTextureOffset("_MainTex", new Vector2(0f, Mathf.Repeat(Time.time * rainbowSpeed, 1f)));
    }

    public void DisableEverything()
    {
        currentPinata.gameObject.SetActive(false);

    }

    void FlashEffect()
    {
        // A running flash is killed first, so overlapping hits restart the fade.
        if(currentTween !=null && currentTween.active){
            currentTween.Kill();
        }

        currentTween =DOTween.To(ChangeFlashAlpha,0.5f, 0f, 0.25f).SetEase(Ease.OutSine).Play();
    }

    void ChangeFlashAlpha(float a){
            pinataFlashMat.color =  pinataFlashMat.color.ChangeAlpha(a);
    }
}
