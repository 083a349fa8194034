/*
 * Works out and stores the user's ads and analytics consent. The consent flags are loaded from
 * PlayerPrefs on first read and written back on every set, and a user whose region is not in the
 * listed countries reads as consenting to both. Init finds the region, then either reports consent
 * straight away or shows the consent popup. The popup's close handler clears the ask-again flag,
 * raises OnGDPRUpdate and calls the caller's callback. Testing mode in ElteFen.Settings forces
 * both the region check and the ask-again flag to true, and skips the full-consent shortcut.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Framework.GDPR
{
    internal class RubyGDPRService
    {
        const string TAG = "RubyGDPRService";
        /// <summary>
        /// Codes are matched exactly against PreciseLocale.GetRegion, using List.Contains with
        /// default string equality, which is case-sensitive.
        /// </summary>
        static List<string> GDPR_COUNTRIES = new List<string>() {
            "AT","BE","BG","HR","CY","CZ","DK","EE","FI","FR","DE",
            "GR","HU","IE","IT","LV","LT","LU","MT","NL","PL","PT",
            "RO","SK","SI","ES","SE","GB", 
            "GF","GP","MQ","ME","YT","RE","MF","GI","AX","PM","GL","BL",
            "SX","AW","CW","WF","PF","NC","TF","AI","BM","IO","VG","KY",
            "FK","MS","PN","SH","GS","TC","AD","LI","MC","SM","VA","JE",
            "GG","GI"
        };

        static readonly string AdsConsentKey = "AdsConsent";
        static readonly string AnalyticsConsentKey = "AnalyticsConsent";
        static readonly string SHOULD_ASK_FOR_CONSENT = "ShouldAskForConsent";

        /// <summary>
        /// Makes each consent value load from PlayerPrefs only once. A set before the first get
        /// still stays consistent, because the getter then loads the value the setter has just
        /// saved.
        /// </summary>
        bool isAdsConsentLoaded = false;
        bool isAnalyticsConsentLoaded = false;
        bool adsConsent = false;
        bool analyticsConsent = false;

        internal System.Action<bool, bool> OnGDPRUpdate;
        string userCountry;

        CustomConsentDialogPopup gdprPopupTemplate;

        internal bool HasAdsConsent
        {
            get
            {
                if (!isAdsConsentLoaded)
                {
                    isAdsConsentLoaded = true;
                    adsConsent = PlayerPrefs.GetInt(AdsConsentKey, 0) == 1;
                }
                // Non-applicable users override the stored value: a stored 0 with a region outside
                // the list still returns true.
                return adsConsent || !IsGdprApplicable;
            }
            set
            {
                adsConsent = value;
                PlayerPrefs.SetInt(AdsConsentKey, value == true ? 1 : 0);
            }
        }

        internal bool HasAnalyticsConsent
        {
            get
            {
                if (!isAnalyticsConsentLoaded)
                {
                    isAnalyticsConsentLoaded = true;
                    analyticsConsent = PlayerPrefs.GetInt(AnalyticsConsentKey, 0) == 1;
                }
                return analyticsConsent || !IsGdprApplicable;
            }
            set
            {
                analyticsConsent = value;
                PlayerPrefs.SetInt(AnalyticsConsentKey, value == true ? 1 : 0);
            }
        }

        internal bool HasFullConsent
        {
            get
            {
                return HasAdsConsent && HasAnalyticsConsent;
            }
        }

        internal bool IsGdprApplicable
        {
            get
            {
                // userCountry is null until Init runs, so before that this returns false (unless
                // testing), and both consent getters report true.
                return isTesting ? true : GDPR_COUNTRIES.Contains(userCountry);
            }
        }

        bool shouldAskForConsent
        {
            get
            {
                // Defaults to 1, so a fresh install asks for consent.
                return isTesting ? true : PlayerPrefs.GetInt(SHOULD_ASK_FOR_CONSENT, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(SHOULD_ASK_FOR_CONSENT, value == true ? 1 : 0);
            }
        }

        bool isTesting
        {
            get { return ElteFen.Settings.EnableTesting; }
        }

        internal void Init(UnityAction<bool, bool> onConsentCallback, CustomConsentDialogPopup gdprPopupTemplate)
        {
            // The region must be set before HasFullConsent is read, because that property depends
            // on IsGdprApplicable.
            userCountry = PreciseLocale.GetRegion();
            this.gdprPopupTemplate = gdprPopupTemplate;

            // Outside testing, a user whose region is not listed already reads as full consent
            // here, so that user also takes this branch.
            if (HasFullConsent && !isTesting)
            {
                DebugLog("User Has Full Consent. No need to show anything");
                onConsentCallback(true, true);
            }
            else
            {
                if (IsGdprApplicable)
                {
                    // shouldAskForConsent is cleared when the popup closes, so a user who declined
                    // is asked once; later launches report the stored values.
                    if (shouldAskForConsent)
                    {
                        DebugLog("User is applicable for GDPR. Need to get consent. Showing Consent Popup.");
                        ShowConsentDialog(onConsentCallback, true);
                    }
                    else
                    {
                        DebugLog(string.Format("User is not giving consent Ads Consent: {0}   --- Analytics Consent: {1}", HasAdsConsent, HasAnalyticsConsent));
                        onConsentCallback(HasAdsConsent, HasAnalyticsConsent);
                    }
                }
                else
                {
                    DebugLog("User is not Applicable for GDPR.");
                    HasAdsConsent = true;
                    HasAnalyticsConsent = true;
                    onConsentCallback(true, true);
                }
            }
        }

        internal void ShowConsentDialog(UnityAction<bool, bool> onConsentResultCallback, bool isInitialShow = false)
        {
            var popup = GarnoNo.Popup.PopupManager.Instance.Show(gdprPopupTemplate) as CustomConsentDialogPopup;

            // On close, the ask flag is cleared first, then OnGDPRUpdate listeners run, then the
            // caller's callback; both get the consent as it stands after the popup's changes.
            popup.OnClose += (sender) =>
            {
                shouldAskForConsent = false;
                if (OnGDPRUpdate != null)
                    OnGDPRUpdate(HasAdsConsent, HasAnalyticsConsent);

                if (onConsentResultCallback != null)
                    onConsentResultCallback(HasAdsConsent, HasAnalyticsConsent);
            };
            // The close handler is attached before the first page opens.
            popup.Init(isInitialShow);
        }

        string GetUserCountry()
        {
            return PreciseLocale.GetRegion();
        }

        void DebugLog(string message)
        {
            RubyLog.Log(TAG, message);
        }
    }
}
