using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GarnoNo
{
    /// <summary>
    /// Colour editor panel: red, green and blue sliders (0..1) with a preview. Its apply button
    /// raises OnColorApplied with the colour, drops its listeners (each swatch subscribes anew) and
    /// closes the panel. Alpha is kept as set.
    /// </summary>
    public class ColorPicker : RGMonoBehaviour
    {
        public UnityAction<Color> OnColorApplied;

        [SerializeField] private Slider red;
        [SerializeField] private Slider green;
        [SerializeField] private Slider blue;
        [SerializeField] private Image preview;

        private float alpha = 1;

        public Color CurrentColor
        {
            get { return new Color(red.value, green.value, blue.value, alpha); }
            set
            {
                alpha = value.a;
                red.value = value.r;
                green.value = value.g;
                blue.value = value.b;
                UpdatePreview(0);
            }
        }

        private void Awake()
        {
            red.onValueChanged.AddListener(UpdatePreview);
            green.onValueChanged.AddListener(UpdatePreview);
            blue.onValueChanged.AddListener(UpdatePreview);
        }

        private void UpdatePreview(float value)
        {
            preview.color = CurrentColor;
        }

        public void OnApplyButtonClick()
        {
            OnColorApplied?.Invoke(CurrentColor);
            OnColorApplied = null;
            gameObject.SetActive(false);
        }
    }
}
