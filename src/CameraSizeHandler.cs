/*
 * On screens wider than 9:16 portrait, turns off the camera's physical properties and sets a
 * 60-degree field of view.
 */
using UnityEngine;
using GarnoNo;

public class CameraSizeHandler : RGMonoBehaviour
{
    private void Start()
    {
        float sizeRatio = 0.5625f; //16:9
        float ratio = (float)Screen.width / Screen.height;
        if(sizeRatio < ratio)
        {
            Camera cam = GetComponent<Camera>();
            cam.usePhysicalProperties = false;
            cam.fieldOfView = 60f;
        }
    }
}
