/*
 * Shows a hint on the battle speed control when a battle is running and the character's level
 * allows speeding up, then finishes the guide when NewbieGuideMonitor raises CombatAccelerate.
 * canDisplayNewbieGuide requires the Battlefield stage tag, an initialised BattlefieldStage, the
 * level limit, and an active Hide_SpeedControl object on the battlefield panel. displayNewbieGuide
 * anchors the hint to SpeedControl_Background instead. The event subscription lasts from OnEnable
 * to OnDisable.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Combat_Accelerate : NewbieGuide
    {
        public Guide_Combat_Accelerate()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();

            NewbieGuideMonitor.Instance.CombatAccelerate += handleCombatAccelerate;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            NewbieGuideMonitor.Instance.CombatAccelerate -= handleCombatAccelerate;
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            StageTag tag = GameStageManager.Instance.CurrentTag;
			if (tag != StageTag.Battlefield)
			{
				return false;
			}
			
			
            BattlefieldStage battlefieldStage = GameStageManager.Instance.CurrentStage as BattlefieldStage;
            // The as-cast yields null when the current stage is not a BattlefieldStage, and that
            // is treated the same as a stage that is not yet initialised.
            if (battlefieldStage == null || battlefieldStage.InitOK == false)
            {
                return false;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
            // The comparison is strict: with CombatSpeedLimitLevel at 10, a level 9 character is
            // refused and a level 10 character passes.
            if (character.Level < ConfigCore.Instance.CommonConfig.CombatSpeedLimitLevel)
            {
                return false;
            }

            BattlefieldPanelGUIBehaviour battlefieldPanel = GUIResource.GetGUIBehaviour(GUIPanel.Battlefield) as BattlefieldPanelGUIBehaviour;

            
            GameObjectRef gameObjectRef = battlefieldPanel.gameObject.GetComponent<GameObjectRef>();

            GameObject hideSpeedControlButton = gameObjectRef["Hide_SpeedControl"];
            // The guide depends on the Hide_SpeedControl object being switched on, even though the
            // hint itself points at a different object.
            if (hideSpeedControlButton.activeSelf == false)
            {
                return false;
            }
			
			

            return true;
        }

        protected override void displayNewbieGuide()
        {
			
			BattlefieldPanelGUIBehaviour battlefieldPanel = GUIResource.GetGUIBehaviour(GUIPanel.Battlefield) as BattlefieldPanelGUIBehaviour;


            
            GameObjectRef gameObjectRef = battlefieldPanel.gameObject.GetComponent<GameObjectRef>();
			
			
			GameObject speedControlBackground = gameObjectRef["SpeedControl_Background"];

			NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, speedControlBackground, GuideDirection.UpLeft, Vector3.zero, "■ 亲加速功能已经开启啦，戳这里即可体验 ■");
        }
		
		private void handleCombatAccelerate()
		{
			finishNewbieGuide();
		}
    }
}
