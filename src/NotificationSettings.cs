/*
 * Supplies notification titles and descriptions from two text lists and wraps each title in its
 * entry's emoji on both sides. General texts follow a shuffled order of indices. Initialize must
 * run first, and each GetTitle moves to the next entry, whose description GetDescription then
 * returns. Daily texts are picked at random, and GetDailyDescription belongs to the latest daily
 * title.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// This contains Notification texts.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Notification Settings")]
public class NotificationSettings : ScriptableObject
{
    [SerializeField]
    NotificationText[] notificationTexts;

    [SerializeField]
    NotificationText[] dailyNotificationTexts;

    const string flyingMoneyEmoji = "💸";
    const string thinkingFaceEmoji = "🤔";
    const string coolGuyEmoji = "😎";
    const string confettiEmoji = "🎉";
    const string timeEmoji = "🕒";

    string[] emojis = new string[] { flyingMoneyEmoji, thinkingFaceEmoji, coolGuyEmoji, confettiEmoji, timeEmoji };

    int orderIndex = 0;
    int index;
    int indexDaily;
    int[] orderList;

    bool isInitialized = false;

    public string GetTitle()
    {
        SetIndex();
        string emoji = GetEmoji(notificationTexts[index].Emoji);
        string text = notificationTexts[index].Title;

        return emoji + " " + text + " " + emoji;
    }

    public string GetDailyNotificationTitle()
    {
        // The upper bound is exclusive, so every index drawn is valid for a non-empty array.
        indexDaily = UnityEngine.Random.Range(0, dailyNotificationTexts.Length);
        string emoji = GetEmoji(dailyNotificationTexts[indexDaily].Emoji);
        string text = dailyNotificationTexts[indexDaily].Title;

        return emoji + " " + text + " " + emoji;
    }

    public string GetDailyDescription()
    {
        return dailyNotificationTexts[indexDaily].Description;
    }

    public string GetDescription()
    {
        return notificationTexts[index].Description;
    }

    string GetEmoji(Emojis emoji)
    {
        switch (emoji)
        {
            case Emojis.flyingMoneyEmoji:
                return flyingMoneyEmoji;
            case Emojis.thinkingFaceEmoji:
                return thinkingFaceEmoji;
            case Emojis.coolGuyEmoji:
                return coolGuyEmoji;
            case Emojis.confettiEmoji:
                return confettiEmoji;
            case Emojis.timeEmoji:
                return timeEmoji;
            // Any other value falls back to the confetti emoji.
            default:
                return confettiEmoji;
        }
    }

    /// <summary>
    /// Resets the position on every call but shuffles only once, so later calls replay the same
    /// order.
    /// </summary>
    public void Initialize()
    {
        orderIndex = 0;

        if (!isInitialized)
        {
            orderList = Enumerable.Range(0, notificationTexts.Length).ToArray();
            orderList.Shuffle();
            isInitialized = true;
        }
    }

    void SetIndex()
    {
        // ElementAt throws once more titles are requested than there are texts, unless Initialize
        // runs again.
        index = orderList.ElementAt(orderIndex);
        orderIndex += 1;
    }
}
