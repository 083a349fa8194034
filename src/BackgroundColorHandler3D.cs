using GarnoNo;
using UnityEngine;



public class BackgroundColorHandler3D : RGMonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Changes the shared material, so every renderer using it gets this colour.
        meshRenderer.sharedMaterial.color = LevelColorManager.Instance.GetBackgroundColor();
    }
}
