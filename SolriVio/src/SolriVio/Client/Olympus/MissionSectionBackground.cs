/*
 * Component that only carries a background name for other code to read.
 */
namespace SolriVio.Client.Olympus
{
    using UnityEngine;

    public class MissionSectionBackground : MonoBehaviour
    {
        public string BackgroundName;

    }
}
