using GarnoNo.Framework.Ads;
using GarnoNo.Framework.IAP;

using TMPro;

using UnityEngine;

/*
 * Dependencies for this script :
 * - com.unity.textmeshpro
 */
/// <summary>
/// Set all the setting for ElteFen. Most initialising steps are done in this class
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/ElteFen Settings", fileName = "ElteFenSettings")]
public class ElteFenSettings : ScriptableObject
{
    /// <summary>
    /// Handed to the ad service once the consent flow reports a result.
    /// </summary>
    public AdUnitDetails AdUnitDetails;
    
#region IAP
    
    /// <summary>
    /// Must be non-empty or IAP is never initialized. Each id must match the store entry.
    /// </summary>
    [Tooltip("IAP Products")]
    public ProductDescriptor[] Products;
    
#endregion    
#region GDPR
    
    [Header("GDPR Settings")]
    public Color GDPRThemeColor;
    public Color GDPRBackgroundColor;
    public TMP_FontAsset GDPRFont;
    public bool EnableTesting;
#endregion
}
