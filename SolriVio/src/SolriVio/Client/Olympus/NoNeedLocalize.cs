using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Has no behaviour; marks a UILabel that other scripts find, by its name as not needing
    /// localization.
    /// </summary>
    [RequireComponent(typeof(UILabel))]
    public class NoNeedLocalize : MonoBehaviour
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
