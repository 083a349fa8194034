/*
 * Sends GameAnalytics progression events for level start, completion and failure, tagged
 * "Level{ID}_{RepeatCount}", with play time in seconds on the end events. Timestamp starts the
 * clock. SaveElapsedSeconds banks the time so far when an ad is shown, and ContinueTimer restarts
 * the clock afterwards.
 */
using System;
using GameAnalyticsSDK;
using GarnoNo;
using UnityEngine;

public class EventsHandler : MonoSingleton<EventsHandler>
{
    private double levelStartTime;
    private int pausedSeconds;
    private bool isAdWatched;
    private bool isAdInterrupted;

    void Awake()
    {
        
    }
    
    /// <summary>
    /// Seconds since the last Timestamp, clamped at zero and rounded to a whole second by
    /// Convert.ToInt32.
    /// </summary>
    private int elapsedSeconds
    {
        get
        {
            double elapsed = Helper.CurrentTimeSpan().TotalMilliseconds / 1000 - levelStartTime;
            return Convert.ToInt32(elapsed > 0 ? elapsed : 0);
        }
    }
    
    public void SendLevelStartEvent()
    {
        ResetValues();
        Timestamp();
        // The start event is skipped when the current level is the one last played.
        if (UserDataManager.Instance.LastPlayedLevel != UserDataManager.Instance.CurrentLevel)
        {
            var eventID = "Level" + LevelManager.Instance.CurrentLevel.ID + "_" +
                          LevelManager.Instance.CurrentLevel.RepeatCount;
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, eventID);
        }
    }

    public void SendLevelCompleteEvent()
    {
        int totalSeconds = elapsedSeconds;
        
        if (isAdWatched)
        {
            // After an ad, pausedSeconds holds the time before it. If play resumed via
            // ContinueTimer, the time since then is added, so 40 banked plus 20 after resuming
            // gives 60. Otherwise only the 40 counts.
            totalSeconds = isAdInterrupted ? (pausedSeconds + elapsedSeconds) : pausedSeconds;
        }

        var eventID = "Level" + LevelManager.Instance.CurrentLevel.ID + "_" +
                      LevelManager.Instance.CurrentLevel.RepeatCount;
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, eventID, totalSeconds);
    }

    public void SendLevelFailEvent()
    {
        int totalSeconds = elapsedSeconds;
        
        if (isAdWatched)
        {
            totalSeconds = isAdInterrupted ? (pausedSeconds + elapsedSeconds) : pausedSeconds;
        }

        var eventID = "Level" + LevelManager.Instance.CurrentLevel.ID + "_" +
                      LevelManager.Instance.CurrentLevel.RepeatCount;
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, eventID, totalSeconds);
    }

    private void ResetValues()
    {
        pausedSeconds = 0;
        isAdWatched = false;
        isAdInterrupted = false;
    }

    public void SaveElapsedSeconds()
    {
        isAdWatched = true;
        pausedSeconds += elapsedSeconds;
    }

    public void ContinueTimer()
    {
        isAdInterrupted = true;
        Timestamp();
    }

    public void Timestamp()
    {
        levelStartTime = (Helper.CurrentTimeSpan().TotalMilliseconds / 1000);
    }
}
