/*
 * Runs the player's launcher. It takes a ball from the pool, scales it in, then moves it through
 * Ready, Aiming and Thrown as the player drags and releases. While aiming, the drag becomes a
 * velocity. The path is simulated step by step with circle casts that bounce off walls, and its
 * points go to the aim line. A release past the cancel distance fires the ball, and a shorter one
 * returns it to Ready. Auto mode swaps the sling for a machine gun that fires a timed burst toward
 * the touch's horizontal position, then swaps back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A point on the predicted aim path. Converting from a Vector3 marks it shown and leaves isForced
/// false.
/// </summary>
public struct AimPathPoint
{
    public Vector3 pos;
    public bool isShown;
    public bool isForced;

    public static implicit operator AimPathPoint(Vector3 v)
    {
        return new AimPathPoint
        {
            pos = v,
            isShown = true
        };
    }

    public static implicit operator Vector3(AimPathPoint a)
    {
        return a.pos;
    }
}

public class BallFactory : RGMonoBehaviour
{
    [SerializeField] private AimLineHandler aimLine;
    [SerializeField] private SlingAnimationHandler sling;

    [SerializeField] private Transform machineGun;

    [SerializeField] private Material normalBallMat;
    [SerializeField] private Material fireBallMat;
    [SerializeField] private Material cannonMat;

    public BallState CurrentState;

    private Vector2 TouchStartPoint = Vector2.zero;

    /// <summary>
    /// Left and right limits of the auto-mode aim, each tilted about 26.6 degrees above horizontal.
    /// </summary>
    private Vector2 minAim = (Vector2.left + 0.5f * Vector2.up).normalized;
    private Vector2 maxAim = (Vector2.right + 0.5f * Vector2.up).normalized;

    /// <summary>
    /// Shared buffer for the non-allocating circle casts, so at most 20 hits are seen per cast.
    /// </summary>
    private RaycastHit2D[] rawResults = new RaycastHit2D[20];

    private Vector2 currentAim;
    private Vector2 currentAutoModeInput;
    private Vector2 currentAutoModeAim;

    private PlayerHandler currentBall;

    /// <summary>
    /// Drag vector from the touch start to the finger, reversed so that pulling down aims up. It is
    /// cached in currentAim and left unchanged on the release frame, so the throw uses the last
    /// held position. Its y is at least 50 pixels, so a shot always has an upward part.
    /// </summary>
    private Vector2 rawAim
    {
        get
        {
            if (InputManager.ScreenTouchingRegardless && !InputManager.ScreenTouchUpRegardless)
            {
                currentAim = TouchStartPoint - InputManager.TouchPos;
                currentAim.y = Mathf.Max(currentAim.y, 50f);
            }

            return currentAim;
        }
    }

    /// <summary>
    /// Last touched screen position in auto mode, cached so the gun keeps its aim after the finger
    /// lifts.
    /// </summary>
    private Vector2 autoModeInput
    {
        get
        {
            if (InputManager.ScreenTouchingRegardless && !InputManager.ScreenTouchUpRegardless)
                currentAutoModeInput = InputManager.TouchPos;

            return currentAutoModeInput;
        }
    }

    private CircleCollider2D circleCollider => currentBall == null ? null : currentBall.CircleCollider;

    public PlayerHandler SpawnBall(float delay = 0f)
    {
        // The ball stays NotReady until the scale-in tween finishes and BallReady runs, so input
        // is ignored during the pop-in.
        CurrentState = BallState.NotReady;

        currentBall = ObjectPooler.Instance.GetPooledObject<PlayerHandler>(MarketManager.Instance.CurrentBallDetails.Key);
        currentBall.transform.SetParent(transform);
        currentBall.transform.localScale = Vector3.zero;
        currentBall.transform.position = transform.position;
        currentBall.PlayerMaterial = GameManager.Instance.IsAutoModeActive ? fireBallMat : normalBallMat;

        ShowBall(delay);

        return currentBall;
    }

    private void Start()
    {
        GameManager.Instance.OnAutoModeEnter += OnAutoModeEnter;

        // The cannon and the fireball share the aim blob color. The fireball's emission uses the
        // same hue at half brightness.
        var cannonColor = new ColorHSV(LevelColorManager.Instance.GetAimBlobColor());
        cannonMat.color = cannonColor;
        fireBallMat.color = cannonColor;
        cannonColor.v *= 0.5f;
        fireBallMat.SetColor("_EmissionColor", cannonColor);
    }

    private void OnAutoModeEnter()
    {
        SoundManager.PlaySound(AudioTypes.GunReady);

        GameManager.Instance.IsAutoModeActive = true;
        StartCoroutine(AutoModeRoutine());
    }

    private void Update()
    {
        // Input is read only in the gameplay or pinata states, and only while a ball is held.
        // After a throw, currentBall is null until the next spawn.
        if (GameManager.Instance.CurrentState == GameStates.Gameplay ||
            GameManager.Instance.CurrentState == GameStates.Pinata)
        {
            if (currentBall != null)
                HandleInput();
        }

        // With tap-for-pinata enabled, the launcher hides itself once the pinata state begins.
        if (GameManager.Instance.CurrentState == GameStates.Pinata && gameObject.activeSelf && SettingsManager.Settings.IsUsingTapForPinata)
            gameObject.SetActive(false);
    }

    private IEnumerator AutoModeRoutine()
    {
        currentAutoModeAim = Vector2.up;
        currentAutoModeInput = new Vector2(Screen.width / 2f, 0);

        // The sling ball is kept aside because each burst shot replaces currentBall. It is
        // restored at the end.
        var prevBall = currentBall;

        yield return ChangeToAutoFire();
        yield return new WaitUntil(() => InputManager.ScreenTouching);

        GameManager.Instance.OnAutoModeStart?.Invoke();

        var currentTimer = 0f;
        var endTime = SettingsManager.Settings.AutoModeTime;
        // Shots are evenly spaced. For example, an AutoModeTime of 5 with 10 balls fires every 0.5
        // seconds.
        var shootTime = endTime / SettingsManager.Settings.AutoModeBallCount;

        // The burst also stops early once the final target is hit.
        while (currentTimer < endTime && !GameManager.Instance.IsFinalTargetHit)
        {
            yield return new WaitForSeconds(shootTime);
            currentTimer += shootTime;
            // Power falls linearly from AutoModeMaxPower to 0 over the burst. With a maximum of
            // 100, it is 70 after 1.5 of 5 seconds.
            UserDataManager.Instance.AutoModePower =
                Mathf.RoundToInt(Mathf.Lerp(SettingsManager.Settings.AutoModeMaxPower, 0, currentTimer / endTime));
            SpawnBall();
            // Burst balls are set to full size at once instead of waiting for the scale tween.
            // They are then unparented so they move on their own.
            currentBall.transform.localScale = Vector3.one;
            currentBall.FireBall(currentAutoModeAim * SettingsManager.Settings.AutoModeFirePower);
            currentBall.transform.SetParent(null);
        }

        UserDataManager.Instance.AutoModePower = 0;
        yield return ChangeToNormalFire();

        GameManager.Instance.IsAutoModeActive = false;
        GameManager.Instance.OnAutoModeEnd?.Invoke();

        currentBall = prevBall;
    }

    private IEnumerator ChangeToAutoFire()
    {
        // The launcher moves back 2 units on z, swaps the sling for the gun, then returns. Each
        // wait matches its 0.25-second tween.
        transform.DOMoveZ(2f, 0.25f).SetRelative().SetEase(Ease.InBack).Play();
        yield return new WaitForSeconds(0.25f);

        sling.gameObject.SetActive(false);
        machineGun.gameObject.SetActive(true);

        transform.DOMoveZ(-2f, 0.25f).SetRelative().SetEase(Ease.OutBack).Play();
        yield return new WaitForSeconds(0.25f);
    }

    private IEnumerator ChangeToNormalFire()
    {
        transform.DOMoveZ(2f, 0.25f).SetRelative().SetEase(Ease.InBack).Play();
        yield return new WaitForSeconds(0.25f);

        sling.gameObject.SetActive(true);
        machineGun.gameObject.SetActive(false);

        transform.DOMoveZ(-2f, 0.25f).SetRelative().SetEase(Ease.OutBack).Play();
        yield return new WaitForSeconds(0.25f);
    }

    private void HandleInput()
    {
        if (GameManager.Instance.IsAutoModeActive)
        {
            if (InputManager.ScreenTouchDown)
                GameManager.Instance.ScreenTouchedOnGameplay();

            var touchX = autoModeInput.x;
            // Touch x maps across the screen from minAim to maxAim, and the middle of the screen
            // gives straight up. Vector2.Lerp clamps, so touches beyond the screen edges stay at
            // the limits.
            currentAutoModeAim = Vector2.Lerp(minAim, maxAim, touchX / Screen.width).normalized;

            machineGun.rotation = Quaternion.Euler(0, 0, currentAutoModeAim.DirectionToDegree() - 90f);
        }
        else
        {
            switch (CurrentState)
            {
                case BallState.Ready:
                    if (InputManager.ScreenTouchDown)
                    {
                        SoundManager.PlaySound(AudioTypes.BallPull, 2f);

                        // The touch-down position becomes the drag origin that rawAim measures
                        // from.
                        TouchStartPoint = InputManager.TouchPos;
                        aimLine.gameObject.SetActive(true);
                        CurrentState = BallState.Aiming;

                        sling.PlayerBall = circleCollider;
                        GameManager.Instance.ScreenTouchedOnGameplay();
                    }

                    break;
                case BallState.Aiming:
                    if (InputManager.ScreenTouchingRegardless)
                        HandleAim();

                    // A release that fails HandleThrow cancels the shot and returns to Ready. The
                    // sling resets either way.
                    if (InputManager.ScreenTouchUpRegardless)
                    {
                        if (HandleThrow())
                        {
                            aimLine.gameObject.SetActive(false);
                            GameManager.Instance.BallFired();
                            CurrentState = BallState.Thrown;

                            sling.PlayerBall = null;
                        }
                        else
                        {
                            CurrentState = BallState.Ready;
                        }

                        sling.ResetSling();
                    }

                    break;
                case BallState.Thrown:
                    break;
            }
        }
    }

    /// <summary>
    /// Converts the drag from pixels to units and caps it at MaximumThrowSpeed. For example, a
    /// 300-pixel drag at 100 pixels per unit gives speed 3. The ball fires only above
    /// CancelMinDistance. currentBall is then cleared, so input stops until a new ball spawns.
    /// </summary>
    private bool HandleThrow()
    {
        var settings = SettingsManager.Settings;
        var pixelPerUnit = settings.InputPixelPerUnit;
        var maxThrowSpeed = settings.MaximumThrowSpeed;
        var aim = rawAim / pixelPerUnit;
        if (aim.magnitude > maxThrowSpeed)
            aim = aim.normalized * maxThrowSpeed;

        if (currentBall != null && aim.magnitude > settings.CancelMinDistance)
        {
            currentBall.FireBall(aim);
            currentBall.transform.SetParent(null);

            currentBall = null;
            return true;
        }

        return false;
    }

    private void HandleAim()
    {
        var settings = SettingsManager.Settings;
        var maxDraggingPower = settings.MaximumThrowSpeed;
        var pixelPerUnit = settings.InputPixelPerUnit;
        var aim = rawAim / pixelPerUnit;

        if (aim.magnitude > maxDraggingPower)
            aim = aim.normalized * maxDraggingPower;

        // Power is the fraction of the maximum drag, from 0 to 1, and drives the sling line.
        var power = aim.magnitude / maxDraggingPower;

        var aimLineAngle = aim.normalized.DirectionToDegree() - 90;

        sling.UpdateLine(aimLineAngle, power);

        // Increase aimline opacity if passing cancel threshold
        var a = Mathf.InverseLerp(settings.CancelMinDistance, settings.CancelMinDistance + settings.CancelThreshold,
            aim.magnitude);
        // With a minimum of 1 and a threshold of 0.5, a drag of 1.25 gives alpha 0.5.
        aimLine.ColorAlphaUpdate(a);

        aim = HandleAimCalculations(aim);
    }

    /// <summary>
    /// Simulates the throw for up to CalculatedAimPoints steps, each covering linePrecision fixed
    /// timesteps, and sends the points to the aim line. The path starts at the ball and ends early
    /// at a target, moving obstacle or chain.
    /// </summary>
    Vector2 HandleAimCalculations(Vector2 aim)
    {
        var settings = SettingsManager.Settings;
        var totalPower = settings.MaximumThrowSpeed;

        var aimList = new List<AimPathPoint>();
        aimList.Add(currentBall.transform.position);
        var prevPos = currentBall.transform.position;
        var i = 0;
        var maxIter = SettingsManager.Settings.CalculatedAimPoints;
        var power = aim.magnitude / totalPower;
        var linePrecision = SettingsManager.Settings.LinePrecision;

        var hitObject = false;
        var hitMovingObstacle = false;
        var hitBottomWall = false;
        while (i < maxIter && !hitObject && !hitMovingObstacle)
        {
            // Gravity is applied before moving, so each step uses the updated velocity.
            aim += Physics2D.gravity * TimeManager.FixedDeltaTime * linePrecision;
            var frameDistance = aim * TimeManager.FixedDeltaTime * linePrecision;
            // Casting the ball's circle rather than a ray catches the contacts the ball's radius
            // would make.
            var resultCount = Physics2D.CircleCastNonAlloc(
                prevPos.xy(),
                circleCollider.radius,
                frameDistance,
                rawResults,
                frameDistance.magnitude,
                LayerMask.GetMask("Wall", "Obstacle", "SleepingTarget", "Chain", "Pinata")
            );
            AimPathPoint newAimPoint = new AimPathPoint();

            while (resultCount > 0)
            {
                // Keeps only solid hits ahead of the motion. The small positive dot threshold
                // drops contacts beside or behind, such as the wall just bounced off. Ties on
                // distance go to the nearer contact point.
                var raycast = rawResults.Take(resultCount)
                    .Where(o => !o.collider.isTrigger &&
                                Vector2.Dot(frameDistance.normalized, (o.point - prevPos.xy()).normalized) >= 0.001f)
                    .OrderBy(o => o.distance)
                    .ThenBy(o => (o.point - prevPos.xy()).sqrMagnitude).FirstOrDefault();

                // With no usable hit, or a hit on the bottom wall, the step completes in full. A
                // bottom-wall hit still counts toward IsHitting.
                if (raycast.collider == null || raycast.collider.tag == "BottomWall")
                {
                    hitBottomWall |= raycast.collider != null;
                    newAimPoint = prevPos + frameDistance.xy0();
                    break;
                }

                // Targets, moving obstacles and chains end the path at the contact point.
                if (raycast.collider.tag == "Target" || raycast.collider.tag == "MovingObstacle" ||
                    raycast.collider.tag == "Chain")
                {
                    prevPos += frameDistance.xy0().normalized * raycast.distance;
                    frameDistance = Vector3.zero;
                    newAimPoint = prevPos;

                    hitObject = true;
                    hitMovingObstacle = raycast.collider.tag == "MovingObstacle" || raycast.collider.tag == "Chain";
                    break;
                }

                var hitP = prevPos + frameDistance.xy0().normalized * raycast.distance;
                var wallNormal = raycast.normal;
                var bouncyCoeff = circleCollider.sharedMaterial.bounciness;

                // To bounce, the velocity is reflected and only its normal part is scaled by the
                // ball's bounciness. For example, (3,-4) off a floor with normal (0,1) reflects to
                // (3,4), and bounciness 0.5 gives (3,2).
                aim = Vector2.Reflect(aim, wallNormal);
                var t1 = wallNormal * Vector2.Dot(wallNormal, aim);
                var t2 = aim - t1;
                aim = t2 + t1 * bouncyCoeff;

                // The rest of the step is bounced the same way and cast again from the hit point,
                // so one step can bounce several times. This cast leaves out the Pinata layer.
                var remainingFrameDistance = frameDistance - frameDistance.normalized * raycast.distance;
                remainingFrameDistance = Vector2.Reflect(remainingFrameDistance, wallNormal);
                t1 = wallNormal * Vector2.Dot(wallNormal, remainingFrameDistance);
                t2 = remainingFrameDistance - t1;
                remainingFrameDistance = t2 + t1 * bouncyCoeff;

                prevPos = hitP;
                frameDistance = remainingFrameDistance;

                resultCount = Physics2D.CircleCastNonAlloc(
                    prevPos.xy(),
                    circleCollider.radius,
                    frameDistance,
                    rawResults,
                    frameDistance.magnitude,
                    LayerMask.GetMask("Wall", "Obstacle", "SleepingTarget", "Chain")
                );
            }

            // With no hits at all, the step moves freely.
            if (resultCount == 0)
            {
                Vector3 newPos = prevPos + frameDistance.xy0();
                newAimPoint = newPos;
                prevPos = newPos;
            }

            aimList.Add(newAimPoint);
            i++;
            prevPos = newAimPoint.pos;
        }

        // Only the first 30 points are drawn.
        aimLine.HandleAim(aimList.Take(30), circleCollider.radius);
        // True when the path ends on a target or touches the bottom wall, but not when it ends on
        // a moving obstacle or chain.
        aimLine.IsHitting = !hitMovingObstacle && (hitObject || hitBottomWall);

        return aim;
    }

    public void ShowBall(float delay)
    {
        // Pops the ball in over 0.25 seconds after the delay, then marks it Ready.
        currentBall.transform.DOScale(Vector3.one, 0.25f)
            .SetEase(Ease.OutBack)
            .SetDelay(delay)
            .OnComplete(BallReady);
    }

    private void BallReady()
    {
        CurrentState = BallState.Ready;
    }
}
