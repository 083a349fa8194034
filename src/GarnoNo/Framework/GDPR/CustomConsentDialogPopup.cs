/*
 * Consent popup with four pages (intro, detail, settings and warning) that share one slot; to
 * switch pages, the current one fades out before the next fades in. Awake fills in the text
 * placeholders and theme colours from ElteFen.Settings and sets the toggles from the current
 * consent. The page buttons then write consent straight into RubyGDPRService and close the popup.
 * RubyGDPRService listens for the popup's close event and acts on the result.
 */
using System.Collections.Generic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GarnoNo.Framework.GDPR
{
    public class CustomConsentDialogPopup : PopupBase
    {
        [SerializeField]
        private List<Image> customizableImages;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Toggle adsToggle;
        [SerializeField]
        private Toggle analyticsToggle;
        [SerializeField]
        private CustomConsentDialogPageHandler introPage, detailPage, settingsPage, warningPage;

        CustomConsentDialogPageHandler currentPage, nextPage;

        /// <summary>
        /// Looked up from RubyServices on first use and cached in a static that all popup instances
        /// share.
        /// </summary>
        private static RubyGDPRService _gdprService;
        private static RubyGDPRService gdprService
        {
            get
            {
                return _gdprService != null ? _gdprService : (_gdprService = RubyServices.GetService<RubyGDPRService>());
            }
        }

        string gameName
        {
            get { return Application.productName; }
        }

        private void Awake()
        {
            foreach (var tmp in transform.GetComponentsInChildren<TextMeshProUGUI>())
            {
                if (ElteFen.Settings.GDPRFont != null)
                    tmp.font = ElteFen.Settings.GDPRFont;

                // Every text is used as a format string: {0} becomes the product name and {1} the
                // theme colour as six hex digits, so a pure red theme gives FF0000. A text with a
                // stray brace would make string.Format throw.
                tmp.text = string.Format(tmp.text,
                    gameName,
                    ColorUtility.ToHtmlStringRGB(ElteFen.Settings.GDPRThemeColor));
            }

            // The toggles show the stored consent, which reads as true for users outside the GDPR
            // regions.
            adsToggle.isOn = gdprService.HasAdsConsent;
            analyticsToggle.isOn = gdprService.HasAnalyticsConsent;

            foreach (Image img in customizableImages)
            {
                img.color = ElteFen.Settings.GDPRThemeColor;
            }

            backgroundImage.color = ElteFen.Settings.GDPRBackgroundColor;
        }

        /// <summary>
        /// The first show starts on the intro page; any later show opens straight on the settings
        /// page.
        /// </summary>
        public void Init(bool isInitialShow = false)
        {
            if (isInitialShow)
            {
                nextPage = introPage;
            }
            else
            {
                nextPage = settingsPage;
            }

            OpenNextPage();
        }

        /// <summary>
        /// Works in two steps. If a page is showing, it fades that page out and calls itself again
        /// from the fade-out callback; that second call, with currentPage now null, fades nextPage
        /// in. For example, from intro, IntroNextButtonPressed sets nextPage to detail, intro fades
        /// out, and the callback fades detail in and makes it current.
        /// </summary>
        void OpenNextPage()
        {
            if (currentPage != null)
            {
                currentPage.FadeOut(OpenNextPage);
                // Cleared at once so that the call made from the callback takes the fade-in
                // branch.
                currentPage = null;
            }
            else
            {
                nextPage.FadeIn();
                currentPage = nextPage;
                nextPage = null;
            }
        }

        public void IntroOKButtonPressed()
        {
            // Accepting from the intro grants both consents in one step.
            gdprService.HasAdsConsent = gdprService.HasAnalyticsConsent = true;
            Close(0);
        }

        public void IntroNextButtonPressed()
        {
            nextPage = detailPage;
            OpenNextPage();
        }

        public void DetailOKButtonPressed()
        {
            gdprService.HasAdsConsent = gdprService.HasAnalyticsConsent = true;
            Close(0);
        }

        public void DetailNextButtonPressed()
        {
            nextPage = settingsPage;
            OpenNextPage();
        }

        public void AnalyticsCheckboxChange(bool value)
        {
            gdprService.HasAnalyticsConsent = value;
        }

        public void AdsCheckboxChange(bool value)
        {
            gdprService.HasAdsConsent = value;
        }

        public void SettingsAcceptButtonPressed()
        {
            // If either consent is off, the warning page is shown first; the popup closes directly
            // only when both are granted.
            if (!(gdprService.HasAdsConsent && gdprService.HasAnalyticsConsent))
            {
                nextPage = warningPage;
                OpenNextPage();
            }
            else
            {
                Close(0);
            }
        }

        public void SettingsBackButtonPressed()
        {
            nextPage = detailPage;
            OpenNextPage();
        }

        public void WarningFixButtonPressed()
        {
            nextPage = settingsPage;
            OpenNextPage();
        }

        public void WarningIUnderstandButtonPressed()
        {
            // Closes with whatever the toggles were left set to.
            Close(0);
        }
    }
}
