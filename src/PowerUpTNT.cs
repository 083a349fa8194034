/*
 * Explosive power-up that pushes nearby items outward and plays explosion feedback when its own
 * target is dropped. Start subscribes the blast to the sibling TargetHandler's drop event. The
 * blast scans a circle of blastRadius, marks targets as intervened and applies a force that falls
 * off with collider distance. It then triggers haptics, camera shake and particles.
 */
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

[RequireComponent(typeof(TargetHandler))]
public class PowerUpTNT : RGMonoBehaviour
{
    #region Component Caching

    private TargetHandler _targetHandler;

    private TargetHandler targetHandler {
        get { return _targetHandler ?? (_targetHandler = GetComponent<TargetHandler>()); }
    }

    private Collider2D _collider2d;

    private Collider2D collider2d {
        get { return _collider2d ?? (_collider2d = GetComponent<Collider2D>()); }
    }

    #endregion

    [SerializeField] private float blastRadius = 0.5f;
    [SerializeField] private float blastForce = 3000;

    private void OnDrawGizmos()
    {
        Color prevColor = Gizmos.color;
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, blastRadius);
        Gizmos.color = prevColor;
    }

    private void Start()
    {
        targetHandler.OnTargetDrop += OnPowerUpActivate;
    }

    private void Update()
    {
      if(Input.GetKeyDown(KeyCode.G))
      {
        OnPowerUpActivate(targetHandler);
      }
    }

    private void OnPowerUpActivate(TargetHandler handler)
    {
        Collider2D[] overlaps = Physics2D.OverlapCircleAll(transform.position, blastRadius, LayerMask.GetMask("Target", "SleepingTarget", "Player", "Chain"));

        foreach (Collider2D overlap in overlaps)
        {
            BaseItemHandler overlapHandler = overlap.GetComponent<BaseItemHandler>();

            if (overlapHandler == null)
                continue;

            TargetHandler overlapTarget = overlapHandler as TargetHandler;

            // Every target in range is marked, including this power-up's own target, because the
            // self check comes after this step.
            if (overlapHandler is TargetHandler)
                overlapTarget.Intervened();

            // The own collider gets no push, and the distances below are measured to this
            // collider.
            if(overlap == collider2d)
            {
              continue;
            }

            Vector3 direction = (overlap.transform.position - transform.position).normalized;

            ColliderDistance2D dist = overlap.Distance(collider2d);

            float distance = dist.distance;
            // Force falls linearly from blastForce at distance 0 to nothing at blastRadius. With
            // radius 0.5 and distance 0.25 the factor is 0.5, giving 1500 of the default 3000.
            // Overlapping colliders report a distance of 0 or less, and InverseLerp clamps that to
            // the full force.
            float targetForceByDistance = Mathf.InverseLerp(blastRadius, 0f, distance);
            float finalForce = Mathf.Lerp(0f, blastForce, targetForceByDistance);

            Rigidbody2D targetRB = overlapHandler.GetRigidBody2D();

            if (targetRB == null)
                continue;

            targetRB.AddForce(direction.xy() * finalForce, ForceMode2D.Force); 
        }

        RubyHapticManager.Haptic(HapticTypes.MediumImpact);
        GameManager.Instance.OnCameraShake?.Invoke(.5f);
        ExplosionParticleHandler.ExplosionAt(transform.position, transform.localScale.x);
    }
}
