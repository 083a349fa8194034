/*
 * Toggles its own game object so it is visible only while the market reports something affordable,
 * rechecking whenever currency changes and once at start.
 */
using GarnoNo;
using UnityEngine;

public class MarketNewIconHandler : RGMonoBehaviour
{
    private void Start()
    {
        UserDataManager.Instance.OnCurrencyUpdate += OnCurrencyUpdate;
        // Runs the handler once right away so the icon is correct before the first currency
        // change; both arguments are ignored by the handler.
        OnCurrencyUpdate(0, true);
    }

    private void OnCurrencyUpdate(double currency, bool isInstant)
    {
        gameObject.SetActive(MarketManager.Instance.CanAffordAnything);
    }

    private void OnDestroy()
    {
        // The null check covers the manager being torn down first, for example when the scene
        // unloads.
        if (UserDataManager.Instance != null)
            UserDataManager.Instance.OnCurrencyUpdate -= OnCurrencyUpdate;
    }
}
