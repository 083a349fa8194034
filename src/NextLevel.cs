/*
 * Raises the saved level by one and then reloads the level.
 */
using UnityEngine;
using GarnoNo;

public class NextLevel : MonoBehaviour
{
	public void NextsLevel()
	{
		UserDataManager.Instance.CurrentLevel++;
		GameManager.Instance.ReloadLevel ();
	}
}
