/*
 * A sleeping target that breaks when any collider enters its trigger or when it is intervened. It
 * moves to the Target layer and plays glass or explosion feedback depending on isTnt. It then
 * raises OnTargetDrop and destroys itself.
 */
using UnityEngine;
using GarnoNo;
using GarnoNo.Haptic;

public class BreakableTarget : TargetHandler 
{
    [SerializeField] bool isTnt = false;

    void OnTriggerEnter2D(Collider2D collision) {
        Intervened();
    }

    public override void Intervened() {
        // Shatter clears IsSleeping, so a second trigger before the deferred Destroy takes effect
        // does nothing.
        if (!IsSleeping)
            return;

        gameObject.layer = LayerMask.NameToLayer("Target");
        Shatter();
    }

    void Shatter()
    {
        RubyHapticManager.Haptic(HapticTypes.Selection);
        IsSleeping = false;

        if (!isTnt)
        {
            GlassShatterParticle.ShatterParticleAt(transform.position);
            SoundManager.PlaySound(AudioTypes.GlassBreak, Random.value + 1);
        }
        else
        {
            RubyHapticManager.Haptic(HapticTypes.MediumImpact);
            SoundManager.PlaySound(AudioTypes.Explosion, Random.value + 1);
        }
        
        OnTargetDrop?.Invoke(this);

        Destroy(gameObject);
    }
}
