/*
 * Plays the button-click sound on pointer down, but only when the attached Selectable is
 * interactable and the object is active in the hierarchy. Pointer up checks the same conditions
 * plus playPointerUpSound.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Guarantees the Selectable that the lazy getter fetches.
/// </summary>
[RequireComponent(typeof(Selectable))]
public class ButtonClickSoundHandler : RGMonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Selectable _selectable;
    Selectable selectable => _selectable ?? (_selectable = GetComponent<Selectable>());
    
    [SerializeField]
    bool playPointerUpSound = true;
       
    public void OnPointerDown(PointerEventData eventData)
    {
        if (selectable.interactable && gameObject.activeInHierarchy)
            SoundManager.PlaySound(AudioTypes.ButtonClick,2);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (selectable.interactable && gameObject.activeInHierarchy && playPointerUpSound)
        {
        }
    }
}
