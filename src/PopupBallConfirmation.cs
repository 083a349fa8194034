/// <summary>
/// Confirmation popup for balls, behaving exactly like PopupConfirmation.
/// </summary>
public class PopupBallConfirmation : PopupConfirmation
{
    
}
