/*
 * A pooled ruby is launched along its up direction with a pop-in scale. When it enters a trigger
 * tagged BottomWall, it plays haptic feedback, sound and particles tinted by its shared material
 * colour, shows a +1 text, adds one currency and returns to the pool.
 */
using DG.Tweening;
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

public class PinataRuby : PoolableObject
{
    [SerializeField] protected MeshRenderer childMesh;
    public float Speed = 1f;
    public float Scale = 0.3f;
    public void Initialize()
    {
        rigidbody2d.velocity = transform.up.xy() * Speed;
        transform.localScale = Vector3.zero;
        this.transform.DOScale(Scale, 0.25f).SetEase(Ease.OutBack).Play();
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("BottomWall"))
        {
            Shatter();
        }
    }

    void Shatter()
    {
        RubyHapticManager.Haptic(HapticTypes.Selection);
        SoundManager.PlaySound(AudioTypes.GlassBreak, UnityEngine.Random.value + 1f);
        TargetShatterParticle.ShatterParticleAt(transform.position, childMesh.sharedMaterial.color);
        HitRubyText.RubyTextAt(transform.position, 1);
        // Currency is granted for each ruby as it lands, not when it is spawned.
        UserDataManager.Instance.AddCurrency(1);
        Deactivate();
    }

    public override void Init()
    {

    }

    public override void CleanUp()
    {

    }
}
