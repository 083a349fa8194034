// Stand-in for the InAppBrowser plugin (InAppBrowser, InAppBrowserBridge): no web view; pages and scripts are
// recorded and logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public string pageTitle;
        public bool displayURLAsPageTitle = true;
    }

    /// <summary>Every url opened, in order.</summary>
    public static readonly List<string> OpenedUrls = new List<string>();

    /// <summary>Every script executed, in order.</summary>
    public static readonly List<string> ExecutedScripts = new List<string>();

    public static void OpenURL(string URL, DisplayOptions displayOptions)
    {
        OpenedUrls.Add(URL);
        string title = displayOptions.displayURLAsPageTitle || displayOptions.pageTitle == null ? URL : displayOptions.pageTitle;
        Debug.Log("[InAppBrowser] OpenURL " + URL + " (title: " + title + ")");
    }

    public static void ExecuteJS(string JSCommand)
    {
        ExecutedScripts.Add(JSCommand);
        Debug.Log("[InAppBrowser] ExecuteJS " + JSCommand);
    }

    public static void ClearCache()
    {
        Debug.Log("[InAppBrowser] ClearCache");
    }
}

/// <summary>Receives the browser's messages; the plugin sends them to this object by name.</summary>
public class InAppBrowserBridge : MonoBehaviour
{
    [Serializable]
    public class BrowserJSCallback : UnityEvent<string>
    {
    }

    public BrowserJSCallback onJSCallback = new BrowserJSCallback();

    /// <summary>A message from the page's script (InAppBrowser's JS bridge).</summary>
    private void OnBrowserJSCallback(string callback)
    {
        onJSCallback.Invoke(callback);
    }
}
