/*
 * Moves the camera toward the target on each physics step using SmoothDamp, with an x offset that
 * leads in the direction the target is moving. SetInitialPosition must run with Target already
 * set, before StartFollowing, because it records the starting target position and the camera's z
 * offset.
 */
using UnityEngine;

namespace GarnoNo
{
    public class Camera2DFollow : MonoBehaviour
    {
        [HideInInspector]
        public bool IsFollowing;
        public Transform Target;

        private float m_OffsetZ;
        private Vector3 m_LastTargetPosition;
        private Vector3 m_CurrentVelocity;
        private Vector3 m_LookAheadPos;
        
        public float damping = 1f;
        public float lookAheadFactor = 3f;
        public float lookAheadReturnSpeed = 0.5f;
        public float lookAheadMoveThreshold = 0.1f;

        void Start()
        {
            // Detached from its parent so the camera moves only in world space.
            transform.parent = null;
        }

        private void FixedUpdate()
        {
            if (!IsFollowing)
                return;

            float xMoveDelta = (Target.position - m_LastTargetPosition).x;

            // Example with the defaults: an x step of 0.3 is above 0.1 and sets the look-ahead to
            // 3 units that way. Smaller steps ease it back toward zero at 0.5 units per second.
            bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

            if (updateLookAheadTarget)
            {
                m_LookAheadPos = lookAheadFactor *Vector3.right * Mathf.Sign(xMoveDelta);
            }
            else
            {
                m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.fixedDeltaTime * lookAheadReturnSpeed);
            }

            Vector3 aheadTargetPos = Target.position + m_LookAheadPos + Vector3.forward * m_OffsetZ;
            Vector3 newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref m_CurrentVelocity, damping);

            transform.position = newPos;

            m_LastTargetPosition = Target.position;
        }
        
        public void SetInitialPosition(Vector3 position)
        {
            m_LastTargetPosition = position;
            // FixedUpdate adds this z offset back each step, so the camera keeps its original
            // depth from the target.
            m_OffsetZ = (transform.position - Target.position).z;
        }

        public void StartFollowing()
        {
            IsFollowing = true;
        }
    }
}
