/*
 * Runs the continue screen shown when the game raises OnContinueAppear. It displays score and
 * level, fades in the decline button after a delay, and starts a countdown coroutine that ends the
 * game when it expires. The player can decline, which ends the game, spend a heart, or watch a
 * rewarded video. Both continue paths stop the countdown, add three extra balls, switch to the
 * in-game UI and call LevelReady. countdownRoutine and isAdInProgress are shared between the tap
 * handlers and the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GarnoNo.Framework;
using GarnoNo;

public class ContinueUIHandler : BaseUIHandler
{
	private MenuFadeHandler _menuFade;

	[SerializeField]
	private UIHandler uiHandler;

	[SerializeField]
	private Button noThanksButton;

	[SerializeField]
	private TextMeshProUGUI currentScoreText;

	[SerializeField]
	private TextMeshProUGUI levelText;

	[SerializeField]
	private TextMeshProUGUI countdownText;

	[SerializeField]
	private Image countdownFill;

	[SerializeField]
	private TextMeshProUGUI noThanksText;

	[SerializeField]
	private ParticleSystem countDownParticle;

	[SerializeField]
	GameObject WatchAdToContinueBtn;

	[SerializeField]
	GameObject UseHeartToContinueBtn;

	/// <summary>
	/// Read once in Start as a 1-based display number; for example, CurrentLevel 4 shows "LEVEL 5".
	/// </summary>
	private int currentLevelNumber;
	private bool isAdInProgress;
	private Coroutine countdownRoutine;

	/// <summary>
	/// Looks up the component on first use and caches it.
	/// </summary>
	private MenuFadeHandler menuFade
	{
		get { return _menuFade ?? (_menuFade = GetComponent<MenuFadeHandler>()); }
	}

	/// <summary>
	/// Length of the countdown in seconds; it sets both the duration and the number shown.
	/// </summary>
	private int countdown = 5;

	protected void Start()
	{
		currentLevelNumber = UserDataManager.Instance.CurrentLevel + 1;

		// UpdateScores runs on every appearance, and each run starts a new countdown.
		GameManager.Instance.OnContinueAppear += UpdateScores;
		base.Start();
		menuFade.Disappear(true);
	}

    public override void AppearStarted()
    {
        // Exactly one continue button is shown: the heart button while hearts remain, otherwise
        // the ad button.
        if (UserDataManager.Instance.HeartCount > 0)
        {
			WatchAdToContinueBtn.SetActive(false);
			UseHeartToContinueBtn.SetActive(true);
		}
		else{
			WatchAdToContinueBtn.SetActive(true);
			UseHeartToContinueBtn.SetActive(false);
		}
    }

    private void UpdateScores()
	{
		int score = GameManager.Instance.FinalScore;
		currentScoreText.text = score.ToString();
		levelText.text = string.Format("LEVEL {0}", currentLevelNumber);

		// The decline text starts transparent and its button disabled. The tween waits 2 s, then
		// fades alpha to 1 over 0.4 s and enables the button, so declining is blocked for the
		// first 2.4 s.
		noThanksText.color = noThanksText.color.ChangeAlpha(0f);
		noThanksButton.interactable = false;
		DOTween.To(() => noThanksText.color.a, x => noThanksText.color = noThanksText.color.ChangeAlpha(x), 1f, 0.4f).SetDelay(2f).OnComplete(() =>
		{
			noThanksButton.interactable = true;
		});

		// Each OnContinueAppear starts a new countdown coroutine; continuing or declining stops it.
		countdownRoutine = StartCoroutine(BeginCountdown());

		EventsHandler.Instance.SaveElapsedSeconds();
	}

	public void NoThanksButtonTap()
	{
		SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
		StopCoroutine(countdownRoutine);
		uiHandler.Transition(UIHandlerType.Continue, UIHandlerType.InGame);
		GameManager.Instance.GameOver();
	}

	public void OnContinueButtonTap()
	{
		SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
		// While this flag is set, the countdown stops advancing, so the timer cannot expire while
		// the video is playing. A failed video clears it; a completed one clears it and stops the
		// countdown.
		isAdInProgress = true;
        ElteFen.ShowRewardedVideo((bool completed) =>
        {
            if (completed)
            {   
                isAdInProgress = false;
                StopCoroutine(countdownRoutine);
                // Adds one ball three times and tracks the custom event on each pass, so three
                // events are recorded.
                for (int i = 0; i < 3; i++)
                {
                    GameManager.Instance.AddExtraBall(1);
                    ElteFen.TrackCustomEvent("f1t8ul");
                }

				countDownParticle.Stop();

				uiHandler.Transition(UIHandlerType.Continue, UIHandlerType.InGame);

				// IsLevelEnded is cleared before LevelReady is called.
				GameManager.Instance.IsLevelEnded = false;
				GameManager.Instance.LevelReady();
            }
            else
            {
                isAdInProgress = false;
            }
        });
	}

	public void UseHeartButtonTap()
	{
		// There is no check here; AppearStarted shows this button only while HeartCount is above
		// zero.
		UserDataManager.Instance.HeartCount--;
		StopCoroutine(countdownRoutine);
		SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
		SoundManager.PlaySound(AudioTypes.UseRevive);
		for (int i = 0; i < 3; i++)
		{
			GameManager.Instance.AddExtraBall(1);
		}

		countDownParticle.Stop();

		uiHandler.Transition(UIHandlerType.Continue, UIHandlerType.InGame);

		GameManager.Instance.IsLevelEnded = false;
		GameManager.Instance.LevelReady();

		// Pairs with the SaveElapsedSeconds call in UpdateScores; the ad path does not make this
		// call.
		EventsHandler.Instance.ContinueTimer();
	}

	private IEnumerator BeginCountdown()
	{
		float progress = 0f;
		float t = 0f;
		float duration = countdown;

		// The tick timer starts at 0.38 of a 0.61 s period, so the first tick comes after about
		// 0.23 s and later ones every 0.61 s, alternating pitch 2 and 1.5. Because the timer
		// advances only when no ad is running, ticks pause with the countdown.
		float soundTimer = 0.38f;
		float soundTimerDuration = 0.61f;
		bool highpitch = true;

		// The particle moves from +startY to -startY as progress goes from 0 to 1, following the
		// fill's edge over half its height each way.
		float startY = countdownFill.rectTransform.sizeDelta.y * .5f;
		float startX = countdownFill.rectTransform.sizeDelta.x;

		var shape = countDownParticle.shape;

		countDownParticle.Play();
		while (t < duration)
		{
			if (!isAdInProgress)
			{
				int t1 = Mathf.FloorToInt(t);
				// Shows 5 while t is below 1 and 1 while t is between 4 and 5; the loop exits
				// before 0 would be shown.
				countdownText.text = (countdown - t1).ToString();
				t += TimeManager.DeltaTime;
				progress = t / duration;

				soundTimer += TimeManager.DeltaTime;
			}

			if (soundTimer >= soundTimerDuration)
			{
				soundTimer -= soundTimerDuration;

				if (highpitch)
				{
					SoundManager.PlaySound(AudioTypes.ClockTick, 2);
				}
				else
				{
					SoundManager.PlaySound(AudioTypes.ClockTick, 1.5f);
				}

				highpitch = !highpitch;
			}

			countdownFill.fillAmount = 1 - progress;

			// At fill 1 or fill 0, distanceFromHalf is 1 and the radius is sin(0)=0. At fill 0.5 it is
			// sin(90°), so the radius peaks at startX*0.005, tracing a circle's width.
			float distanceFromHalf = (countdownFill.fillAmount - .5f) * 2;
			distanceFromHalf = Mathf.Abs(distanceFromHalf);
			shape.radius = Mathf.Sin(Mathf.Lerp(90 * Mathf.Deg2Rad, 0, distanceFromHalf)) * startX * .01f * .5f;

			countDownParticle.transform.localPosition = new Vector3(0, Mathf.Lerp(startY, -startY, progress), 0);

			yield return null;
		}

		// Expiry takes the same path as declining, without the click sound.
		countDownParticle.Stop();

		uiHandler.Transition(UIHandlerType.Continue, UIHandlerType.InGame);

		GameManager.Instance.GameOver();
	}
}
