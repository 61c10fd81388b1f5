/*
 * Runs the post-mission reward screen: closed chests, the mission's goals with completion stars,
 * the drops won, and either a tap prompt or the exit buttons. Awake builds one BoxInfo per chest
 * from templates. Init resets the per-visit flags, redraws, and subscribes to the character's
 * mission-bonus event and the mission-start command. Tapping a chest records its index and asks
 * the server for the bonus. handleOnMissionBonus then stores the reward list and the winning
 * index, and openBoxes reveals the tapped chest at once and the others after a delay. The
 * last-frame event of the other chests' animation sets animDone, which replaces the prompt with
 * the buttons.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
	[ShowCharacterName]
	[ShowCharacter(true)]
	[ShowOtherCharacters]
	public class MissionRewardPanelGUIBehaviour : ModalGUIBehaviour
	{
		/// <summary>
		/// Milliseconds between revealing the tapped chest and revealing the remaining ones; passed
		/// to SolriVio.Base.Timer.SetTimer in openBoxes.
		/// </summary>
		private const float OTHER_BOXES_DELAY = 800f; // ms

		/// <summary>
		/// References into one chest's instantiated hierarchy, plus the reward it was opened with,
		/// so that a press on the chest can show a tooltip for that reward.
		/// </summary>
		public class BoxInfo
		{
			public GameObject GoEffect;
			public GameObject GoReward;
			public GameObject GoRewardEffect;
			public GameObject AnimRoot;
			
			public UISprite SpriteReward;
			public UISprite SpriteRewardGrey;
			public UISprite SpriteEffectReward;
			public UISprite SpriteEffectRewardGrey;
			public UILabel LabelAmount;
			public UILabel LabelEffectAmount; // 带白色边的数字
			
			/// <summary>
			/// Set only by redrawOpenBox; it stays null until the chest is first opened, and
			/// onPressReward shows nothing for a chest whose Reward is null.
			/// </summary>
			public Reward Reward;
		}

		private GameObject goBoxes;
		private GameObject goBoxAnimTemplate; // 宝箱动画模板
		private GameObject goRewardTemplate;
		private GameObject goAnim;
		private BoxInfo[] boxInfos;
		
		/// <summary>
		/// True from the first chest tap until the next Init, so any further tap is ignored while
		/// the bonus request is pending and after it returns.
		/// </summary>
		private bool selected;
		/// <summary>
		/// Zero-based chest index taken from the numeric suffix of the tapped object's parent name;
		/// -1 means no chest has been chosen yet.
		/// </summary>
		private int selectedIndex;
		
		/// <summary>
		/// Set when the untapped chests' open animation reaches its last frame. Together with a
		/// non-null rewards list, it makes redrawMissionTip show the buttons.
		/// </summary>
		private bool animDone;
		private bool animCallbackRegistered; // 是否已经设置了动画回调
		
		private GameObject goButtons;
		private UIGrid uiGridButtons;
		private GameObject goButtonNextStage; // “下一关”按钮
		private UILabel labelTip; // 提示 （例如：戳宝箱抽奖）
		
		/// <summary>
		/// Index into rewards of what the tapped chest won, as delivered with the mission-bonus
		/// event.
		/// </summary>
		private int resultIndex;
		private List<Reward> rewards;
		private List<GameObject> dropItems;
		private List<UILabel> missionTargetLabels;
		/// <summary>
		/// Mission number captured in Init; the next-stage request asks for this value plus one.
		/// </summary>
		private int currentStage;

		private void Awake()
		{
			// 初始化引用组件
			GameObjectRef root = GetComponent<GameObjectRef>();
			goBoxes = root["Boxes"];
			goBoxAnimTemplate = root["Box_Anim_Template"];
			goRewardTemplate = root["Reward_Template"];
			goAnim = root["Anim"];
			// The templates stay inactive; only the clones created below are shown.
			goBoxAnimTemplate.SetActive(false);
			goRewardTemplate.SetActive(false);
			
			// init boxInfos
			boxInfos = new BoxInfo[goBoxes.transform.childCount];
			// Each child of Boxes is a chest slot. Its array index comes from the numeric suffix
			// of its name minus one, not from child order, so a child whose name ends in 3 lands
			// in boxInfos[2]. Suffixes must run from 1 to the child count, or the array write goes
			// out of range.
			foreach (Transform boxTransform in goBoxes.transform)
			{
				BoxInfo boxInfo = new BoxInfo();
				
				// instantiate 3 template
				GameObject goAnimRoot = Instantiate(goBoxAnimTemplate) as GameObject;
				GameObject goReward = Instantiate(goRewardTemplate) as GameObject;
				GameObject goRewardEffect = Instantiate(goRewardTemplate) as GameObject;
				GameObjectRef goRefAnimRoot = goAnimRoot.GetComponent<GameObjectRef>();
				GameObjectRef goRefReward = goReward.GetComponent<GameObjectRef>();
				GameObjectRef goRefRewardEffect = goRewardEffect.GetComponent<GameObjectRef>();
				goAnimRoot.SetActive(true);
				goReward.SetActive(true);
				goRewardEffect.SetActive(true);
				
				// link 3 template to box position
				CommonUtils.SetParent(goAnimRoot, boxTransform);
				CommonUtils.SetParent(goReward, goRefAnimRoot["Reward"].transform);
				CommonUtils.SetParent(goRewardEffect, goRefAnimRoot["Reward_Effect"].transform);
				
				// init boxInfo
				boxInfo.AnimRoot = goAnimRoot;
				boxInfo.GoEffect = goRefAnimRoot["Selected_Effect"];
				boxInfo.GoReward = goRefAnimRoot["Reward"];
				boxInfo.GoRewardEffect = goRefAnimRoot["Reward_Effect"];
				boxInfo.SpriteReward = goRefReward["Sprite_Reward"].GetComponent<UISprite>();
				boxInfo.SpriteRewardGrey = goRefReward["Sprite_Reward_Grey"].GetComponent<UISprite>();
				boxInfo.LabelAmount = goRefReward["Label_Amount"].GetComponent<UILabel>();
				boxInfo.SpriteEffectReward = goRefRewardEffect["Sprite_Reward"].GetComponent<UISprite>();
				boxInfo.SpriteEffectRewardGrey = goRefRewardEffect["Sprite_Reward_Grey"].GetComponent<UISprite>();
				boxInfo.LabelEffectAmount = goRefRewardEffect["Label_Amount"].GetComponent<UILabel>();
				int index = SolriVio.Base.Utils.GetSuffixNumbers(boxTransform.gameObject.name) - 1;
				boxInfos[index] = boxInfo;
			}
			
			// init others
			goButtons = root["Buttons"];
			goButtons.SetActive(false);
			uiGridButtons = goButtons.GetComponent<UIGrid>();
			// The button's parent is toggled rather than the button, so hiding it removes the
			// whole cell from the grid that uiGridButtons.Reposition lays out.
			goButtonNextStage = root["Button_NextStage"].transform.parent.gameObject;
			labelTip = root["Label_Tip"].GetComponent<UILabel>();
			
			// init multiple missionTargetLabels
			UILabel label1 = root["LabelTarget1"].GetComponent<UILabel>();
			UILabel label2 = root["LabelTarget2"].GetComponent<UILabel>();
			UILabel label3 = root["LabelTarget3"].GetComponent<UILabel>();
			// Three fixed labels; redrawMissionGoal hides any label beyond the mission's goal
			// count.
			missionTargetLabels = new List<UILabel> {label1, label2, label3};

			
			// init mission drops
			GameObject goItems = root["Items"];
			dropItems = new List<GameObject>(5);
			// Up to five drop slots, ItemPos1 to ItemPos5. The loop stops at the first missing
			// position, so with only ItemPos1 to ItemPos3 present, dropItems holds three entries.
			for (int index = 1; index <= 5; index++)
			{
				Transform trPos = goItems.transform.Find(string.Format("ItemPos{0}", index));
				if (trPos == null)
				{
					break;
				}
				GameObject itemDrop = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
				itemDrop.name = string.Format("DropItem{0}", index);
				CommonUtils.SetParent(itemDrop, trPos.transform);
				dropItems.Add(itemDrop);
			}
		}
		
		public override void Init()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			// With no current character, nothing is reset, redrawn or subscribed.
			if (cht == null)
			{
				return;
			}
			// Reset on each Init so that a new visit starts with all chests closed and taps
			// accepted.
			selected = false;
			selectedIndex = -1;
			animDone = false;
			animCallbackRegistered = false;
			currentStage = cht.CurrentMission;

			redraw();
			
			// register callbacks
			cht.OnMissionBonus += handleOnMissionBonus;
			SolriVio.Client.Command.MissionStart.OnExecute += handleMissionStart;
			
			goAnim.animation.Sample();
		}

		public override void Dispose ()
		{
			base.Dispose ();
			// Clearing rewards makes redrawMissionTip show the tap prompt again on the next Init.
			rewards = null;
			resultIndex = -1;

			GameWorld.Instance.CurrentCharacter.OnMissionBonus -= handleOnMissionBonus;
			SolriVio.Client.Command.MissionStart.OnExecute -= handleMissionStart;
		}
		
		private void onClickBox(GameObject box)
		{
			if (selected)
			{
				return;
			}
			// Subtracting one gives the same zero-based index that Awake used when filling
			// boxInfos.
			selectedIndex = SolriVio.Base.Utils.GetSuffixNumbers(box.transform.parent.name) - 1;
			selected = true;
			
			labelTip.gameObject.SetActive(false);
			
			// The answer arrives through the character's OnMissionBonus event, which runs
			// handleOnMissionBonus.
			OperationCore.Instance.DoOnlineOperation(OperationType.RequestMissionBonus, RequestMissionBonus.Build());
		}

		private void onClickReturnToCityTownButton()
		{	
			clearAnimCallbacks();
			
			returnToCityTown();
		}
		
		private void onClickNextStageButton()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			// A next-stage attempt is refused locally when vitality is below one mission's cost;
			// the shortage dialog is shown and no request is sent.
			if (cht.Vitality < VitalityCore.Instance.VitalityCostPerMission)
			{
				GUIHelper.ShowVitalityNotEnoughMessageBox();
				return;
			}

			clearAnimCallbacks();
			
			// The reply runs handleMissionStart through the MissionStart command's OnExecute
			// event, which completes the operation and switches to the mission stage.
			OperationCore.Instance.DoOnlineOperation(OperationType.MissionStart, SolriVio.Message.MissionStart.Build(currentStage + 1));
		}

		
		private void openBoxes()
		{
			OlympusDebug.Assert(rewards != null && resultIndex < rewards.Count);
			
			// result box
			Reward resultReward = rewards[resultIndex];
			redrawOpenBox(selectedIndex, resultReward, true);
			
			// other boxes
			List<int> remainingIndices = new List<int>();
			List<Reward> copiedRemainingRewards = new List<Reward>(rewards);
			copiedRemainingRewards.RemoveAt(resultIndex);
			List<Reward> remainingRewards = new List<Reward>();
			System.Random random = SolriVio.Base.Utils.GetRandom();
			for (int index = 0; index < boxInfos.Length; index++)
			{
				if (index == selectedIndex)
				{
					continue;
				}
				remainingIndices.Add(index);
				int rewardIndex = random.Next(0, copiedRemainingRewards.Count);
				remainingRewards.Add(copiedRemainingRewards[rewardIndex]);
				copiedRemainingRewards.RemoveAt(rewardIndex);
			}
			
			// After the delay, the untapped chests open in the order built above, pairing
			// remainingIndices[i] with remainingRewards[i].
			SolriVio.Base.Timer.SetTimer(
				OTHER_BOXES_DELAY,
				delegate(object sender, ElapsedEventArgs e)
				{
					// 如果跳关了，就不再打开这些宝箱了
					if (!GameStageManager.Instance.IsAtGridStage())
					{
						return;
					}
					for (int index = 0; index < remainingIndices.Count; index++)
					{
						redrawOpenBox(remainingIndices[index], remainingRewards[index], false);
					}
				});
		}
		
		private void onMissionCompleteClick()
		{
		}
		
		private void onPressReward(GameObject sender)
		{
			Reward reward = null;
			// Finds the chest whose animation root contains the pressed object and uses the reward
			// stored on it.
			for (int index = 0; index < rewards.Count; index++)
			{
				if (sender.transform.IsChildOf(boxInfos[index].AnimRoot.transform))
				{
					reward = boxInfos[index].Reward;
					break;
				}
			}

			if (reward == null)
			{
				return;
			}
			
			string tipMessage = getTooltipMessageByRewardType(reward.Type);
			UITooltipEx.ShowText(tipMessage, null, null);
		}
		
		private void onReleaseReward()
		{
			// Releasing the press hides the tooltip by showing empty text.
			UITooltipEx.ShowText(string.Empty, null, null);
		}

		private void returnToCityTown()
		{
			GameStageManager.Instance.ChangeStage(StageTag.CityTown);
		}
		
		
		// 销毁宝箱的动画事件，避免触发之后内存访问错误
		private void clearAnimCallbacks()
		{
			for (int index = 0; index < boxInfos.Length; index++)
			{
				boxInfos[index].AnimRoot.GetComponent<AnimationListener>().UnregisterAnimationTriggerDelegate();
			}
		}
		
		private void redrawOpenBox(int index, Reward reward, bool selected)
		{
			// Out-of-range indices, missing chests and null rewards are ignored without error.
			if (index < 0 || index >= boxInfos.Length)
			{
				return;
			}
			
			BoxInfo boxInfo = boxInfos[index];
			if (boxInfo == null)
			{
				return;
			}
			if (reward == null)
			{
				return;
			}
			boxInfo.Reward = reward;
			// playAutomatically is turned off so that only the clip chosen below runs.
			boxInfo.AnimRoot.animation.playAutomatically = false;
			boxInfo.AnimRoot.animation.enabled = true;
			AnimationListener animationListener = boxInfo.AnimRoot.GetComponent<AnimationListener>();
			if (animationListener == null)
			{
				animationListener = boxInfo.AnimRoot.AddComponent<AnimationListener>();
			}
			// Only the first untapped chest to open registers the listener, so
			// handleBoxAnimEventTriggered is tied to one chest per round; the tapped chest never
			// registers it. Here selected is the parameter, not the field.
			if (!selected && !animCallbackRegistered)
			{
				animationListener.RegisterAnimationTriggerDelegate(handleBoxAnimEventTriggered);
				animCallbackRegistered = true;
			}
			// The tapped chest plays the first open clip; every other chest plays the second.
			string animName = selected
				? "MissionRewardPanelBoxOpen_1"
				: "MissionRewardPanelBoxOpen_2";
			boxInfo.AnimRoot.animation.Play(animName);
			boxInfo.AnimRoot.animation[animName].speed = 1f;
			
			boxInfo.GoEffect.SetActive(index == selectedIndex);
			boxInfo.GoReward.SetActive(true);
			boxInfo.GoRewardEffect.SetActive(true);

			string missionDropRewardSpriteName = getMissionDropRewardSpriteName(reward.Type);
			boxInfo.SpriteReward.spriteName = missionDropRewardSpriteName;
			boxInfo.SpriteRewardGrey.spriteName = missionDropRewardSpriteName;
			boxInfo.SpriteEffectReward.spriteName = missionDropRewardSpriteName;
			boxInfo.SpriteEffectRewardGrey.spriteName = missionDropRewardSpriteName;
			
			// The tapped chest shows coloured reward icons and the others grey ones, in both the
			// normal copy and the white-edged effect copy.
			boxInfo.SpriteReward.gameObject.SetActive(index == selectedIndex);
			boxInfo.SpriteRewardGrey.gameObject.SetActive(index != selectedIndex);
			boxInfo.SpriteEffectReward.gameObject.SetActive(index == selectedIndex);
			boxInfo.SpriteEffectRewardGrey.gameObject.SetActive(index != selectedIndex);
			
			string numberText = reward.Amount.ToString();
			boxInfo.LabelAmount.text = numberText;
			boxInfo.LabelEffectAmount.text = numberText;
			// Amounts of 1 or less show only the icon. For example, a reward of 50 shows "50",
			// while a reward of 1 shows no number.
			boxInfo.LabelAmount.gameObject.SetActive(reward.Amount > 1);
			boxInfo.LabelEffectAmount.gameObject.SetActive(reward.Amount > 1);
		}
		
		private void redrawCloseBox(int index)
		{
			if (index < 0 || index >= boxInfos.Length)
			{
				return;
			}
			
			BoxInfo boxInfo = boxInfos[index];
			if (boxInfo == null)
			{
				return;
			}
			// Plays the chest's default clip, then pins it at time zero with speed zero and
			// samples it, so the chest shows that clip's first frame without animating.
			string animName = boxInfo.AnimRoot.animation.clip.name;
			AnimationState animationState = boxInfo.AnimRoot.animation[animName];
			boxInfo.AnimRoot.animation.Play();
			animationState.time = 0;
			animationState.speed = 0;
			boxInfo.AnimRoot.animation.Sample();
			boxInfo.GoEffect.SetActive(false);
		}
		
		/// <summary>
		/// Redraws all the mission targets.
		/// </summary>
		private void redrawMissionTargets()
		{
			for (int index = 0; index < missionTargetLabels.Count; index++)
			{
				redrawMissionGoal(index);
			}
		}
		
		/// <summary>
		/// Redraws the mission goal.
		/// </summary>
		private void redrawMissionGoal(int targetIndex)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			int missionId = character.CurrentMission;
			List<string> missionGoalAliases = MissionCore.Instance.GetMissionGoalAliases(missionId);
			UILabel uiLabel = missionTargetLabels[targetIndex];
			// Labels beyond the mission's goal count are hidden; with two goals, the third label
			// is hidden.
			if (targetIndex >= missionGoalAliases.Count)
			{
				uiLabel.gameObject.SetActive(false);
				return;
			}
			
			string goalAlias = missionGoalAliases[targetIndex];
			MissionGoalState state = MissionCore.Instance.GetMissionGoalState(missionId, goalAlias);
			uiLabel.gameObject.SetActive(true);
			string missionGoalDesc = MissionCore.Instance.GetMissionGoalDesc(missionId, goalAlias, MissionType.Mission);
			// A goal counts as done if its live state is Success or if the character has it
			// recorded as completed for this mission. Done goals get the star suffix and colour
			// slot 10; others get slot 11.
			if (state == MissionGoalState.Success
			 ||character.IsMissionGoalCompleted(missionId, targetIndex))
			{
				uiLabel.text = missionGoalDesc + "----★";
				uiLabel.color = GlobalColorInfo.Instance.GetColorByIndex(10);
				uiLabel.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(10);
			}
			else
			{
				uiLabel.text = missionGoalDesc;
				uiLabel.color = GlobalColorInfo.Instance.GetColorByIndex(11);
				uiLabel.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(11);
			}
		}

		/// <summary>
		/// 关卡胜利后，可以获得的掉落物品。
		/// </summary>
		private void redrawMissionDrops()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			// One slot is filled per drop item id in the character's MissionDropRewards, each
			// shown with count 1. Slots beyond the list are hidden, and ids beyond the slot count
			// are not shown.
			int[] rewards = character.MissionDropRewards;
			int dropIndex = 0;
			for (int index = 0; index < dropItems.Count; index++)
			{
				if (index < rewards.Length)
				{
					dropItems[index].SetActive(true);
					UIDropItem.RedrawDropItem(dropItems[index], rewards[index], 1);
				}
				else
				{
					dropItems[index].SetActive(false);
				}
				dropIndex++;
			}
		}
		
		/// <summary>
		/// 重绘关卡奖励界面的所有UI元素
		/// </summary>
		private void redraw()
		{
			for (int index = 0; index < boxInfos.Length; index++)
			{
				redrawCloseBox(index);
			}
			redrawMissionTargets();
			redrawMissionDrops();
			redrawMissionTip();
		}
		
		/// <summary>
		/// 重新绘制“戳宝箱”提示或按钮
		/// </summary>
		private void redrawMissionTip()
		{
			// Buttons appear only once the bonus reply has arrived and the untapped chests'
			// animation has ended. Until then the tap prompt shows and the buttons stay hidden.
			if (rewards != null && animDone)
			{
				goButtons.SetActive(true);
				goButtonNextStage.SetActive(canShowNextStage());
				// Reposition lays out the grid again, because the next-stage cell may have just
				// been hidden or shown.
				uiGridButtons.Reposition();
			}
			else
			{
				labelTip.gameObject.SetActive(true);
				labelTip.text = "■ 戳宝箱抽取奖励哈 ■";
				goButtons.SetActive(false);
			}
		}
		
		/// <summary>
		/// 根据奖励类型返回对应的图标名称
		/// </summary>
		private string getMissionDropRewardSpriteName(RewardType rewardType)
		{
			// Reward types not listed give an empty sprite name.
			string spriteName = string.Empty;
			switch (rewardType)
			{
			case RewardType.TearOfGoddess:
				spriteName = "Reward_Tear";
				break;
				
			case RewardType.Money:
				spriteName = "Reward_Money";
				break;
				
			case RewardType.Gem:
				spriteName = "Reward_Gem";
				break;
				
			default:
				break;
			}
			return spriteName;
		}
		
		private string getTooltipMessageByRewardType(RewardType rewardType)
		{
			string tip = string.Empty;

			// The bracketed codes are NGUI inline colour markup; [-] ends the colour.
			switch (rewardType)
			{
			case RewardType.Money:
				tip = "[6699FF]※金钱※\n变成白富美包养高富帅的必备物品[-]";
				break;
				
			case RewardType.Gem:
				tip = "[6699FF]※钻石※\n变成高富帅赢取白富美的必备物品[-]";
				break;
				
			case RewardType.TearOfGoddess:
				int itemId = ItemCore.Instance.TearOfGoddessItemId;
				string itemName = ItemCore.Instance.GetItemName(itemId);
				string itemDesc = ItemCore.Instance.GetItemDescribe(itemId);
				string itemFunc = ItemCore.Instance.GetItemFunction(itemId);
				int itemCount = GameWorld.Instance.CurrentCharacter.GetItemCount(itemId);
				// The goddess tear tooltip shows the item name, the character's held count and the
				// item's function, followed by its description in grey.
				tip = string.Format("[6699FF]【{0}】{1}\n{2}[-]\n\n[999999]{3}[-]", itemName, itemCount, itemFunc, itemDesc);
				break;
				
			default:
				break;
			}
			
			return tip;
		}
		
		private bool canShowNextStage()
		{
			bool hasNPC = MessageMonitor.Instance.HasNpcModuleToBeUnlocked();
			// Next stage is offered only while the current mission is below the highest mission
			// the character's level allows and no NPC module is waiting to be unlocked.
			return currentStage < MissionCore.Instance.GetMaxChallengeMission(GameWorld.Instance.CurrentCharacter.Level) && !hasNPC;
		}

		private void handleOnMissionBonus(int resultIndex, List<Reward> rewards)
		{
			OlympusDebug.Assert(rewards != null && resultIndex < rewards.Count);
			this.resultIndex = resultIndex;
			this.rewards = rewards;
			// Ends the RequestMissionBonus operation started in onClickBox before the chests open.
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestMissionBonus);
			openBoxes();
		}

		private void handleBoxAnimEventTriggered(AnimationEventBase e)
		{
			// Only the event marking the last frame counts; other animation events are ignored.
			if (AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				animDone = true;
				redrawMissionTip();
			}
		}
		
		private void handleMissionStart()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.MissionStart);
			GameStageManager.Instance.ChangeStage(StageTag.Mission);
		}
	}
}
