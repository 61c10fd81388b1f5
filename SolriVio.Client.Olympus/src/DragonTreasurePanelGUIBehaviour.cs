/*
 * Drives the dragon treasure panel, which lets the player refresh, challenge and collect from a
 * treasure dragon a limited number of times a day. Init either asks the server for dragon data or
 * draws at once from the current character's cached values, then subscribes to eight character
 * events; Dispose unsubscribes the same eight and frees the model and timer. Nearly every event
 * leads back to redraw, which picks one of three layouts: challenges used up, cooling down, or
 * dragon shown. Two one-second Timer chains share the panel: one counts down to the next day
 * boundary, and one holds a three-second lock after the dragon changes.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
namespace SolriVio.Client.Olympus
{
    public class DragonTreasurePanelGUIBehaviour : ModalGUIBehaviour
    {
        UILabel labelRemainGem;
        UILabel labelTotalGem; // 可获得的总宝石
        UILabel labelCostGem;
        UILabel labelClearGem;
        UILabel labelCoolingTime;
        UILabel labelName;
        UILabel labelChallengeTime;
        UILabel labelWinGem;
        UILabel labelTipTimes;
        UILabel labelRefreshCoolDown;
        GameObject goRewardTotal;
        GameObject goRewardGem;
        GameObject goReward;
        GameObject goButtonRefresh;
        GameObject goCoolDown;
        GameObject goModel;
        GameObject goFinish;
        GameObject goPromptGem;
        GameObject goGetReward;
        GameObject goFinishCoolDown;
        GameObject goName;
        GameObject goRefresh;
        GameObject goAnchorRight;
        GameObject goGemAnim;
        UISprite spriteRefresh;

        /// <summary>
        /// Hidden prototype for the challenge pips; Awake clones it once per position.
        /// </summary>
        GameObject timesTemplete;
        /// <summary>
        /// Challenge pips in the order Pos3, Pos2, Pos1, so index 0 sits at Pos3.
        /// </summary>
        List<GameObject> goChallenges;


        /// <summary>
        /// The loaded dragon model resource; at most one is held, and it is released when replaced
        /// or on Dispose.
        /// </summary>
        private CharacterResource dragonResource;

        private UICommonReward commonReward;
        /// <summary>
        /// Holds the current next-day countdown timer, or null when no countdown is running;
        /// redrawDragonInfo starts one only while this is null.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Seconds left until the next day boundary, decremented once per timer tick.
        /// </summary>
        private int duration;

        /// <summary>
        /// False while the exhausted-challenges reward popup is still owed; redrawDragonInfo shows
        /// the popup only when challenges run out and this is false.
        /// </summary>
        private bool isFinish;

        /// <summary>
        /// Seconds left on the post-refresh lock; while above zero the close button does nothing
        /// and Update fills the refresh sprite.
        /// </summary>
        private int refreshCoolDown;
        /// <summary>
        /// Fill fraction of the refresh sprite, growing from 0 toward 1 over the lock.
        /// </summary>
        private float refreshRate;
        
        /// <summary>
        /// 奖励动画是否播放完
        /// </summary>
        /// <remarks>
        /// 防止之前快速进出面板的时候，必定会快速领取一次的BUG
        /// </remarks>
        private bool canCloseReward;

        #region INITIALIZATION
        /// <summary>
        /// Resolves every widget from the GameObjectRef, builds the three challenge pips from the
        /// template, and hides the dynamic sections until the first redraw.
        /// </summary>
        void Awake()
        {
            GameObjectRef objRef = gameObject.GetComponent<GameObjectRef>();
            
            labelRemainGem = objRef["Label_Remain_Gem"].GetComponent<UILabel>();
            labelTotalGem = objRef["Label_Total_Gem"].GetComponent<UILabel>();
            labelCostGem = objRef["Label_Cost_Gem"].GetComponent<UILabel>();
            labelName = objRef["Label_Name"].GetComponent<UILabel>();
            labelClearGem = objRef["Label_Clear_Gem"].GetComponent<UILabel>();
            labelChallengeTime = objRef["Label_Prompt_Times"].GetComponent<UILabel>();
            labelCoolingTime = objRef["Label_CoolDown"].GetComponent<UILabel>();
            labelWinGem = objRef["Label_Win_Gem"].GetComponent<UILabel>();
            labelTipTimes = objRef["Tips_Times"].GetComponent<UILabel>();
            labelRefreshCoolDown = objRef["Label_Refresh_CoolDown"].GetComponent<UILabel>();
            spriteRefresh = objRef["RefreshSprite"].GetComponent<UISprite>();

            goCoolDown = objRef["CoolDown"];
            goModel = objRef["Model"];
            goButtonRefresh = objRef["Button_Refresh"];
            goReward = objRef["Reward"];
            goRewardGem = objRef["Reward_Gem"];
            goFinish = objRef["Finish"];
            goRewardTotal = objRef["Total"];
            goPromptGem = objRef["Label_Prompt_Gem"];
            goGetReward = objRef["Get_Reward"];
            goFinishCoolDown = objRef["FinishCoolDown"];
            goRefresh = objRef["Refresh"];
            goAnchorRight = objRef["Anchor_Right"];
            goGemAnim = objRef["GemAnim"];

            timesTemplete = objRef["TimesTemplet"];
            
            GameObject pos1 = objRef["Pos1"];
            GameObject pos2 = objRef["Pos2"];
            GameObject pos3 = objRef["Pos3"];

            goChallenges = new List<GameObject>();

            // The reward display on the gem animation is reused if present, otherwise added, so
            // later SetRewardInfo calls always have a target.
            commonReward = goGemAnim.GetComponent<UICommonReward>();
            if (commonReward == null)
            {
                commonReward = goGemAnim.AddComponent<UICommonReward>();
            }


            List<GameObject> poslist = new List<GameObject>();
            poslist.Add(pos3);
            poslist.Add(pos2);
            poslist.Add(pos1);

            for (int i = 0; i < poslist.Count; i++)
            {
                GameObject go = Instantiate(timesTemplete) as GameObject;
                go.transform.parent = poslist[i].transform;
                go.transform.localPosition = new Vector3(0,0,0);
                go.transform.localRotation = timesTemplete.transform.localRotation;
                go.transform.localScale = timesTemplete.transform.localScale;
                go.name = string.Format("Challenge_{0}",i);
                goChallenges.Add(go);
            }
            // Hides the template only after cloning, so each clone keeps its own active state.
            timesTemplete.SetActive(false);

            // The name block is the label's parent, so hiding it also hides the label's frame.
            goName = labelName.transform.parent.gameObject;

            goModel.SetActive(false);
            goReward.SetActive(false);
            goName.gameObject.SetActive(false);
            goButtonRefresh.SetActive(false);
            goCoolDown.SetActive(false);
            timer = null;
            // Starting as true means a panel opened after all challenges are already spent goes
            // straight to the finish-cooldown view, without replaying the reward popup.
            isFinish = true;

        }
        #endregion
        #region UNITY_FUNCTIONS
        void Update()
        {
            if (refreshCoolDown > 0)
            {
                // Dividing by 3 fills the sprite from 0 to 1 in about three seconds, matching the
                // refreshCoolDown of 3 set in handleOnDragonChanged.
                refreshRate += Time.deltaTime / 3;
                spriteRefresh.fillAmount = refreshRate;
            }
        }
        #endregion
        #region GUI_BEHAVIOUR_METHODS
        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            goRefresh.SetActive(false);
            canCloseReward = true;

            // When data must be fetched, drawing waits for the server reply, which arrives through
            // handleOnDragonDataRecieved.
            if (character.DragonCanRequire)
            {
                NetworkCore.Instance.Send(DragonRequireData.Build());
            }
            else
            {
                redraw();                
            }

            character.OnDragonDataRecieved +=handleOnDragonDataRecieved;
            character.OnDragonDayChanged += handleOnDayChanged;
            character.OnDragonCoolingTimeCleared += handleOnCoolingTimeCleared;
            character.OnDragonChanged += handleOnDragonChanged;
            character.OnDragonCoolingTimeChanged += handleOnCoolingTimeChanged;
            character.OnDragonCoolingTimeStarted += handleOnCoolingTimeStarted;
            character.OnDragonCombatEnded += handleOnDragonCombatEnded;
            character.OnFormationForMissionEnd +=handleOnFormationForMissionEnd;
        }

        public override void Refresh()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.DragonCanRequire)
            {
                NetworkCore.Instance.Send(DragonRequireData.Build());
            }
            else
            {
                redraw();
            }
        }

        /// <summary>
        /// Stops the next-day timer, releases the model resource and unsubscribes from the same
        /// events Init added.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;

            if (dragonResource != null)
            {
                dragonResource.Release();
                dragonResource = null;
            }
            if (timer != null)
            {
                timer.Stop();
                timer.Close();
                timer = null;
            }

            character.OnDragonDataRecieved -= handleOnDragonDataRecieved;
            character.OnDragonDayChanged -= handleOnDayChanged;
            character.OnDragonCoolingTimeCleared -= handleOnCoolingTimeCleared;
            character.OnDragonChanged -= handleOnDragonChanged;
            character.OnDragonCoolingTimeChanged -= handleOnCoolingTimeChanged;
            character.OnDragonCoolingTimeStarted -= handleOnCoolingTimeStarted;
            character.OnDragonCombatEnded -= handleOnDragonCombatEnded;
            character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
        }
        #endregion
        #region PUBLIC_INTERFACE

        /// <summary>
        /// True only when the cooldown block is active both itself and through all its parents;
        /// false if the block was never assigned.
        /// </summary>
        public bool IsCoolDownActive()
        {
            if (goCoolDown == null)
                return false;

            return goCoolDown.activeInHierarchy && goCoolDown.activeSelf;
        }
        #endregion
        #region PRIVATE_METHODS
        /// <summary>
        /// Order matters: redrawRefreshButton runs after redrawDragonInfo and overrides the
        /// reward-gem and prompt visibility it set, and the three alignments reposition only after
        /// all visibility is final.
        /// </summary>
        private void redraw()
        {
            redrawDragonInfo();
            redrawCoolingTime();
            redrawRefreshButton();

            ResourceAlignment goRewardAlignment = goReward.GetComponent<ResourceAlignment>();
            ResourceAlignment goRewardGemAlignment = goRewardGem.GetComponent<ResourceAlignment>();
            ResourceAlignment goRewardTotalAlignment = goRewardTotal.GetComponent<ResourceAlignment>(); 
            goRewardAlignment.Reposition();
            goRewardGemAlignment.Reposition();
            goRewardTotalAlignment.Reposition();
        }

        /// <summary>
        /// Chooses one of three layouts: all daily challenges used, cooling with time still left,
        /// or the dragon ready to fight, then updates the gem labels and challenge pips in every
        /// case.
        /// </summary>
        private void redrawDragonInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.DragonChallengeTimes >= DragonCore.Instance.DragonChallengeTimes)
            {
                goName.SetActive(false);
                goReward.SetActive(false);
                goModel.SetActive(false);
                goRewardGem.SetActive(false);
                goPromptGem.SetActive(false);

                // The reward popup appears once per exhaustion; canCloseReward stays false until
                // the popup's animation reaches its last frame.
                if (!isFinish)
                {
                    Dictionary<RewardType, int> temp = new Dictionary<RewardType, int>();
                    temp.Add(RewardType.Gem,character.DragonTotalGem);
                    commonReward.SetRewardInfo(temp);
                    goFinishCoolDown.SetActive(false);
                    goFinish.SetActive(true);
                    goGetReward.SetActive(true);

                    canCloseReward = false;
                    
                    AnimationListener animListener = goGetReward.GetComponent<AnimationListener>();
                    if (animListener == null)
                    {
                        animListener = goGetReward.AddComponent<AnimationListener>();
                    }
                    animListener.RegisterAnimationTriggerDelegate(handleAniFinished, false);
                }else
                {
                    goGetReward.SetActive(false);
                    goFinish.SetActive(false);
                    goFinishCoolDown.SetActive(true);
                }

                // Computes the seconds until the next NewDayFlagHour. With hour 5, at 22:30 the
                // target is 05:00 tomorrow, giving 23400 seconds; at 03:00 it is 05:00 today,
                // giving 7200 seconds.
                if (timer == null)
                {
                    int hour = ConfigCore.Instance.CommonConfig.NewDayFlagHour;
                    DateTime beforedDuration = System.DateTime.Now;
                    DateTime endBeforeDuration = beforedDuration.Date;
                    if (beforedDuration.Hour >= hour)
                    {
                        endBeforeDuration = beforedDuration.Date.AddDays(1);
                    }
                    endBeforeDuration = endBeforeDuration.AddHours(hour);
                    TimeSpan ts = endBeforeDuration - beforedDuration;
                    duration = Convert.ToInt32(ts.TotalSeconds);
                    redrawLabelNextDayCoolingTime();
                }
                
            }else if (character.DragonIsCooling && character.DragonCoolDuration > TimeSpan.Zero)
            {
                goName.SetActive(false);
                goReward.SetActive(false);
                goModel.SetActive(false);
                goFinish.SetActive(false);
                goFinishCoolDown.SetActive(false);
                goRewardGem.SetActive(false);
                goPromptGem.SetActive(false);
                // Leaving the exhausted state cancels any running day countdown, and isFinish is
                // cleared so the next exhaustion shows the reward popup.
                if (timer != null)
                {
                    timer.Stop();
                    timer.Close();
                    timer = null;
                }
                isFinish = false;

            }else
            {
                goModel.SetActive(true);
                goReward.SetActive(true);
                goFinish.SetActive(false);
                goFinishCoolDown.SetActive(false);
                goRewardGem.SetActive(true);
                goPromptGem.SetActive(true);
                goName.SetActive(true);
                labelName.text = DragonCore.Instance.GetDragonName(character.DragonType);                
                // Colour and outline indices are the dragon type plus one.
                labelName.color = GlobalColorInfo.Instance.GetColorByIndex((int)character.DragonType+1);
                labelName.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex((int)character.DragonType + 1);
                labelWinGem.text = DragonCore.Instance.GetRewardGem(character.DragonType).ToString();
                redrawDragon(character.DragonMonsterGroup);
                if (timer != null)
                {
                    timer.Stop();
                    timer.Close();
                    timer = null;
                }
                isFinish = false;
            }
            labelRemainGem.text = string.Format("(现有{0})",character.Gem);
            labelTotalGem.text = character.DragonTotalGem.ToString();
            labelCostGem.text = DragonCore.Instance.DragonRefreshGemCost.ToString();
            ResourceAlignment alignment = labelTotalGem.transform.parent.gameObject.GetComponent<ResourceAlignment>();
            alignment.Reposition();

            // rt is the number of challenges left. With a limit of 3 and 1 used, rt is 2, so pips
            // 0 and 1 (Pos3, Pos2) show Use and pip 2 (Pos1) shows Used.
            int rt = DragonCore.Instance.DragonChallengeTimes - character.DragonChallengeTimes;
            labelChallengeTime.text = string.Format("今日还可抢夺龙宝 {0} 次",rt);
            for (int i = 0; i < goChallenges.Count; i++)
            {
                GameObjectRef goRef = goChallenges[i].GetComponent<GameObjectRef>();
                GameObject goUse = goRef["Use"];
                GameObject goUsed = goRef["Used"];

                bool isUse = i >= rt ? true : false; 
                
                goUse.SetActive(!isUse);
                goUsed.SetActive(isUse);
            }
        }

        /// <summary>
        /// Shows only the Minutes and Seconds parts of the cooldown, e.g. 1 minute 5 seconds shows
        /// as 01:05.
        /// </summary>
        private void redrawLabelCoolingTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            TimeSpan ts = character.DragonCoolDuration;
            labelCoolingTime.text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }

        /// <summary>
        /// Each one-second tick lowers duration, updates the hours:minutes:seconds tip and
        /// schedules the next tick, storing it in timer. At zero it clears timer and calls redraw,
        /// which recalculates the day boundary.
        /// </summary>
        private void redrawLabelNextDayCoolingTime()
        {
            timer = Timer.SetTimer(1 * 1000, (s, e) =>
            {
                duration--;
                if (duration <= 0)
                {
                    timer = null;
                    redraw();
                    return;
                }
                TimeSpan timeSpan = TimeSpan.FromSeconds(duration);
                labelTipTimes.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                redrawLabelNextDayCoolingTime();
                return;
            });
        }

        /// <summary>
        /// The cooldown block, with its clear-cost label, shows only while cooling and while
        /// challenges remain.
        /// </summary>
        private void redrawCoolingTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            
            if (!character.DragonIsCooling || character.DragonChallengeTimes >= DragonCore.Instance.DragonChallengeTimes)
            {
                goCoolDown.SetActive(false);
            } else
            {
                goCoolDown.SetActive(true);
                labelClearGem.text = DragonCore.Instance.DragonClearCoolTimeGemCost.ToString();

                redrawLabelCoolingTime();
            }
        }

        /// <summary>
        /// The refresh button and gem prompts show only while challenges remain and a dragon type
        /// is assigned.
        /// </summary>
        private void redrawRefreshButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.DragonChallengeTimes >= DragonCore.Instance.DragonChallengeTimes
                || character.DragonType == DragonType.None)
            {
                goButtonRefresh.SetActive(false);
                goRewardGem.SetActive(false);
                goPromptGem.SetActive(false);
            } else
            {
                goButtonRefresh.SetActive(true);
                goRewardGem.SetActive(true);
                goPromptGem.SetActive(true);
            }
        }

        //更换龙宝模型
        private void redrawDragon(int monsterGroup)
        {
            loadDragonModel(monsterGroup);
        }

        //刷新冷却倒计时
        private void redrawRefreshDragonCoolDown()
        {
            goRefresh.SetActive(true);
            labelRefreshCoolDown.text = refreshCoolDown.ToString();
        }

        /// <summary>
        /// Counts the lock down once a second. From 3 the ticks give 2, then 1, then the branch at
        /// 1 resets to 0, restores the right anchor and redraws, so the lock lasts about three
        /// seconds.
        /// </summary>
        private void refreshDragonCoolDown()
        {
            Timer.SetTimer(1000, (s, e) =>
            {
                if (refreshCoolDown <= 1)
                {
                    refreshCoolDown = 0;
                    goRefresh.SetActive(false);
                    goAnchorRight.SetActive(true);
                    redraw();
                }
                else
                {
                    refreshCoolDown --;
                    redrawRefreshDragonCoolDown();
                    refreshDragonCoolDown();
                }
                return;
            });
        }

        #region LOADING_RESOURCE
        /// <summary>
        /// Loads the model for the group and, once loading completes, parents it under goModel and
        /// plays its idle animation.
        /// </summary>
        private void loadDragonModel(int monsterGroup)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            
            OlympusDebug.Assert(character != null);

            loadDragonModel(monsterGroup, (slaveModel)=>{

                placeDragonModel(slaveModel);
                                       
                showDragonModel(slaveModel, true);
            });
        }
        /// <summary>
        /// Any previous child named DragonModel is destroyed first, so only one model sits under
        /// goModel; a null model is ignored.
        /// </summary>
        private void placeDragonModel(GameObject dragonModel)
        {
                if (dragonModel == null)
                {
                    return;
                }
                string name = "DragonModel";
                Transform trans = goModel.transform.Find(name);
                if (trans != null)
                {
                    Destroy(trans.gameObject);
                }
                dragonModel.name = name;
                Transform t = dragonModel.transform;
                t.parent = goModel.transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.Euler(0f, 0f, 0f);
                t.localScale = Vector3.one;
                dragonModel.SetActive(true);


                // The model is moved to the CustomUI layer so it renders with the panel.
                CommonUtils.SetLayer(dragonModel, "CustomUI");
        }
        private void loadDragonModel(int monsterGroup, Action<GameObject> todo)
        {
            int monsterID = MonsterCore.Instance.GetBossMonsterIDForGroup(monsterGroup);

            string modelName = MonsterCore.Instance.GetMonsterModelByID(monsterID);
            
            CharacterResource cr = new CharacterResource(modelName, null, false);
            cr.AddAnimationClip("Combat_Idle", false);
            
            if (dragonResource == null) 
            {
                dragonResource = cr;
            }
            else 
            {
                dragonResource.Release();
                dragonResource = cr;
            }
            
            cr.OnComplete += () =>
            {
                if (todo != null) 
                {
                    todo(cr.Resource);
                }
            };
        }
        private void showDragonModel(GameObject dragonModel, bool show)
        {
                if (dragonModel == null)
                {
                    return;
                }

                if (show)
                {
                    dragonModel.SetActive(true);
                    CommonUtils.PlayAnim(dragonModel, "Combat_Idle");
                }
                else
                {
                    dragonModel.SetActive(false);
                }
        }
        #endregion
        #endregion
        #region PROCESS_USERINPUT
        private void onClickClearCoolingTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (!character.DragonIsCooling)
            {   
                // never happened, unless hacked.
                NotifyCore.DisplayTextNotify("■ 不在冷却时间内 ■");
                return;
            }

            // Lacking gems opens the gem acquisition prompt instead of sending the request.
            if (character.Gem < DragonCore.Instance.DragonClearCoolTimeGemCost)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);                
                return;
            }

            NetworkCore.Instance.Send(DragonClearCoolingTime.Build());
        }
        private void onClickRefreshNewDragon()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.Gem < DragonCore.Instance.DragonRefreshGemCost)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);
                return;
            }

            // 向服务器提交“请求寻宝龙”命令
            NetworkCore.Instance.Send(DragonRequireRefresh.Build());
        }
        /// <summary>
        /// Checks cooldown and daily limit first. If no mission formation is cached, it asks for
        /// one, and handleOnFormationForMissionEnd opens the formation panel once it arrives;
        /// otherwise the panel opens at once.
        /// </summary>
        private void onClickChallenge()
        {
            Character character = GameWorld.Instance.CurrentCharacter;


            if (character.DragonIsCooling && character.DragonCoolDuration > TimeSpan.Zero)
            {
                NotifyCore.DisplayTextNotify("■ 正在探寻龙宝呢，没找到龙宝挑战谁呀 ■");
                return;
            }

            if (character.DragonChallengeTimes >= DragonCore.Instance.DragonChallengeTimes)
            {
                NotifyCore.DisplayTextNotify("■ 今日挑战次数用完 ■");
                return;
            }

            if (character.FormationForMission == null)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build(), false);
            }
            else
            {
                //装修阵型
                CombatFormationPanelGUIBehaviour cFGuiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
                cFGuiBehaviour.PrepareForDragon();

                GUIManager.Instance.OpenGUI(GUITab.CombatFormation);
            }
        }
        /// <summary>
        /// Ignored until the reward animation has finished, so a quick open and close cannot
        /// dismiss the reward before it has played.
        /// </summary>
        private void onCloseReward()
        {
            if (!canCloseReward)
            {
                return;
            }

            isFinish = true;
            goGetReward.SetActive(false);
            goFinish.SetActive(false);
            goFinishCoolDown.SetActive(true);
        }

        /// <summary>
        /// Closing is blocked while the post-refresh lock is counting down.
        /// </summary>
        private void onClickCloseButton()
        {
            if (refreshCoolDown <= 0)
            {
                GUIManager.Instance.CloseGUI(GUIPanel.DragonTreasure, true);
            }
        }
        #endregion
        #region HANDLE_EVENTS
        /// <summary>
        /// A new day means the cached counts are stale, so fresh data is requested; the reply
        /// triggers a redraw.
        /// </summary>
        private void handleOnDayChanged()
        {
            NetworkCore.Instance.Send(DragonRequireData.Build());
        }
        private void handleOnDragonDataRecieved()
        {
            redraw();
        }
        private void handleOnCoolingTimeCleared()
        {
            redraw();
        }
        private void handleOnCoolingTimeChanged()
        {            
            redrawLabelCoolingTime();
        }
        /// <summary>
        /// Starts the three-second refresh lock: hides the model and right-side controls, resets
        /// the sprite fill and shows the countdown until refreshDragonCoolDown finishes.
        /// </summary>
        private void handleOnDragonChanged()
        {
            refreshCoolDown = 3;
            refreshRate = 0;
            goAnchorRight.SetActive(false);
            goModel.SetActive(false);
            redrawRefreshDragonCoolDown();
            refreshDragonCoolDown();
        }
        private void handleOnCoolingTimeStarted()
        {
            redraw();
        }
        private void handleOnDragonCombatEnded()
        {
            redraw();
        }
        //奖励动画播放完成的方法
        private void handleAniFinished(AnimationEventBase e)
        {
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
                return;
            canCloseReward = true;
           
        }

        /// <summary>
        /// Completes the pending formation request started in onClickChallenge, then opens the
        /// formation panel set up for the dragon fight.
        /// </summary>
        private void handleOnFormationForMissionEnd()
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);

            //装修阵型
            CombatFormationPanelGUIBehaviour cfGuiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            cfGuiBehaviour.PrepareForDragon();
            GUIManager.Instance.OpenGUI(GUITab.CombatFormation);
        }
        #endregion
    }
}
