/*
 * Keeps this object at the x and y of a target's world position with z set to 0, copied directly
 * with no camera conversion; disabling clears the target and deactivates the object.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class FloatLabel : MonoBehaviour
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
            // With no target the object stays where it was last placed.
            if (target == null)
            {
                return;
            }

            this.gameObject.transform.position = new Vector3(target.transform.position.x, target.transform.position.y, 0);
        }

        void OnDisable()
        {
            this.Target = null;
            this.gameObject.SetActive(false);
        }
    }
}
