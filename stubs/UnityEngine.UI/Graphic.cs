// Stand-in for Unity UI (UnityEngine.UI): graphics, selectables, buttons, toggles, sliders, layout. Plain state,
// nothing is drawn or laid out; clicks arrive through the pointer handler interfaces from the host.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of every UI graphic: a colour on a RectTransform under a Canvas.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest Canvas among this object and its parents.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    /// <summary>A sprite, optionally filled to fillAmount.</summary>
    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] private float _fillAmount = 1f;

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    /// <summary>Base of the UI controls: interactable unless a parent CanvasGroup forbids it.</summary>
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        [SerializeField] private Graphic graphic;

        /// <summary>Falls back to the object's own Graphic, as Selectable.Awake does in Unity.</summary>
        public Graphic targetGraphic
        {
            get { return graphic != null ? graphic : (graphic = GetComponent<Graphic>()); }
            set { graphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public virtual bool IsInteractable()
        {
            return interactable && CanvasGroup.Allow(transform, g => g.interactable);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool _isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float _value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Clamped to [minValue, maxValue]; raises onValueChanged when it changes.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v != _value)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

    }

    /// <summary>Marks a row of children; nothing is laid out.</summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
    }

    /// <summary>No layout is computed here: rebuilding has nothing to do.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
