/*
 * Shows a centered Start button on every GUI pass; pressing it hides this object and activates
 * Core, so startup waits until clicked.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus {
    public class DelayForDebug : MonoBehaviour {
        public GameObject Core;

        void OnGUI() {
            var button = GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 40, 200, 80), "Start");
            if (button) {
                gameObject.SetActive(false);
                Core.SetActive(true);
            }
        }
    }
}
