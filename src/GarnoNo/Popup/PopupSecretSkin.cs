/*
 * Offers a locked secret pattern in exchange for watching a rewarded video. Show puts the icon of
 * MarketManager's next secret pattern in the popup and fades in the decline button after a delay.
 * A completed video unlocks the pattern, refreshes the skin, and swaps the watch and decline
 * controls for the claim button, claimed text and done icon. An incomplete video leaves the popup
 * open and subscribes EnableWatchButton to availability changes. Close removes that subscription
 * if one was made.
 */
namespace GarnoNo.Popup
{
    using UnityEngine.UI;
    using TMPro;
    using DG.Tweening;
    using UnityEngine;
    using GarnoNo;
    using GarnoNo.Framework;

    public class PopupSecretSkin : PopupBase
    {
        [SerializeField] private Image skinToUnlock;
        [SerializeField] private Image doneIcon;
        [SerializeField] private Button watchButton;
        [SerializeField] private Button noThanksButton;
        [SerializeField] private Button claimButton;
        [SerializeField] private TextMeshProUGUI unlockedText;
        [SerializeField] private TextMeshProUGUI claimedText;
        [SerializeField] private TextMeshProUGUI noThanksText;
        [SerializeField] private DOTweenAnimation watchButtonAnimation;

        /// <summary>
        /// Set once EnableWatchButton has been subscribed and never cleared; Close checks it before
        /// unsubscribing.
        /// </summary>
        private bool isTrackingEvents;

        public override void Show(float animationDuration = 0.25F)
        {
            base.Show(animationDuration);
            SoundManager.PlaySound(AudioTypes.ButtonClick, 2);
            // Runs on every Show, so the decline button starts hidden and locked each time the
            // popup opens.
            ShowNoThanksButton();
            skinToUnlock.sprite = MarketManager.Instance.GetSecretPatternToUnlock().MarketIcon;
            ElteFen.TrackCustomEvent("4dd5we");
        }

        private void ShowNoThanksButton()
        {
            // Alpha starts at 0 and the button is locked, so the player cannot dismiss at once.
            // The tween waits 2 s and then raises alpha to 1 over 0.4 s, so the button becomes
            // tappable about 2.4 s after Show.
            noThanksText.color = noThanksText.color.ChangeAlpha(0);
            noThanksButton.interactable = false;
            DOTween.To(() => noThanksText.color.a, x => noThanksText.color = noThanksText.color.ChangeAlpha(x), 1, 0.4f)
                    .SetDelay(2)
                    .OnComplete(() => noThanksButton.interactable = true);
        }

        /// <summary>
        /// The callback's argument says whether the video was watched to the end; only true grants
        /// the pattern.
        /// </summary>
        public void OnRewardedWatchTap()
        {
            ElteFen.ShowRewardedVideo((completed) =>
            {
                if (completed)
                {
                    ElteFen.TrackCustomEvent("6ykppj");
                    MarketManager.Instance.UnlockSecretPattern();
                    GameManager.Instance.UpdateSkin();
                    unlockedText.gameObject.SetActive(false);
                    watchButton.gameObject.SetActive(false);
                    noThanksButton.gameObject.SetActive(false);

                    claimedText.gameObject.SetActive(true);
                    claimButton.gameObject.SetActive(true);
                    doneIcon.gameObject.SetActive(true);
                }
                else
                {
                    // Subscribes once to availability changes so the watch button re-enables when a
                    // video loads; Close unsubscribes using the flag set next.
                    watchButton.interactable = ElteFen.HasRewardedVideo();
                    ElteFen.OnRewardedAvailabilityChanged -= EnableWatchButton;
                    ElteFen.OnRewardedAvailabilityChanged += EnableWatchButton;
                    isTrackingEvents = true;

                    // The watch button's tween stays paused until EnableWatchButton(true) resumes
                    // it.
                    watchButtonAnimation.DOPause();
                }
            });
        }

        public void OnNoThanksButtonTap()
        {
            SoundManager.PlaySound(AudioTypes.ButtonClick, 1.5f);
            Close(0);
        }

        /// <summary>
        /// Availability handler: true resumes the paused animation and re-enables the button, while
        /// false only disables it and leaves the animation as it is.
        /// </summary>
        public void EnableWatchButton(bool val)
        {
            if (val) watchButtonAnimation.DOPlay();
            watchButton.interactable = val;
        }

        /// <summary>
        /// Unsubscribing before base.Close stops later availability changes from reaching a closed
        /// popup.
        /// </summary>
        public override void Close(float delay = 0)
        {
            if (isTrackingEvents)
            {
                ElteFen.OnRewardedAvailabilityChanged -= EnableWatchButton;
            }
            base.Close(delay);
        }
    }
}
