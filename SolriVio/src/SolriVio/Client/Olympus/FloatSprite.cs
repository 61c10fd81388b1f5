/*
 * Pins this object to a target on the UI: each frame the target's world position is projected
 * through the main camera and mapped into the UI camera's world space with z at 0. Disabling
 * clears the target and deactivates the object.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class FloatSprite : MonoBehaviour
    {
        private GameObject target;

        public GameObject Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
                if (target == null)
                {
                    return;
                }
            }
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (target == null)
            {
                return;
            }

            Vector3 tmp = Camera.main.WorldToViewportPoint(target.transform.position);
            Vector3 world = UICamera.mainCamera.ViewportToWorldPoint(tmp);
            this.gameObject.transform.position = new Vector3(world.x, world.y, 0);
        }

        void OnDisable()
        {
            this.Target = null;
            this.gameObject.SetActive(false);
        }
    }
}
