/*
 * Drives a modal panel with a task tab and an achievement tab. The task tab shows the prompt, goal
 * mission and rewards of the main-line task chosen for display. The achievement tab lists one row
 * for each allocated achievement of the current character. Awake clones those rows from a hidden
 * template and records them in two dictionaries, one in each direction, and redraw switches the
 * tabs and repaints whichever one is selected. Init subscribes to character, command and drag
 * events, and Dispose removes the same handlers. Dragging horizontally on the rotate region turns
 * the player's character model.
 */
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Client.Config;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 人物形象区域显示名称和技能，所以需要集成ShowCharacterNameAttribute
    /// 创建人只要实现ShowCharacterNameAttribute中的抽象方法
    /// </summary>
    [ShowCharacterAttribute(true)]
    [ShowCharacterName]
    [ShowOtherCharacters]
    public class TaskPanelGUIBehaviour : ModalGUIBehaviour
    {
        private UILabel labelPrompt;
        private UILabel labelGoal;
        private GameObject buttonSubmit;
        private GameObject buttonGo;
        private UICommonReward commonReward;
        ////拖动旋转
        private bool shouldSpin;//是否可以旋转
        private DragObject dragObject;//拖动旋转脚本
        private GameObject goRotateCharacterRegion;//拖动旋转区域
        //任务显示
        //对当前任务情况的判断方法：位于该任务开始副本到结束副本之间都算是做该任务了
        //e.g. 任务：妖魔横行 副本：误入禁林 -> 霍格沃兹宴会
        private int displayTaskID = 0;

        //Achievement
        public enum PanelTab
        {
            Task = 0,
            Achievement = 1,
        }

        /// <summary>
        /// Selects the branch taken by redraw, redrawUpgradeTips and redrawAchievements; Init
        /// resets it to Task on every opening.
        /// </summary>
        private PanelTab panelTab = PanelTab.Task;

        private GameObject tabTask;//切换任务
        private GameObject tabAchievement;//切换成就
        private GameObject goTask;//任务
        private GameObject goAchievement;//成就
        private GameObject goAchievementTemplete;//成就模板

        private GameObject grid;

        /// <summary>
        /// Both maps are filled together in Awake and not changed afterwards, so every row and its
        /// type appear in both.
        /// </summary>
        private Dictionary<AchievementTaskType, GameObject> achievementMappingGo;//成就映射
        private Dictionary<GameObject, AchievementTaskType> goMappingAchievement;//需要不停调用，所以重新构建了

        private GameObject selectUpgradeTips;//选中状态下是否显示更新的提示
        private GameObject unSelectUpgradeTips;//未选中状态下是否显示更新的提示

        private GameObject rewardItems;

        /// <summary>
        /// Set to true by the first drag that rotates the character; only Dispose clears it.
        /// </summary>
        public bool StartDrag { get; private set; }
        public event Action OnClickGoToMission;

        void Awake()
        {
            GameObjectRef objectReference = this.GetComponent<GameObjectRef>();
            labelPrompt = objectReference["LabelPrompt"].GetComponent<UILabel>();
            labelGoal = objectReference["LabelTarget"].GetComponent<UILabel>();
            buttonSubmit = objectReference["ButtonSubmit"];
            buttonGo = objectReference["ButtonGo"];
            selectUpgradeTips = objectReference["Upgrade_Tips_Select"];
            unSelectUpgradeTips = objectReference["Upgrade_Tips_UnSelect"];
            goRotateCharacterRegion = objectReference["Rotate_Character_Region"];
            dragObject = goRotateCharacterRegion.GetComponent<DragObject>();
            goRotateCharacterRegion.SetActive(true);//默认是打开的

            tabTask = objectReference["Task"];
            tabAchievement = objectReference["Achievement"];
            goAchievement = objectReference["Anchor_Achievement"];
            goTask = objectReference["Anchor_Task"];

            grid = objectReference["Grid"];

            goAchievementTemplete = objectReference["AchievementTemplete"];//预设成就
            rewardItems = objectReference["RewardItems"];
            // The template is hidden so only its clones appear in the grid.
            goAchievementTemplete.SetActive(false);
            achievementMappingGo = new Dictionary<AchievementTaskType, GameObject>();
            goMappingAchievement = new Dictionary<GameObject, AchievementTaskType>();

            commonReward = rewardItems.GetComponent<UICommonReward>();
            if (commonReward == null)
            {
                commonReward = rewardItems.AddComponent<UICommonReward>();
            }
            //需要挨着个创建Achievement，表示分配的任务最大数量，不然我就要判断不同表示，如果没有创建，就显示，如果创建了就
            //排序后直接给名字，这样刚好
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            int index = 0;
            // Rows are created only here, from the achievements the character has when the panel
            // is built; a type with no row is skipped by every later redraw.
            foreach (KeyValuePair<AchievementTaskType, AchievementInfo> kv in currentCharacter.Achievements)
            {
                if (!kv.Value.IsAllocation)
                {
                    continue;
                }
                if (achievementMappingGo.ContainsKey(kv.Key))
                {
                    continue;
                }
                // The clone copies the template's inactive state, so it is placed and named before
                // being activated below.
                GameObject go = Instantiate(goAchievementTemplete) as GameObject;
                // Assigning the parent keeps the world transform, so the local scale is reset to
                // one to undo any scaling applied to fit the grid's parent.
                go.transform.parent = grid.transform;
                go.transform.localScale = Vector3.one;
                // Names are padded to two digits, e.g. index 3 gives Achievement03 and index 12
                // gives Achievement12, so alphabetical order matches index order below 100.
                go.name = string.Format("Achievement{0}", index<10?"0"+index.ToString():index.ToString());
                go.SetActive(true);
                goMappingAchievement.Add(go, kv.Key);//GameObject-AchievmenType
                achievementMappingGo.Add(kv.Key, go);//AchievementType-GameObject
                ++index;
            }
        }

        public override void Init()
        {
            // Each opening starts on the task tab, whatever tab was shown before.
            this.panelTab = PanelTab.Task;
            redraw();
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            // Dispose removes exactly these handlers, so Init and Dispose must alternate; a second
            // Init without Dispose would run each handler twice per event.
            currentCharacter.OnTaskDataChanged += OnTaskDataChanged;
            currentCharacter.OnAchievementInfoRefreshed += handleOnAchievementRefreshed;
            //成就事件
            SolriVio.Client.Command.TakeAchievementRewardReturn.OnAchievementTaken += handleOnAchievementTaken;
            //拖动事件
            dragObject.OnPressed += onPress;
            dragObject.OnDragged += onDragged;
        }

        /// <summary>
        /// Repaints the tab that is currently selected without resetting it, unlike Init.
        /// </summary>
        public override void Refresh()
        {
            redraw();
        }

        public override void Hide()
        {
            base.Hide();

        }

        /// <summary>
        /// Besides removing the handlers, clears StartDrag so the next opening starts with no drag
        /// recorded.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            //取消监听事件
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            currentCharacter.OnTaskDataChanged -= OnTaskDataChanged;
            currentCharacter.OnAchievementInfoRefreshed -= handleOnAchievementRefreshed;
            //成就事件
            SolriVio.Client.Command.TakeAchievementRewardReturn.OnAchievementTaken -= handleOnAchievementTaken;
            //拖动事件
            StartDrag = false;
            dragObject.OnPressed -= onPress;
            dragObject.OnDragged -= onDragged;
        }

        #region Achievement

        /// <summary>
        /// Returns the Button_Get child of the row for the first type in the character's sorted
        /// achievement list, or null when there is no character or that type has no row.
        /// </summary>
        public GameObject GetAchievementButtonGet()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return null;
            }
            List<AchievementTaskType> achievementTypeList = character.GetSortAchievementTaskTypes();
            if (!achievementMappingGo.ContainsKey(achievementTypeList[0]))
            {
                return null;
            }
            GameObject go = achievementMappingGo[achievementTypeList[0]];
            GameObjectRef objectReference = go.GetComponent<GameObjectRef>();
            return objectReference["Button_Get"];
        }

        #endregion

        public void OnClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Task);
        }

        /// <summary>
        /// Listeners of OnClickGoToMission run before the panel closes.
        /// </summary>
        public void OnClickSubmitOrGoButton()
        {
            if (OnClickGoToMission != null)
            {
                OnClickGoToMission();
            }
            GUIManager.Instance.CloseGUI(GUIPanel.Task);
        }

        #region 拖动人物

        /// <summary>
        /// A press enables spinning only when it lands on the rotate region, while any release
        /// disables it, wherever it happens.
        /// </summary>
        void onPress(bool isPressed, GameObject go)
        {
            if (isPressed)
            {
                if (go != goRotateCharacterRegion)
                {
                    return;
                }
                this.shouldSpin = true;
            }
            else
            {
                this.shouldSpin = false;
            }
        }

        void onDragged(Vector2 delta, GameObject go)
        {
            if (!shouldSpin)
            {
                return;
            }
            StartDrag = true;
            // Turns the model about world up by the negative horizontal delta, e.g. a delta.x of
            // 10 rotates it by -10 degrees.
            CharacterManager.Instance.MyCharacter.transform.Rotate(Vector3.up, -delta.x, Space.World);
        }

        #endregion

        #region Button

        private void onClickTabAchievement()
        {
            panelTab = PanelTab.Achievement;
            redraw();
        }

        private void onClickTabTask()
        {
            panelTab = PanelTab.Task;
            redraw();
        }

        /// <summary>
        /// 点击领取成就奖励
        /// </summary>
        /// <param name="sender"></param>
        private void onClickDailyRewardButton(GameObject sender)
        {
            // The clicked button must be a direct child of a row, because its parent is what gets
            // looked up in goMappingAchievement; clicks from any other object are ignored.
            GameObject go = sender.transform.parent.gameObject;
            if (!goMappingAchievement.ContainsKey(go))
            {
                return;
            }
            AchievementTaskType taskType = goMappingAchievement[go];
            Character character = GameWorld.Instance.CurrentCharacter;
            if (!character.Achievements.ContainsKey(taskType))
            {
                return;
            }
            //这个判断必不可少，玩家如果作弊判断状态不判断点击的状态，服务端不会返回结果
            //如果不判断，服务器返回消息，程序会报错，所以要针对此情况做出处理
            if (character.Achievements[taskType].CompleteType != AchievementCompleteType.CanRecieve)
            {
                NotifyCore.DisplayTextNotify("■ 不能领取成就奖励 ■");
                return;
            }
            // Only the request is sent; the panel changes afterwards only through the event
            // handlers subscribed in Init.
            NetworkCore.Instance.Send(TakeAchievementReward.Build((int)taskType));
        }

        #endregion

        /// <summary>
        /// Tab markers and anchors are toggled as opposite pairs, and the task branch recomputes
        /// displayTaskID before redrawTask reads it.
        /// </summary>
        private void redraw()
        {
            if (panelTab == PanelTab.Task)
            {
                tabTask.SetActive(true);
                tabAchievement.SetActive(false);
                goTask.SetActive(true);
                goAchievement.SetActive(false);
                updateDisplayTaskID();
                redrawTask();
                redrawUpgradeTips();
            }
            else
            {
                tabTask.SetActive(false);
                tabAchievement.SetActive(true);
                goTask.SetActive(false);
                goAchievement.SetActive(true);
                redrawAchievements();
                redrawUpgradeTips();
            }
        }

        /// <summary>
        /// 重绘结盟按钮升级的提示
        /// </summary>
        private void redrawUpgradeTips()
        {
            // At most one tip shows: the one matching the current tab, and only when the character
            // has an achievement reward to collect.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (panelTab == PanelTab.Task)
            {
                selectUpgradeTips.SetActive(false);
                unSelectUpgradeTips.SetActive(character.CanRecieveAchievement);
            }
            else
            {
                unSelectUpgradeTips.SetActive(false);
                selectUpgradeTips.SetActive(character.CanRecieveAchievement);
            }
        }

        private void redrawAchievements()
        {
            if (panelTab == PanelTab.Task)
            {
                return;
            }
            Character character = GameWorld.Instance.CurrentCharacter;
            // The sorted list gives the display order, and rows are matched to it by type, so a
            // change of order costs only renames, not new objects.
            List<AchievementTaskType> achievementTypeList = character.GetSortAchievementTaskTypes();
            Debug.Log(string.Format("Achievement count:{0}, items count:{1}", achievementTypeList.Count, achievementMappingGo.Count));
            //重新对GAMEOBJECT赋值
            for (int i = 0; i < achievementTypeList.Count; ++i )
            {
                // Types without a row, or missing from the character's achievements, are skipped,
                // but their index is still used up.
                if (!achievementMappingGo.ContainsKey(achievementTypeList[i]))
                {
                    continue;
                }
                if (!character.Achievements.ContainsKey(achievementTypeList[i]))
                {
                    continue;
                }
                AchievementInfo info = character.Achievements[achievementTypeList[i]];
                //mappings需要对排序后的数据ID进行处理
                //grid排序，这里的排序方法跟mappings，轻量级交换没有任何更新到GO，
                GameObject go = achievementMappingGo[achievementTypeList[i]];
                // Each row is renamed after its position in the sorted list, e.g. the third type
                // becomes Achievement02, and Reposition below lays the grid out in that order.
                go.name = string.Format("Achievement{0}", i < 10 ? "0" + i.ToString() : i.ToString());
                this.redrawAchievement(go, info);
            }
            UIGrid gridComponent = grid.GetComponent<UIGrid>();
            // Lays out the grid after the renames and after rows in the Finish state have been
            // hidden.
            gridComponent.Reposition();
        }

        private void redrawAchievement(GameObject go, AchievementInfo info)
        {
            // Rows whose state is Finish are hidden and not filled in.
            if (info.CompleteType == AchievementCompleteType.Finish)
            {
                go.SetActive(false);
                return;
            }
            go.SetActive(true);
            GameObjectRef objectReference = go.GetComponent<GameObjectRef>();
            GameObject goDaily = objectReference["Button_Daily"];
            GameObject goDailyGray = objectReference["Button_Daily_Grey"];
            UILabel describe = objectReference["Describe"].GetComponent<UILabel>();
            UILabel value = objectReference["Value"].GetComponent<UILabel>();
            UISprite sprite = objectReference["Sprite"].GetComponent<UISprite>();
            UILabel progressValue = objectReference["ProgressValue"].GetComponent<UILabel>();
            GameObject progress = objectReference["Progress"];
            SmoothFillSprite smoothProgress = objectReference["Progress_FB"].GetComponent<SmoothFillSprite>();
            UILabel title = objectReference["Label_Title"].GetComponent<UILabel>();//奖励
            //属性
            bool isComplete = info.CompleteType == AchievementCompleteType.CanRecieve;
            // The active button shows only in the CanRecieve state, and every other state shows
            // the grey one.
            goDaily.SetActive(isComplete);
            goDailyGray.SetActive(!isComplete);
            describe.text = AchievementCore.Instance.GetDescribe(info.Id);
            Config.Achievement achievement = AchievementCore.Instance.GetConfig(info.Id);
            // With no config entry, the row keeps its new description and buttons but leaves the
            // value, icon, title and progress as they were.
            if (achievement == null)
            {
                return;
            }
            Debug.Log(string.Format("redraw achievement {0}", info.Id));
            value.text = achievement.Amount.ToString();
            //道具类还有点麻烦，考虑一下要不要把种类封装出来，比如奖励种类，奖励图片，显示数目，这种合并，减少计算
            //而且过于离散的话，无法循环
            RewardType rewardType = (RewardType)achievement.RewardType;
            // Only these reward types and three item types set an icon; for any other type the
            // sprite keeps its previous name.
            if (rewardType == RewardType.Vitality)//勇气
            {
                sprite.spriteName = "Icon_BlueSoul";
            }
            else if (rewardType == RewardType.Money)
            {
                sprite.spriteName = "Horcrux_Money";
            }
            else if (rewardType == RewardType.Gem)
            {
                sprite.spriteName = "Icon_Gem";
            }
            else if (rewardType == RewardType.Honor)
            {
                sprite.spriteName = "Icon_Honor";
            }
            else if (rewardType == RewardType.Energy)
            {
                // The name is built from the enum name, so it comes out as Icon_Energy.
                sprite.spriteName = string.Format("Icon_{0}", Enum.GetName(typeof(RewardType), rewardType));
            }
            else if (rewardType == RewardType.Item)
            {
                ItemType itemType = ItemCore.Instance.GetItemType(achievement.ItemId);
                if (itemType == ItemType.TearOfGoddess)
                {
                    sprite.spriteName = "Icon_Tear";
                }
                else if (itemType == ItemType.SoulOfCharacter)
                {
                    Character character = GameWorld.Instance.CurrentCharacter;
                    // A character soul shows the current character's own portrait, not one looked
                    // up from the item.
                    sprite.spriteName = Utils.GetCharacterPortraitName(character.Role);
                }
                else if (itemType == ItemType.SoulOfHero)
                {
                    int monId = ItemCore.Instance.GetMonsterId(achievement.ItemId);
                    sprite.spriteName = Utils.GetMonsterPortraitName(monId);
                }
            }
            title.text = AchievementCore.Instance.GetConfig(info.Id).Name;

            string taskTypeName = Enum.GetName(typeof(AchievementTaskType), info.TaskType);
            // Types whose enum name contains CompleteId, plus these three, show no progress bar.
            if (taskTypeName.Contains("CompleteId") || info.TaskType == AchievementTaskType.ExchangeItem || info.TaskType == AchievementTaskType.UpgradeHorcrux || info.TaskType == AchievementTaskType.CompleteAllAchievement)
            {
                progress.SetActive(false);
            }
            else
            {
                progress.SetActive(true);
                //各种特殊处理
                if (info.TaskType == AchievementTaskType.HeroAmountToValue)
                {
                    // For HeroAmountToValue both counts are shown one lower, e.g. progress 3 of 5
                    // reads 2/4 and fills 0.5, and reaching 5 fills the bar completely.
                    progressValue.text = string.Format("{0}/{1}", info.Progress - 1, achievement.CompleteValue - 1);
                    smoothProgress.SetValue(info.Progress >= achievement.CompleteValue ? 1.0f : (float)(info.Progress - 1) / (float)(achievement.CompleteValue - 1));
                }
                else
                {
                    progressValue.text = string.Format("{0}/{1}", info.Progress, achievement.CompleteValue);
                    // Once the target is reached the bar stays full, e.g. 3 of 4 fills 0.75, while
                    // 6 of 4 fills 1.0 and the label reads 6/4.
                    smoothProgress.SetValue(info.Progress >= achievement.CompleteValue ? 1.0f : (float)info.Progress / (float)achievement.CompleteValue);
                }
            }
        }

        private void redrawTask()
        {
            // Reads displayTaskID, so the value is fresh only when updateDisplayTaskID has run
            // first, as it does in redraw.
            string sentence = TaskCore.Instance.GetTaskPrompt(displayTaskID);
            labelPrompt.text = sentence;
            string goal = string.Format("通关副本【{0}】", Utils.GetTaskMissionShortCaptionAndName(displayTaskID));
            labelGoal.text = goal;
            // Only one of submit and go is shown, chosen by whether the current task is completed,
            // independent of displayTaskID.
            bool completed = TaskCore.Instance.IsCurrentTaskCompleted();
            buttonSubmit.SetActive(completed);
            buttonGo.SetActive(!completed);
            redrawBonus();
        }

        private void redrawBonus()
        {
            // With no bonus data the reward component keeps whatever it showed before.
            Dictionary<string, int> propPresents = TaskCore.Instance.GetTaskBonus(displayTaskID);
            if (propPresents == null)
            {
                return;
            }
            //考虑把排序工作放到逻辑层，这样可以减少复杂度，还可以封装方法
            //这些属性只需要图片显示，以RewardType为座位锚，方便玩家看到提高的属性
            //以RewardType为排序基础，显示的时候，按照排序结果显示数据，让数据本身知道删掉了哪些数据，从而退位其他类型
            Dictionary<RewardType, int> displayBonuses = new Dictionary<RewardType, int>();
            foreach (var kv in propPresents)
            {
                // Keys are parsed by enum name, e.g. "Money" becomes RewardType.Money; Enum.Parse
                // throws for a key that names no RewardType.
                RewardType rewardType = (RewardType)Enum.Parse(typeof(RewardType), kv.Key);
                int value = kv.Value;
                if (value == 0)
                {
                    continue;
                }
                // Zero amounts are dropped so that only rewards with a value take a slot in the
                // reward display.
                displayBonuses.Add(rewardType, value);
            }

            Dictionary<int, int> dropItems = new Dictionary<int, int>();
            var dropItemsInfo = TaskCore.Instance.GetTaskItemBonus(displayTaskID);
            if (dropItemsInfo != null)
            {
                foreach (ItemBonusInfo dropInfo in dropItemsInfo)
                {
                    // Dictionary.Add throws if two bonus entries share an item id.
                    dropItems.Add(dropInfo.Id, dropInfo.Amount);
                }
            }
            commonReward.SetRewardInfo(displayBonuses, dropItems);
        }

        /// <summary>
        /// Fills one reward cell, with the icon taken from Utils.GetBonusDisplayInfo and the label
        /// showing the raw amount.
        /// </summary>
        private void redrawBonusItem(GameObject item, RewardType bonusType, int bonusValue)
        {
            item.SetActive(true);
            GameObjectRef objectReference = item.GetComponent<GameObjectRef>();
            UILabel amountLabel = objectReference["AmountLabel"].GetComponent<UILabel>();
            UISprite rewardIconSprite = objectReference["RewardIcon"].GetComponent<UISprite>();
            BonusDisplayInfo info = Utils.GetBonusDisplayInfo(bonusType, bonusValue);
            rewardIconSprite.spriteName = info.IconName;
            amountLabel.text = bonusValue.ToString();
        }

        /// <summary>
        /// Repaints only the task section with the last computed displayTaskID; it does not switch
        /// tabs or choose the task again.
        /// </summary>
        void OnTaskDataChanged()
        {
            redrawTask();
        }

        private void updateDisplayTaskID()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int taskID = character.CurrentMainlineTask;
            int nextBonusTaskID = TaskCore.Instance.GetNextBonusTask(taskID);
            int currentTaskMissionID = TaskCore.Instance.GetTaskMissionID(taskID);
            int nextTaskMissionID = TaskCore.Instance.GetTaskMissionID(nextBonusTaskID);
            // Shows the next bonus task when it shares a mission with the current main-line task,
            // otherwise the current task; e.g. with task 5 in mission 2 and next bonus task 7, it
            // shows 7 if 7 is also in mission 2 and 5 if 7 is in mission 3.
            if (nextTaskMissionID != currentTaskMissionID)
            {
                displayTaskID = taskID;
            }
            else
            {
                displayTaskID = nextBonusTaskID;
            }
        }

        #region 事件处理

        /// <summary>
        /// 刷新任务
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="id"></param>
        /// <param name="progress"></param>
        /// <param name="completeType"></param>
        private void handleOnAchievementRefreshed(AchievementTaskType taskType, int id, int progress, AchievementCompleteType completeType)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Every row is renamed because the sorted order may have changed, but only the row of
            // the refreshed type is repainted, using the character's stored achievement data.
            List<AchievementTaskType> achievementTypeList = character.GetSortAchievementTaskTypes();
            //重新对GAMEOBJECT赋值
            for (int i = 0; i < achievementTypeList.Count; ++i)
            {
                if (!achievementMappingGo.ContainsKey(achievementTypeList[i]))
                {
                    continue;
                }
                if (!character.Achievements.ContainsKey(achievementTypeList[i]))
                {
                    continue;
                }
                //mappings需要对排序后的数据ID进行处理
                //grid排序，这里的排序方法跟mappings，轻量级交换没有任何更新到GO
                GameObject go = achievementMappingGo[achievementTypeList[i]];
                go.name = string.Format("Achievement{0}", i < 10 ? "0" + i.ToString() : i.ToString());
            }
            // The refreshed type is redrawn only if it has a row and an achievement entry, like
            // the loop above it, which skips those cases.
            if (character.Achievements.ContainsKey(taskType) && achievementMappingGo.ContainsKey(taskType))
            {
                AchievementInfo info = character.Achievements[taskType];
                GameObject target = achievementMappingGo[taskType];
                this.redrawAchievement(target, info);
            }
            //效率优化，还是说我只需要排list就好了，数据实际就是出现在list中
            UIGrid gridComponent = grid.GetComponent<UIGrid>();
            // Flags the grid to lay out again on its next update as well as laying it out
            // immediately.
            gridComponent.repositionNow = true;
            gridComponent.Reposition();
            // Updates the collect tips, since the refresh may change CanRecieveAchievement.
            redrawUpgradeTips();
        }

        /// <summary>
        /// 领取任务
        /// </summary>
        /// <param name="id"></param>
        private void handleOnAchievementTaken(int id)
        {
            // Builds a one-entry reward from the achievement config, with an item filed under its
            // item id and any other reward filed under its RewardType, and passes it with a title
            // to the common reward panel.
            Config.Achievement achievement = AchievementCore.Instance.GetConfig(id);
            var propBonus = new Dictionary<RewardType, int>();
            var itemBonus = new Dictionary<int, int>();
            //道具类型不能作为NEW RewardType因为RewardType不知道道具是什么，出来的可能是什么值，我应该告诉他这件事情就行了
            if (achievement.RewardType == (int)RewardType.Item)
            {
                itemBonus.Add(achievement.ItemId, achievement.Amount);
            }
            else
            {
                propBonus.Add((RewardType)achievement.RewardType, achievement.Amount);
            }
            CommonRewardPanelGUIBehaviour commonRewardGUI = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonRewardGUI.SetRewardInfo("■ 获得奖励 ■",propBonus, itemBonus);
        }

        #endregion //事件处理
    }
}
