using UnityEngine;

/// <summary>
/// The help a player can carry into the next level (extra balls, kept in UserDataManager).
/// </summary>
public class PlayerHelper : MonoBehaviour
{
    /// <summary>
    /// Drops the carried help, e.g. when a level is skipped; with clearExtraBalls the extra balls
    /// saved for the next level are cleared.
    /// </summary>
    public void ResetHelpingOptions(bool clearExtraBalls)
    {
        if (clearExtraBalls)
        {
            UserDataManager.Instance.ExtraBalls = 0;
        }
    }
}
