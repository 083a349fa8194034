/*
 * Keeps the attached button interactable only while a rewarded video is available. It listens to
 * availability changes while enabled and applies the current state at once on enable, so the
 * button is right before the next event arrives.
 */
namespace GarnoNo
{
    using UnityEngine;
    using UnityEngine.UI;
    using GarnoNo.Framework;

    [RequireComponent(typeof(Button))]
    public class RewardedVideoDisabler : RGMonoBehaviour
    {
        private Button _button;
        private Button button { get { return _button ?? (_button = GetComponent<Button>()); } }

        private void OnEnable()
        {
            ElteFen.OnRewardedAvailabilityChanged += OnRewardedAvailabilityChanged;
            OnRewardedAvailabilityChanged(ElteFen.HasRewardedVideo());
        }

        private void OnDisable()
        {
            ElteFen.OnRewardedAvailabilityChanged -= OnRewardedAvailabilityChanged;
        }

        private void OnRewardedAvailabilityChanged(bool isVideoAvailable)
        {
            button.interactable = isVideoAvailable;
        }
    }
}
