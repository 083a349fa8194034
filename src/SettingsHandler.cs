/*
 * Settings menu whose main button toggles a pop-out pair of sound and haptic buttons, animated
 * with DOTween. Each toggle flips the saved sound or haptic state and swaps the button sprite to
 * match. The buttons start hidden at zero scale, grow on Show and are deactivated once Hide's
 * shrink finishes. isOpen decides which of the two the next tap runs.
 */
using DG.Tweening;
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsHandler : RGMonoBehaviour
{
  [SerializeField] private Sprite soundOnSprite;

  [SerializeField] private Sprite soundOffSprite;

  [SerializeField] private Sprite hapticOnSprite;

  [SerializeField] private Sprite hapticOffSprite;

  [SerializeField] private Image soundButtonImage;

  [SerializeField] private Image hapticButtonImage;

  [SerializeField] private GameObject gdprButton;

  [SerializeField] private RectTransform settingsButtonTransform;

  private bool isOpen;

  private float animDuration = 0.2f;

  private void Start ()
  {
    SetDefaultValues();
    gdprButton.SetActive(false);
  }

  public void OnSettingsButtonTap()
  {
    if(isOpen) {
      Hide();
    }
    else  {
      Show();
    }
  }

  public void OnSoundButtonTap()
  {
    // Muting sets the AudioListener volume to 0, so the click played after a mute tap is silent
    // while the click after an unmute tap is heard.
    SoundManager.Mute = !SoundManager.Mute;

    soundButtonImage.sprite = SoundManager.Mute ? soundOffSprite : soundOnSprite;

    SoundManager.PlaySound(AudioTypes.ButtonClick);
  }

  public void OnHapticButtonTap()
  {
    RubyHapticManager.IsDisabled = !RubyHapticManager.IsDisabled;
    // The sprite is read from the new state, so it shows what is active now.
    hapticButtonImage.sprite = RubyHapticManager.IsDisabled ? hapticOffSprite : hapticOnSprite;
    SoundManager.PlaySound(AudioTypes.ButtonClick);
  }

  public void OnGDPRButtonTap()
  {
  }

  private void Show()
  {
    isOpen = true;
    hapticButtonImage.gameObject.SetActive(true);
    soundButtonImage.gameObject.SetActive(true);

    // Scale is reset before tweening, so a tap in the middle of an animation starts clean; a
    // running close is killed so its completion does not hide the buttons.
    hapticButtonImage.transform.DOKill();
    soundButtonImage.transform.DOKill();
    hapticButtonImage.transform.localScale = Vector3.zero;
    soundButtonImage.transform.localScale = Vector3.zero;

    // Main button animation
    settingsButtonTransform.DORotate(Vector3.back * 20f, animDuration);

    // Open half of the circle
    soundButtonImage.transform.DOScale(Vector3.one, animDuration).SetEase(Ease.OutBack);
    hapticButtonImage.transform.DOScale(Vector3.one, animDuration).SetEase(Ease.OutBack);

    SoundManager.PlaySound(AudioTypes.ButtonClick);
  }

  private void Hide()
  {
    isOpen = false;
    // The shrink always starts from full scale, wherever an open animation had reached.
    hapticButtonImage.transform.localScale = Vector3.one;
    soundButtonImage.transform.localScale = Vector3.one;

    // Main button animation
    settingsButtonTransform.DORotate(Vector3.zero, animDuration);

    // Close half of the circle
    soundButtonImage.transform.DOScale(Vector3.zero, animDuration).SetEase(Ease.InBack).OnComplete(() => soundButtonImage.gameObject.SetActive(false));
    hapticButtonImage.transform.DOScale(Vector3.zero, animDuration).SetEase(Ease.InBack).OnComplete(() => hapticButtonImage.gameObject.SetActive(false));

    SoundManager.PlaySound(AudioTypes.ButtonClick);
  }

  private void SetDefaultValues()
  {
    // Sprites are synced to the saved states and the menu is forced closed at zero scale, which is
    // the state Show grows from.
    hapticButtonImage.sprite = RubyHapticManager.IsDisabled ? hapticOffSprite : hapticOnSprite;
    soundButtonImage.sprite = SoundManager.Mute ? soundOffSprite : soundOnSprite;

    isOpen = false;
    hapticButtonImage.transform.localScale = Vector3.zero;
    soundButtonImage.transform.localScale = Vector3.zero;

    hapticButtonImage.gameObject.SetActive(false);
    soundButtonImage.gameObject.SetActive(false);
  }
}
