/*
 * Jitters a transform, by default its own, around the local position captured in OnEnable while a
 * countdown runs, then holds it at that position. StartShake sets both the countdown and the
 * reference length that AddShake clamps to and that damping divides by.
 */
using UnityEngine;

namespace GarnoNo
{
    public class Shake : MonoBehaviour
    {
        public Transform camTransform;
        public bool IsUnscaled = true;

        // How long the object should shake for.
        public float shakeDuration;

        // Amplitude of the shake. A larger value shakes the camera harder.
        public float shakeAmount = 0.7f;
        public float decreaseFactor = 1.0f;

        private float shakeTime;
        public bool WillShakeDampen;

        Vector3 originalPos;

        void Awake()
        {
            if (camTransform == null)
            {
                camTransform = GetComponent<Transform>();
            }
        }

        void OnEnable()
        {
            originalPos = camTransform.localPosition;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                StartShake(3);
            }

            if (shakeDuration > 0)
            {
                float amount = shakeAmount;
                if (WillShakeDampen)
                {
                    // t runs from 1 down to 0 as the countdown drains, fading the offset from
                    // shakeAmount to nothing.
                    var t = shakeDuration / shakeTime;
                    amount = Mathf.Lerp(0, shakeAmount, t);
                }

                camTransform.localPosition = originalPos + Random.insideUnitSphere * amount;

                // decreaseFactor speeds the countdown: at 2, a 3-second shake ends after 1.5
                // seconds.
                shakeDuration -= (IsUnscaled ? Time.unscaledDeltaTime : Time.deltaTime) * decreaseFactor;
            }
            else
            {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos;
            }
        }

        public void StartShake(float duration)
        {
            shakeDuration = shakeTime = duration;
        }

        public void AddShake(float duration)
        {
            shakeDuration += duration;
            // Added time can't exceed the last StartShake length: after StartShake(2) with 0.5
            // left, AddShake(1) gives 1.5 and AddShake(5) gives 2.
            shakeDuration = Mathf.Clamp(shakeDuration, 0f, shakeTime);
        }
    }
}
