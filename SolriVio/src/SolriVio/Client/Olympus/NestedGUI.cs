using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Has no behaviour; marks an object for other scripts.
    /// </summary>
    public class NestedGUI : MonoBehaviour
    {
        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }
    }
}
