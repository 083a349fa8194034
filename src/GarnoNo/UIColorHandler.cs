/*
 * Tints the base class's image, if there is one, with the level's UI color once at Start.
 */
namespace GarnoNo
{
    using UnityEngine;

    public class UIColorHandler : RGMonoBehaviour
    {
        private void Start()
        {
            if (image != null)
            {
                image.color = LevelColorManager.Instance.GetUIColor();
            }
        }
    }
}
