/*
 * Empty popup type, with all behaviour coming from PopupBase.
 */
using GarnoNo.Popup;

public class PopupLoading : PopupBase
{
}
