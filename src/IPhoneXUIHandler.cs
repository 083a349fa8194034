/*
 * On iPhone X only, insets this RectTransform: bottom edge raised by bottomOffset, top edge
 * lowered by topOffset, sides left at zero.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class IPhoneXUIHandler : RGMonoBehaviour
{
    [SerializeField] private float topOffset = 70f;
    [SerializeField] private float bottomOffset = 50f;

    private void Start()
    {
        if (Helper.IsIPhoneX)
        {
            rectTransform.offsetMin = new Vector2(0f, bottomOffset);
            rectTransform.offsetMax = new Vector2(0f, -topOffset);
        }
    }
}
