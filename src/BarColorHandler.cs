/*
 * Applies the level's bar color to whichever sprite renderer, UI image or mesh renderer this
 * object has.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;

public class BarColorHandler : RGMonoBehaviour
{
    private void Start()
    {
        if (spriteRenderer != null)
            spriteRenderer.color = LevelColorManager.Instance.GetBarColor();

        if (image != null)
            image.color = LevelColorManager.Instance.GetBarColor();

        // Setting sharedMaterial recolors every renderer that uses that material.
        if (meshRenderer != null)
            meshRenderer.sharedMaterial.color = LevelColorManager.Instance.GetBarColor();
    }
}
