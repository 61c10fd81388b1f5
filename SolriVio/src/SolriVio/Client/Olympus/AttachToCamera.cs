/*
 * Whenever it is enabled, parents this object to the battlefield's main camera and places it
 * distance units in front of that camera. If no such camera is found, the object stays where it
 * is.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class AttachToCamera : MonoBehaviour
    {
        public float distance = 0;

        public void Awake()
        {
        }

        // Use this for initialization
        public void OnEnable()
        {
            Camera mainCamera = null;
            foreach (Camera c in Camera.allCameras)
            {
                // A camera qualifies only if it is on the Scene layer, tagged MainCamera, and
                // under an ancestor tagged BattlefieldScene; the first match is used.
                if (c.gameObject.layer != LayerMask.NameToLayer("Scene") || c.gameObject.tag != "MainCamera")
                    continue;

                if (!isChildOfBattlefieldScene(c.transform))
                    continue;

                mainCamera = c;
                break;
            }

            if (mainCamera == null)
                return;

            transform.parent = mainCamera.transform;

            transform.position = mainCamera.transform.position + mainCamera.transform.forward * distance;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

        }

        public void OnDisable()
        {
        }

        private bool isChildOfBattlefieldScene(Transform trans)
        {
            if (trans == null)
                return false;

            // Starts at the parent, so a tag on the camera's own object does not count.
            for (Transform parent = trans.parent; parent != null; parent = parent.parent)
            {
                if (parent.CompareTag("BattlefieldScene"))
                    return true;
            }

            return false;
        }
    }
}
