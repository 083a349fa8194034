using UnityEngine;
using UnityEngine.EventSystems;

namespace GarnoNo
{
    /// <summary>
    /// The screen touch (primary pointer) as the game reads it. The plain ones ignore a touch that
    /// is over UI; the "Regardless" ones count it too.
    /// </summary>
    public static class InputManager
    {
        public static bool ScreenTouchDown => Input.GetMouseButtonDown(0) && !IsOverUI;

        public static bool ScreenTouching => Input.GetMouseButton(0) && !IsOverUI;

        public static bool ScreenTouchingRegardless => Input.GetMouseButton(0);

        public static bool ScreenTouchUpRegardless => Input.GetMouseButtonUp(0);

        /// <summary>
        /// Pointer position in screen pixels.
        /// </summary>
        public static Vector2 TouchPos => Input.mousePosition;

        private static bool IsOverUI => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
