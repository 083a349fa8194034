/*
 * Runs a collapsible settings group. The settings button extends or retracts four sub-buttons with
 * staggered scale tweens while it rotates itself. isTransitioning blocks further toggles until an
 * Invoke of EnableButtons or DisableButtons ends the 0.25 s transition and records the new state.
 * The haptic and sound buttons flip their static settings and swap sprites to match, and the
 * consent button is shown only where GDPR applies.
 */
namespace GarnoNo
{
    using UnityEngine.UI;
    using DG.Tweening;
    using GarnoNo.Haptic;
    using GarnoNo.Framework;
    using UnityEngine;

    public class SettingsGroupUIHandler : RGMonoBehaviour
    {
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button hapticButton;
        [SerializeField] private Button soundButton;
        [SerializeField] private Button restorePurchasesButton;
        [SerializeField] private Button consentButton;

        [SerializeField] private Sprite hapticOn;
        [SerializeField] private Sprite hapticOff;
        [SerializeField] private Sprite soundOn;
        [SerializeField] private Sprite soundOff;
        [SerializeField] private float minBGWidth;
        [SerializeField] private float maxBGWidth;

        /// <summary>
        /// Changes only when a transition finishes, not when it starts.
        /// </summary>
        private bool isSettingsExtended;
        private bool isTransitioning;

        private void Start()
        {
            UpdateHapticButton();
            UpdateSoundButton();
            if (ElteFen.IsGDPRApplicable()) consentButton.gameObject.SetActive(true);
            else consentButton.gameObject.SetActive(false);
        }

        private void UpdateHapticButton()
        {
            hapticButton.image.sprite = RubyHapticManager.IsDisabled ? hapticOff : hapticOn;
        }

        private void UpdateSoundButton()
        {
            soundButton.image.sprite = SoundManager.Mute ? soundOff : soundOn;
        }

        public void OnSettingsButtonClick()
        {
            // Taps during a transition are dropped, so a half-finished animation is never
            // reversed.
            if (!isTransitioning)
            {
                if (isSettingsExtended)
                {
                    SoundManager.PlaySound(AudioTypes.ButtonClick, 1.5f, 60, false);
                    RetractSettings();
                }
                else
                {
                    SoundManager.PlaySound(AudioTypes.ButtonClick, 2, 60, false);
                    ExtendSettings();
                }
            }
        }

        /// <summary>
        /// Invoked by name from ExtendSettings, so renaming this method breaks the string-based
        /// Invoke.
        /// </summary>
        private void EnableButtons()
        {
            isTransitioning = false;
            isSettingsExtended = true;

            hapticButton.interactable = true;
            soundButton.interactable = true;
            restorePurchasesButton.interactable = true;
            consentButton.interactable = true;
        }

        /// <summary>
        /// Buttons stay locked here because RetractSettings already made them non-interactable.
        /// </summary>
        private void DisableButtons()
        {
            isTransitioning = false;
            isSettingsExtended = false;
        }

        private void ExtendSettings()
        {
            isTransitioning = true;
            
            float extendDuration = 0.25f;
            // Each step is 0.0625 s. Haptic scales in over 0.0625–0.125 and sound over
            // 0.125–0.1875. Restore runs over 0.1875–0.25 and consent over 0.25–0.3125, so consent
            // is still scaling when EnableButtons fires at 0.25.
            float durationStep = extendDuration / 4;

            Invoke("EnableButtons", extendDuration);

            hapticButton.interactable = false;
            hapticButton.transform.DOScale(1, durationStep).SetDelay(durationStep).SetEase(Ease.OutBack).Play();

            soundButton.interactable = false;
            soundButton.transform.DOScale(1, durationStep).SetDelay(2 * durationStep).SetEase(Ease.OutBack).Play();

            restorePurchasesButton.interactable = false;
            restorePurchasesButton.transform.DOScale(1, durationStep).SetDelay(3 * durationStep).SetEase(Ease.OutBack).Play();

            consentButton.transform.DOScale(1, durationStep).SetDelay(4 * durationStep).SetEase(Ease.OutBack).Play();

            // Turns the settings button to -90° about z; RetractSettings turns it back to zero.
            settingsButton.transform.DORotate(new Vector3(0, 0, -90), extendDuration).SetEase(Ease.InOutSine).Play();
        }

        private void RetractSettings()
        {
            isTransitioning = true;
            
            float extendDuration = 0.25f;
            float durationStep = extendDuration / 4;

            Invoke("DisableButtons", extendDuration);

            hapticButton.interactable = false;
            // Reverses the order of ExtendSettings: consent shrinks first at 0.0625 and haptic
            // last at 0.25–0.3125, which ends after DisableButtons runs.
            hapticButton.transform.DOScale(0, durationStep).SetDelay(4 * durationStep).SetEase(Ease.InBack).Play();

            soundButton.interactable = false;
            soundButton.transform.DOScale(0, durationStep).SetDelay(3 * durationStep).SetEase(Ease.InBack).Play();

            restorePurchasesButton.interactable = false;
            restorePurchasesButton.transform.DOScale(0, durationStep).SetDelay(2 * durationStep).SetEase(Ease.InBack).Play();

            consentButton.transform.DOScale(0, durationStep).SetDelay(durationStep).SetEase(Ease.InBack).Play();

            settingsButton.transform.DORotate(Vector3.zero, extendDuration).SetEase(Ease.InOutSine).Play();
        }

        public void OnHapticButtonClick()
        {
            // The sound argument is chosen from the state before the toggle.
            SoundManager.PlaySound(AudioTypes.ButtonClick, RubyHapticManager.IsDisabled ? 2 : 1.5f, 60, false);
            RubyHapticManager.IsDisabled = !RubyHapticManager.IsDisabled;
            UpdateHapticButton();
        }

        public void OnSoundButtonClick()
        {
            // Mute is toggled before the click is requested, so the click goes out under the new
            // setting.
            SoundManager.Mute = !SoundManager.Mute;
            SoundManager.PlaySound(AudioTypes.ButtonClick, 2, 60, false);
            UpdateSoundButton();
        }

        public void OnRestorePurchasesButtonClick()
        {
            SoundManager.PlaySound(AudioTypes.ButtonClick, 2, 60, false);
            ElteFen.RestorePurchases();
        }

        public void OnConsentButtonClick()
        {
            ElteFen.ShowGDPRPopup();
        }
    }
}
