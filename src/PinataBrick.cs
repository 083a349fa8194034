/*
 * A pooled brick is launched along its own up direction with a pop-in scale and a random colour.
 * When it enters a trigger tagged BottomWall, it shatters with haptic feedback, sound and
 * particles tinted by its mesh colour, then returns to the pool.
 */
using DG.Tweening;
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

public class PinataBrick : PoolableObject
{
    [SerializeField] protected MeshFilter childMesh;
    public float Speed = 1f;
    public float Scale = 0.3f;
    public void Initialize()
    {
        rigidbody2d.velocity = transform.up.xy() * Speed;
        transform.localScale = Vector3.zero;
        this.transform.DOScale(Scale, 0.25f).SetEase(Ease.OutBack).Play();

        // Only the hue is random; saturation, value and alpha are all fixed at 1.
        Color targetColor = UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 1f, 1f, 1f, 1f);
      

        childMesh.ChangeMeshColor(targetColor);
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
        SoundManager.PlaySound(AudioTypes.TargetHitFloor, UnityEngine.Random.value + 1f);
        TargetShatterParticle.ShatterParticleAt(transform.position, childMesh.GetMeshColor());
        Deactivate();
    }

    public override void Init()
    {

    }

    public override void CleanUp()
    {

    }
}
