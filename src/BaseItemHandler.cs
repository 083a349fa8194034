/*
 * Holds an item's starting scale and positions, and exposes its 2D rigidbody.
 */
using UnityEngine;
using GarnoNo;

public class BaseItemHandler : RGMonoBehaviour
{
    public Vector3 InitialScale;
    public Vector3 InitialPos;
    public Vector3 ModifiedPos;

    public Rigidbody2D GetRigidBody2D()
    {
        return rigidbody2d;
    }
}
