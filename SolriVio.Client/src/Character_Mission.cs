/*
 * Tracks the character's progress on a story mission's step grid. MoveMissionStep sets CurrentStep
 * and takes any step or event rewards for that step. Taking a reward charges vitality while
 * IsStepRewardTaken is still false. OccupyMissionStep then records the step and calls
 * FinishMissionEvent, which marks an Opened event Finished. JumpMissionStep picks a target from
 * the teleporter and maze rules and may pass the move through OnPreJumpToMissionStep as a
 * continuation. Goal completion is read from a per-mission bitmask, while goal progress per alias
 * is diffed to announce newly achieved goals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;

namespace SolriVio.Client
{
    public partial class Character
    {
        /// <summary>
        /// 当剧情事件的条件完成时
        /// </summary>
        public void FinishMissionEvent(int eventStep, bool force = false)
        {
            // 非事件步骤
            if (!IsEventStep(eventStep))
                return;

            // With force set, the Opened check is skipped. SetEventStatus still ignores a step
            // that has no status entry, but the finished event is raised anyway.
            if (!force)
            {
                // 当前不是触发
                if (MissionEventStatuses == null || !MissionEventStatuses.ContainsKey(eventStep) || MissionEventStatuses[eventStep] != MissionEventStatus.Opened)
                    return;
            }

            // 设置为完成
            SetEventStatus(eventStep, MissionEventStatus.Finished);

            // 激活完成回调
            if (OnMissionEventFinished != null)
                OnMissionEventFinished(eventStep);
        }

        /// <summary>
        /// Move to the given step in the mission.
        /// </summary>
        public void MoveMissionStep(int step)
        {
            // 未进入剧情关
            if (CurrentMission == -1)
                return;

            // 无效格子
            if (step < 0)
                return;

            // 更新当前格子
            CurrentStep                         = step;

            // 立即领取奖励
            takeMissionStepReward(step, () =>
                {
                    // 扣除行动力
                    if (!IsStepRewardTaken)
                    {
                        // This runs only when a reward was actually taken. Once IsStepRewardTaken
                        // is set, later reward steps charge no vitality while it stays true.
                        subVitality(VitalityCore.Instance.VitalityCostPerMission);
                        IsStepRewardTaken   = true;
                    }

                });

            // The step is occupied after its rewards are taken, so event completion comes after
            // the reward handlers.
            OccupyMissionStep(step);
        }

        /// <summary>
        /// 跳关格子
        /// </summary>
        public void JumpMissionStep(int jumpFromStep)
        {
            // 未进入剧情关
            if (CurrentMission == -1)
                return;

            // If no rule below applies, the target stays -1, and MoveMissionStep returns at its
            // step < 0 check, so nothing moves.
            int targetStep                      = -1;
            // Jumping from the active teleporter leads to the maze entry, and any other teleporter
            // leads to its own target. A non-teleport step that is a maze exit returns to the
            // active teleporter's target.
            if (IsEventStep(jumpFromStep, MissionEventType.Teleport))
            {
                // 传送点传送
                if (jumpFromStep == ActiveTeleporter)
                {
                    // 迷宫入口传送
                    targetStep                  = MissionCore.Instance.GetIslandEntryStep(CurrentMission);
                }
                else
                {
                    // 启动新的传送
                    targetStep                  = MissionCore.Instance.GetTeleportTarget(CurrentMission, jumpFromStep);
                }
            }
            else
            {
                // 判断是否迷宫终点
                if (MissionCore.Instance.IsIslandExitStep(CurrentMission, jumpFromStep))
                {
                    // 退出迷宫
                    targetStep                  = MissionCore.Instance.GetTeleportTarget(CurrentMission, ActiveTeleporter);
                }
            }

            // 触发跳关事件
            if (OnPreJumpToMissionStep != null)
            {
                // The handler receives the target and a continuation; the move happens only if the
                // handler invokes it.
                OnPreJumpToMissionStep(targetStep, () =>
                {
                    MoveMissionStep(targetStep);
                });
            }
            else
            {
                MoveMissionStep(targetStep);
            }
        }

        /// <summary>
        /// Occupy 1 step in the mission.
        /// </summary>
        public void OccupyMissionStep(int step)
        {
            // A step already occupied returns here, so each step is recorded, and its event
            // finished, only once.
            if (OccupiedSteps != null && Array.IndexOf(OccupiedSteps, step) != -1)
                return;

            // A new array is assigned instead of changing the old one in place, so earlier
            // references to OccupiedSteps keep the previous contents.
            List<int> newOccupiedSteps          = OccupiedSteps != null ? new List<int>(OccupiedSteps) : new List<int>();
            newOccupiedSteps.Add(step);
            OccupiedSteps                       = newOccupiedSteps.ToArray();

            FinishMissionEvent(step);
        }

        /// <summary>
        /// Called when a mission battle is done.
        /// </summary>
        public void DoMissionBonus(int resultIndex, List<Reward> rewards)
        {
            // Do invoke.
            if (OnMissionBonus != null)
                OnMissionBonus(resultIndex, rewards);
        }

        /// <summary>
        /// Called when a mission battle is done.
        /// </summary>
        public void DoMissionDropBonus()
        {
            if (MissionDropRewards == null)
                return;
            if (MissionDropRewards.Length <= 0)
                return;

            for (int i = 0; i < MissionDropRewards.Length; i++)
            {
                // Each drop adds exactly one of that item.
                AddItem(MissionDropRewards[i], 1);
            }
        }

        public bool IsMissionGoalCompleted(int mission, int goalIndex)
        {
            if (goalIndex < 0)
            {
                return false;
            }
            if (GoalsCompleteInfo == null)
            {
                return false;
            }
            if (mission >= GoalsCompleteInfo.Length)
            {
                return false;
            }
            int tempInfo = GoalsCompleteInfo[mission];
            // Each goal is one bit of the mission's mask. For example, a mask of 5 (binary 101)
            // marks goals 0 and 2 complete and goal 1 incomplete.
            return (tempInfo & (1 << goalIndex)) > 0;
        }

        /// <summary>
        /// 判断站位是否是剧情事件站位
        /// </summary>
        public bool IsEventStep(int missionStep)
        {
            return MissionEvents != null && MissionEvents.ContainsKey(missionStep);
        }

        /// <summary>
        /// 判断是否某种类型的事件站位
        /// </summary>
        public bool IsEventStep(int missionStep, MissionEventType eventType)
        {
            // GetEventType returns null for a non-event step, and null never equals eventType, so
            // the result is false.
            return IsEventStep(missionStep) && GetEventType(missionStep) == eventType;
        }

        /// <summary>
        /// 站位是否已占领
        /// </summary>
        public bool IsStepOccupied(int missionStep)
        {
            if (OccupiedSteps == null || OccupiedSteps.Length == 0)
                return false;
            
            return Array.IndexOf(OccupiedSteps, missionStep) != -1;
        }

        public bool IsCombatRequiredForEvent(int step)
        {
            // Short-circuiting is needed here: MissionEvents[step] is read only after IsEventStep
            // confirms the key exists, otherwise the indexer would throw.
            return HasRewardForMissionEvent(step) && IsEventStep(step) && MissionCore.Instance.GetEventMonsterGroupID(MissionEvents[step]) > 0;
        }

        /// <summary>
        /// 判断当前格子是否具有关卡事件的奖励
        /// </summary>
        public bool HasRewardForMissionEvent(int missionStep)
        {
            // An entry that is null or empty counts as having no reward.
            return MissionEventRewards != null && MissionEventRewards.ContainsKey(missionStep) && MissionEventRewards[missionStep] != null && MissionEventRewards[missionStep].Count > 0;
        }

        public MissionEventType? GetEventType(int missionStep)
        {
            // 空引用检查
            if (MissionEvents == null)
                return null;

            // 判断站位是否存在
            if (!MissionEvents.ContainsKey(missionStep))
                return null;

            return MissionCore.Instance.GetEventType(MissionEvents[missionStep]);
        }

        public MissionEventStatus? GetEventStatus(int missionStep)
        {
            // 空引用检查
            if (MissionEventStatuses == null)
                return null;

            // 判断站位是否存在
            if (!MissionEventStatuses.ContainsKey(missionStep))
                return null;

            return MissionEventStatuses[missionStep];
        }

        /// <summary>
        /// A step without a status entry is silently ignored, so this method never adds new
        /// entries.
        /// </summary>
        public void SetEventStatus(int missionStep, MissionEventStatus status)
        {
            // 空引用检查
            if (MissionEventStatuses == null)
                return;

            // 判断站位是否存在
            if (!MissionEventStatuses.ContainsKey(missionStep))
                return;

            MissionEventStatuses[missionStep]       = status;
        }

        public MissionRankType GetMissionCompleteRank(int mission)
        {
            // Goals are counted by index from 0 to the goal count minus one. For example, 3 goals
            // with mask 101 give 2, which is passed to CalcMissionRankLevel.
            List<string> goals                  = MissionCore.Instance.GetMissionGoalAliases(mission);
            int completeCount                   = 0;
            for (int i = 0; i < goals.Count; i++)
            {
                if (IsMissionGoalCompleted(mission, i))
                    completeCount++;
            }

            return Formulas.CalcMissionRankLevel(completeCount);
        }


        /// <summary>
        /// 判断剧情关卡的目标是否已全部达成
        /// </summary>
        public bool IsAllMissionGoalComplete(int mission)
        {
            // A mission with no goals counts as fully complete.
            List<string> goals                  = MissionCore.Instance.GetMissionGoalAliases(mission);
            for (int i = 0; i < goals.Count; i++)
            {
                if(!IsMissionGoalCompleted(mission, i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 当前角色的剧情目标进度
        /// </summary>
        public int GetMissionGoalProgress(int missionStage, string goalAlias)
        {
            // 不在该关卡或没有该目标的进度
            if (CurrentMission != missionStage || MissionGoalProgress.ContainsKey(goalAlias) == false)
                return 0;

            // This is reached only for the current mission when the alias has an entry; any other
            // case returned 0 above.
            return MissionGoalProgress[goalAlias];
        }

        /// <summary>
        /// 更新剧情进度
        /// </summary>
        public void SetMissionGoalProgress(int mission, Dictionary<string, int> goalProgress)
        {
            // The old dictionary is kept to diff against. The new one is stored by reference, not
            // copied.
            var oldGoalProgress                         = MissionGoalProgress;
            MissionGoalProgress                         = goalProgress;
            
            // 当前所在关卡
            if (mission == CurrentMission)
            {
                // 新达成的目标集合
                var newCompletedGoals                   = new List<string>();

                // 检查新达成的目标项
                foreach (var kvc in MissionGoalProgress)
                {
                    // 进度未变化
                    if (oldGoalProgress.ContainsKey(kvc.Key) && oldGoalProgress[kvc.Key] == kvc.Value)
                        continue;

                    // A goal is reported when its value is new or changed and the mission core
                    // says it is achieved. For example, with old {a:2} and new {a:3, b:1}, a is
                    // reported if achieved, and b only if achieved.
                    if (!MissionCore.Instance.IsAchieveMissionGoal                (mission, kvc.Key))
                        continue;

                    newCompletedGoals.Add(kvc.Key);
                }

                // 通知达成关卡目标
                if (OnAchieveMissionGoal != null && newCompletedGoals.Count != 0)
                    OnAchieveMissionGoal(newCompletedGoals);
            }


            // 发布事件目标刷新
            if (OnMissionGoalProgressChanged != null)
                OnMissionGoalProgressChanged();
        }

        /// <summary>
        /// This stores the value without raising any event.
        /// </summary>
        public void UpdateMissionRage(int missionRage)
        {
            MissionRage                                     = missionRage;
        }

        /// <summary>
        /// 领取关卡进度奖励
        /// </summary>
        void takeMissionStepReward(int missionStep, Action todo)
        {
            // 是否已领奖
            bool bTake                          = false;

            // 判断当前格子是否有剩余奖励
            if (RemainingStepRewards.ContainsKey(missionStep))
            {
                // 提取奖励
                var rewards                     = RemainingStepRewards[missionStep];
                
                // 领取
                foreach (Reward reward in rewards)
                {
                    // Each step reward is applied once and then removed, so a return visit gives
                    // nothing.
                    doPropBonus(reward.Type, reward.Amount);
                }

                // 移除
                RemainingStepRewards.Remove     (missionStep);

                // 呼叫
                if (OnMissionStepBonus != null)
                    OnMissionStepBonus          (missionStep, rewards);

                // 标记已领取
                bTake                           = true;
            }

            // 是否是事件格子
            if (IsEventStep(missionStep) && MissionEventRewards != null && MissionEventRewards.ContainsKey(missionStep))
            {
                // The event-reward entry is removed after the handler runs, and bTake is set even
                // when the reward value is null, so the callback still runs.
                var rewards                     = MissionEventRewards[missionStep];
                if (rewards != null)
                {
                    foreach (var pair in rewards)
                    {
                        AddItem(pair.Key, pair.Value);
                    }
                }

                // 呼叫
                if (OnMissionEventReward != null)
                    OnMissionEventReward        (missionStep, rewards);

                MissionEventRewards.Remove       (missionStep);

                bTake                           = true;
            }

            // 执行其他方法
            if (bTake && todo != null)
                todo();
        }

        void resetMissionRages()
        {
            // Character.
            MissionRage                         = 0;

            // Pets is enumerated without a null check, so it must be set before this runs.
            foreach (var pet in Pets)
            {
                pet.ResetMissionRage();
            }
        }


        private void refreshMaxChallengeMission()
        {
            int mission                         = MissionCore.Instance.GetMaxChallengeMission(Level);
            // The cap is the lower of the level-based limit and MaxMission. For example, a level
            // limit of 12 with MaxMission 9 gives 9.
            MaxChallengeMission                 = Math.Min(mission, MaxMission);
            MaxChallengeSection                 = MissionCore.Instance.GetMissionSection(MaxChallengeMission);
        }

        public static int GetWeaponIndexBySurface(UInt32 surface)
        {
            // Only the low 24 bits are kept. For example, 0x01000005 gives 5.
            return (int)surface & 0XFFFFFF;
        }
    }
}
