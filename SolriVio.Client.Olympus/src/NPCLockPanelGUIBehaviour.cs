/*
 * Shows what unlocks an NPC: the label names the task mission to clear. A tap outside the panel
 * (onClickPanel, sent by the modal mask) and the close button both close the NPCLock GUI.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	[ShowCharacterName]
	[ShowCharacter]
	[ShowOtherCharacters]
	public class NPCLockPanelGUIBehaviour : ModalGUIBehaviour
	{	
		private UILabel labelTask;
		
		public void SetNPCUnlockTaskGoal(int npcUnlockTaskID)
		{
			GameObjectRef root = GetComponent<GameObjectRef>();
			labelTask = root["Label_Task"].GetComponent<UILabel>();
			
			labelTask.text = string.Format("■ 通关【{0}】后即可开启 ■", Utils.GetTaskMissionShortCaptionAndName(npcUnlockTaskID)); 
		}
		
		private void onClickPanel()
		{
			GUIManager.Instance.CloseGUI(GUIPanel.NPCLock);
		}
		
		private void onClickCloseButton()
		{
			GUIManager.Instance.CloseGUI(GUIPanel.NPCLock);
		}
	}
}
