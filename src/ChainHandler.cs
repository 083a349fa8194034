/*
 * Forwards a 2D joint break on this object to the WreckingBallHandler found in its parents,
 * caching that lookup once it succeeds.
 */
using UnityEngine;
using GarnoNo;

public class ChainHandler : RGMonoBehaviour
{
    private WreckingBallHandler _wreckingBallHandler;
    protected WreckingBallHandler wreckingBallHandler
    {
        get { return _wreckingBallHandler ?? (_wreckingBallHandler = this.GetComponentInParent<WreckingBallHandler>()); }
    }

    private void OnJointBreak2D(Joint2D joint)
    {
        wreckingBallHandler.OnJointBreak();
    }
}
