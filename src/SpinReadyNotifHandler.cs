/*
 * Fades a free-spin notification image in when a spin becomes available and out when one is used,
 * checking availability every 0.2 seconds.
 */
using DG.Tweening;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class SpinReadyNotifHandler : RGMonoBehaviour
{
  [SerializeField]
  Image img;

  void Start()
  {
    if(FreeSpinCountdownManager.Instance.IsFreeSpinAvailable())
    {
      Enable();
    }
    else
    {
      Disable();
    }

    // Used spins are faded out by this event rather than by the polling.
    FreeSpinCountdownManager.Instance.OnFreeSpinUsed += Disable;

    StartCoroutine(UpdateState());
  }

  private void Enable()
  {
      img.DOFade(1, .2f);
  }

  private void Disable()
  {
      img.DOFade(0, .2f);
  }

  private System.Collections.IEnumerator UpdateState()
  {
    bool ready = false;
    while (true)
    {
      yield return new WaitForSeconds(.2f);

      // Fading in only on a change from not ready to ready keeps the tween from restarting on
      // every poll.
      if(!ready && FreeSpinCountdownManager.Instance.IsFreeSpinAvailable())
      {
        Enable();
      }

      ready = FreeSpinCountdownManager.Instance.IsFreeSpinAvailable();
    }
  }

  private void OnDestroy()
  {
    if(FreeSpinCountdownManager.Instance != null)
    {
      FreeSpinCountdownManager.Instance.OnFreeSpinUsed -= Disable;      
    }
  }
}
