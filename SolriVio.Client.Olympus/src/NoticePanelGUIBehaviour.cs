/*
 * Modal notice wrapper with no setup of its own. Clicking either the close button or the panel
 * itself closes the Notice GUI through GUIManager.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class NoticePanelGUIBehaviour : ModalGUIBehaviour 
    {
        void Awake()
        {
            // 无对象
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Notice);
        }

        void onClickPanel()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Notice);
        }
    }
}
