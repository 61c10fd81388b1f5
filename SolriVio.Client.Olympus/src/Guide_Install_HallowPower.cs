/*
 * Guides installing hallow power from the Pet panel's Quality tab in two steps: the button leading
 * to an installable item, then the confirm button. canDisplayNewbieGuide requires the HallowPower
 * module unlocked, the Pet panel active on the Quality tab, and a character whose
 * CanInstallItemForSelfOrPet is true. displayNewbieGuide shares the Pet panel's GUINewbieGuide
 * with the pet conjure guide, adds both targets, and starts it. OnGUIGuideFinished finishes the
 * guide, and OnDisable detaches the handler.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Install_HallowPower : NewbieGuide
    {
        public Guide_Install_HallowPower()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (petPanel != null)
            {
                GUINewbieGuide guiNewbieGuide = petPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower"))
            {
                return false;
            }

            // 必须要当前在Pet上，才能完成认知引导
            PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (petPanel == null || petPanel.gameObject.activeSelf == false)
            {
                return false;
            }
			
			// Any tab other than Quality blocks the guide.
			if (petPanel.CurrentPetListSouce != PetPanelGUIBehaviour.PetPanelTab.Quality)
			{
				return false;
			}
			
			Character character = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
			
			// A false flag on the character blocks the guide even when the panel is on the right
			// tab.
			if (!character.CanInstallItemForSelfOrPet)
			{
				return false;
			}

            return true;
        }

        protected override void displayNewbieGuide()
        {
			
			PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = petPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = petPanel.gameObject.AddComponent<GUINewbieGuide>();
            }
			
			
			// Both buttons come from the panel's Quality section, and the item button target is
			// added ahead of the confirm button.
			GameObject gotoHallowPowerButton = petPanel.GetQualityPanelCanInstallButton();
			
			GameObject installButton = petPanel.GetQualityPanelButtonConfirm();


            guiNewbieGuide.AddGuideTarget(ID, gotoHallowPowerButton, GuideDirection.Right, Vector3.zero, "点击装备神力");
			
            guiNewbieGuide.AddGuideTarget(ID, installButton, GuideDirection.Right, Vector3.zero, "点击注入神力");
			
			guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }
		
		 private void handleOnGuideFinished()
        {
            // Finish events that arrive while this component is disabled are dropped.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
