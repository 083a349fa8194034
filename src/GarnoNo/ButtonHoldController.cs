using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoNo
{
    [RequireComponent(typeof(Button))]
    public class ButtonHoldController : RGMonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Button button;

        protected Button Button
        {
            get { return button ?? (button = GetComponent<Button>()); }
        }

        public UnityAction<bool> OnHoldTap;

        private bool isHolding;
        private float timeCounter;
        /// <summary>
        /// Set once a hold repeat has fired, so the click on release does not count as an extra
        /// tap.
        /// </summary>
        private bool upgradedWithHold;

        /// <summary>
        /// Measured in 60 fps frame units: 20 is about a third of a second before the first repeat.
        /// </summary>
        private float timeCheckToUpgrade = 20f;

        private void Start()
        {
        }

        /// <summary>
        /// Performs the OnHoldTap for a single tap, unless the hold already triggered it
        /// </summary>
        public void ButtonTapped()
        {
            // Meant for the button click. A tap counts only if no repeat fired during this press.
            if (!upgradedWithHold) ProcessOnHoldTap(true);
        }

        /// <summary>
        /// Method for calling the button click if available
        /// </summary>
        /// <param name="isFirstTap">If is the click is coming from one tap or it's from hold</param>
        public void ProcessOnHoldTap(bool isFirstTap = false)
        {
            if (OnHoldTap != null) OnHoldTap(isFirstTap);
        }

        /// <summary>
        /// Repeats the tap while the button is held, getting faster each time.
        /// </summary>
        private void Update()
        {
            if (!isHolding || !Button.interactable)
                return;

            // Converts seconds to 60 fps frame units so speed does not depend on frame rate, e.g.
            // 0.5 s adds 30.
            timeCounter += Time.deltaTime * 60;

            if (timeCounter >= timeCheckToUpgrade)
            {
                // Each repeat shortens the gap by 10, down to a floor of 2. The first press gives
                // gaps of 20, 10, 2, 2.
                timeCheckToUpgrade = Mathf.Max(timeCheckToUpgrade - 10, 2);

                timeCounter = 0;
                ProcessOnHoldTap();
                upgradedWithHold = true;
            }
        }

        /// <summary>
        /// Occurs when the button is held down, starts the hold
        /// </summary>
        /// <param name="eventData">Touch data</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            isHolding = true;
            upgradedWithHold = false;
        }

        /// <summary>
        /// Triggers when the button is released, stops the hold
        /// </summary>
        /// <param name="eventData">Touch data</param>
        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            // Later presses start from 25, giving 25, 15, 5, 2, so the first repeat takes about
            // 0.42 s.
            timeCheckToUpgrade = 25;
        }
    }
}
