using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Popup
{
    /// <summary>
    /// Shows popups: each Show makes a new copy of the popup prefab under this object.
    /// </summary>
    public class PopupManager : MonoSingleton<PopupManager>
    {
        [SerializeField]
        private List<PopupBase> popups = new List<PopupBase>();

        /// <summary>
        /// Shows the popup prefab of type T (see Show(PopupBase, float, bool)); null when there is
        /// none.
        /// </summary>
        public T Show<T>(float delay = 0, bool instant = false) where T : PopupBase
        {
            PopupBase template = popups.Find(p => p != null && p.GetType() == typeof(T));
            if (template == null)
            {
                Debug.LogErrorFormat("PopupManager: no popup of type {0}", typeof(T).Name);
                return null;
            }

            return (T)Show(template, delay, instant);
        }

        /// <summary>
        /// Makes a copy of template under this object and returns it at once; its Show animation
        /// starts after delay, or is skipped when instant.
        /// </summary>
        public PopupBase Show(PopupBase template, float delay = 0, bool instant = false)
        {
            PopupBase popup = Instantiate(template, transform);
            popup.gameObject.SetActive(true);

            if (delay > 0)
            {
                popup.transform.localScale = Vector3.zero;
                StartCoroutine(ShowRoutine(popup, delay, instant));
            }
            else
            {
                ShowNow(popup, instant);
            }

            return popup;
        }

        private IEnumerator ShowRoutine(PopupBase popup, float delay, bool instant)
        {
            yield return new WaitForSeconds(delay);
            if (popup != null) ShowNow(popup, instant);
        }

        private static void ShowNow(PopupBase popup, bool instant)
        {
            if (instant) popup.Show(0);
            else popup.Show();
        }
    }
}
