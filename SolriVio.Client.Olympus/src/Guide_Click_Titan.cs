/*
 * Highlights the Titan button on the Adventure panel once the Titan module is unlocked, no stage
 * switch is under way, and that panel is showing. Instead of using NewbieGuideDisplayer,
 * displayNewbieGuide drives a GUINewbieGuide component kept on the panel's own GameObject, which
 * is created on first use and reused after that. The guide finishes when that component raises
 * OnGUIGuideFinished. OnDisable detaches the handler from the panel's component, and the handler
 * also checks enabled.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Titan : NewbieGuide
    {
        public Guide_Click_Titan()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            AdventurePanelGUIBehaviour adventurePanel = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (adventurePanel != null)
            {
                GUINewbieGuide guiNewbieGuide = adventurePanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Titan"))
            {
                return false;
            }


            // No hint is shown while GameStageManager reports a stage switch in progress.
            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            // 必须要当前在AdventursePanel上，才能完成认知引导
            AdventurePanelGUIBehaviour adventurePanel = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (adventurePanel == null || adventurePanel.gameObject.activeSelf == false)
            {
                return false;
            }
			
			

            return true;
        }

        protected override void displayNewbieGuide()
        {

			AdventurePanelGUIBehaviour adventurePanel = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = adventurePanel.gameObject.GetComponent<GUINewbieGuide>();
            // Reuses a GUINewbieGuide already on the panel, so repeated displays do not stack
            // extra components.
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = adventurePanel.gameObject.AddComponent<GUINewbieGuide>();
            }
			
			
            GameObjectRef gameObjectRef = adventurePanel.gameObject.GetComponent<GameObjectRef>();
			
			
			// The target is looked up by the key Titan_Button in the panel's GameObjectRef.
			GameObject titanButton = gameObjectRef["Titan_Button"];
			
 			guiNewbieGuide.AddGuideTarget(ID, titanButton, GuideDirection.Down, Vector3.zero, "戳这里开启泰坦战争");
			
			guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }
		
		 private void handleOnGuideFinished()
        {
            // A finish event that arrives while this component is disabled is ignored, so the
            // guide is not marked finished out of turn.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
