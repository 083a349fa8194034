/*
 * Opens the page behind a link that is clicked in a TextMeshPro text. On each click it finds which
 * link, if any, is under the pointer, maps that link's ID to a privacy-policy address through a
 * fixed switch, and opens the address in an in-app browser. Clicks outside any link, and IDs with
 * no case in the switch, do nothing. A TextMeshProUGUI must be on the same object, because Awake
 * fetches it there.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GarnoNo.Framework.GDPR
{
    public class CustomConsentDialogLinkHandler : RGMonoBehaviour, IPointerClickHandler
    {
        private TextMeshProUGUI textMeshPro;

        private void Awake()
        {
            textMeshPro = GetComponent<TextMeshProUGUI>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The pointer position comes from Input.mousePosition, and the root canvas's world
            // camera is used for the hit test.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, textMeshPro.canvas.rootCanvas.worldCamera);
            if (linkIndex != -1)
            { // was a link clicked?
                // The link index found above selects the entry in the text's linkInfo array.
                TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];

                // open the link id as a url, which is the metadata we added in the text field
                string url = string.Empty;
                // The IDs come from the link tags in the text, so any ID not listed here leaves
                // url empty and nothing opens.
                switch (linkInfo.GetLinkID())
                {
                    case "google":
                        url = "https://policies.google.com/privacy";
                        break;
                    case "facebook":
                        url = "https://www.facebook.com/policy.php";
                        break;
                    case "mopub-privacy":
                        url = "https://www.mopub.com/legal/privacy";
                        break;
                    case "mopub-partners":
                        url = "https://www.mopub.com/legal/partners";
                        break;
                    case "garnono":
                        url = "http://studio-one.example/privacypolicy.html";
                        break;
                    case "valvivel":
                        url = "http://publisher-one.example/policy.html";
                        break;
                    case "tenjin":
                        url = "https://www.tenjin.io/privacy/";
                        break;
                    case "gameanalytics":
                        url = "https://gameanalytics.com/privacy";
                        break;
                    default:
                        break;
                }

                // An empty url means the ID had no case in the switch.
                if (!string.IsNullOrEmpty(url))
                {
                    InAppBrowser.OpenURL(url, new InAppBrowser.DisplayOptions { pageTitle = "Sling Drift" });
                }
            }
        }
    }
}
