/*
 * Walks the player through summoning a goddess on the Goddess panel: first the portrait of a
 * goddess that can be recruited, then the conjure button. canDisplayNewbieGuide needs the Goddess
 * module unlocked, the Goddess panel active, a character whose CanRecruiteGoddess is true, and the
 * panel's own canConjureGoddess check to pass. displayNewbieGuide loads both targets into a
 * GUINewbieGuide kept on the panel and starts it. Its OnGUIGuideFinished event finishes this
 * guide, and OnDisable detaches that handler.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Conjure_Goddess : NewbieGuide
    {
        public Guide_Conjure_Goddess()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            GoddessPanelGUIBehaviour goddessPanel = GUIResource.GetGUIBehaviour(GUIPanel.Goddess) as GoddessPanelGUIBehaviour;
            if (goddessPanel != null)
            {
                GUINewbieGuide guiNewbieGuide = goddessPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Goddess"))
            {
                return false;
            }

            // 必须要当前在GoddessPanel上，才能完成认知引导
            GoddessPanelGUIBehaviour goddessPanel = GUIResource.GetGUIBehaviour(GUIPanel.Goddess) as GoddessPanelGUIBehaviour;
            if (goddessPanel == null || goddessPanel.gameObject.activeSelf == false)
            {
                return false;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
            // A missing character counts as not recruitable, so the guide stays hidden.
            if (character == null || character.CanRecruiteGoddess == false)
            {
                return false;
            }
			
			// The panel runs its own conjure test on top of the character flag, and both have to
			// agree.
			if (!goddessPanel.canConjureGoddess())
			{
				return false;
			}

            return true;
        }

        protected override void displayNewbieGuide()
        {
			
			GoddessPanelGUIBehaviour goddessPanel = GUIResource.GetGUIBehaviour(GUIPanel.Goddess) as GoddessPanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = goddessPanel.gameObject.GetComponent<GUINewbieGuide>();
            // A GUINewbieGuide already on the panel is reused; otherwise one is added.
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = goddessPanel.gameObject.AddComponent<GUINewbieGuide>();
            }
			
			
            GameObjectRef gameObjectRef = goddessPanel.gameObject.GetComponent<GameObjectRef>();

            GameObject canRecruiteGoddessPortrait = goddessPanel.GetCanRecruiteGoddessPortrait();

            GameObject conjureButton = gameObjectRef["Button_Click_Conjure"];
			
            // The portrait target is added first and the conjure button second, both before
            // StartGuide.
            guiNewbieGuide.AddGuideTarget(ID, canRecruiteGoddessPortrait, GuideDirection.Left, Vector3.zero, "可以召唤新的女神了！");

            guiNewbieGuide.AddGuideTarget(ID, conjureButton, GuideDirection.Right, Vector3.zero, "点击召唤女神");
			
			guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }
		
		 private void handleOnGuideFinished()
        {
            // Finish events that arrive while this component is disabled are ignored.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
