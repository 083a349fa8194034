/*
 * Lowers the top edge of a UI element by sizeDifference while full GDPR consent is missing, and
 * puts it back once consent is given. It checks on Start and on every OnGDPRUpdate.
 */
using UnityEngine;

namespace GarnoNo.Framework.GDPR
{
    /// <summary>
    /// Handler used to shrink the element by a size difference while the consent banner is shown
    /// </summary>
    public class UIConsentBannerSizeHandler : RGMonoBehaviour
    {
        [SerializeField] 
        private float sizeDifference;
        
        /// <summary>
        /// Stops the shrink or the restore from being applied twice. With sizeDifference 70,
        /// offsetMax.y goes from 0 to -70 once, then back to 0.
        /// </summary>
        private bool isSizeChanged;

        private void Start()
        {
            ElteFen.OnGDPRUpdate += ConsentCheck;
            ConsentCheck(true, true);
        }

        private void ConsentCheck(bool adsConsent, bool analyticsConsent)
        {
            if (!ElteFen.HasGDPRConsent())
            {
                if (!isSizeChanged)
                {
                    rectTransform.offsetMax += new Vector2(0, -sizeDifference);
                }
                isSizeChanged = true;
            }
            else
            {
                if (isSizeChanged)
                {
                    rectTransform.offsetMax += new Vector2(0, sizeDifference);
                }
                isSizeChanged = false;
            }
        }

        private void OnDestroy()
        {
            ElteFen.OnGDPRUpdate -= ConsentCheck;
        }
    }
}
