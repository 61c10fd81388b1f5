/*
 * Drives the detail panel for one elite stage, the stage held in SelectedStage. Awake resolves the
 * widgets and builds five drop slots. Init subscribes to character events and draws everything,
 * and Close removes those same subscriptions. redraw fans out to partial redraws, each reading the
 * current character and the core singletons, while event handlers refresh only the part they
 * affect. The start and auto actions check vitality first and remaining challenge times second,
 * offering a paid reset when no times are left; the purchase and formation requests go out as
 * online operations that their result handlers complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	public class EliteMissionInfoPanel : BaseMissionInfoPanel
	{
		private GameObject buttonCleanUp;
		private GameObject buttonBot;
		private GameObject buttonStart;
		private GameObject buttonBuyTimes;
		
		private UILabel labelMissionName;
		private UILabel labelLocked;
		private UILabel labelStrengthOfFaithRemain;
		private UILabel labelStrengthOfFaith;
		private UILabel labelCost;
		
		private UILabel labelEliteMissionTimes;
		
		private UISprite leftArrowItem;
		private UISprite rightArrowItem;
		
		private UISprite spriteCost;
		
		private UIGrid gridEliteMissionTimes;
		
		private UIGrid gridDrops;
		
		/// <summary>
		/// Fixed at three labels in Awake, and redrawMissionTargets walks only these, so a stage's
		/// goals past the third are never displayed.
		/// </summary>
		private List<UILabel> missionTargetLabels;
		
		/// <summary>
		/// Five slots created once in Awake and reused on every redraw; a stage with more than five
		/// drop items shows only the first five.
		/// </summary>
		private List<GameObject> dropItems;

		public EliteMissionInfoPanel()
		{
		}
		
		/// <summary>
		/// redraw reads the widget fields filled in Awake, so Awake must have run first. Every
		/// handler added here must be removed in Close; otherwise a closed panel keeps reacting to
		/// character events, and a reopened one receives each event twice.
		/// </summary>
		public override void Init()
		{
			base.Init();

			Character character = GameWorld.Instance.CurrentCharacter;
			if (character != null)
			{
				character.OnMissionGoalInfoUpdated += handleMissionGoalInfoUpdated;
				character.OnVitalityChanged += handleOnVitalityChanged;
				character.OnBuyVitalitySuccessful += handleOnBuyVitalitySuccessful;
				character.OnEliteMissionChallengeRecordChanged += handleStageChallengeRecordChanged;
				character.OnEliteMissionChallengeRecordsChanged += handleOnEliteMissionChallengeRecordsChanged;
				character.OnEliteMissionChallengeRecordsReset += handleOnEliteMissionChallengeRecordsReset;
				character.OnBuyEliteMissionChallengeTimesResult += handleOnBuyEliteMissionChallengeTimesResult;
				character.OnFormationForMissionEnd += handleOnFormationForMissionEnd;
			}

			redraw ();
		}
		
		public override void Close()
		{
			base.Close();
			
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character != null)
			{
				character.OnMissionGoalInfoUpdated -= handleMissionGoalInfoUpdated;
				character.OnVitalityChanged -= handleOnVitalityChanged;
				character.OnBuyVitalitySuccessful -= handleOnBuyVitalitySuccessful;
				character.OnEliteMissionChallengeRecordChanged -= handleStageChallengeRecordChanged;
				character.OnEliteMissionChallengeRecordsChanged -= handleOnEliteMissionChallengeRecordsChanged;
				character.OnEliteMissionChallengeRecordsReset -= handleOnEliteMissionChallengeRecordsReset;
				character.OnBuyEliteMissionChallengeTimesResult -= handleOnBuyEliteMissionChallengeTimesResult;
				character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
			}
		}

		protected override void Awake()
		{
			// Every widget is resolved by key through this object's GameObjectRef, so renaming a
			// prefab entry means changing the key here too.
			GameObjectRef gameObjectRef = GetComponent<GameObjectRef>();

			buttonCleanUp = gameObjectRef["Button_CleanUp"];
			buttonBot = gameObjectRef["Button_Bot"];
			buttonStart = gameObjectRef["Button_Start"];
			buttonBuyTimes = gameObjectRef["Button_Pay"];
			
			labelMissionName = gameObjectRef["Label_Caption"].GetComponent<UILabel>();
			labelLocked = gameObjectRef["Label_Locked"].GetComponent<UILabel>();
			labelStrengthOfFaithRemain = gameObjectRef["Label_StrengthOfFaith_Remain"].GetComponent<UILabel>();
			labelStrengthOfFaith = gameObjectRef["Label_StrengthOfFaith"].GetComponent<UILabel>();
			labelCost = gameObjectRef["Label_Cost"].GetComponent<UILabel>();
			
			labelEliteMissionTimes = gameObjectRef["Label_Times"].GetComponent<UILabel>();
			
			leftArrowItem = gameObjectRef["Arrow_Left"].GetComponent<UISprite>();
			rightArrowItem = gameObjectRef["Arrow_Right"].GetComponent<UISprite>();
			
			spriteCost = gameObjectRef["Sprite_Cost"].GetComponent<UISprite>();

			gridDrops = gameObjectRef["Items"].GetComponent<UIGrid>();

			gridEliteMissionTimes = gameObjectRef["EliteMission_Times"].GetComponent<UIGrid>();

			dropItems = new List<GameObject>(5);
			// Slots are named DropItem1 to DropItem5 and parented to the drops grid, which lays
			// them out in redrawMissionDrops.
			for (int dropItemIndex = 1; dropItemIndex <= 5; dropItemIndex++)
			{
				GameObject dropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
				dropItem.name = string.Format("DropItem{0}", dropItemIndex);
				CommonUtils.SetParent(dropItem, gridDrops.transform);
				dropItems.Add(dropItem);
			}

			UILabel labelTarget1 = gameObjectRef["LabelTarget1"].GetComponent<UILabel>();
			UILabel labelTarget2 = gameObjectRef["LabelTarget2"].GetComponent<UILabel>();
			UILabel labelTarget3 = gameObjectRef["LabelTarget3"].GetComponent<UILabel>();
			missionTargetLabels = new List<UILabel> {
				labelTarget1, labelTarget2, labelTarget3,
			};
		}

		private void redraw()
		{
			redrawMissionName ();
			redrawMissionDrops ();
			redrawControls ();
			redrawLeftAndRightArrow ();
			redrawVitality ();
			redrawEliteMissionTimes ();
			redrawMissionTargets ();
		}

		private void redrawMissionName()
		{
			labelMissionName.text = Utils.GetEliteMissionCaptionAndName (SelectedStage);
		}
		
		private void redrawMissionDrops()
		{
			// Slots are filled by position: with three item IDs, slots 0 to 2 are shown and slots
			// 3 and 4 hidden, then the grid is re-laid after the visibility changes.
			List<int> itemIDs = EliteMissionCore.Instance.GetEliteMissionDropItems(SelectedStage);

			for (int index = 0; index < dropItems.Count; index++)
			{
				if(index < itemIDs.Count)
				{
					dropItems[index].SetActive(true);
					UIDropItem.RedrawDropItem(dropItems[index], itemIDs[index], 0);
				}
				else
				{
					dropItems[index].SetActive(false);
				}
			}
			gridDrops.Reposition();
		}
		
		/// <summary>
		/// Below the unlock level, the lock label shows the level and the start and clean-up
		/// buttons are hidden. Otherwise start is shown, and clean-up replaces the bot button only
		/// when every goal is complete and the stage is below MaxEliteMission; with MaxEliteMission
		/// 4, a fully completed stage 3 shows clean-up while stage 4 shows bot.
		/// </summary>
		private void redrawControls()
		{
			int missionUnlockLevel = MissionCore.Instance.GetMissionUnlockLevel(SelectedStage);
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			int maxEliteMission = currentChar.MaxEliteMission;

			if (currentChar.Level < missionUnlockLevel)
			{
				labelLocked.gameObject.SetActive(true);
				labelLocked.text = string.Format("Lv.{0}\n开启", missionUnlockLevel);
				buttonStart.SetActive(false);
				
				buttonCleanUp.SetActive(false);
				buttonBot.SetActive(true);
				return;
			}

			buttonStart.SetActive(true);
			labelLocked.gameObject.SetActive(false);
			
			if (!currentChar.IsAllEliteMissionGoalComplete(SelectedStage))
			{
				buttonCleanUp.SetActive(false);
				buttonBot.SetActive(true);
			}
			else
			{
				if (SelectedStage >= maxEliteMission)
				{
					buttonCleanUp.SetActive(false);
					buttonBot.SetActive(true);
				}
				else
				{
					buttonCleanUp.SetActive(true);
					buttonBot.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// The right arrow shows while a higher unlocked stage exists, the left while the stage is
		/// above zero; with an unlocked bound of 5, stage 5 shows only the left arrow and stage 0
		/// only the right.
		/// </summary>
		private void redrawLeftAndRightArrow()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			int maxUnlockedEliteMission = EliteMissionCore.Instance.GetUnlockedEliteMission(currentChar.MaxMission, currentChar.MaxEliteMission);
			rightArrowItem.gameObject.SetActive(SelectedStage < maxUnlockedEliteMission);
			leftArrowItem.gameObject.SetActive(SelectedStage > 0);
		}
		
		/// <summary>
		/// The cost row is laid out right to left from the remaining label: each element moves left
		/// of the previous one by that one's width plus 6. With the remaining label at x 100 and 40
		/// wide, the cost number goes to 54; if that is 20 wide the icon goes to 28, and a 24-wide
		/// icon puts the caption at -2.
		/// </summary>
		private void redrawVitality()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			labelStrengthOfFaithRemain.text = "(现有" + currentChar.Vitality.ToString() + ")";
			labelStrengthOfFaith.text = VitalityCore.Instance.VitalityCostPerEliteMission.ToString();
			
			Vector3 lastlabeltemp = labelStrengthOfFaithRemain.transform.localPosition;
			labelStrengthOfFaith.transform.localPosition = new Vector3(lastlabeltemp.x - labelStrengthOfFaithRemain.width-6, lastlabeltemp.y, lastlabeltemp.z);
			spriteCost.transform.localPosition = new Vector3(labelStrengthOfFaith.transform.localPosition.x - labelStrengthOfFaith.width - 6, lastlabeltemp.y, lastlabeltemp.z);
			labelCost.transform.localPosition = new Vector3(spriteCost.transform.localPosition.x - spriteCost.width - 6, lastlabeltemp.y, lastlabeltemp.z);
		}

		/// <summary>
		/// Shows remaining times over the per-stage allowance and reveals the buy button only when
		/// none remain (zero or below). Draws nothing if no character is loaded.
		/// </summary>
		private void redrawEliteMissionTimes()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if (currentChar == null)
			{
				return;
			}
			
			int remainingTimes = currentChar.GetEliteMissionRemainingChallengeTimes(SelectedStage);
			labelEliteMissionTimes.text = string.Format("今日剩余次数 {0}/{1}", remainingTimes, EliteMissionCore.Instance.ChallengeTimesPerEliteMission);
			buttonBuyTimes.SetActive(remainingTimes <= 0);

			gridEliteMissionTimes.Reposition();
		}

		private void redrawMissionTargets()
		{
			int maxValidTargetCount = missionTargetLabels.Count;
			for (int index = 0; index < maxValidTargetCount; index++)
			{
				redrawMissionGoal(index);
			}
		}

		/// <summary>
		/// Labels past the stage's goal count are hidden, so a stage with two goals hides the third
		/// label. A completed goal gets a star suffix and color index 10 for text and outline, and
		/// an open goal gets index 11.
		/// </summary>
		private void redrawMissionGoal(int targetIndex)
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if (currentChar == null)
			{
				return;
			}

			List<string> goalAliases = EliteMissionCore.Instance.GetEliteMissionGoalAliases(SelectedStage);

			UILabel targetLabel = missionTargetLabels[targetIndex];
			if(targetIndex >= goalAliases.Count)
			{
				targetLabel.gameObject.SetActive(false);
				return;
			}
				
			string missionGoalAlias = goalAliases[targetIndex];
			bool isMissionGoalCompleted = currentChar.IsEliteMissionGoalCompleted(SelectedStage, targetIndex);

			targetLabel.gameObject.SetActive(true);
			
			string goalDesc = MissionCore.Instance.GetMissionGoalDesc(SelectedStage, missionGoalAlias, MissionType.EliteMission);
			if (!isMissionGoalCompleted)
			{
				targetLabel.text = goalDesc;
				targetLabel.color = GlobalColorInfo.Instance.GetColorByIndex(11);
				targetLabel.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(11);
			}
			else
			{
				targetLabel.text = goalDesc + "----★";
				targetLabel.color = GlobalColorInfo.Instance.GetColorByIndex(10);
				targetLabel.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(10);
			}
		}

		/// <summary>
		/// Vitality is checked before times, so a player short on both sees only the vitality
		/// prompt. With no times left, the OK button of the offer runs
		/// buyEliteMissionChallengeTimes. The base auto action runs only when both checks pass.
		/// </summary>
		protected override void onAutoButtonClick(GameObject button)
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			
			int vitalityCost = VitalityCore.Instance.VitalityCostPerEliteMission;
			if (currentChar.Vitality < vitalityCost)
			{
				GUIHelper.ShowVitalityNotEnoughMessageBox();
				return;
			}
			
			int remainingTimes = currentChar.GetEliteMissionRemainingChallengeTimes(SelectedStage);
			if (remainingTimes <= 0)
			{
				int costForReset = currentChar.GetCostForResetingEliteMission(SelectedStage);
				string message = string.Format("■ 可挑战次数不足，是否消耗{0}钻石重置关卡进入次数？ ■", costForReset);
				MessageBox.Instance.Show(message, MessageBoxButtons.Cancel, null, MessageBoxButtons.OK, () => { buyEliteMissionChallengeTimes(); });
				return;
			}

			base.onAutoButtonClick(button);
		}

		/// <summary>
		/// The range is only asserted here, so this relies on the left arrow being hidden at stage
		/// 0.
		/// </summary>
		private void onLeftArrowClick(GameObject button)
		{
			int targetSelectedStage = SelectedStage - 1;
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			int maxEliteMission = currentChar.MaxEliteMission;
			OlympusDebug.Assert(targetSelectedStage <= maxEliteMission && targetSelectedStage >= 0);

			SelectedStage = targetSelectedStage;
			redraw();
		}
		
		/// <summary>
		/// Moves only while the next stage stays within the unlocked bound; the following redraw
		/// then recomputes both arrows.
		/// </summary>
		private void onRightArrowClick(GameObject button)
		{
			int targetSelectedStage = SelectedStage + 1;
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			int maxUnlockedEliteMission = EliteMissionCore.Instance.GetUnlockedEliteMission(currentChar.MaxMission, currentChar.MaxEliteMission);
			int maxEliteMission = maxUnlockedEliteMission;
			if(targetSelectedStage > maxEliteMission)
			{
				return;
			}
			
			if (targetSelectedStage < -1)
			{
				return;
			}
			
			rightArrowItem.gameObject.SetActive(true);
			SelectedStage = targetSelectedStage;
			redraw();
		}
		
		/// <summary>
		/// Checks run in order: a valid stage, a stage not above MaxEliteMission, enough vitality,
		/// then times left. Without a formation, one is requested online and
		/// handleOnFormationForMissionEnd opens the formation panel later; otherwise it opens at
		/// once, so both paths end in the same two calls.
		/// </summary>
		private void OnStartMissionClick(GameObject button)
		{
			if (SelectedStage < 0)
			{
				return;
			}

			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if(SelectedStage > currentChar.MaxEliteMission)
			{
				NotifyCore.DisplayTextNotify("■ 精英副本未开启 ■");
				return;
			}

			int vitalityCost = VitalityCore.Instance.VitalityCostPerEliteMission;
			if (currentChar.Vitality < vitalityCost)
			{
				GUIHelper.ShowVitalityNotEnoughMessageBox();
				return;
			}

			int remainingTimes = currentChar.GetEliteMissionRemainingChallengeTimes(SelectedStage);
			if (remainingTimes <= 0)
			{
				int costForReset = currentChar.GetCostForResetingEliteMission(SelectedStage);
				string message = string.Format("■ 可挑战次数不足，是否消耗{0}钻石重置关卡进入次数？ ■", costForReset);
				MessageBox.Instance.Show(message, MessageBoxButtons.Cancel, null, MessageBoxButtons.OK, () => { buyEliteMissionChallengeTimes(); });
				return;
			}

			if (currentChar.FormationForMission == null)
			{
				OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build(), false);
			}
			else
			{
				CombatFormationPanelGUIBehaviour combatFormation = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
				combatFormation.PrepareForEliteMission(SelectedStage);
				GUIManager.Instance.OpenGUI(GUITab.CombatFormation, true);
			}
		}

		/// <summary>
		/// Only confirms the price; all purchase checks live in buyEliteMissionChallengeTimes,
		/// which runs on OK.
		/// </summary>
		private void onClickBuyTimesButton()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;

			int costForReset = currentChar.GetCostForResetingEliteMission(SelectedStage);
			string message = string.Format("■ 重置关卡进入次数需要花费{0}钻石，是否继续？ ■", costForReset);
			MessageBox.Instance.Show(message, MessageBoxButtons.Cancel, null, MessageBoxButtons.OK, () => { buyEliteMissionChallengeTimes(); });
		}

		/// <summary>
		/// Checks in order: resets used for this stage against the VIP allowance, gems against the
		/// reset price, then that no times remain. Only the request is sent here; the answer
		/// arrives through handleOnBuyEliteMissionChallengeTimesResult.
		/// </summary>
		private void buyEliteMissionChallengeTimes()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			
			int missionResetTimes = currentChar.GetEliteMissionResetTimes(SelectedStage);
			int eliteResetTimes = VipCore.Instance.GetEliteResetTimes(currentChar.VipLevel);
			if(missionResetTimes >= eliteResetTimes)
			{
				NotifyCore.DisplayTextNotify("■ 该精英副本今日重置次数已用完 ■");
				return;
			}

			int goldNeeded = currentChar.GetCostForResetingEliteMission(SelectedStage);
			if (currentChar.Gem < goldNeeded)
			{
				GUIHelper.ResourceAcquireAppear(Resource.Gem);
				return;
			}
			
			if (currentChar.GetEliteMissionRemainingChallengeTimes(SelectedStage) > 0)
			{
				NotifyCore.DisplayTextNotify("■ 挑战次数尚未用完 ■");
				return;
			}
			
			OperationCore.Instance.DoOnlineOperation(OperationType.BuyEliteMissionChallengeTimes, BuyEliteMissionChallengeTimes.Build(SelectedStage), false);
		}

		#region event handler

		/// <summary>
		/// Goal changes can alter buttons and target labels, so the whole panel is redrawn.
		/// </summary>
		private void handleMissionGoalInfoUpdated()
		{
			redraw();
		}

		private void handleOnVitalityChanged()
		{
			redrawVitality();
		}

		private void handleOnBuyVitalitySuccessful()
		{
			NotifyCore.DisplayTextNotify (string.Format ("成功购买{0}点体力", ConfigCore.Instance.CommonConfig.BuyRewardVitality));
		}

		/// <summary>
		/// Records for other stages do not affect this panel.
		/// </summary>
		private void handleStageChallengeRecordChanged(int stage)
		{
			if(SelectedStage != stage)
			{
				return;
			}
			
			redrawEliteMissionTimes();
		}

		private void handleOnEliteMissionChallengeRecordsChanged()
		{
			redrawEliteMissionTimes();
		}

		private void handleOnEliteMissionChallengeRecordsReset()
		{
			redrawEliteMissionTimes();
		}

		/// <summary>
		/// The pending operation is completed whether the purchase succeeded or failed; only
		/// success refreshes the times row.
		/// </summary>
		private void handleOnBuyEliteMissionChallengeTimesResult(int stage, bool result)
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.BuyEliteMissionChallengeTimes);

			if (result)
			{
				NotifyCore.DisplayTextNotify("■ 购买成功 ■");
				redrawEliteMissionTimes();
			}
			else
			{
				NotifyCore.DisplayTextNotify("■ 购买失败 ■");
			}
		}

		/// <summary>
		/// Second half of the start flow for a character without a formation: completes the request
		/// from OnStartMissionClick and prepares the formation panel for whichever stage is
		/// selected now.
		/// </summary>
		private void handleOnFormationForMissionEnd()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);

			CombatFormationPanelGUIBehaviour combatFormation = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
			combatFormation.PrepareForEliteMission(SelectedStage);
			GUIManager.Instance.OpenGUI(GUITab.CombatFormation, true);
		}

		#endregion
	}
}
