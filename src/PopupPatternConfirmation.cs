/// <summary>
/// Confirmation popup for patterns, behaving exactly like PopupConfirmation.
/// </summary>
public class PopupPatternConfirmation : PopupConfirmation
{
    
}
