using GarnoNo;
using UnityEngine;


public class BackgroundColorHandler : RGMonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Set once at Start; later palette changes are not picked up.
        spriteRenderer.color = LevelColorManager.Instance.GetBackgroundColor();
    }
}
