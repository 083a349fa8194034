/*
 * Popup that closes itself after the given lifetime in seconds.
 */
using GarnoNo.Popup;

public class PopupInputDisabler : PopupBase
{
    public void Init(float lifetime)
    {
        Close(lifetime);
    }
}
