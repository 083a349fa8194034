/*
 * Replay button: reports the level as failed, then reloads it.
 */
using UnityEngine;

public class ReplayButtonHandler : MonoBehaviour
{
  public void OnReplayButtonTap()
  {
     EventsHandler.Instance.SendLevelFailEvent();
     GameManager.Instance.ReloadLevel();
  }
}
