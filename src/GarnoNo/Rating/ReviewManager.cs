using UnityEngine;

namespace GarnoNo.Rating
{
    /// <summary>
    /// Asks the player for a store review: first after ReviewPopupFirstAppearanceWaitCount plays,
    /// then every ReviewPopupWaitCount plays. Plays are counted in PlayerPrefs across sessions.
    /// </summary>
    public static class ReviewManager
    {
        private const string PrefsPlayCount = "ReviewManager.PlayCount";
        private const string PrefsNextReviewAt = "ReviewManager.NextReviewAt";

        public static int ReviewPopupWaitCount;
        public static int ReviewPopupFirstAppearanceWaitCount;

        /// <summary>
        /// Counts one play. The request is made only after a success, so a due request waits
        /// for the next won level. When the device has no in-app review, the store page opens.
        /// </summary>
        public static void CheckAndShowReviewNag(string url, bool isSuccess)
        {
            int playCount = PlayerPrefs.GetInt(PrefsPlayCount, 0) + 1;
            PlayerPrefs.SetInt(PrefsPlayCount, playCount);

            if (!isSuccess || playCount < PlayerPrefs.GetInt(PrefsNextReviewAt, ReviewPopupFirstAppearanceWaitCount))
                return;

            PlayerPrefs.SetInt(PrefsNextReviewAt, playCount + ReviewPopupWaitCount);
            if (!UnityEngine.iOS.Device.RequestStoreReview())
                Application.OpenURL(url);
        }
    }
}
