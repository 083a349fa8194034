/*
 * Shows a tappable consent banner while GDPR consent is missing and hides it once consent is
 * given. It subscribes to ElteFen.OnGDPRUpdate in Start, unsubscribes in OnDestroy, and checks
 * visibility again on every update. CanShow works as an override: when it is false, the banner is
 * hidden whatever the consent state.
 */
using UnityEngine;

namespace GarnoNo.Framework.GDPR
{
    public class ConsentBannerHandler : RGMonoBehaviour
    {
        private CanvasGroup _canvasGroup;

        CanvasGroup canvasGroup
        {
            get { return _canvasGroup ?? (_canvasGroup = GetComponent<CanvasGroup>()); }
        }

        private bool canShow = true;
        public bool CanShow
        {
            get { return canShow; }
            // Only a real change runs ConsentCheck again; assigning the same value has no other
            // effect.
            set { if (value != canShow) { canShow = value; ConsentCheck(ElteFen.HasGDPRConsent(), true); } else { canShow = value; } }
        }

        private void Start()
        {
            ElteFen.OnGDPRUpdate += ConsentCheck;
            ConsentCheck(ElteFen.HasGDPRConsent(), true);
        }

        /// <summary>
        /// Visibility is read from ElteFen.HasGDPRConsent at call time.
        /// </summary>
        void ConsentCheck(bool adsConsent, bool analyticsConsent)
        {
            if (!CanShow)
            {
                this.gameObject.SetActive(false);
                return;
            }

            // On devices other than iPhone X the banner sits 90 units above its anchor; on iPhone
            // X it sits at the anchor itself.
            if (!Helper.IsIPhoneX)
            {
                this.rectTransform.anchoredPosition = Vector2.up * 90;
            }
            else
            {
                this.rectTransform.anchoredPosition = Vector2.zero;
            }
            this.gameObject.SetActive(!ElteFen.HasGDPRConsent());
            // Alpha follows the same consent value as the active state.
            canvasGroup.alpha = ElteFen.HasGDPRConsent() ? 0 : 1;
        }

        public void OnBannerTap()
        {
            ElteFen.ShowGDPRPopup();
        }

        private void OnDestroy()
        {
            ElteFen.OnGDPRUpdate -= ConsentCheck;
        }
    }
}
