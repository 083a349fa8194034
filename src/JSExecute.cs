using UnityEngine;

public class JSExecute : MonoBehaviour
{
    public string javaScriptCode = "alert('pong!')";

    /// <summary>
    /// Requires an InAppBrowserBridge in the scene. Without one, AddListener is called on null.
    /// </summary>
    private void Start()
    {
        // Find existing InAppBrowserBridge object as present on the scene
        InAppBrowserBridge inAppBrowserBridge = FindObjectOfType<InAppBrowserBridge>();
        // Listen to messages from the javascript code
        inAppBrowserBridge.onJSCallback.AddListener(OnMessageFromJS);
    }

    private void OnMessageFromJS(string jsMessage)
    {
        // Only the exact, case-sensitive message "ping" runs the script. Other messages are
        // ignored.
        if (jsMessage.Equals("ping"))
        {
            Debug.Log("Ping message received!");
            InAppBrowser.ExecuteJS(javaScriptCode);
        }
    }
}
