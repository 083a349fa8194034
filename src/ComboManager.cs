/*
 * Counts obstacle hits into a combo that stays alive while hits keep arriving within half a second
 * of each other, and asks the camera to shake once the count reaches the configured minimum. Hits
 * arrive through GameManager's OnObstacleHit event, which Start subscribes to.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Handles combo mechanic and shares it with other classes
/// </summary>
public class ComboManager : MonoSingleton<ComboManager>
{
    [SerializeField]
    private ComboDetails comboDetails;

    /// <summary>
    /// Increases when a target died, resets when combo timeout exceeds
    /// </summary>
    [ReadOnly]
    public int comboCounter;

    private float comboTimer;
    private Coroutine comboRoutine;
    private Combo? currentCombo;

    void Awake()
    {
    }

    void Start()
    {
        GameManager.Instance.OnObstacleHit += OnObstacleHit;
    }

    private void OnObstacleHit(TargetHandler obstacle)
    {
        AddCombo();
    }

    private void AddCombo()
    {
        comboCounter++;
        // Zeroing the timer keeps the running coroutine alive for another 0.5 seconds, so only one
        // coroutine counts per combo.
        comboTimer = 0;

        if (comboRoutine == null)
        {
            comboRoutine = StartCoroutine(ComboRoutine());
        }

        UpdateCombo();
    }

    IEnumerator ComboRoutine()
    {
        float comboTime = 0.5f;

        while (comboTimer < comboTime)
        {
            comboTimer += TimeManager.DeltaTime;
            yield return null;
        }

        comboCounter = 0;
        comboRoutine = null;
        currentCombo = null;
    }

    /// <summary>
    /// With MinimumCombo 3, the third hit starts a 0.15 shake and each later hit adds 0.15 / 3 =
    /// 0.05. Hits below the minimum shake nothing.
    /// </summary>
    void UpdateCombo()
    {
        float defaultShakeValue = 0.15f;

        if (comboCounter == comboDetails.MinimumCombo)
        {
            GameManager.Instance.OnCameraShake?.Invoke(defaultShakeValue);
        }
        else if (comboCounter > comboDetails.MinimumCombo)
        {
            GameManager.Instance.OnCameraShakeAdd?.Invoke(defaultShakeValue / comboDetails.MinimumCombo);
        }
    }
}
