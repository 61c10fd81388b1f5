/*
 * Guides the player to conjure a pet from the Pet panel while it shows the Character tab and the
 * character has a pet that can be conjured. displayNewbieGuide first has the panel select a
 * conjurable pet, then attaches or reuses a GUINewbieGuide on the panel, targets the character
 * panel's upgrade button and starts it. The HallowPower guide also uses the Pet panel's
 * GUINewbieGuide, so each guide adds and removes only its own finish handler.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Conjure_Pet : NewbieGuide
    {
        public Guide_Conjure_Pet()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Pet"))
            {
                return false;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
			// Pet availability is checked before the panel is looked up.
			if (!character.HasCanConjurePet())
			{
				return false;
			}
			

            // 必须要当前在Pet上，才能完成认知引导
            PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (petPanel == null || petPanel.gameObject.activeSelf == false)
            {
                return false;
            }
			
			// The guide is offered only on the Character tab; any other Pet panel tab blocks it.
			if (petPanel.CurrentPetListSouce != PetPanelGUIBehaviour.PetPanelTab.Character)
			{
				return false;
			}
			

            return true;
        }

        protected override void displayNewbieGuide()
        {
			
			PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
			
			// The selection is made before the button is read, so the button is fetched after the
			// panel has picked a pet.
			petPanel.SelectConjurablePet();

            GUINewbieGuide guiNewbieGuide = petPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = petPanel.gameObject.AddComponent<GUINewbieGuide>();
            }
			
			GameObject button = petPanel.GetCharacterPanelButtonUpgrade();
			
 			guiNewbieGuide.AddGuideTarget(ID, button, GuideDirection.Right, Vector3.zero, "戳这里开启召唤");
 			guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
 			
            guiNewbieGuide.StartGuide();
        }
		
		
		
		 private void handleOnGuideFinished()
        {
            // A finish raised while this component is disabled does not complete the guide.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
	
	
	
}
