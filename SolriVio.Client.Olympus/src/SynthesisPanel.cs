/*
 * Browses how to get an item, starting from currentMatId. If the item has a compose recipe, it
 * shows the target, one to three ingredient slots with held and required amounts, and a compose
 * button. Otherwise it shows the missions that drop the item, locking those beyond the character's
 * highest challenge mission. Clicking an ingredient moves into that item and pushes the previous
 * id onto alternativeMats, so back and the two alternative slots can return to it. Awake must
 * build the slots before Init runs. Init subscribes to compose and mission clean-up events, Close
 * unsubscribes, and either event redraws the panel and raises ComposeCallBack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Client.Command;
using SolriVio.Message;
using SolriVio.Client.Config;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// Synthesis panel.
	/// </summary>
	public class SynthesisPanel:SubGUIBehaviour
	{
		/// <summary>
		/// Item being viewed. It must be set before Init because Init redraws for it, and Close
		/// resets it to -1.
		/// </summary>
		public int currentMatId = -1;
		/// <summary>
		/// Raised after a redraw caused by a finished compose or a mission clean-up.
		/// </summary>
		public event System.Action ComposeCallBack;

		//dialog
		GameObject goMatTargetDropItem;
		GameObject goMission;
		GameObject goSynthesis;
		GameObject goComposeButton;
		GameObject goBackButton;
		GameObject goGrid;
		GameObject goMissionTemplete;
		GameObject goMissionPostion;
		GameObject goMissionDropItem;
		GameObject goMatRoot;
		UILabel labelCurrentMatName;

		/// <summary>
		/// History of previously viewed item ids with the most recent at index 0. onClickComposeMat
		/// pushes to it, and onClickBack and onClickAlternationMat take from it.
		/// </summary>
		List<int> alternativeMats;
		/// <summary>
		/// Ingredient slot to item id. redrawMats rebuilds it and onClickComposeMat reads it.
		/// </summary>
		Dictionary<GameObject,int> composeMappingMats;

		/// <summary>
		/// Which ingredient slots a recipe of a given size uses. For example, 2 ingredients use the
		/// first two slots.
		/// </summary>
		Dictionary<int, List<GameObject>> displayMatGameObjects;
		List<GameObject> goAlternatives;
		List<GameObject> goComposes;
		List<GameObject> goMissions;

		List<int> displayMissions;
		/// <summary>
		/// The initial scroll position and clip offset are saved so redrawMissions can reset the
		/// list to its top.
		/// </summary>
		Vector3 postionMission;
		Vector2 clipOffset;

		void Awake ()
		{
			var goRef = GetComponent<GameObjectRef>();

			goMissionTemplete = goRef ["MissionTemplete"];
			goMissionTemplete.SetActive (false);
			goMissions = new List<GameObject> ();
			displayMissions = new List<int> ();

			goMission = goRef ["Missions"];
			goComposeButton = goRef ["Button"];
			goGrid = goRef["Grid"];
			goMatRoot = goRef ["Mat"];
			goBackButton = goRef ["Button_Back"];
			goSynthesis = goRef ["Synthesis"];
			goMissionPostion = goRef ["MissionInitial"];
			postionMission = goMissionPostion.transform.localPosition;
			clipOffset = goMissionPostion.GetComponent<UIPanel> ().clipOffset;
			labelCurrentMatName = goRef ["MatName"].GetComponent<UILabel>();
			alternativeMats = new List<int> ();
			composeMappingMats = new Dictionary<GameObject, int> ();

			// Every DropItem element is created once here and then redrawn in place, never
			// recreated.
			goMissionDropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
			CommonUtils.SetParent(goMissionDropItem,goRef["MissionDropItemPos"].transform);

			goMatTargetDropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
			CommonUtils.SetParent (goMatTargetDropItem, goRef ["Mat_Target"].transform);
			//aternative materials
			var goAlternative1 = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
			var goAlternative2 = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
            CommonUtils.SetParent(goAlternative1, goRef["Mat_Target_1"].transform);
			CommonUtils.SetParent(goAlternative2, goRef["Mat_Target_2"].transform);
			goAlternatives = new List<GameObject>{goAlternative1,goAlternative2};
			//compose materials
			var goMaterail1 = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
			var goMaterail2 = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
			var goMaterail3 = MainGameGUIBehaviour.Instance.InstantiateGUIElement ("DropItem");
            CommonUtils.SetParent(goMaterail1, goRef["Mat1"].transform);
			CommonUtils.SetParent(goMaterail2, goRef["Mat2"].transform);
			CommonUtils.SetParent(goMaterail3, goRef["Mat3"].transform);

			goComposes = new List<GameObject>{goMaterail1,goMaterail2,goMaterail3};
			//drop item mapping
			displayMatGameObjects = new Dictionary<int, List<GameObject>>{{1,new List<GameObject>{goMaterail1}},
				{2,new List<GameObject>{goMaterail1,goMaterail2}},{3,new List<GameObject>{goMaterail1,goMaterail2,goMaterail3}}};

		}

		public override void Init ()
		{
			base.Init();
			var character = GameWorld.Instance.CurrentCharacter;
			if (character != null) {
				// The compose handler is added here and removed in Close; both must stay paired or
				// redraws would pile up.
				character.OnItemComposed += handleEquipMatComposed;
			}

            // Navigation history and slot mapping start empty on each open.
            alternativeMats.Clear();
            composeMappingMats.Clear();
			SolriVio.Client.Command.CleanUpMissionResult.OnExecute += handleMissionCleanUp;
			redraw();
		}

		public override void Close()
		{
			base.Close ();
            this.gameObject.SetActive(false);
			var character =  GameWorld.Instance.CurrentCharacter;
			if (character != null) {
				character.OnItemComposed -= handleEquipMatComposed;
			}
			currentMatId = -1;
			SolriVio.Client.Command.CleanUpMissionResult.OnExecute -= handleMissionCleanUp;
		}

		private void redraw(){
			// A non-null recipe selects the synthesis view; null selects the drop-source mission
			// view.
			var composeMats = ItemCore.Instance.GetItemComposes (currentMatId);
			if (composeMats != null) {
				goMissionPostion.SetActive(false);
				goSynthesis.SetActive(true);
				goBackButton.SetActive(false);
				redrawTargetMatInfo();
				redrawMatsInfo();
			} else {
				goMissionPostion.SetActive(true);
				goSynthesis.SetActive(false);
				goBackButton.SetActive(true);
				redrawMissions();
			}
			// The name, the mission-side icon and the alternatives are refreshed in both views.
			labelCurrentMatName.text = ItemCore.Instance.GetItemName(currentMatId);
			UIDropItem.RedrawDropItem (goMissionDropItem, currentMatId, 0);
			redrawAlternativeMats ();

            // Re-lays out the material row after slots were shown or hidden.
            goMatRoot.gameObject.GetComponent<UIGrid>().Reposition();
		}

		private void redrawTargetMatInfo(){
			UIDropItem.RedrawDropItem (goMatTargetDropItem, currentMatId, 0);
		}

		private void redrawMatsInfo(){
			var composeMats = ItemCore.Instance.GetItemComposes (currentMatId);
            // A missing recipe counts as 0, which hides the compose button.
            var count = composeMats == null ? 0 :composeMats.Count;
			redrawCompoeseButton (count);
			redrawMats (composeMats);
		}

		private void redrawCompoeseButton(int count){
            if (count <= 0)
            {
                goComposeButton.SetActive(false);
            }
            else
            {
                goComposeButton.SetActive(true);
            }
		}

		private void redrawMats(List<ComposeItemInfo> composeMats){
            var count = composeMats == null ? 0 : composeMats.Count;
			// All slots are hidden first so slots left over from a larger recipe don't stay
			// visible.
			foreach (var mat in goComposes) {
				mat.transform.parent.gameObject.SetActive(false);
			}
			// Only recipes with 1 to 3 ingredients have a slot layout; any other count leaves
			// every slot hidden.
			if (!displayMatGameObjects.ContainsKey (count)) { return; }
			var index = 0;
            composeMappingMats.Clear();
            if (composeMats == null)
            {
                return;
            }
			foreach (var mat in displayMatGameObjects[count]) {
				mat.transform.parent.gameObject.SetActive(true);
				var amount = 0;
				var character = GameWorld.Instance.CurrentCharacter;
				// An ingredient the character doesn't hold is shown with amount 0.
				if(character.Items.ContainsKey(composeMats[index].Id)){
					amount = character.Items[composeMats[index].Id];
				}
				// Each slot shows the held amount against the required Amount, and clicks go to
				// onClickComposeMat.
				UIDropItem.RedrawDropItem (mat, composeMats [index].Id, amount,composeMats[index].Amount,onClickComposeMat);
				if(!composeMappingMats.ContainsKey(mat)){
					composeMappingMats.Add (mat, composeMats[index].Id);
				}
                index++;
			}
		}

		private void redrawAlternativeMats(){
			foreach (var mat in goAlternatives) {
				mat.transform.parent.gameObject.SetActive(false);
			}
			var alternativeCount = alternativeMats.Count;
			if (alternativeCount <= 0) { return; }
			// At most two alternative slots exist. With five entries in the history, only the two
			// most recent are shown.
			alternativeCount = Math.Min (alternativeCount, goAlternatives.Count);
			for (int index = 0; index < alternativeCount; index++) {
				goAlternatives[index].transform.parent.gameObject.SetActive(true);
				goAlternatives[index].SetActive(true);
				UIDropItem.RedrawDropItem (goAlternatives[index], alternativeMats[index], 0,onClickAlternationMat);
			}
		}

		private void redrawMissions(){
            goMission.SetActive(false);
			var missionSources = MissionCore.Instance.GetDropSource (currentMatId);
			if (missionSources == null) { return; }
			// Missions are listed in ascending id order.
			missionSources.Sort ();
			var count = missionSources.Count;
			var current = goMissions.Count;
			// The clone list is resized to the number of sources. With 2 clones and 5 sources,
			// clones 2–4 are created; with 5 clones and 2 sources, clones at indexes 4, 3 and 2
			// are destroyed from the end.
			if (current < count) {
				for (int index = current; index < count; index++) {
					GameObject goClone = Instantiate(goMissionTemplete) as GameObject;
					
					goClone.name = string.Format("Mission_{0}",index);
					goClone.transform.parent = goGrid.transform;
					goClone.transform.localScale = goMissionTemplete.transform.localScale;
					goClone.transform.localPosition = goMissionTemplete.transform.localPosition;
					
					goMissions.Add(goClone);
				}
			}
			else if (current > count)
			{
				for(int index = current; index > count; index--)
				{
					Destroy(goMissions[index-1]);
					goMissions.RemoveAt(index-1);
				}
			}
			// displayMissions keeps the sorted ids in the same order as goMissions, which
			// onClickMission relies on.
			displayMissions.Clear();
			Character selfPlayer = GameWorld.Instance.CurrentCharacter;
			for (int index = 0; index < missionSources.Count; index++) {
				displayMissions.Add(missionSources[index]);
			}
			for(int index = 0; index < goMissions.Count ;index ++)
			{
				// A mission above the character's MaxChallengeMission is shown locked. Locked and
				// unlocked states use separate label sets.
				bool lockFlag = displayMissions[index] > selfPlayer.MaxChallengeMission;
				var goRef = goMissions[index].GetComponent<GameObjectRef>();
				
				var goLock = goRef["Locked"];
				goLock.SetActive(lockFlag);
				goMissions[index].transform.Find("UnLock").gameObject.SetActive(!lockFlag);
				
				var label_Mission = lockFlag?goRef["Label_Mission_Lock"].GetComponent<UILabel>() : goRef["Label"].GetComponent<UILabel>();
				var label_Section = lockFlag?goRef["Label_Section_Lock"].GetComponent<UILabel>() : goRef["Label_Section"].GetComponent<UILabel>();
				
				label_Section.text = Utils.GetMissionShortCaption(displayMissions[index]);
				label_Mission.text = MissionCore.Instance.GetMissionNameByStage(displayMissions[index]);
				goMissions[index].SetActive(true);
			}
			goMission.SetActive(true);
            // Position, clip offset and the spring target are all reset so the list reopens at its
            // top instead of springing back to the old scroll.
            goMissionPostion.transform.localPosition = postionMission;
            UIPanel panel = goMissionPostion.GetComponent<UIPanel>();
            panel.clipOffset = clipOffset;

			SpringPanel springPanel = goMissionPostion.GetComponent<SpringPanel>();
			if(springPanel != null)
				springPanel.target.y = postionMission.y;
			UIGrid grid = goGrid.GetComponent<UIGrid>();
            grid.Reposition();
		}

        private void onClickAlternationMat(GameObject sender)
        {
			if (!goAlternatives.Contains (sender)) { return; }
			var index = goAlternatives.IndexOf (sender);
			if (index > alternativeMats.Count) { return; }
			// The chosen alternative becomes current and leaves the history.
			currentMatId = alternativeMats [index];
			alternativeMats.RemoveAt (index);
            redraw();
        }

		private void onClickBack(){
			// With no history, back closes the panel; otherwise it returns to the most recently
			// left item.
			if (alternativeMats == null || alternativeMats.Count <= 0) {
                Close();
			} else {
				currentMatId = alternativeMats[0];
				alternativeMats.RemoveAt(0);
				redraw();
			}
		}

		private void onClickComposeMat(GameObject sender){
			if (!composeMappingMats.ContainsKey (sender)) { return ; }
			var lastMatId = currentMatId;
			currentMatId = composeMappingMats [sender];
			// The item being left goes to the front of the history so back returns to it.
			alternativeMats.Insert (0,lastMatId);
			redraw ();
		}

		private void onClickMission(GameObject sender)
		{
			var goClicked = sender.gameObject;
			
			// The clone's index matches its entry in displayMissions.
			var index = goMissions.IndexOf(goClicked);
			var missionSources = MissionCore.Instance.GetDropSource (currentMatId);
			if (missionSources == null)
			{ return; }
			if (index >= missionSources.Count)
			{ return; }
			var id = displayMissions[index];
			// Locked missions only show a notice instead of opening.
			if (id > GameWorld.Instance.CurrentCharacter.MaxChallengeMission)
			{
				NotifyCore.DisplayTextNotify("■ 该副本尚未开启 ■");
				return;
			}
			// The mission panel is told which stage to select, then opened.
			MissionPanelGUIBehaviour dungeonMission = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
			dungeonMission.SelectTaskMissionFlag = false;
			dungeonMission.JumpSelectedMissionStage = id;
			GUIManager.Instance.OpenGUI(GUITab.Mission, true);
		}
		
		private void onClickCompose(){
			var currentCharacter = GameWorld.Instance.CurrentCharacter;
			// Checks for one unit before sending the request. The result arrives through
			// OnItemComposed, which calls handleEquipMatComposed.
			if(!currentCharacter.CanComposeItem (currentMatId, 1)){
				NotifyCore.DisplayTextNotify("■ 合成材料不足 ■");
				return;
			}
			OperationCore.Instance.DoOnlineOperation (OperationType.ComposeItem, 
			                                          SolriVio.Message.ComposeItem.Build(currentMatId,1), false);
		}

		private void onClickCloseButton(){
			Close ();
		}

		private void handleEquipMatComposed(int itemId){
			// Ends the pending compose operation, then redraws with the new item counts.
			OperationCore.Instance.CompleteOnlineOperation(OperationType.ComposeItem);
			redraw ();
			if (ComposeCallBack != null) {
				ComposeCallBack ();
			}
		}

		/// <summary>
		/// A mission clean-up can change held items, so the panel redraws the same way as after a
		/// compose.
		/// </summary>
		private void handleMissionCleanUp(int mission,Dictionary<RewardType,int> propRewards,Dictionary<int,int> itemRewards){
			redraw ();
			if (ComposeCallBack != null) {
				ComposeCallBack ();
			}
		}

	}
}
