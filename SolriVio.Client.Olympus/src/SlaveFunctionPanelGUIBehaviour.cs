/*
 * A modal menu for slave actions. On Init, when a character exists, it collects the UITweeners
 * under the "Static_Sprite" object and restarts its Animation, and Dispose rewinds those tweeners.
 * The capture and rob buttons both check that the "Slave" module is unlocked. They then set the
 * action type on the Slave panel's GUI behaviour and switch to the Slave stage. Closing hides the
 * SlaveFunction panel.
 */
using UnityEngine;


namespace SolriVio.Client.Olympus
{
	[ShowCharacterNameAttribute]
	[ShowOtherCharactersAttribute]
	[ShowCharacterAttribute]
	public class SlaveFunctionPanelGUIBehaviour : ModalGUIBehaviour
	{
		private GameObject staticSprites;
		
		private Animation animationUI;
				
		private UITweener[] tweeners;
		
		#region MonoBehaviours
		private void Awake()
		{
			var gameObjectRef = GetComponent<GameObjectRef>();
			
			// The sprite root is fetched by key from the GameObjectRef on this object, and its
			// Animation is cached for Init.
			staticSprites = gameObjectRef["Static_Sprite"];
			
			animationUI = staticSprites.GetComponent<Animation>();
		}
		#endregion // MonoBehaviours

		#region Inherited/Override
		public override void Init()
		{
			var character = GameWorld.Instance.CurrentCharacter;
			if (character == null) return;
			
			// Passing true includes inactive children, so tweeners on hidden objects are also
			// reset in Dispose.
			tweeners = staticSprites.GetComponentsInChildren<UITweener>(true);
			// Stopping before playing restarts the animation from its start even if it is still
			// running.
			animationUI.Stop();
			animationUI.Play();
		}
		
		public override void Dispose()
		{
			base.Dispose();
			
			// ResetToBeginning rewinds each tweener gathered in Init, so the next opening animates
			// from the start again.
			foreach (var tweener in tweeners)
			{
				tweener.ResetToBeginning();
			}
		}
		#endregion // Inherited/Override
		
		private void onClickCloseButton()
		{
			GUIManager.Instance.CloseGUI(GUIPanel.SlaveFunction, true, false);
		}
		
		private void onClickCaptureSlave()
		{
			var character = GameWorld.Instance.CurrentCharacter;
			if (character == null) return;

			if( !ModuleUnlockCore.Instance.IsModuleUnlocked( "Slave" ) )
			{
				NotifyCore.DisplayTextNotify( "■ 奴隶未开启 ■" );
				return;
			}

			// The action type is written to the Slave panel's behaviour before the stage change,
			// and it is the only difference from the rob handler.
			var slaveGUI = GUIResource.GetGUIBehaviour( GUIPanel.Slave ) as SlavePanelGUIBehaviour;
			slaveGUI.ActionType = SlaveActionType.Capture;
			GameStageManager.Instance.ChangeStage( StageTag.Slave );
		}

		private void onClickRobSlave()
		{
			var character = GameWorld.Instance.CurrentCharacter;
			if (character == null) return;

			if( !ModuleUnlockCore.Instance.IsModuleUnlocked( "Slave" ) )
			{
				NotifyCore.DisplayTextNotify( "■ 奴隶未开启 ■" );
				return;
			}

			var slaveGUI = GUIResource.GetGUIBehaviour( GUIPanel.Slave ) as SlavePanelGUIBehaviour;
			slaveGUI.ActionType = SlaveActionType.Rob;
			GameStageManager.Instance.ChangeStage( StageTag.Slave );
		}
	}
}
