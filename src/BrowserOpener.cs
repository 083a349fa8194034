/*
 * Opens a configurable page in the in-app browser with a fixed title from a UI click handler, and
 * offers a second handler that clears that browser's cache.
 */
using UnityEngine;

public class BrowserOpener : MonoBehaviour
{
    public string pageToOpen = "http://www.google.com";

    public void OnButtonClicked()
    {
        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
        options.displayURLAsPageTitle = false;
        options.pageTitle = "InAppBrowser example";
        // open the InAppBrowser with the specified URL
        InAppBrowser.OpenURL(pageToOpen, options);
    }

    public void OnClearCacheClicked()
    {
        // Clear InAppBrowser cache
        InAppBrowser.ClearCache();
    }

}
