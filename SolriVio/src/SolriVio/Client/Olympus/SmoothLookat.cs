/*
 * Eases this object into a pose in front of target, facing back toward it and shifted by xOffset
 * and yOffset. Each frame it finds the goal by briefly moving the transform there, applying the
 * offsets along its own axes with Translate, reading the result, then restoring the original pose.
 * Once both position and forward are within the threshold, it snaps to the goal and raises
 * OnReachTarget, which fires again every frame it stays there.
 */
using UnityEngine;
using System;

namespace SolriVio.Client.Olympus
{
    public class SmoothLookat: MonoBehaviour
    {
        private const float threshold = 0.0025f;

        public Transform target;
        public event Action OnReachTarget;
        public float xOffset = 0;
        public float yOffset = 0;
        public float distance = 2;
        private float distanceDamping = 5f;
        private float rotateDamping = 5f;

        void Start()
        {

        }

        void LateUpdate()
        {
            if (target == null)
                return;

            Vector3 originPos = gameObject.transform.position;
            Vector3 originForward = gameObject.transform.forward;


            Vector3 targetPosition = target.transform.position + target.transform.forward * distance;
            Vector3 targetForeard = -target.transform.forward;

            gameObject.transform.position = targetPosition;
            gameObject.transform.forward = targetForeard;
            gameObject.transform.Translate(xOffset, yOffset, 0);

            targetPosition = gameObject.transform.position;

            gameObject.transform.position = originPos;
            gameObject.transform.forward = originForward;

            // These are squared distances: 0.0025 means within 0.05 units, and for the unit
            // forward vectors a difference shorter than 0.05.
            if ((originPos - targetPosition).sqrMagnitude < threshold)
            {
                if ((originForward - targetForeard).sqrMagnitude < threshold)
                {
                    if (OnReachTarget != null)
                    {
                        OnReachTarget();
                    }

                    gameObject.transform.position = targetPosition;
                    gameObject.transform.forward = targetForeard;
                    return;
                }
            }

            gameObject.transform.position = Vector3.Lerp(originPos, targetPosition, Time.deltaTime * distanceDamping);
            gameObject.transform.forward = Vector3.Lerp(originForward, targetForeard, Time.deltaTime * rotateDamping);
        }
    }
}
