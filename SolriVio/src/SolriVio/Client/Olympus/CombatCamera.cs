/*
 * Frames one or two combatants from a fixed viewing direction and backs away as they spread apart
 * along x. Awake records the camera's starting forward vector and where it meets the ground plane
 * y = 0. calcCameraPos slides that setup so the look point takes the ground point's place, pulled
 * back along the view. LateUpdate eases toward that position and yields to an enabled
 * CombatCameraLookat on the same object. OnEnable restores the serialized settings and makes the
 * camera face the look point until it first settles.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class CombatCamera : MonoBehaviour
    {

        public
            Transform target;
        public
            Transform target2;
        public
            float lookPointHeight = 0.56f;
        public
            float faraway = 8f;
        public
            float distanceForFaraway = 0.4f;
        public
            float damping = 6f;

        private
            Vector3 lookVec;
        private
            Vector3 originTargetPos;
        private
            bool lookatCenter = false;

        private
            float initLookPointHeight;
        private
            float initFaraway;
        private
            float initDistanceForFaraway;
        private
            float initDamping;

        void Awake()
        {
            initLookPointHeight = lookPointHeight;
            initFaraway = faraway;
            initDistanceForFaraway = distanceForFaraway;
            initDamping = damping;

            lookVec = transform.forward.normalized;
            // Distance along forward to the y = 0 plane: a camera at height 10 with forward.y =
            // -0.5 gives 20.
            float distance = -(transform.position.y) / lookVec.y;
            originTargetPos = transform.position + lookVec * distance;
        }

        void Start()
        {
            //-- camera start directional pos.
            Vector3 battlefieldCenter = Vector3.zero;
            // Runs directly on the parent, so a parent must exist. Without BattlefieldInfo, the
            // camera starts framed on the world origin.
            BattlefieldInfo battlefieldInfo = gameObject.transform.parent.GetComponent<BattlefieldInfo>();
            if (battlefieldInfo != null)
            {
                battlefieldCenter = battlefieldInfo.Center;
            }
            Vector3 cameraPos = calcCameraPos(battlefieldCenter);
            transform.position = cameraPos;

            transform.forward = lookVec;
        }

        void OnEnable()
        {
            lookPointHeight = initLookPointHeight;
            faraway = initFaraway;
            distanceForFaraway = initDistanceForFaraway;
            damping = initDamping;

            lookatCenter = true;
        }

        void LateUpdate()
        {
            CombatCameraLookat lookatCamera = GetComponent<CombatCameraLookat>();
            if (lookatCamera != null && lookatCamera.enabled == true)
                return;

            if(target == null && target2 == null)
                return;

            Vector3 lookPos;
            if (target != null && target2 == null)
            {
                lookPos = target.position;
            }
            else if (target == null && target2 != null)
            {
                lookPos = target2.position;
            }
            else
            {
                // With two targets, the look point is their midpoint.
                lookPos = (target.position + target2.position) * 0.5f;
            }
            lookPos += new Vector3(0, lookPointHeight, 0);

            Vector3 cameraPos = calcCameraPos(lookPos);

            Vector3 curPos = transform.position;
            // Once the camera settles within 0.001 units, look-at mode ends and later moves keep
            // the recorded direction.
            if ((cameraPos - curPos).sqrMagnitude <= 0.000001f)
            {
				lookatCenter = false;
                return;
            }

            // The easing depends on frame rate: with damping 6 at 60 fps, each frame covers about
            // 10% of the remaining gap.
            float distance = Time.deltaTime * damping;
            Vector3 newPos = Vector3.Lerp(curPos, cameraPos, distance);
            transform.position = newPos;

            if (lookatCenter) {
                transform.LookAt(lookPos);
            } else {
                transform.forward = lookVec;
            }
        }

        private
            Vector3 calcCameraPos(Vector3 lookPos)
        {
            float difference = 0;
            if (target != null && target2 != null)
            {
                difference = System.Math.Abs((target2.position - target.position).x);
            }

            // Only the x spread counts. Example: fighters 5 apart with the defaults give 5 * 0.4 +
            // 8 = 10 units back.
            float distanceFactor = difference * distanceForFaraway + faraway;

            Vector3 originCameraPos = originTargetPos - lookVec * distanceFactor;
            // Equals lookPos minus lookVec times distanceFactor, so the camera sits that far
            // behind the look point along the view direction.
            Vector3 actorCameraPos = originCameraPos + lookPos - originTargetPos;
            return actorCameraPos;
        }
    }

}
