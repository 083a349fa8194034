/*
 * Activates the fragment and launches it in a random direction whose vertical part is never
 * downward.
 */
using GarnoNo;
using UnityEngine;

public class TargetFragmentHandler : RGMonoBehaviour
{
    public void Shatter()
    {
        gameObject.SetActive(true);

        // A random point in a circle of radius 25 gives a speed of up to 25; taking the absolute y
        // flips any downward component upward.
        var random = Random.insideUnitCircle * 25;
        random.y = Mathf.Abs(random.y);
        rigidbody2d.velocity = random;
    }
}
