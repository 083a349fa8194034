/*
 * Keeps a UI element at its original anchored position while the user has full GDPR consent, and
 * 70 units lower otherwise. It checks once on Start and again on every OnGDPRUpdate.
 */
using UnityEngine;

namespace GarnoNo.Framework.GDPR
{
    /// <summary>
    /// Handler used to move the element down while the consent banner is shown
    /// </summary>
    public class UIConsentBannerMoveHandler : RGMonoBehaviour
    {
        private Vector2 initialPosition;

        private void Start()
        {
            initialPosition = rectTransform.anchoredPosition;
            ElteFen.OnGDPRUpdate += ConsentCheck;
            ConsentCheck(ElteFen.HasGDPRConsent(), true);
        }

        private void ConsentCheck(bool adsConsent, bool analyticsConsent)
        {
            // Both arguments are ignored and consent is read from ElteFen. The offset is always
            // applied to initialPosition, so repeated calls never add up.
            if (!ElteFen.HasGDPRConsent())
            {
                rectTransform.anchoredPosition = initialPosition + Vector2.down * 70f;
            }
            else
            {
                rectTransform.anchoredPosition = initialPosition;
            }
        }

        private void OnDestroy()
        {
            ElteFen.OnGDPRUpdate -= ConsentCheck;
        }
    }
}
