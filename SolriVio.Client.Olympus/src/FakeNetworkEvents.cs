/*
 * Declares an empty MonoBehaviour with no fields or behavior.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus {
    public class FakeNetworkEvents : MonoBehaviour {
    }
}
