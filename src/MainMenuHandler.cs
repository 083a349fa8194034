using GarnoNo;
using GarnoNo.Framework;
using UnityEngine;

/// <summary>
/// Handles the main menu.
/// </summary>
public class MainMenuHandler : RGMonoBehaviour
{
    /// <summary>
    /// Runs the framework's game-load hook once the menu starts.
    /// </summary>
    private void Start()
    {
        ElteFen.OnGameLoad();
    }
}
