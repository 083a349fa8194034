using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// A ball hung from a chain of jointed links (ChainHandler). When one link's joint breaks, the
    /// other joints let go too, so the ball and its links fall freely.
    /// </summary>
    public class WreckingBallHandler : RGMonoBehaviour
    {
        private bool isBroken;

        public void OnJointBreak()
        {
            if (isBroken)
                return;

            isBroken = true;
            foreach (Joint2D joint in GetComponentsInChildren<Joint2D>())
            {
                joint.enabled = false;
            }
        }
    }
}
