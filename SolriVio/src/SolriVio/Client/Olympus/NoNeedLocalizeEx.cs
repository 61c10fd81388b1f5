using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Same marker as NoNeedLocalize, for UILabelEx.
    /// </summary>
    [RequireComponent(typeof(UILabelEx))]
    public class NoNeedLocalizeEx : MonoBehaviour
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
