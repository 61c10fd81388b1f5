/*
 * Lets the player step through missions by index (SelectedStage from the base panel), view each
 * one's goals, rank, drops and vitality cost, and start it. Awake clones five drop slots from the
 * main UI's "DropItem" template into a grid. Init subscribes to character events and redraws, and
 * Close removes those same handlers, so Init and Close must come in pairs. redraw rebuilds every
 * part of the panel from MissionCore and the current character. A start request first goes through
 * tryStartMission(stage), which decides whether vitality is needed and whether to confirm
 * overwriting an unfinished mission. It then goes to tryStartMission(stage, requireVitality),
 * which checks vitality and sends the MissionStart operation.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class MissionInfoPanel : BaseMissionInfoPanel
    {
        #region fields

        // 4个主按钮

        GameObject   buttonCleanUp;     // 一键通关
        GameObject   buttonBot;         // 清扫机器人
        GameObject   buttonStart;       // 开始副本
        /// <summary>
        /// Object registered as "Label_Locked_Bot"; redrawControls shows it only when the mission
        /// is unlocked.
        /// </summary>
        GameObject   goCleanUpBot;

        GameObject goEliteMissionTimes;

        UISprite     leftArrowItem;
        UISprite     rightArrowItem;
        UISprite     rankItem;

        UISprite spriteCost;

        UILabel      labelStrengthOfFaithRemain;
        UILabel      labelStrengthOfFaith;
        UILabel      labelCost;
        UILabel      labelLocked;
        UILabel      labelPrompt;
        UILabel      labelMissionName;
        UIGrid       gridDrops;

        /// <summary>
        /// Three fixed goal labels; goals past the third are not displayed.
        /// </summary>
        List<UILabel> missionTargetLabels;
        /// <summary>
        /// Five reusable drop slots. Equipment drops fill them first, then chest items.
        /// </summary>
        List<GameObject> dropItems;

        #endregion

        #region override methods

        public MissionInfoPanel()
        {

        }

        protected override void Awake()
        {
            // The base Awake runs first, before this panel fetches its own references.
            base.Awake();

            GameObjectRef guiRef = GetComponent<GameObjectRef>();

            buttonCleanUp = guiRef["Button_CleanUp"];
            buttonBot = guiRef["Button_Bot"];
            buttonStart = guiRef["Button_Start"];

            goCleanUpBot = guiRef["Label_Locked_Bot"];
            goEliteMissionTimes = guiRef["EliteMission_Times"];

            labelMissionName = guiRef["Label_Caption"].GetComponent<UILabel>();
            labelLocked = guiRef["Label_Locked"].GetComponent<UILabel>();
            labelPrompt = guiRef["Label_Prompt"].GetComponent<UILabel>();
            labelStrengthOfFaithRemain = guiRef["Label_StrengthOfFaith_Remain"].GetComponent<UILabel>();
            labelStrengthOfFaith = guiRef["Label_StrengthOfFaith"].GetComponent<UILabel>();
            labelCost = guiRef["Label_Cost"].GetComponent<UILabel>();
            rankItem = guiRef["Rank"].GetComponent<UISprite>();

            spriteCost = guiRef["Sprite_Cost"].GetComponent<UISprite>();

            leftArrowItem = guiRef["Arrow_Left"].GetComponent<UISprite>();
            rightArrowItem = guiRef["Arrow_Right"].GetComponent<UISprite>();
            gridDrops = guiRef["Items"].GetComponent<UIGrid>();

            goEliteMissionTimes.SetActive(false);

            UILabel label1 = guiRef["LabelTarget1"].GetComponent<UILabel>();
            UILabel label2 = guiRef["LabelTarget2"].GetComponent<UILabel>();
            UILabel label3 = guiRef["LabelTarget3"].GetComponent<UILabel>();

            missionTargetLabels = new List<UILabel>() { label1, label2, label3 };

            dropItems = new List<GameObject>(5);
            // Each clone is renamed DropItem1 to DropItem5, replacing the template name set by
            // InstantiateGUIElement. The clones rely on MainGameGUIBehaviour.Instance already
            // being registered.
            for (int i = 1; i <= 5; ++i)
            {
                GameObject dropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
                dropItem.name = string.Format("DropItem{0}", i);
                CommonUtils.SetParent(dropItem, gridDrops.transform);

                dropItems.Add(dropItem);
            }
        }

        public override void Init()
        {
            base.Init();

            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            if (mainCharacter != null)
            {
                // These subscriptions are removed in Close. Calling Init twice without a Close in
                // between would add each handler twice.
                mainCharacter.OnMissionGoalInfoUpdated += handleMissionGoalInfoUpdated;
                mainCharacter.OnVitalityChanged += handleOnVitalityChanged;
                mainCharacter.OnBuyVitalitySuccessful += handleOnBuyVitalitySuccessful;
            }

            redraw();
        }

        public override void Close()
        {
            base.Close();

            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            if (mainCharacter != null)
            {
                mainCharacter.OnMissionGoalInfoUpdated -= handleMissionGoalInfoUpdated;
                mainCharacter.OnVitalityChanged -= handleOnVitalityChanged;
                mainCharacter.OnBuyVitalitySuccessful -= handleOnBuyVitalitySuccessful;
            }
        }
        #endregion

        #region  button callback

        /// <summary>
        /// Rebuilds the whole panel for the current SelectedStage. Arrow clicks and goal updates
        /// call it after the stage or the data changes.
        /// </summary>
        void redraw()
        {
            redrawMissionName();
            redrawMissionTargets();
            redrawMissionRank();
            redrawMissionDrops();
            redrawControls();
            redrawLeftAndRightArrow();
            redrawVitality();
        }

        void redrawMissionName()
        {
            labelMissionName.text = Utils.GetMissionCaptionAndName(SelectedStage);
        }

        void redrawMissionTargets()
        {
            for (int i = 0; i < missionTargetLabels.Count; ++i)
            {
                redrawMissionGoal(i);
            }
        }

        void redrawMissionGoal(int targetIndex)
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            if (mainCharacter == null)
            {
                return;
            }

            int curMissionId = SelectedStage;
            List<string> goalNames = MissionCore.Instance.GetMissionGoalAliases(curMissionId);

            UILabel label = missionTargetLabels[targetIndex];
            // Labels past the mission's goal count are hidden. With two goals, label index 2 is
            // hidden. Completion here comes only from the character's per-index record.
            if (targetIndex < goalNames.Count)
            {
                string goalName = goalNames[targetIndex];
                bool complete = mainCharacter.IsMissionGoalCompleted(curMissionId, targetIndex);

                label.gameObject.SetActive(true);

                string goalDesc = MissionCore.Instance.GetMissionGoalDesc(curMissionId,
                                                                          goalName,
                                                                          MissionType.Mission);

                if (!complete)
                {
                    label.text = goalDesc;
                    label.color = GlobalColorInfo.Instance.GetColorByIndex(GlobalColorInfo.ColorUnAchieveTask);
                    label.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(GlobalColorInfo.ColorUnAchieveTask);
                }
                else
                {
                    label.text = goalDesc + "----★";
                    label.color = GlobalColorInfo.Instance.GetColorByIndex(GlobalColorInfo.ColorImportantText);
                    label.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(GlobalColorInfo.ColorImportantText);
                }
            }
            else
            {
                label.gameObject.SetActive(false);
            }
        }

        void redrawMissionRank()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;

            // A rank appears only for missions below MaxChallengeMission. If the max is 5, stages
            // 0 to 4 show a rank and stage 5 shows none.
            if (SelectedStage >= mainCharacter.MaxChallengeMission)
            {
                rankItem.gameObject.SetActive(false);
            }
            else
            {
                MissionRankType rankType = mainCharacter.GetMissionCompleteRank(SelectedStage);

                rankItem.gameObject.SetActive(true);
                rankItem.spriteName = Utils.GetMissionRankDisPlayInfo(rankType);
            }
        }

        void redrawMissionDrops()
        {
            //掉落物
            List<int> equipIds = MissionCore.Instance.GetMissionDrops(SelectedStage);
            //宝箱奖励
            List<int> chestItemIds = MissionCore.Instance.GetMissionChestDropItems(SelectedStage);

            // Slots take equipment drops first, then chest items from index 0. With 2 equipment
            // drops and 1 chest item, slots 0 and 1 show equipment, slot 2 shows the chest item,
            // and slots 3 and 4 are hidden. Items beyond the five slots are not shown.
            for (int i = 0; i < dropItems.Count; ++i)
            {
                if (i < equipIds.Count) //掉落物
                {
                    redrawMissionDrop(dropItems[i], equipIds[i]);
                }
                else//宝箱掉落物
                {
                    int index = i - equipIds.Count;
                    if (index < chestItemIds.Count)
                    {
                        redrawMissionDrop(dropItems[i], chestItemIds[index]);
                    }
                    else
                    {
                        dropItems[i].SetActive(false);
                    }
                }
            }

            // Lets the grid lay out its children again after slots have been shown or hidden.
            gridDrops.Reposition();
        }

        void redrawMissionDrop(GameObject dropItem, int itemId)
        {
            dropItem.SetActive(true);

            UIDropItem.RedrawDropItem(dropItem, itemId);
        }

        void redrawControls()
        {
            int missionUnlockLevel = MissionCore.Instance.GetMissionUnlockLevel(SelectedStage);

            Character mainCharacter = GameWorld.Instance.CurrentCharacter;

            // Below the unlock level the panel shows the required level and keeps only the bot
            // button, with start and clean-up hidden.
            if (mainCharacter.Level < missionUnlockLevel) //未达到开启条件
            {
                labelLocked.gameObject.SetActive(true);
                labelLocked.text = string.Format("Lv.{0}\n开启", missionUnlockLevel);
                labelPrompt.gameObject.SetActive(false);
                buttonStart.SetActive(false);
                buttonCleanUp.SetActive(false);
                buttonBot.SetActive(true);
                goCleanUpBot.SetActive(false);
            }
            else//打开时只显示一个
            {
                labelPrompt.gameObject.SetActive(true);

                buttonStart.SetActive(true);
                labelLocked.gameObject.SetActive(false);
                goCleanUpBot.SetActive(true);

                //绑定其他开启规则
                if (SelectedStage > mainCharacter.MaxChallengeMission ||
                    !mainCharacter.IsAllMissionGoalComplete(SelectedStage))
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

        void redrawLeftAndRightArrow()
        {
            //右箭头显示
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            // Stepping right is offered up to MaxChallengeMission, and stepping left only above
            // stage 0.
            rightArrowItem.gameObject.SetActive(SelectedStage < mainCharacter.MaxChallengeMission);

            //左箭头显示
            leftArrowItem.gameObject.SetActive(SelectedStage > 0);
        }

        void redrawVitality()
        {
            //显示副本消耗体力
            Character mainChar = GameWorld.Instance.CurrentCharacter;
            labelStrengthOfFaithRemain.text = "(现有" + mainChar.Vitality.ToString() + ")";
            labelStrengthOfFaith.text = VitalityCore.Instance.VitalityCostPerMission.ToString();

            // Lays out the row from right to left. Each element goes to the left of the previous
            // one, offset by that one's width plus a 6-unit gap. For example, if the
            // remaining-vitality label is at x=200 with width 80, the cost number goes to 114. If
            // that number has width 20, the sprite goes to 88, and with a sprite width of 30 the
            // cost label goes to 52.
            Vector3 labelRemainStartPos = labelStrengthOfFaithRemain.transform.localPosition;
            labelStrengthOfFaith.transform.localPosition = new Vector3(labelRemainStartPos.x - labelStrengthOfFaithRemain.width - 6,
                                                                        labelRemainStartPos.y,
                                                                        labelRemainStartPos.z);
            spriteCost.transform.localPosition = new Vector3(labelStrengthOfFaith.transform.localPosition.x - labelStrengthOfFaith.width - 6,
                                                             labelRemainStartPos.y,
                                                             labelRemainStartPos.z);
            labelCost.transform.localPosition = new Vector3(spriteCost.transform.localPosition.x - spriteCost.width - 6,
                                                            labelRemainStartPos.y,
                                                            labelRemainStartPos.z);
        }

        protected override void onAutoButtonClick(GameObject button)
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            // The automatic run is refused with the vitality message when the character has less
            // than one mission's vitality cost.
            if (mainCharacter.Vitality < VitalityCore.Instance.VitalityCostPerMission)
            {
                GUIHelper.ShowVitalityNotEnoughMessageBox();
                return;
            }
            base.onAutoButtonClick(button);
        }  

        void onLeftArrowClick(GameObject button)
        {
            int newStage = SelectedStage - 1;

            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            // The left arrow is hidden at stage 0, so this click is expected only when the new
            // stage stays within 0 to MaxChallengeMission.
            OlympusDebug.Assert(newStage <= mainCharacter.MaxChallengeMission && newStage >= 0);

            SelectedStage = newStage;

            redraw();
        }

        void onRightArrowClick(GameObject button)
        {
            int newStage = SelectedStage + 1;

            Character mainCharacter = GameWorld.Instance.CurrentCharacter;

            // Stepping past the highest challengeable mission is ignored, and the selection stays
            // where it is.
            if (newStage > mainCharacter.MaxChallengeMission)
            {
                return;
            }

            if (newStage < -1)
            {
                return;
            }

            rightArrowItem.gameObject.SetActive(true);

            SelectedStage = newStage;

            redraw();
        }

        void OnStartMissionClick(GameObject button)
        {
            // A negative selection never starts a mission.
            if (SelectedStage < 0)
            {
                return;
            }

            tryStartMission(SelectedStage);
        }

        /*
         * 是否进入副本判断
         * 
         * 1. 进入【主线副本】及【限时副本】——消耗体力
         * a. 进入当前副本
         *      1）领取了副本奖励
         *          —— 进入副本，不消耗体力
         *      2）未领取副本奖励
         *          —— 消耗体力
         * b. 进入以前完成了的副本
         *      1）当前有正在进行的副本
         *          —— 提示覆盖进度
         *          
         *          —— Yes：
         *              消耗体力
         *          —— No
         *              隐藏提示信息
         *      2）当前无正在进行的副本
         *          —— 消耗体力
         * c. 进入还未完成的副本
         *      1）当前有正在进行的副本
         *          —— 提示覆盖进度
         *          
         *          —— Yes：
         *              消耗体力
         *          —— No
         *              隐藏提示信息
         *      2）当前无正在进行的副本
         *          —— 消耗体力
         *          
         * 
         */
        void tryStartMission(int stage)
        {
            // Decides whether the start costs vitality and whether to ask before the current
            // unfinished mission's progress is overwritten. If a confirmation is shown, the method
            // returns, and the Yes callback later calls the two-argument overload with the
            // captured stage and flag. A CurrentMission of -1 means no mission is in progress, so
            // no confirmation is shown.
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            if (mainCharacter == null)
            {
                return;
            }

            bool requireVitality = false;

            if (stage != mainCharacter.CurrentMission)
            {
                // Stage matches the task mission: vitality is needed only when the task's step
                // reward has not been taken. Confirmation is asked whenever another mission is in
                // progress.
                if (stage == mainCharacter.CurrentMissionForTask) // 进入当前任务副本
                {
                    if (!mainCharacter.IsStepRewardTakenForTask)      // 未领取副本奖励
                    {
                        requireVitality = true;
                    }

                    // 判断进入以前的、未完成的副本
                    if (mainCharacter.CurrentMission != -1)
                    {
						string tipMsg = string.Format("■ 【{0}】副本尚未通关，进入这个副本的话会清除之前的进度啊 .", 
						                         MissionCore.Instance.GetMissionNameByStage(mainCharacter.CurrentMission));

                        MessageBox.Instance.Show(tipMsg,
                                                 MessageBoxButtons.Yes, () =>
                                                 {
                                                     tryStartMission(stage, requireVitality);
                                                 },
                                                 MessageBoxButtons.No, null, true);
                        return;
                    }
                }
                else // 进入【主线副本】及【限时副本】副本
                {
                    // Any other stage always costs vitality. Confirmation is skipped when the
                    // mission in progress is the current mainline task's own mission.
                    requireVitality = true;

                    // 判断进入以前的、未完成的副本
                    if (mainCharacter.CurrentMission != TaskCore.Instance.GetTaskMissionID(mainCharacter.CurrentMainlineTask)
                        && mainCharacter.CurrentMission != -1)
                    {
                        string tipMsg = string.Format("■ 【{0}】副本尚未通关，进入这个副本的话会清除之前的进度啊 .", 
						                         	MissionCore.Instance.GetMissionNameByStage(mainCharacter.CurrentMission));

                        MessageBox.Instance.Show(tipMsg,
                                                 MessageBoxButtons.Yes, () =>
                                                 {
                                                     tryStartMission(stage, requireVitality);
                                                 },
                                                 MessageBoxButtons.No, null, true);
                        return;
                    }
                }         
            }
            else
            {
                // Selecting the mission already in progress while inside a mission stage only
                // shows a notice.
                if (GameStageManager.Instance.CurrentTag == StageTag.Mission)
                {
                    NotifyCore.DisplayTextNotify("■ 当前已在选中的副本中 ■");
                    return;
                }

                // Re-entering the mission in progress is free once its step reward has been taken.
                // Otherwise it costs vitality.
                if (!mainCharacter.IsStepRewardTaken) // 已进入当前副本———如果已领取副本奖励，不消耗体力
                {
                    requireVitality = true;
                }
            }

            tryStartMission(stage, requireVitality);
        }

        void tryStartMission(int stage, bool requireVitality)
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            // Vitality is checked here, when the start actually happens, so after a confirmation
            // it reflects the value at the moment Yes was pressed.
            if (requireVitality && mainCharacter.Vitality < VitalityCore.Instance.VitalityCostPerMission)
            {
                GUIHelper.ShowVitalityNotEnoughMessageBox();
                return;
            }

            // Sends the start request for the stage through the online operation pipeline. This
            // panel does nothing further here.
            OperationCore.Instance.DoOnlineOperation(OperationType.MissionStart, SolriVio.Message.MissionStart.Build(stage));
        }

        #endregion

        void handleMissionGoalInfoUpdated()
        {
            redraw();
        }

        void handleOnVitalityChanged()
        {
            // A vitality change redraws only the vitality row, not the whole panel.
            redrawVitality();
        }

        void handleOnBuyVitalitySuccessful()
        {
            // The notice shows the vitality amount from the common config, not a value carried by
            // the event.
            NotifyCore.DisplayTextNotify(string.Format("成功购买{0}点体力", ConfigCore.Instance.CommonConfig.BuyRewardVitality));
        }
    }
}
