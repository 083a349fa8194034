using System;
using System.Collections.Generic;
using DG.Tweening;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
    /// <summary>
    /// The daily spin wheel. Slice i sits i slice widths counter-clockwise from the pointer at the
    /// top. A spin draws the winner by the win chance of each slice's group, turns the wheel to it,
    /// then shows PopupClaim, whose confirm applies the reward and refills the slices.
    /// </summary>
    public class FortuneWheel : RGMonoBehaviour
    {
        public Action OnSpinEnded;

        [SerializeField] private Transform wheel;
        [SerializeField] private Image[] sliceIcons;
        [SerializeField] private TextMeshProUGUI[] sliceAmounts;
        [SerializeField] private float spinDuration = 4f;
        [SerializeField] private int fullTurns = 5;

        private List<RewardDetails> slices;

        public bool SpinInProgress { get; private set; }

        private void Start()
        {
            FillSlices();
        }

        private void FillSlices()
        {
            slices = RewardManager.Instance.PopulateFortuneWheelSlices(sliceIcons.Length);
            for (int i = 0; i < sliceIcons.Length; i++)
            {
                bool hasReward = i < slices.Count;
                sliceIcons[i].gameObject.SetActive(hasReward);
                sliceAmounts[i].gameObject.SetActive(hasReward && !IsAmountless(slices[i]));
                if (hasReward)
                {
                    sliceIcons[i].sprite = slices[i].Sprite;
                    sliceAmounts[i].text = slices[i].Amount.ToString();
                }
            }
        }

        public void Spin()
        {
            if (SpinInProgress)
                return;

            SpinInProgress = true;
            // Chances are weights in thousandths, so the hardest group (0.005) still counts.
            int[] weights = new int[slices.Count];
            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] = Mathf.RoundToInt(RewardManager.WinChanceOf(slices[i].WinChanceGroup) * 1000);
            }
            int winnerIndex = Helper.GetPriorityRandomIndex(weights);
            RewardDetails winner = slices[winnerIndex];

            float sliceAngle = 360f / sliceIcons.Length;
            float endAngle = -(fullTurns * 360f + winnerIndex * sliceAngle);
            wheel.DOLocalRotate(new Vector3(0, 0, endAngle), spinDuration, RotateMode.FastBeyond360)
                .SetEase(Ease.OutQuart)
                .OnComplete(() => OnWheelStopped(winner));
        }

        private void OnWheelStopped(RewardDetails winner)
        {
            SpinInProgress = false;
            PopupClaim popup = PopupManager.Instance.Show<PopupClaim>();
            popup.SetValues(winner.Sprite, winner.Amount, IsAmountless(winner));
            popup.OnConfirm = () =>
            {
                RewardManager.ApplyReward(winner);
                FillSlices();
            };
            OnSpinEnded?.Invoke();
        }

        private static bool IsAmountless(RewardDetails reward)
        {
            return reward.RewardType == RewardType.Sticker || reward.RewardType == RewardType.Surprise;
        }
    }
}
