/*
 * Applies the selected pattern's wall material at start, and again whenever RefreshWallMaterial is
 * called.
 */
using GarnoNo;
using UnityEngine;

public class SelectedPatternHandler : RGMonoBehaviour
{
  private void Start ()
  {
    RefreshWallMaterial();
  }

  public void RefreshWallMaterial()
  {
    var details = MarketManager.Instance.CurrentPatternDetails;

    meshRenderer.sharedMaterial = details.WallMaterial;
    // The tint is written onto the shared material, so every renderer using it changes; themed
    // patterns take the bar color.
    meshRenderer.sharedMaterial.color = details.WillUseThemeColor ? LevelColorManager.Instance.GetBarColor() : Color.white;
  }
}
