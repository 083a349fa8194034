using GarnoNo;
using UnityEngine;

/// <summary>
/// The ball. It waits kinematic in the launcher until FireBall throws it; a thrown ball that has
/// stopped, run out its time (AutoDestroyer) or fallen onto the bottom wall goes back to the pool.
/// </summary>
[RequireComponent(typeof(Rigidbody2D), typeof(CircleCollider2D))]
[RequireComponent(typeof(AutoDestroyer), typeof(LastVelocityDetector))]
public class PlayerHandler : PoolableObject
{
    private CircleCollider2D _circleCollider;
    private AutoDestroyer _autoDestroyer;
    private MeshRenderer _ballRenderer;

    public CircleCollider2D CircleCollider => _circleCollider != null ? _circleCollider : (_circleCollider = GetComponent<CircleCollider2D>());

    private AutoDestroyer autoDestroyer => _autoDestroyer != null ? _autoDestroyer : (_autoDestroyer = GetComponent<AutoDestroyer>());

    private MeshRenderer ballRenderer => _ballRenderer != null ? _ballRenderer : (_ballRenderer = GetComponentInChildren<MeshRenderer>());

    /// <summary>
    /// The ball mesh's material (normal or fire ball).
    /// </summary>
    public Material PlayerMaterial
    {
        get { return ballRenderer == null ? null : ballRenderer.sharedMaterial; }
        set { if (ballRenderer != null) ballRenderer.sharedMaterial = value; }
    }

    public bool IsThrown { get; private set; }

    /// <summary>
    /// True while the ball barely moves (speed below 1).
    /// </summary>
    public bool IsStuck => rigidbody2d.velocity.magnitude < 1;

    /// <summary>
    /// Readies a ball taken from the pool: kinematic, still, not thrown.
    /// </summary>
    public override void Init()
    {
        IsThrown = false;
        rigidbody2d.bodyType = RigidbodyType2D.Kinematic;
        rigidbody2d.velocity = Vector2.zero;
    }

    public override void CleanUp()
    {
        Init();
    }

    /// <summary>
    /// Throws the ball with the given velocity and starts watching for it to be done.
    /// </summary>
    public void FireBall(Vector2 velocity)
    {
        IsThrown = true;
        rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
        rigidbody2d.velocity = velocity;
        autoDestroyer.AutoDestroy(Deactivate);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (IsThrown && collision.CompareTag("BottomWall"))
        {
            Deactivate();
        }
    }
}
