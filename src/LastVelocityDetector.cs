/*
 * Copies rigidbody2d's velocity on every physics step so other code can read it as LastVelocity.
 */
using GarnoNo;
using UnityEngine;

public class LastVelocityDetector : RGMonoBehaviour
{
    public Vector2 LastVelocity { get; set; }

    void FixedUpdate()
    {
        LastVelocity = rigidbody2d.velocity;
    }
}
