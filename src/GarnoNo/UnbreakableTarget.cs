/*
 * A target that stays asleep and kinematic until something hits it. It then becomes a free dynamic
 * body that fades, and it shatters either on touching the bottom wall or when its AutoDestroyer
 * calls back. Shatter unsubscribes from the final-target event, stops the destroyer's coroutines,
 * plays effects, reports the drop and destroys the object.
 */
namespace GarnoNo
{
    using UnityEngine;
    using GarnoNo.Haptic;

    public class UnbreakableTarget : TargetHandler
    {
        private ColorFade _colorFade;
        private AutoDestroyer _autoDestroyer;
        private ColorFade colorFade { get { return _colorFade ?? (_colorFade = GetComponent<ColorFade>()); } }
        private AutoDestroyer autoDestroyer { get { return _autoDestroyer ?? (_autoDestroyer = GetComponent<AutoDestroyer>()); } }
        
        /// <summary>
        /// new hides the base Awake; the subscription made here is removed only in Shatter.
        /// </summary>
        protected new void Awake()
        {
            GameManager.Instance.OnFinalTargetHit += autoDestroyer.OnFinalTargetHit;
            base.Awake();
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // A kinematic target becomes dynamic and is pushed at the first contact point with 75
            // × the other body's last velocity × its mass ÷ this mass. A velocity of (2,0) with
            // masses 1 and 0.5 gives (300,0).
            if (rigidbody2d.bodyType == RigidbodyType2D.Kinematic)
            {
                var lastVelocityDetector = collision.gameObject.GetComponent<LastVelocityDetector>();

                if (lastVelocityDetector)
                {
                    Vector2 collisionVelocity = lastVelocityDetector.LastVelocity;

                    var objectMass = collision.rigidbody.mass;
                    rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
                    rigidbody2d.gravityScale = 1;
                    rigidbody2d.AddForceAtPosition(75 * collisionVelocity * objectMass / rigidbody2d.mass, collision.contacts[0].point);
                }
            }

            // Runs on every collision; Intervened returns at once after the first wake-up.
            Intervened();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("BottomWall"))
            {
                Shatter();
            }
        }

        public override void Intervened()
        {
            // The sleeping guard makes the wake-up sequence run only once per target.
            if (!IsSleeping) return;

            SoundManager.PlaySound(AudioTypes.ImpactOnTarget, Random.value + 1);
            // The new layer, tag and parent make the target count as a free target under the
            // level.
            gameObject.layer = LayerMask.NameToLayer("Target");
            gameObject.tag = "FreeTarget";
            transform.SetParent(LevelHandler.Instance.transform);
            IsSleeping = false;

            rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
            rigidbody2d.gravityScale = 1;
            colorFade.StartColorFade(childMesh);

            if (OnTargetHit != null) OnTargetHit(this);
            autoDestroyer.AutoDestroy(Shatter);
            RubyHapticManager.Haptic(HapticTypes.Selection);
        }

        private void Shatter()
        {
            GameManager.Instance.OnFinalTargetHit -= autoDestroyer.OnFinalTargetHit;
            autoDestroyer.StopAllCoroutines();
            RubyHapticManager.Haptic(HapticTypes.Selection);
            SoundManager.PlaySound(AudioTypes.TargetHitFloor, Random.value + 1);
            TargetShatterParticle.ShatterParticleAt(transform.position, childMesh.GetMeshColor());
            if (OnTargetDrop != null) OnTargetDrop(this);
            Destroy(gameObject);
        }
    }
}
