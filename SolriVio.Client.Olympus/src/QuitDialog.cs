/*
 * Shows a quit confirmation that FireQuit toggles; OK quits the application, while Cancel or a
 * blank tap hides it.
 */
using JsonFx.Json;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class QuitDialog : MonoBehaviour
	{
        /// <summary>
        /// Never reassigned here, so a blank tap always closes the dialog.
        /// </summary>
        bool isAnywhereQuit = true;

        private static QuitDialog instance = null;

        public static QuitDialog Instance
        {
            get
            {
                return instance;
            }
        }

        void Awake()
        {
            OlympusDebug.Assert(instance == null);
            instance = this;
        }

        public void FireQuit()
        {
            // If the dialog is already showing, the same call hides it.
            showDialog(!gameObject.activeInHierarchy);
        }

        private void showDialog(bool isActive)
        {
            gameObject.SetActive(isActive);
            GUIResource.ToggleTooltipUICamera(isActive);
        }

        private void onClickOKButton()
        {
            Application.Quit();
        }
        
        private void onClickCancelButton()
        {
            showDialog(false);
        }

        private void onClickBlank()
        {
            if (isAnywhereQuit)
            {
                showDialog(false);
            }
        }
    }
}
