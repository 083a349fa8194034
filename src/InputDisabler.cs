/*
 * On pointer release over its Selectable, while that Selectable is interactable and active in the
 * hierarchy, shows the input-disabler popup and initializes it with 0.35.
 */
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class InputDisabler : RGMonoBehaviour, IPointerUpHandler
{
    private Selectable _selectable;

    private Selectable selectable => _selectable ?? (_selectable = GetComponent<Selectable>());

    public void OnPointerUp(PointerEventData eventData)
    {
        if (selectable.interactable && gameObject.activeInHierarchy)
        {
            PopupInputDisabler popupInput = PopupManager.Instance.Show<PopupInputDisabler>();
            popupInput.Init(0.35f);
        }
    }
}
