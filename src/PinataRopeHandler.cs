/*
 * Every frame, stretches and rotates this object so it spans from its own position to the anchor
 * point.
 */
using GarnoNo;
using UnityEngine;

public class PinataRopeHandler : RGMonoBehaviour
{
    [SerializeField] Transform anchorPoint;

    void Start()
    {

    }

    void Update()
    {
        Vector2 myPos = transform.position.xy();
        Vector2 anchorPos = anchorPoint.position.xy();
        Vector2 dir = anchorPos - myPos;
        Vector2 normalizedDir = dir.normalized;
        float angle = Helper.DirectionToDegree(normalizedDir);
        float magnitude = dir.magnitude;

        // The x scale is set to the world distance; for example, an anchor 2 units away gives an x
        // scale of 2.
        transform.localScale = new Vector3(magnitude, 1f, 1f);
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);



    }
}
