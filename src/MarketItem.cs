/*
 * A pooled market item holding serialized references to its state objects, ruby display, buy
 * button, amount labels and image animator. It also holds the previous MarketState and its owning
 * PopupMarket. Its pool hooks, CleanUp and Init, have empty bodies at this level.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class MarketItem : PoolableObject
{
    [SerializeField] protected GameObject selectedObj;
    [SerializeField] protected GameObject unlockedObj;
    [SerializeField] protected GameObject buyObj;
    [SerializeField] protected GameObject cannotAffordObj;
    [SerializeField] protected GameObject watchObj;
    [SerializeField] protected GameObject followRubyObj;

    [SerializeField] protected CanvasGroup rubyGroup;

    [SerializeField] protected Button buyButton;

    [SerializeField] protected TextMeshProUGUI rubyAmountText;
    [SerializeField] protected TextMeshProUGUI videoAmountText;

    [SerializeField] protected MarketBallItemImageController imageHandler;

    protected MarketState previousState;
    public PopupMarket Market { get; set; }

    public override void CleanUp()
    {
    }

    public override void Init()
    {
    }
}
