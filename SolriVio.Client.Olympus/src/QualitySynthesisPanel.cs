/*
 * Shows a crafting view for one material: the target item, its recipe ingredients with owned and
 * required counts, a short trail of earlier targets, and, when the material has no recipe, the
 * missions that drop it. currentMatId and alternativeMats hold the navigation state. Clicking an
 * ingredient pushes the current id onto the front of alternativeMats, and clicking a trail entry
 * or return pops back. Each navigation step ends in redraw, which refreshes target, ingredients,
 * trail and missions in that order, so the mission view can hide the synthesis area last. Awake
 * caches the child objects; Init subscribes to compose and mission-result callbacks, and Close
 * removes them again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat;
using SolriVio.Client.Config;
using SolriVio.Client.Command;
using Color = UnityEngine.Color;

namespace SolriVio.Client.Olympus
{
	public class QualitySynthesisPanel : SubGUIBehaviour
	{
		#region Child GUI Controls
        /// <summary>
        /// Trail of earlier targets, most recent at index 0; entries are inserted and removed only
        /// at the front.
        /// </summary>
        private List<int> alternativeMats;
        /// <summary>
        /// Maps each visible ingredient slot to the material id it shows, so a click on a slot's
        /// child can be resolved through its parent.
        /// </summary>
        private Dictionary<GameObject, int> composeMappingMats;
		/// <summary>
		/// Every slot gets a child with this name, and redrawMatInfo and redrawMats locate it by
		/// name with transform.Find.
		/// </summary>
		private const string matItemName = "MatItem";
		private UIGridEx goGridEx;
		private UIGridEx goTreeGridEx;
		private GameObject goSynthesis;
		private List<GameObject> goAlternatives;
		private List<GameObject> goComposes;
		private List<GameObject> goLines;
		/// <summary>
		/// Pool of mission rows cloned from goMissionTemplete, grown or shrunk to match the
		/// drop-source count on each redraw.
		/// </summary>
		private List<GameObject> goMissions;
        private List<HallowPowerEffectResource> hallowEffectResources;
		/// <summary>
		/// Sorted copy of the drop-source stages, index-aligned with goMissions so that
		/// onClickMission can map a row back to its stage.
		/// </summary>
		private List<int> displayMissions;
        private GameObject goComposeTarget;
		private GameObject goMission;
		private GameObject goComposeButton;
		private GameObject goGrid;
        private GameObject goMissionTemplete;
        private GameObject goMissionPostion;
		private UILabel labelCurrentMatName;
		/// <summary>
		/// Initial scroll position and clip offset of the mission list, captured in Awake and
		/// restored on each mission redraw so the list starts at the top.
		/// </summary>
		private Vector3 postionMission;
		private Vector2 clipOffset;
		#endregion
		private int currentMatId = -1;
		public int CurrentMatId
		{
			// History is cleared only when the id actually changes, but the panel redraws even
			// when the same id is set again, which refreshes counts. Example: the trail is [A] and
			// current is B. Setting 7 clears the trail and shows 7; setting B again keeps [A].
			set
			{
				if (currentMatId != value)
				{
					this.currentMatId = value;
					clearMatsInfo();
                }
                redraw();
			}
			get
			{
				return this.currentMatId;
			}
		}
        
        void Awake()
        {
            // Slots are looked up by name from the GameObjectRef on this object, so these names
            // must match its entries.
            var goComponent = GetComponent<GameObjectRef>();

            var goMat1 = goComponent["Mat1"];
            var goMat2 = goComponent["Mat2"];
            var goMat3 = goComponent["Mat3"];
            var goMat4 = goComponent["Mat4"];

            goComposes = new List<GameObject>()
            {
                goMat1, goMat2, goMat3, goMat4
            };

            goGridEx = goComponent["MatGrid"].GetComponent<UIGridEx>();
            goTreeGridEx = goComponent["MatTreeGrid"].GetComponent<UIGridEx>();
            goSynthesis = goComponent["Synthesis"];


			var goAlternative1 = goComponent["Mat_Target_1"];
			var goAlternative2 = goComponent["Mat_Target_2"];

			goAlternatives = new List<GameObject>()
			{
				goAlternative1, goAlternative2
			};

			goMissionTemplete = goComponent["MissionTemplete"];
			// The template stays hidden and is used only as the source for cloned mission rows.
			goMissionTemplete.SetActive(false);

			goMissions = new List<GameObject>();
			displayMissions = new List<int>();
			goComposeTarget = goComponent["Mat_Target"];
            goMission = goComponent["Missions"];
            goComposeButton = goComponent["Button"];
            goGrid = goComponent["Grid"];
			goMissionPostion = goComponent["MissionInitial"];
			postionMission = goMissionPostion.transform.localPosition;
			clipOffset = goMissionPostion.GetComponent<UIPanel>().clipOffset;

            labelCurrentMatName = goComponent["MatName"].GetComponent<UILabel>();

            alternativeMats = new List<int>();
            composeMappingMats = new Dictionary<GameObject, int>();
            hallowEffectResources = new List<HallowPowerEffectResource>();

            // Runs last because it parents new items under goAlternatives, goComposeTarget and
            // goComposes, which must already be filled.
            initMatItem();
        }

        public override void Init()
        {
            base.Init();

            // The handler is attached only when a character exists; without one, compose results
            // will not refresh the panel.
            Character myCharacter = GameWorld.Instance.CurrentCharacter;
            if (myCharacter != null)
            {
                myCharacter.OnItemComposed += handleOnItemComposed;
            }

            SolriVio.Client.Command.CleanUpMissionResult.OnExecute += handleMissionCleanUp;

            // Init resets the trail but keeps currentMatId, so a panel reopened on the same id
            // starts without history.
            clearMatsInfo();
            redraw();
        }

        public override void Close()
        {   
            base.Close();
            gameObject.SetActive(false);

            Character myCharacter = GameWorld.Instance.CurrentCharacter;
            if (myCharacter != null)
            {
                myCharacter.OnItemComposed -= handleOnItemComposed;
            }
            SolriVio.Client.Command.CleanUpMissionResult.OnExecute -= handleMissionCleanUp;

            // Releases every loaded effect along with the subscriptions, so no effect assets
            // outlive a closed panel.
            releaseHallowPowerResources();
        }

        private void initMatItem()
        {
            foreach(var altObj in goAlternatives)
            {
                // Each slot receives one DropItem child named matItemName, which later lookups by
                // that name rely on.
                var matItemObj = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
                CommonUtils.SetParent(matItemObj, altObj.transform);
                matItemObj.AddComponent<UIDropItem>();

                matItemObj.name = matItemName;
            }

            var targetItemObj = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(targetItemObj, goComposeTarget.transform);
            targetItemObj.AddComponent<UIDropItem>();

            targetItemObj.name = matItemName;

            foreach (var cmpObj in goComposes)
            {
                var matItemObj = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
                CommonUtils.SetParent(matItemObj, cmpObj.transform);
                matItemObj.AddComponent<UIDropItem>();

                matItemObj.name = matItemName;
            }
        }

		private void redraw()
		{
			redrawTargetMatInfo();
			redrawMatsInfo();

			redrawAlternativeMats();
			goTreeGridEx.Reposition();

			redrawMissions();
		}

		/// <summary>
		/// Only the navigation and slot mapping are cleared; the visible slots are updated by the
		/// next redraw.
		/// </summary>
		private void clearMatsInfo()
        {
            alternativeMats.Clear();
            composeMappingMats.Clear();
		}
		
		private void redrawTargetMatInfo()
		{
			// The default id of -1 means no target is set yet; the target slot is then left as it
			// was.
			if (currentMatId < 0)
			{
				return;
			}

            goSynthesis.SetActive(true);

            redrawMatInfo(currentMatId, goComposeTarget);            
        }

        /// <summary>
        /// Expects go to contain the child created in initMatItem; Find returns null otherwise.
        /// </summary>
        private void redrawMatInfo(int matId, GameObject go)
        {
			var matItem = go.transform.Find(matItemName);
			var dropItem = matItem.GetComponent<UIDropItem>();
			dropItem.SetItemInfo(matId);
        }

		private void redrawMatsInfo()
		{
            List<ComposeItemInfo> composeMats = ItemCore.Instance.GetItemComposes(currentMatId);
            // A null recipe counts as zero ingredients, which hides the compose button.
            int composeCount = composeMats == null ? 0 : composeMats.Count;
            redrawCompoeseButton(composeCount);

			redrawMats(composeMats);
		}

        private void redrawCompoeseButton(int count)
        {
            if (count <= 0)
            {
                goComposeButton.SetActive(false);
            }
            else
            {
                goComposeButton.SetActive(true);
            }
        }

        private void redrawMats(List<ComposeItemInfo> composeMats)
        {
            // All slots are hidden first, so a recipe with fewer ingredients than the previous one
            // leaves no stale slots visible.
            foreach (var go in goComposes)
            {
                go.SetActive(false);
            }
            
            composeMappingMats.Clear();
            if (composeMats == null)
            {
                return;
            }
			
            goSynthesis.SetActive(true);
            var character = GameWorld.Instance.CurrentCharacter;
            for (int i = 0; i < composeMats.Count; ++i)
            {
                // Ingredient i fills slot i.
                var goCompose = goComposes[i];
                goCompose.SetActive(true);
                var goRef = goCompose.GetComponent<GameObjectRef>();

				var matItem = goCompose.transform.Find(matItemName);
				var dropItem = matItem.GetComponent<UIDropItem>();

				dropItem.SetItemInfo(composeMats[i].Id);


				var goNameLabel = goRef["Label"].GetComponent<UILabel>();
				// Shows owned/required and colours it. Example: 3 owned and 5 needed gives "3/5"
				// in red; 5 owned gives "5/5" in white. An item missing from the inventory counts
				// as 0.
				int count = 0;
				if (character.Items.ContainsKey(composeMats[i].Id))
				{
					count = character.Items[composeMats[i].Id];
				}
				goNameLabel.text = string.Format("{0}/{1}", count, composeMats[i].Amount);
				goNameLabel.color = count >= composeMats[i].Amount ? Color.white : Color.red;
				
                
                if (!composeMappingMats.ContainsKey(goCompose))
                {
                    composeMappingMats.Add(goCompose, composeMats[i].Id);
                }
            }
            goGridEx.Reposition();
        }

        private void redrawAlternativeMats()
        {
			foreach (var go in goAlternatives)
			{
				go.SetActive(false);
			}

            int altCount = alternativeMats.Count;
			if (altCount <= 0)
			{
				return;
			}

            // Only as many trail entries as there are slots are shown. With three entries and two
            // slots, the two most recent (indices 0 and 1) appear.
            altCount = Math.Min(altCount, goAlternatives.Count);
			for (var i = 0; i < altCount; ++i)
            {
                goAlternatives[i].SetActive(true);
				redrawMatInfo(alternativeMats[i], goAlternatives[i]);

            }
        }

        private void redrawMissions()
        {
            // Hidden by default; it stays hidden on either early return below, that is when a
            // recipe exists or there are no drop sources.
            goMission.SetActive(false);
 
			List<ComposeItemInfo> composeMats = ItemCore.Instance.GetItemComposes(currentMatId);
			int composeCount = composeMats == null ? 0 : composeMats.Count;
			// 需要合成的材料
			if (composeCount > 0)
			{
				return;
			}

            List<int> missions = MissionCore.Instance.GetDropSource(currentMatId);
			if (missions == null)
			{
				return;
			}
			missions.Sort();

            int missionCount = missions.Count;
            // Reuses existing rows, clones only the missing ones and destroys the extras from the
            // end. Example: 5 rows and 3 missions destroys rows 4 and 3 and keeps 0 to 2.
            int instantCount = goMissions.Count;
            if (instantCount < missionCount)
            {
                for (int i = instantCount; i < missionCount; ++i)
                {
                    var goInstant = UnityEngine.Object.Instantiate(goMissionTemplete) as GameObject;
                    goInstant.name = string.Format("Mission_{0}", i);
                    goInstant.transform.parent = goGrid.transform;
                    goInstant.transform.localScale = goMissionTemplete.transform.localScale;
                    goInstant.transform.localPosition = goMissionTemplete.transform.localPosition;
                    goMissions.Add(goInstant);
                }
            }
            else if (instantCount > missionCount)
            {
                for (int i = instantCount; i > missionCount; --i)
                {
                    UnityEngine.Object.Destroy(goMissions[i - 1]);
					goMissions.RemoveAt(i - 1);
                }
            }

			displayMissions.Clear();

			for (int i = 0; i < missions.Count; ++i)
			{
				displayMissions.Add(missions[i]);
			}

			for (int i = 0; i < goMissions.Count; i++)
            {
				// A stage above the character's highest challengeable mission is shown with the
				// locked labels and the Locked child instead of UnLock.
				bool locked = displayMissions[i] > GameWorld.Instance.CurrentCharacter.MaxChallengeMission;
                var mission = goMissions[i];
                var goRef = mission.GetComponent<GameObjectRef>();
                var goLabel = locked ? goRef["Label_Mission_Locked"].GetComponent<UILabel>()
                    : goRef["Label"].GetComponent<UILabel>();

                var goSectionLabel = locked ? goRef["Label_Section_Locked"].GetComponent<UILabel>() 
                    : goRef["Label_Section"].GetComponent<UILabel>();

				goSectionLabel.text = Utils.GetMissionShortCaption(displayMissions[i]);
				goLabel.text = MissionCore.Instance.GetMissionNameByStage(displayMissions[i]);
              
                goMissions[i].SetActive(true);
                
                var goLocked = goRef["Locked"];
                goLocked.SetActive(locked);
                var goUnlock = goMissions[i].transform.Find("UnLock").gameObject;
                goUnlock.SetActive(!locked);
            }

			goMission.SetActive(true);
			// The mission list replaces the synthesis area, so it is hidden here after
			// redrawTargetMatInfo and redrawMats may have shown it.
			goSynthesis.SetActive(false);
			goMissionPostion.transform.localPosition = postionMission;
			UIPanel panel = goMissionPostion.GetComponent<UIPanel>();
			panel.clipOffset = clipOffset;
			SpringPanel spring = goMissionPostion.GetComponent<SpringPanel>();
			if (spring != null)
			{
				// The spring target is reset too, so a spring panel doesn't pull the list back to
				// its old scroll position.
				spring.target.y = postionMission.y;
			}
			var grid = goGrid.GetComponent<UIGrid>();
			grid.Reposition();

			labelCurrentMatName.text = ItemCore.Instance.GetItemName(currentMatId);
        }

        private void redrawItemEffect(GameObject go, int itemId)
		{
			// The effect is added only once per slot and item id; an existing child with this name
			// means it is already shown.
			string itemName = string.Format("HallowPower{0}", itemId);
			var trans = go.transform.Find(itemName);
			if (trans != null)
			{
				return;
			}

			string resHallowPower = string.Format("Effect_UI_HallowPower_{0}", itemId);
			HallowPowerEffectResource er = new HallowPowerEffectResource(resHallowPower);
			// Runs when the resource finishes loading. It replaces any earlier tagged effect on
			// the slot and sets this one up under the slot at zero offset and unit scale.
			er.OnComplete += () =>
			{
                // 必须释放掉上个使用的特效，否则会出现和WWW.assetBundle问题导致键盘出现的问题
                trans = CommonUtils.FindChildWithTag(go.transform, "HallowPowerEffect");
                if (trans != null)
                {
                    releaseHallowPowerEffect(trans.gameObject);
                }    
				var goItemEffect = er.Resource;
                goItemEffect.SetActive(true);
                goItemEffect.tag = "HallowPowerEffect";
				goItemEffect.transform.parent = go.transform;
				goItemEffect.transform.localPosition = Vector3.zero;
				goItemEffect.transform.localScale = Vector3.one;
				goItemEffect.name = itemName;
				goItemEffect.animation.Play();
				var renQue = goItemEffect.GetComponent<AutoRenderQueue>();
				if(renQue == null)
				{
					renQue = goItemEffect.AddComponent<AutoRenderQueue>();
				}
			};
			// Kept in the list so that releaseHallowPowerEffect and releaseHallowPowerResources
			// can release it later.
			hallowEffectResources.Add(er);
		}

        private void onClickAlternationMat(GameObject sender)
        {
            // The click arrives on the DropItem child, so the slot is its parent.
            GameObject goTarget = sender.transform.parent.gameObject;
			if (!goAlternatives.Contains(goTarget))
			{
				return;
			}
			
			int index = goAlternatives.IndexOf(goTarget);
			if (index > alternativeMats.Count)
			{
				return;
			}

			// Sets the field, not the property, so the trail isn't cleared. Entries 0 to index are
			// dropped. Example: the trail [A,B,C] and a click on slot 1 make B current and leave
			// [C].
			currentMatId = alternativeMats[index];

			for (int i = 0; i <= index; ++i)
			{
				alternativeMats.RemoveAt(0);
			}
			redraw();

			if (SelectComposeMat != null)
			{
				SelectComposeMat(currentMatId);
			}			
        }

		private void onClickComposeMat(GameObject sender)
        {
			GameObject goTarget = sender.transform.parent.gameObject;
			if (!composeMappingMats.ContainsKey(goTarget))
			{
				return;
			}

			// Pushes the current target onto the trail before moving to the ingredient. Example:
			// current X and a click on ingredient Y give current Y and the trail [X, ...].
			int preMatId = currentMatId;
			currentMatId = composeMappingMats[goTarget];
			
            alternativeMats.Insert(0, preMatId);
			redraw();

			if (SelectComposeMat != null)
			{
				SelectComposeMat(currentMatId);
			}
        }
        
        private void onClickReturn()
        {
            // Always pops the front entry. With an empty trail it raises SynthesisClosed instead
            // of navigating.
            int index = 0;
            if (index >= alternativeMats.Count)
			{
				if (SynthesisClosed != null)
				{
					SynthesisClosed();
				}
				return;
			}

			currentMatId = alternativeMats[index];
			for (int i = 0; i <= index; ++i)
			{
				alternativeMats.RemoveAt(0);
			}
			redraw();

			if (SelectComposeMat != null)
			{
				SelectComposeMat(currentMatId);
			}
        }

        private void onClickMission(GameObject sender)
        {
            var goMission = sender.gameObject;
            // The row's pool index is used both for the bounds check against a fresh drop-source
            // query and for the sorted stage in displayMissions.
            int index = goMissions.IndexOf(goMission);
            List<int> missions = MissionCore.Instance.GetDropSource(currentMatId);
            if (missions == null)
            {
                return;
            }
            if (index >= missions.Count)
            {
                return;
            }

			int stage = displayMissions[index];
			if (stage > GameWorld.Instance.CurrentCharacter.MaxChallengeMission)
			{
				NotifyCore.DisplayTextNotify("■ 该副本尚未开启 ■");
				return;
			}
			

            var panel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            // These two fields are set on the Mission panel before it opens, which makes it jump
            // to the chosen stage.
            panel.SelectTaskMissionFlag = false;
			panel.JumpSelectedMissionStage = stage;
			GUIManager.Instance.OpenGUI(GUITab.Mission, true);
        }
        private void onClickCompose()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            // Checks for enough ingredients to compose one item before sending the online request;
            // the result arrives through handleOnItemComposed.
            if (!character.CanComposeItem(currentMatId, 1))
            {
                NotifyCore.DisplayTextNotify("■ 合成材料不足 ■");
                return;
            }
            
            OperationCore.Instance.DoOnlineOperation(OperationType.ComposeItem, 
                        Message.ComposeItem.Build(currentMatId, 1));
        }
        private void onClickCloseButton()
        {
            Close();
        }

		void handleOnItemComposed(int itemId)
		{
			// Ends the ComposeItem operation started in onClickCompose, then redraws so the owned
			// counts show the ingredients that were used.
			OperationCore.Instance.CompleteOnlineOperation(OperationType.ComposeItem);

			redraw();

			if (OnComposeSuccess != null)
			{
				OnComposeSuccess(itemId);
			}
		}

		void handleMissionCleanUp(int mission, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			// A mission result can add items, so the counts and recipe view are refreshed.
			redraw();
		}

		/// <summary>
		/// Raised with the composed item id after a successful compose.
		/// </summary>
		public event Action<int> OnComposeSuccess;
		/// <summary>
		/// Raised with the new target id after each trail or ingredient navigation.
		/// </summary>
		public event Action<int> SelectComposeMat;
		/// <summary>
		/// Raised when return is pressed with an empty trail.
		/// </summary>
		public event Action SynthesisClosed;

        void releaseHallowPowerEffect(GameObject effect)
        {
            HallowPowerEffectResource hpResource = null;
            // Finds the loader whose resource is this effect instance, releases it and drops it
            // from the list.
            foreach (var ef in hallowEffectResources)
            {
                if (ef.Resource == effect)
                {
                    hpResource = ef;
                    break;
                }
            }
            OlympusDebug.Assert(hpResource != null);
            hpResource.Release();
            hallowEffectResources.Remove(hpResource);
        }

        void releaseHallowPowerResources()
        {
            // Releases every loaded effect and empties the list.
            if (hallowEffectResources != null)
            {
                foreach (var ef in hallowEffectResources)
                {
                    if (ef != null)
                    {
                        ef.Release();
                    }
                }
                hallowEffectResources.Clear();
            }
        }
	}
}
