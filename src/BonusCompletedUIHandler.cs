/*
 * Runs the bonus-level results panel. Start subscribes InitValues to OnBonusLevelComplete and
 * hides the panel through MenuFadeHandler. InitValues shows the collected ruby count and offers
 * the double-rubies button only when a rewarded video is available. A completed video grants the
 * same amount again, then a coroutine disables and shrinks the button and plays the ruby
 * particles.
 */
using System.Collections;
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BonusCompletedUIHandler : BaseUIHandler
{
    MenuFadeHandler _menuFade;
    MenuFadeHandler menuFade => _menuFade ?? (_menuFade = GetComponent<MenuFadeHandler>());

    [SerializeField] 
    TextMeshProUGUI rubyCountText;
    [SerializeField] 
    TextMeshProUGUI doubleRubiesButtonText;
    [SerializeField] 
    UIConfettiHandler confettiHandler;
    [SerializeField]
    Button collectDoubleButton;
    [SerializeField]
    ParticleSystem collectedRubies;

    bool isHighScore;
    int currentLevelNumber;

    int rubyCount;

    /// <summary>
    /// The new keyword hides the base Start, which therefore has to be called explicitly to set the
    /// alpha.
    /// </summary>
    protected new void Start()
    {
        currentLevelNumber = UserDataManager.Instance.CurrentLevel + 1;
        GameManager.Instance.OnBonusLevelComplete += InitValues;
        base.Start();
        // Hides the panel after base.Start has set the alpha to 1.
        menuFade.Disappear(true);
    }
    
    void InitValues(int collectedRubyCount)
    {
        rubyCount = collectedRubyCount;
        
        rubyCountText.text = rubyCount.ToString();
        doubleRubiesButtonText.text = $"+{collectedRubyCount}";
        
        collectDoubleButton.gameObject.SetActive(ElteFen.HasRewardedVideo());
    }

    public void OnNextLevelButtonTap()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick);
        GameManager.Instance.NextLevel();
    }

    public void OnCollectDoubleButtonTap()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick);
        ElteFen.ShowRewardedVideo((completed) =>
        {
            if (completed)
            {
                ElteFen.TrackCustomEvent("r2zhl1");
                
                // Grants the collected amount a second time, then zeroes it so a later grant from
                // this field adds nothing.
                UserDataManager.Instance.AddCurrency(rubyCount, false);
                rubyCount = 0;
        
                StartCoroutine(ShrinkButtonAndSpawnRubies());
            }
        });
    }

    /// <summary>
    /// Timing: the button disables, after 0.5 s it shrinks over 0.1 s, and 0.25 s later the ruby
    /// particles and collect sound play.
    /// </summary>
    IEnumerator ShrinkButtonAndSpawnRubies()
    {
        collectDoubleButton.interactable = false;
        
        yield return new WaitForSeconds(0.5f);
        
        SoundManager.PlaySound(AudioTypes.WooshSmall);
        collectDoubleButton.transform.DOScale(0,0.1f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.25f);
        
        collectedRubies.Play();
        SoundManager.PlaySound(AudioTypes.CollectRuby);
    }

    public override void AppearStarted()
    {
        base.AppearCompleted();
        confettiHandler.PlayConfetti(0.25f);
    }
}
