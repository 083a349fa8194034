/*
 * Keeps a text label showing the user's currency. The one-argument OnCurrencyUpdate only formats a
 * value. The two-argument one treats its value as an amount to add and counts the label up to the
 * new total over one second. shownCurrency holds the committed total and animatingCurrency the
 * amount still being added; every path that ends or cuts short an animation folds the pending
 * amount into shownCurrency.
 */
using DG.Tweening;
using GarnoNo;
using System.Collections;
using TMPro;
using UnityEngine;

public class CurrencyPanelHandler : RGMonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI currencyText;

    [SerializeField]
    private bool willAbbrivate;

    [SerializeField]
    private bool willFormatCurrency;
    /// <summary>
    /// Holds the current coroutine to make sure that there is only one at any given point.
    /// </summary>

    private Coroutine currentRoutine;

    private double shownCurrency;
    private double animatingCurrency;
    // Start is called before the first frame update
    private void Start()
    {
        OnCurrencyUpdate(UserDataManager.Instance.Currency);

        shownCurrency = UserDataManager.Instance.Currency;

        UserDataManager.Instance.OnCurrencyUpdate += OnCurrencyUpdate;
    }
    private void OnCurrencyUpdate(double currency)
    {
        string text;

        if (willAbbrivate) text = currency.AbbrivateNum();
        else
        {
            // The "#" format prints nothing for zero, which the "0" fallback below covers, and it
            // rounds, so 12.7 shows as 13.
            text = currency.ToString(willFormatCurrency ? "N0" : "#");
        }

        currencyText.text = !string.IsNullOrWhiteSpace(text) ? text : "0";
    }

    private void OnCurrencyUpdate(double currency, bool isInstant)
    {
        // A coroutine cannot start on an inactive object, so in that case the change is applied at
        // once.
        isInstant = !gameObject.activeInHierarchy || isInstant;

        if (currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
            currentRoutine = null;

            shownCurrency += animatingCurrency;
        }

        animatingCurrency = currency;

        if (isInstant)
        {
            OnCurrencyUpdate(shownCurrency + currency);
            shownCurrency += animatingCurrency;
        }
        else currentRoutine = StartCoroutine(CurrencyUpdateRoutine(currency));
    }

    private void OnDisable()
    {
        if (currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
            currentRoutine = null;

            shownCurrency += animatingCurrency;
        }
    }

    private IEnumerator CurrencyUpdateRoutine(double targetCurrency)
    {
        double fromCurrency = shownCurrency;
        // For example, a shown total of 100 plus an amount of 50 displays 125 halfway through and
        // commits 150 at the end.
        double toCurrency = shownCurrency + targetCurrency;

        float timer = 0f;
        float animTime = 1f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;

            OnCurrencyUpdate(Helper.Lerp(fromCurrency, toCurrency, t));
            yield return null;
        }

        shownCurrency += animatingCurrency;
        OnCurrencyUpdate(shownCurrency);
        currentRoutine = null;
        animatingCurrency = 0d;
    }

    private void OnDestroy()
    {
        if (UserDataManager.Instance != null) 
          UserDataManager.Instance.OnCurrencyUpdate -= OnCurrencyUpdate;
    }
}
