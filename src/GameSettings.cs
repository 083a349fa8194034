/*
 * Holds one asset of tuning values: aiming and throw limits, cancel thresholds, boss spacing, auto
 * mode power and timing, review prompt counts and the free spin cooldown.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Game Settings", fileName = "GameSettings")]
public class GameSettings : ScriptableObject
{
    public bool IsAimTesting;

    public Color AutoModeNotReadyColor;
    public Color AutoModeReadyColor;
    public Color AutoModeActiveColor;
    public bool IsUsingTapForPinata;
    public int PointPerTarget = 1;
    public float InputPixelPerUnit = 50f;
    public float MaximumThrowSpeed = 5f;
 
    public float LinePrecision = 0.25f;
    public float CancelThreshold = 5f;
    public float CancelMinDistance = 10f;
    public int LevelsPerBoss = 4;
    public int CalculatedAimPoints = 500;

    public int AutoModeMaxPower = 50;
    public float AutoModeFirePower = 10f;
    public int AutoModeBallCount = 25;
    public float AutoModeTime = 2.5f;
    public float MaximumThrowAngularSpeed = 90f;

    /// <summary>
    /// Because this field is internal, Unity does not serialize it, so it always starts at 10
    /// whatever the asset holds.
    /// </summary>
    internal int PlayCountToShowReview = 10;
    public int PlayCountToShowReviewForTheFirstTime = 5;
    public string ITunesURL = "https://itunes.apple.com/us/app/pixel-shot-3d/idYOUR_APP_ID?mt=8";

    public int FreeSpinCooldown = 64800;
}
