/*
 * Plays a click sound, then loads the menu scene 0.1 seconds later.
 */
using UnityEngine;

public class HomeButton : MonoBehaviour
{
    public void OnHomeButtonTap()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);

        // Invoke finds the method by its string name, so it must match LoadMenuSceneWithDelay
        // exactly.
        Invoke("LoadMenuSceneWithDelay", 0.1f);
    }

    private void LoadMenuSceneWithDelay()
    {
        GameManager.Instance.LoadMenuScene();
    }
}
