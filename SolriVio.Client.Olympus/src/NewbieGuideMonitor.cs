/*
 * A single scene component that gameplay code calls to raise newbie-guide trigger events, which
 * guide scripts subscribe to. It also sets up the guide scripts. Once the current character is
 * set, it waits for the character's completed-guide list to change. It then adds or reuses one
 * NewbieGuide component per known guide ID on its own GameObject and enables only the guides not
 * yet completed. When a guide reports that it has finished, the monitor force-finishes that
 * guide's prerequisite guide if that one is still enabled.
 */
using System;
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 新手引导监视器.
    /// </summary>
    public class NewbieGuideMonitor : MonoBehaviour
    {
        /// <summary>
        /// 玩家在副本中移动的事件.
        /// </summary>
        public event Action CharacterMovedInMission;
        /// <summary>
        /// 副本中遇战斗的事件.
        /// </summary>
        public event Action MissionMeetMonster;
        /// <summary>
        /// 玩家释放必杀技的事件.
        /// </summary>
        public event Action CharacterCastUniqueSkill;
        /// <summary>
        /// 角色怒气值发生改变是触发的事件.
        /// </summary>
        public event Action ActorRageChanged;
        /// <summary>
        /// 玩家自动副本的事件.
        /// </summary>
        public event Action CharacterAutoMission;
        /// <summary>
        /// 设置面板出现的事件.
        /// </summary>
        public event Action<GUIPanel> GUIPanelAppeared;
        /// <summary>
        /// 请求领取远征奖励.
        /// </summary>
        public event Action RequestExpeditionBonus;
        /// <summary>
        /// 激活宠物的事件.
        /// </summary>
        public event Action ActivatePet;
        /// <summary>
        /// 激活娜迦的事件.
        /// </summary>
        public event Action ActivateGoddess;
        /// <summary>
        /// 战斗动画加速.
        /// </summary>
        public event Action CombatAccelerate;
        /// <summary>
        /// 战斗中开启自动战斗.
        /// </summary>
        public event Action AutoSkill;
        /// <summary>
        /// 点击对手查看其信息.
        /// </summary>
        public event Action ClickOpponent;
        /// <summary>
        /// 远征中的战斗事件.
        /// </summary>
        public event Action ExpeditionMeetMonster;

        /// <summary>
        /// Assigned in Awake; Instance returns null until some monitor's Awake has run.
        /// </summary>
        private static NewbieGuideMonitor instance = null;
        /// <summary>
        /// NewbieGuideMonitor的单键.
        /// </summary>
        public static NewbieGuideMonitor Instance
        {
            get
            {
                return NewbieGuideMonitor.instance;
            }
        }

        /// <summary>
        /// Unity事件.
        /// </summary>
        private void Awake()
        {
            // Only one monitor is expected per run; the singleton points at the one whose Awake
            // ran.
            OlympusDebug.Assert(NewbieGuideMonitor.instance == null);
            NewbieGuideMonitor.instance = this;
            // Guide setup cannot happen here because no character may exist yet; it is deferred
            // until GameWorld reports that the current character is set.
            GameWorld.Instance.OnCurrentCharacterSet += handleOnCurrentCharacterSet;
        }

        /// <summary>
        /// 触发玩家在副本中移动的事件.
        /// </summary>
        public void FireMissionMoveEvent()
        {
            // Raising an event that has no subscribers would invoke a null delegate and throw, so
            // this check guards each Fire method in this class.
            if (CharacterMovedInMission != null)
            {
                CharacterMovedInMission();
            }
        }

        /// <summary>
        /// 触发副本中遇战斗的事件.
        /// </summary>
        public void FireMissionMeetMonsterEvent()
        {
            if (MissionMeetMonster != null)
            {
                MissionMeetMonster();
            }
        }

        /// <summary>
        /// 触发玩家释放必杀技的事件.
        /// </summary>
        public void FireCastUniqueSkillEvent()
        {
            if (CharacterCastUniqueSkill != null)
            {
                CharacterCastUniqueSkill();
            }
        }

        /// <summary>
        /// 触发角色怒气值发生改变的事件.
        /// </summary>
        public void FireActorRageChangedEvent()
        {
            if (ActorRageChanged != null)
            {
                ActorRageChanged();
            }
        }

        /// <summary>
        /// 触发玩家自动副本的事件.
        /// </summary>
        public void FireAutoMissionEvent()
        {
            if (CharacterAutoMission != null)
            {
                CharacterAutoMission();
            }
        }

        /// <summary>
        /// 触发面板出现的事件.
        /// </summary>
        public void FireGUIPanelAppearedEvent(GUIPanel guiPanel)
        {
            // The panel is passed through to subscribers unchanged.
            if (GUIPanelAppeared != null)
            {
                GUIPanelAppeared(guiPanel);
            }
        }

        /// <summary>
        /// 触发请求领取远征奖励的事件.
        /// </summary>
        public void FireRequestExpeditionBonusEvent()
        {
            if (RequestExpeditionBonus != null)
            {
                RequestExpeditionBonus();
            }
        }

        /// <summary>
        /// 触发激活宠物的事件.
        /// </summary>
        public void FireActivatePetEvent()
        {
            if (ActivatePet != null)
            {
                ActivatePet();
            }
        }

        /// <summary>
        /// 触发激活娜迦的事件.
        /// </summary>
        public void FireActivateGoddessEvent()
        {
            if (ActivateGoddess != null)
            {
                ActivateGoddess();
            }
        }

        /// <summary>
        /// 触发战斗加速的事件.
        /// </summary>
        public void FireCombatAccelerateEvent()
        {
            if (CombatAccelerate != null)
            {
                CombatAccelerate();
            }
        }

        /// <summary>
        /// 触发战斗中开启自动战斗的事件.
        /// </summary>
        public void FireAutoSkillEvent()
        {
            if (AutoSkill != null)
            {
                AutoSkill();
            }
        }

        /// <summary>
        /// 触发点击对手查看其信息的事件.
        /// </summary>
        public void FireClickOpponentEvent()
        {
            if (ClickOpponent != null)
            {
                ClickOpponent();
            }
        }

        /// <summary>
        /// 触发远征中的战斗事件.
        /// </summary>
        public void FireExpeditionMeetMonsterEvent()
        {
            if (ExpeditionMeetMonster != null)
            {
                ExpeditionMeetMonster();
            }
        }

        /// <summary>
        /// handle当前角色设置完毕的事件.
        /// </summary>
        void handleOnCurrentCharacterSet()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            // A cleared character gives nothing to watch, so no setup is scheduled.
            if (currentCharacter == null)
            {
                return;
            }
            /// 监视当前玩家已完成新手引导的更改.
            currentCharacter.OnCompletedNewbieGuidesChanged += handleOnCompletedNewbieGuidesChanged;
        }

        /// <summary>
        /// handle当前玩家已完成新手引导改变的事件.
        /// </summary>
        void handleOnCompletedNewbieGuidesChanged()
        {
            // Setup runs first, then the handler unsubscribes itself, so guide scripts are
            // configured once for each character-set event rather than on every later change to
            // the completed list.
            updateGuideScripts();
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if (currentCharacter == null)
            {
                return;
            }
            currentCharacter.OnCompletedNewbieGuidesChanged -= handleOnCompletedNewbieGuidesChanged;
        }

        /// <summary>
        /// 根据当前角色完成的新手引导消息，控制新手引导脚本的自动开启.
        /// </summary>
        void updateGuideScripts()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if (currentCharacter == null)
            {
                return;
            }
            // Read once; membership in this list alone decides which guide scripts start enabled.
            System.Collections.Generic.List<int> currentCompletedNewbieGuides = currentCharacter.CompletedNewbieGuides;
            /// 遍历所有新手引导的ID.
            foreach (int guideID in NewbieGuideCore.Instance.GetAllNewbieGuideIDs())
            {
                string scriptString = NewbieGuideCore.Instance.GetNewbieGuideScript(guideID);
                // Components are looked up by the script name from the guide table, so an existing
                // component is reused and a new one is added only when none is attached.
                NewbieGuide guideScript = GetComponent(scriptString) as NewbieGuide;
                if (guideScript == null)
                {
                    guideScript = gameObject.AddComponent(scriptString) as NewbieGuide;
                }
                // A script name that yields no NewbieGuide component leaves that guide out
                // entirely.
                if (guideScript == null)
                {
                    continue;
                }
                guideScript.OnNewbieGuideFinished += handleOnNewbieGuideFinished;
                // Example: completed guides [1, 3] and guide IDs 1, 2, 3 leave only guide 2's
                // script enabled.
                guideScript.enabled = !currentCompletedNewbieGuides.Contains(guideID);
                guideScript.ID = guideID;
            }
        }

        /// <summary>
        /// handle新手引导结束的事件.
        /// </summary>
        void handleOnNewbieGuideFinished(int guideID)
        {
            // Ending a guide also ends its prerequisite guide, if one is still running.
            tryFinishPreGuide(guideID);
        }

        /// <summary>
        /// 尝试结束前置新手引导.
        /// </summary>
        void tryFinishPreGuide(int guideID)
        {
            int preGuideID = NewbieGuideCore.Instance.GetPreGuideID(guideID);
            // A guide with no prerequisite in the guide table ends here with nothing forced.
            if (!NewbieGuideCore.Instance.IsNewbieGuideExist(preGuideID))
            {
                return;
            }
            string scriptString = NewbieGuideCore.Instance.GetNewbieGuideScript(preGuideID);
            NewbieGuide primerGuideScript = GetComponent(scriptString) as NewbieGuide;
            // A disabled prerequisite is already completed or stopped, so it is not finished a
            // second time.
            if (!primerGuideScript.enabled)
            {
                return;
            }
            primerGuideScript.EnforceFinishGuide();
        }
    }
}
