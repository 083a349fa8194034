/*
 * Runs one pinata round. Initialize hides the rope and pinata, places the pinata at a random x and
 * resets the crack material, then waits for GameManager's OnPinataIncomingEnd to grow them in.
 * Each hit lowers damageCounter, deepens the cracks and spawns bricks; a hit is either a tap
 * raycast or a collision with a Player-tagged object, depending on the tap setting. When the
 * counter reaches zero, the collider is disabled and the pinata inflates, then bursts into 50
 * rubies, reports the prize and finalizes the level 1.5 seconds later.
 */
using System.Collections.Generic;
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Haptic;
using UnityEngine;
using UnityEngine.Events;


public class PinataHandler : RGMonoBehaviour
{
    [SerializeField] List<Transform> brickSpawnPoints;
    [SerializeField] PinataBrick pinataBrickTemplate;
    [SerializeField] PinataRuby pinataRubyTemplate;
    [SerializeField] Transform bricksParent;
    [SerializeField] GameObject pinata;
    [SerializeField] Transform pinataMesh;
    [SerializeField] Transform rope;
    [SerializeField] Collider2D pinataCollider;

    [SerializeField] ParticleSystem pinataHitParticle;
    [SerializeField] ParticleSystem pinataExplodeParticle;

    [SerializeField] Material cracksMaterial;

    [SerializeField] TapTutorialsHandler tapTutorials;

    /// <summary>
    /// Hits left before the pinata bursts; Awake copies its starting value into maxHealth.
    /// </summary>
    int damageCounter = 5;
    Vector3 initialRopeScale;
    Vector3 initialPinataScale;
    int maxHealth;
    SoundObject pinataInflateSound;
    /// <summary>
    /// Raised on each hit that does not burst the pinata; PinataManager subscribes its flash effect
    /// here.
    /// </summary>
    public UnityAction OnPinataHit;

    /// <summary>
    /// Half-width of the range for the pinata's random horizontal start position.
    /// </summary>
    [SerializeField] float randomPosX = 1.39f;
    void Awake()
    {
        maxHealth = damageCounter;
        initialRopeScale = rope.localScale;
        initialPinataScale = pinataMesh.localScale;
    }

    public void Initialize()
    {
        GameManager.Instance.OnPinataIncomingEnd += PinataStart;
        rope.localScale = Vector3.zero;

        pinataMesh.localScale = Vector3.zero;
        var pos = pinataCollider.transform.localPosition;
        pos.x = UnityEngine.Random.Range(-randomPosX, randomPosX);
        pinataCollider.transform.localPosition = pos;

        // A cutoff of 1 is the undamaged state; HandlePinataDamage lowers it as health falls.
        cracksMaterial.SetFloat("_Cutoff", 1f);


        // Tap mode is on only when GetPinataGameplay returns 2; Update acts only in tap mode and
        // OnCollision only outside it.
        SettingsManager.Settings.IsUsingTapForPinata = ElteFen.Instance.GetPinataGameplay() == 2;
    }

    void OnDestroy()
    {
        // The null check avoids unsubscribing through a GameManager that is already gone.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnPinataIncomingEnd -= PinataStart;
        }
    }

    void PinataStart()
    {
        rope.DOScale(initialRopeScale, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBack).Play();
        var sequence = DOTween.Sequence();
        // The mesh shrinks to half its rest scale, then springs back; in tap mode the tutorial
        // starts once both steps finish.
        sequence.Append(
            pinataMesh.DOScale(initialPinataScale * 0.5f, 0.25f).SetEase(Ease.InSine)
        )
        .Append(
            pinataMesh.DOScale(initialPinataScale, 0.25f).SetEase(Ease.OutBack)
        ).Play();
        if (SettingsManager.Settings.IsUsingTapForPinata)
        {
            //start show tutorial 
            sequence.OnComplete(() =>
            {
                tapTutorials.StartTapAnimations();
            });
        }


        pinataHitParticle.Play();
        Debug.Log("pinata started");


        SoundManager.PlaySound(AudioTypes.PinataBackground);
    }

    void Update()
    {
        if (InputManager.ScreenTouchDown && SettingsManager.Settings.IsUsingTapForPinata)
        {
            var ray = GameManager.Instance.MainCamera.ScreenPointToRay(InputManager.TouchPos);
            // Only colliders on the Pinata layer within 10 units along the ray count, and the hit
            // must also be tagged Target.
            var hit = Physics2D.Raycast(ray.origin, ray.direction, 10f, LayerMask.GetMask("Pinata"));
            if (hit.collider != null)
            {
                if (hit.collider.CompareTag("Target"))
                {
                    RandomMovePinata();
                    HandlePinataDamage();
                }
            }
        }
    }
    public void OnCollision(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player" && !SettingsManager.Settings.IsUsingTapForPinata)
        {
            HandlePinataDamage();

        }

    }


    void RandomMovePinata()
    {
        // Each offset ends up with a magnitude between 0.7 and 1.2 and a random sign; for example
        // -0.3 becomes -(0.7+0.3) = -1.0, so every tap moves the pinata on both axes.
        var offsetX = UnityEngine.Random.Range(-0.5f, 0.5f);
        var absoluteValue = Mathf.Abs(offsetX);
        var sign = Mathf.Sign(offsetX);
        offsetX = sign * (0.7f + absoluteValue);


        var offsetY = UnityEngine.Random.Range(-0.5f, 0.5f);
        absoluteValue = Mathf.Abs(offsetY);
        sign = Mathf.Sign(offsetY);
        offsetY = sign * (0.7f + absoluteValue);

        // A blendable move adds to any move still running, so rapid taps stack.
        pinata.transform.DOBlendableLocalMoveBy(new Vector3(offsetX, offsetY, 0f), 0.4f);
    }
    void HandlePinataDamage()
    {
        // The first hit hides the tap tutorial.
        if(tapTutorials.gameObject.activeSelf)
        {
            tapTutorials.gameObject.SetActive(false);
        }
        damageCounter--;
        // Example with maxHealth 5: after one hit the counter is 4, normalized 0.8, giving
        // 0.05+0.95*0.8 = 0.81; after two hits, 0.6 gives 0.62. Values above 0.82 snap to the
        // undamaged 1.
        var normalizedValue = Mathf.InverseLerp(0, maxHealth, damageCounter);
        var mappedCrackValue = Mathf.Lerp(0.05f, 1f, normalizedValue);
        mappedCrackValue = mappedCrackValue >0.82f ? 1f : mappedCrackValue;
        cracksMaterial.SetFloat("_Cutoff", mappedCrackValue);

        if (damageCounter <= 0)
        {
            PinataExplodeStart();
        }
        else
        {
           
            PinataHit();
        }
    }

    void PinataExplodeStart()
    {
        // With its collider disabled, the pinata takes no further hits while it inflates.
        pinataCollider.enabled = false; //disable collider
       

        pinataExplodeParticle.Play(true);
        SoundManager.PlaySound(AudioTypes.PinataBoing);
        // PinataExplode runs when the 2-second elastic scale-up finishes.
        pinataMesh.DOScale(1.2f, 2f).SetEase(Ease.InElastic).OnComplete(PinataExplode).Play();

        var main = pinataHitParticle.main;
        main.startDelay = 0f;
        pinataHitParticle.Play();

        RubyHapticManager.Haptic(HapticTypes.MediumImpact);
        // Kept so that PinataExplode can stop the inflate sound at the burst.
        pinataInflateSound = SoundManager.PlaySound(AudioTypes.PinataInflate);
    }

    void PinataExplode()
    {

        if (pinataInflateSound != null)
        {
            pinataInflateSound.Stop();
        }
        SoundManager.PlaySound(AudioTypes.PinataExplode);
        Debug.Log("PinataExploded!");


        int prizeAmount = 50;
        // The same amount is reported here and spawned below as rubies.
        GameManager.Instance.OnBonusLevelComplete?.Invoke(prizeAmount);


        for (int i = 0; i < prizeAmount; i++)
        {
            // Rubies cycle through the spawn points by modulo; with 4 points, ruby 5 uses index 1.
            // The list needs at least one point.
            Transform spawnPoint = brickSpawnPoints[i % brickSpawnPoints.Count];
            var ruby = ObjectPooler.Instance.GetPooledObject<PinataRuby>();
            ruby.transform.SetParent(bricksParent);
            ruby.transform.position = spawnPoint.position;
            ruby.transform.rotation = spawnPoint.rotation * Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f)));
            ruby.gameObject.SetActive(true);
            ruby.Speed = UnityEngine.Random.Range(3f, 10f);
            ruby.Scale = 0.5f;
            ruby.Initialize();
        }

        pinataMesh.gameObject.SetActive(false);
        rope.DOScale(0f, 0.25f).SetEase(Ease.OutBack).Play();

        // FinalizePinata is invoked by name 1.5 seconds after the burst.
        Invoke("FinalizePinata", 1.5f);

        RubyHapticManager.Haptic(HapticTypes.HeavyImpact);
    }

    void FinalizePinata()
    {
        GameManager.Instance.FinalizeLevel();
       
    }

    void PinataHit()
    {
        foreach (var point in brickSpawnPoints)
        {
            // Each hit spawns one brick per spawn point.
            var brick = ObjectPooler.Instance.GetPooledObject<PinataBrick>();
            brick.transform.SetParent(bricksParent);
            brick.transform.position = point.position;
            brick.transform.rotation = point.rotation * Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f)));
            brick.gameObject.SetActive(true);
            brick.Speed = UnityEngine.Random.Range(3f, 10f);
            brick.Initialize();
        }

        // Pops the mesh to 1.1 and tweens it back to a uniform scale of 1.
        pinataMesh.localScale = Vector3.one * 1.1f;
        this.pinataMesh.DOScale(1f, 0.2f).Play();
        RubyHapticManager.Haptic(HapticTypes.LightImpact);
        SoundManager.PlaySound(AudioTypes.PinataHit, UnityEngine.Random.Range(0.7f, 1.1f));
        OnPinataHit?.Invoke();

    }


}
