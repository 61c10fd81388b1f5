/*
 * Points at the TrialSite button on the PVP panel once the TrialSite module is unlocked and that
 * panel is active. displayNewbieGuide fetches or adds a GUINewbieGuide on the PVP panel, registers
 * the button as its target with the hint on the right, and starts it. When that component raises
 * OnGUIGuideFinished, the guide is finished, and OnDisable removes the handler from the panel's
 * component.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_TrialSite : NewbieGuide
    {
        public Guide_Click_TrialSite()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            PVPPanelGUIBehaviour pvpPanel = GUIResource.GetGUIBehaviour(GUIPanel.PVP) as PVPPanelGUIBehaviour;
            if (pvpPanel != null)
            {
                GUINewbieGuide guiNewbieGuide = pvpPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("TrialSite"))
            {
                return false;
            }
			
			// 必须要当前在PVPPanel上，才能完成认知引导
			GUIBehaviour pvpPanel = GUIResource.GetGUIBehaviour(GUIPanel.PVP);
			if (pvpPanel == null || pvpPanel.gameObject.activeSelf == false)
			{
				return false;
			}
			
			
            return true;
        }

        protected override void displayNewbieGuide()
        {
			
			PVPPanelGUIBehaviour pvpPanel = GUIResource.GetGUIBehaviour(GUIPanel.PVP) as PVPPanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = pvpPanel.gameObject.GetComponent<GUINewbieGuide>();
            // The GUINewbieGuide is created only if the panel does not already carry one, and any
            // later display reuses it.
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = pvpPanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef gameObjectRef = pvpPanel.gameObject.GetComponent<GameObjectRef>();
            // Button_TrialSite is the GameObjectRef key for the target button.
            GameObject button = gameObjectRef["Button_TrialSite"];

            guiNewbieGuide.AddGuideTarget(ID, button, GuideDirection.Right, Vector3.zero, "戳这里开启圣域之战");
			
			guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }
		
		 private void handleOnGuideFinished()
        {
            // A finish raised while this component is disabled is dropped.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
