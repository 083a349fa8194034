// Stand-in for Unity's UI module (UnityEngine): Canvas and CanvasGroup. Plain state, nothing is drawn.
using System;

namespace UnityEngine
{
    /// <summary>The root of a UI tree; screen-space overlay unless worldCamera is set.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera;

        /// <summary>The topmost canvas among this one and its parents.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }
    }

    /// <summary>Alpha and input switches for a UI subtree (Selectable honours interactable).</summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        /// <summary>Whether every enabled group over t allows it, up to the first that ignores its parents.</summary>
        internal static bool Allow(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!allows(group)) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }
}
