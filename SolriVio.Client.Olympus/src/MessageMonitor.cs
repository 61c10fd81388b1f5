/*
 * Collects four kinds of gameplay events (completed-task rewards, level-ups, story-task
 * activations and module unlocks) from callbacks into queues, and releases them as panels or
 * effects from Update once the stage, combat state and open panels allow. The handlers attached in
 * Awake only enqueue. tryTriggerCachedEvents asks each queue's can-trigger gate and then dequeues.
 * isStoryTaskCompleted is shared gate state: activating a story task clears it and
 * SetStoryTaskCompleted sets it, and only module unlocks read it. The class also passes
 * force-comparison values to a panel, turns an expedition start into a stage change, and reports
 * successful payments to the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Client.Config;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
/// <summary>
/// Queues task rewards, level-ups, story dialogs and module unlocks, then shows them one per frame
/// each, only when the game state allows.
/// </summary>
public class MessageMonitor : MonoBehaviour
{
    private static MessageMonitor instance = null;

    public static MessageMonitor Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Snapshot of a completed task's rewards. The dictionaries are stored by reference, not
    /// copied.
    /// </summary>
    private struct EventTaskComplete
    {
        public int taskID;
        /// <summary>
        /// Reward amounts keyed by RewardType; only entries above zero count toward opening the
        /// panel.
        /// </summary>
        public Dictionary<RewardType, int> propBonus;
        /// <summary>
        /// Int-keyed item rewards; the same above-zero rule decides whether they show.
        /// </summary>
        public Dictionary<int, int> itemBonus;
    }

    /// <summary>
    /// Stats captured before the level-up, shown as the "before" values on the level-up panel.
    /// </summary>
    private struct EventLevelup
    {
        /// <summary>
        /// Level before the level-up, copied from CharacterBeforeLevelUpInfo.Level and copied back
        /// when the panel is shown.
        /// </summary>
        public int Level;

        public int TotalAtk;
        public int TotalHp;
        public int TotalDef;
        /// <summary>
        /// Filled from TotalMagicDef of CharacterBeforeLevelUpInfo and written back to that field
        /// in showCharacterLevelUpPanel.
        /// </summary>
        public int ToalMagicDef;

        public int Vitality;
        public int Force;
    }

    private struct EventActivateStoryTask
    {
        /// <summary>
        /// Looked up in StoryTaskCore only when the event fires, not when it is queued.
        /// </summary>
        public int storyTaskID;
    }

    private struct EventModuleUnlock
    {
        /// <summary>
        /// Matched with string Equals in IsModuleAboutToUnlocked and passed unchanged to the
        /// main-button effect and OnModuleUnlock.
        /// </summary>
        public string moduleName;
    }

    /// <summary>
    /// Read only by canTriggerModuleUnlockEvent; it is false from a story task's activation until
    /// SetStoryTaskCompleted.
    /// </summary>
    private bool isStoryTaskCompleted = false;

    private Queue<EventTaskComplete> taskCompletedQueue;
    /// <summary>
    /// Can hold several snapshots at once, but each release clears it, so one panel covers them
    /// all.
    /// </summary>
    private Queue<EventLevelup> levelupQueue;
    private Queue<EventActivateStoryTask> activateStoryTaskQueue;
    private Queue<EventModuleUnlock> moduleUnlockQueue;

    public event Action OnLevelChanged;

    /// <summary>
    /// Raised with the module name right after the main button starts its unlock effect.
    /// </summary>
    public event Action<string> OnModuleUnlock;

    #region Unity Events

    /// <summary>
    /// Handlers are attached here, not in OnEnable, so they stay attached while the component is
    /// disabled. CombatCore, StoryTaskCore, GameWorld and the payment callback singleton must
    /// already exist when this runs.
    /// </summary>
    private void Awake()
    {
        OlympusDebug.Assert(instance == null);
        instance = this;

        // The queues are created before any handler below is attached, because every handler
        // enqueues into them.
        taskCompletedQueue = new Queue<EventTaskComplete>();
        levelupQueue = new Queue<EventLevelup>();
        activateStoryTaskQueue = new Queue<EventActivateStoryTask>();
        moduleUnlockQueue = new Queue<EventModuleUnlock>();

        // Starts as true so module unlocks can show before any story task has been activated.
        isStoryTaskCompleted = true;

        TaskCompleted.OnTaskCompleted += handleTaskCompleteBonus;
        NoticeTeamForce.OnExecute += handleNoticeTeamForce;
        CombatCore.Instance.OnCombatFailed += handleOnCombatFailed;
        StoryTaskCore.Instance.OnStoryTaskActivated += handleActivateStoryTask;

        GameWorld.Instance.OnCurrentCharacterSet += handleCurrentCharacterSet;
        ExpeditionStart.OnExecute += handleExpeditionStart;

        TencentCallback.Instance.OnTencentPayCallback += onTencentPayCallback;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // The queues drain here, and also through the direct Update call in
        // handleActivateStoryTask.
        tryTriggerCachedEvents();
    }

    #endregion

    public bool HasLevelUpEvent
    {
        get
        {
            // Also true while a snapshot waits behind a closed gate, not only while its panel is
            // being shown.
            return levelupQueue.Count > 0;
        }
    }

    /// <summary>
    /// Only checks pending events; it returns false once an unlock has already been shown.
    /// </summary>
    public bool IsModuleAboutToUnlocked(string moduleName)
    {
        // Linear scan of pending unlocks; the same name may be queued more than once.
        foreach (EventModuleUnlock ev in moduleUnlockQueue)
        {
            if (ev.moduleName.Equals(moduleName))
            {
                return true;
            }
        }

        return false;
    }

    public bool HasNpcModuleToBeUnlocked()
    {
        foreach (EventModuleUnlock ev in moduleUnlockQueue)
        {
            // Checks each pending module's entry type and returns on the first Npc match.
            if (ModuleUnlockCore.Instance.GetModuleUnlockEntryType(ev.moduleName) == ModuleUnlockEntryType.Npc)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Public way to reopen the module-unlock gate that handleActivateStoryTask closes.
    /// </summary>
    public void SetStoryTaskCompleted()
    {
        isStoryTaskCompleted = true;
    }

    /// <summary>
    /// Each queue releases at most one event per frame, and only when its gate allows. Reward
    /// panels therefore come before module unlocks, because canTriggerModuleUnlockEvent waits for
    /// taskCompletedQueue to empty.
    /// </summary>
    private void tryTriggerCachedEvents()
    {
        if (taskCompletedQueue.Count > 0)
        {
            if (canTriggerTaskCompleteBonusEvent())
            {
                // Rewards dequeue even while an earlier reward panel is still open, because this
                // gate does not check the task-complete panel.
                EventTaskComplete eventInfo = taskCompletedQueue.Dequeue();
                triggerTaskCompleteBonusEvent(eventInfo);
            }
        }

        if (levelupQueue.Count > 0)
        {
            if (canTriggerLevelupEvent())
            {
                EventLevelup eventInfo = levelupQueue.Dequeue();
                triggerLevelupEvent(eventInfo);
                // Several level-ups gained together show as one panel. Only the oldest snapshot is
                // kept, so the panel's "before" stats come from the first level gained.
                levelupQueue.Clear();
            }
        }

        // Story dialogs wait for both the reward and level-up panels to close.
        if (activateStoryTaskQueue.Count > 0)
        {
            if (canTriggerActivateStoryTaskEvent())
            {
                EventActivateStoryTask eventInfo = activateStoryTaskQueue.Dequeue();
                triggerActivateStoryTaskEvent(eventInfo);
            }
        }

        // Trace: with two rewards and one unlock queued and the gates open, frames 1 and 2 each
        // release a reward. The unlock stays queued until at least frame 3, and after that until
        // no GUI or panel is open.
        if (moduleUnlockQueue.Count > 0)
        {
            if (canTriggerModuleUnlockEvent())
            {
                EventModuleUnlock eventInfo = moduleUnlockQueue.Dequeue();
                triggerModuleUnlockMessageEvent(eventInfo);
            }
        }
    }

    private void handleLevelChanged(CharacterBeforeLevelUpInfo info)
    {
        // A level-up that arrives with no current character is dropped instead of queued.
        Character character = GameWorld.Instance.CurrentCharacter;
        if (character == null)
        {
            return;
        }

        // Copies the before-stats field by field, because the caller's info object is not kept.
        EventLevelup eventInfo = new EventLevelup
        {
            Level = info.Level,
            TotalAtk = info.TotalAtk,
            TotalHp = info.TotalHp,
            TotalDef = info.TotalDef,
            ToalMagicDef = info.TotalMagicDef,
            Vitality = info.Vitality,
            Force = info.Force,
        };

        levelupQueue.Enqueue(eventInfo);
    }

    private void handleStoryTaskCompleted()
    {
        isStoryTaskCompleted = true;
    }

    private void handleCurrentCharacterSet()
    {
        Character character = GameWorld.Instance.CurrentCharacter;
        if (character == null)
        {
            return;
        }

        // Subscribes each time a current character is set and never unsubscribes. Setting the same
        // character twice would queue each level-up twice.
        character.OnLevelChanged += handleLevelChanged;
    }

    private void handleExpeditionStart()
    {
        // The pending ExpeditionStart online operation is completed before the stage change.
        OperationCore.Instance.CompleteOnlineOperation(OperationType.ExpeditionStart);

        GameStageManager.Instance.ChangeStage(StageTag.Expedition);
    }

    /// <summary>
    /// A failed payment result is ignored. A successful one sends payResult.saveNum to the server
    /// as it is.
    /// </summary>
    private void onTencentPayCallback(bool success, TencentPayResult payResult)
    {
        if (!success)
        {
            return;
        }

        NetworkCore.Instance.Send(SolriVio.Message.ReportTencentPayInfo.Build(payResult.saveNum));
    }

    private void handleTaskCompleteBonus(
            int taskID,
            Dictionary<RewardType, int> propBonus,
            Dictionary<int, int> itemBonus)
    {
        EventTaskComplete taskCompleteInfo = new EventTaskComplete
        {
            taskID = taskID,
            propBonus = propBonus,
            itemBonus = itemBonus,
        };

        taskCompletedQueue.Enqueue(taskCompleteInfo);

        // Unlocks are queued after the reward event, so an unlock always waits for that reward
        // panel. "Pet" unlocks are never announced here.
        List<string> unlockedModuleNames = ModuleUnlockCore.Instance.GetUnlockedModuleNamesForTaskID(taskID);
        // Every unlocked module except "Pet" gets its own event, in the order the list returns
        // them.
        foreach (string name in unlockedModuleNames)
        {
            if (name == "Pet")
            {
                continue;
            }

            var moduleUnlockInfo = new EventModuleUnlock
            {
                moduleName = name,
            };

            moduleUnlockQueue.Enqueue(moduleUnlockInfo);
        }
    }

    private void handleActivateStoryTask(int storyTaskID)
    {
        EventActivateStoryTask eventInfo = new EventActivateStoryTask
        {
            storyTaskID = storyTaskID,
        };

        // Blocks module unlocks until SetStoryTaskCompleted is called.
        isStoryTaskCompleted = false;
        activateStoryTaskQueue.Clear(); // 避免出现醉酒任务一次被激活两个的情形
        activateStoryTaskQueue.Enqueue(eventInfo);

        // Runs the whole trigger pass immediately, so the dialog can open in the same frame, and
        // any other eligible queue also advances.
        Update();
    }

    private void handleNoticeTeamForce(TeamForce attackerForce, TeamForce defenderForce)
    {
        // The panel is only given the values here; it is not opened.
        ForceComparisonPanelGUIBehaviour forcePanel = 
            (GUIResource.GetGUIBehaviour(GUIPanel.ForceComparison) as ForceComparisonPanelGUIBehaviour);
        forcePanel.SetComparisonForceValue(attackerForce, defenderForce);
    }

    /// <summary>
    /// Does the same as handleNoticeTeamForce: a failed combat refreshes the comparison values
    /// without opening the panel.
    /// </summary>
    private void handleOnCombatFailed(TeamForce attackerForce, TeamForce defenderForce)
    {
        ForceComparisonPanelGUIBehaviour forcePanel = 
            (GUIResource.GetGUIBehaviour(GUIPanel.ForceComparison) as ForceComparisonPanelGUIBehaviour);
        forcePanel.SetComparisonForceValue(attackerForce, defenderForce);
    }

    #region Test states for trigger events

    /// <summary>
    /// Reward gate: waits for the dialog panel to close, for a city town or grid stage, for combat
    /// to end, and for no mission or expedition to be at its finishing step. It does not wait on
    /// GUIManager.HasGUI.
    /// </summary>
    private bool canTriggerTaskCompleteBonusEvent()
    {
        var dialogGUI = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
        if (dialogGUI != null && dialogGUI.gameObject.activeSelf)
        {
            return false;
        }

        if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown)
            && !GameStageManager.Instance.IsAtGridStage())
        {
            return false;
        }

        if (CombatMonitor.Instance.IsInCombat)
        {
            return false;
        }

        // Because && binds tighter than ||, this reads as (mission finishing) or (expedition
        // finishing).
        IGameStage stage = GameStageManager.Instance.CurrentStage;
        if (stage is MissionStage
            && (stage as MissionStage).ReachToFinishingStep
            || stage is ExpeditionStage
            && (stage as ExpeditionStage).ReachToFinishingStep)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Level-up gate: the same stage, combat and finishing-step checks as the reward gate, plus
    /// waiting for the task-complete panel and for GUIManager.HasGUI to be false.
    /// </summary>
    private bool canTriggerLevelupEvent()
    {
        var taskCompleteGUI = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
        if (taskCompleteGUI != null && taskCompleteGUI.gameObject.activeSelf)
        {
            return false;
        }

        if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown)
            && !GameStageManager.Instance.IsAtGridStage())
        {
            return false;
        }

        if (CombatMonitor.Instance.IsInCombat)
        {
            return false;
        }

        IGameStage stage = GameStageManager.Instance.CurrentStage;
        if (stage is MissionStage
            && (stage as MissionStage).ReachToFinishingStep
            || stage is ExpeditionStage
            && (stage as ExpeditionStage).ReachToFinishingStep)
        {
            return false;
        }

        if (GUIManager.Instance.HasGUI)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Story gate: waits for the task-complete and level-up panels and for the shared stage checks,
    /// but not for HasGUI or the dialog panel.
    /// </summary>
    private bool canTriggerActivateStoryTaskEvent()
    {
        var taskCompleteGUI = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
        if (taskCompleteGUI != null && taskCompleteGUI.gameObject.activeSelf)
        {
            return false;
        }

        var levelupGUI = GUIResource.GetGUIBehaviour(GUIPanel.CharacterLevelUp);
        if (levelupGUI != null && levelupGUI.gameObject.activeSelf)
        {
            return false;
        }

        if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown)
            && !GameStageManager.Instance.IsAtGridStage())
        {
            return false;
        }

        if (CombatMonitor.Instance.IsInCombat)
        {
            return false;
        }

        IGameStage stage = GameStageManager.Instance.CurrentStage;
        if (stage is MissionStage
            && (stage as MissionStage).ReachToFinishingStep
            || stage is ExpeditionStage
            && (stage as ExpeditionStage).ReachToFinishingStep)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Strictest gate: a suitable stage, an empty reward queue, no GUI, none of the three panels
    /// active, and a completed story task.
    /// </summary>
    private bool canTriggerModuleUnlockEvent()
    {
        if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown)
            && !GameStageManager.Instance.IsAtGridStage())
        {
            return false;
        }

        /* 任务完成奖励面板，以及玩家升级面板的显示状态 */
        if (taskCompletedQueue.Count > 0)
        {
            return false;
        }

        if (GUIManager.Instance.HasGUI)
        {
            return false;
        }

        var taskCompleteGUI = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
        if (taskCompleteGUI != null && taskCompleteGUI.gameObject.activeSelf)
        {
            return false;
        }

        var levelupGUI = GUIResource.GetGUIBehaviour(GUIPanel.CharacterLevelUp);
        if (levelupGUI != null && levelupGUI.gameObject.activeSelf)
        {
            return false;
        }

        var dialogGUI = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
        if (dialogGUI != null && dialogGUI.gameObject.activeSelf)
        {
            return false;
        }

        if (!isStoryTaskCompleted)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Trigger events

    /// <summary>
    /// The event is consumed even when every reward is zero or the dictionaries are empty, and in
    /// that case no panel opens. Null dictionaries would throw here.
    /// </summary>
    private void triggerTaskCompleteBonusEvent(EventTaskComplete taskCompleteInfo)
    {
        bool hasRewardRecord = false;

        // Example: a propBonus whose values are all 0 and an itemBonus with one entry of 2. The
        // first loop finds nothing, the second finds 2 > 0, and the panel opens.
        foreach (var pair in taskCompleteInfo.propBonus)
        {
            if (pair.Value > 0)
            {
                hasRewardRecord = true;
                break;
            }
        }

        foreach (var pair in taskCompleteInfo.itemBonus)
        {
            if (pair.Value > 0)
            {
                hasRewardRecord = true;
                break;
            }
        }

        if (!hasRewardRecord)
        {
            return;
        }

        // The panel's data is set before OpenGUI, so it opens already showing this task's rewards.
        var taskCompletePanel = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete) as TaskCompletePanelGUIBehaviour;
        taskCompletePanel.UpdateTaskBonusInfo(taskCompleteInfo.taskID, taskCompleteInfo.propBonus, taskCompleteInfo.itemBonus);

        GUIManager.Instance.OpenGUI(GUITab.TaskComplete);
    }

    private void triggerLevelupEvent(EventLevelup levelupInfo)
    {
        // At this point the snapshot has already been dequeued and the queue cleared, so a missing
        // character here discards the level-up display.
        Character character = GameWorld.Instance.CurrentCharacter;
        if (character == null)
        {
            return;
        }

        GameObject goCharacter = CharacterManager.Instance.MyCharacter;
        if (goCharacter == null)
        {
            return;
        }

        // The panel opens before the effect loads. OnLevelChanged fires only when the effect
        // resource completes, after one clip length (seconds × 1000 gives milliseconds; a 1.5 s
        // clip gives 1500 ms).
        showCharacterLevelUpPanel(levelupInfo);

        // Create effect object
        const string EFFECT_RES_PATH = "Effect_Other_001_01";

        var effectLevelUpResource = new EffectResource(EFFECT_RES_PATH);
        effectLevelUpResource.OnComplete +=
            () =>
            {
                // The effect is parented to the character at its local origin and given the
                // character's layer, so it follows and renders with the character.
                GameObject goEffect = effectLevelUpResource.Resource;

                goEffect.transform.parent = goCharacter.transform;
                goEffect.transform.localPosition = new Vector3(0, 0, 0);
                goEffect.SetLayer(goCharacter.layer);
                goEffect.SetActive(true);
                
                // Play effect sound and effect

                goEffect.animation.Play();
                // The effect prefab must carry an AudioSource; its clip is played through
                // AudioPlayer instead of by the source itself.
                AudioSource audioSource = goEffect.GetComponent<AudioSource>();

                AudioPlayer.PlaySound(audioSource.clip);

                // 5 seconds later destroy
                UnityEngine.Object.Destroy(goEffect, 5.0f);

                // One animation duration later send signal

                Timer.SetTimer(goEffect.animation.clip.length * 1000,
                               (object sender, System.Timers.ElapsedEventArgs e) =>
                               {
                                   // Runs from the timer's callback, one clip length after the
                                   // effect starts.
                                   if (OnLevelChanged != null)
                                   {
                                       OnLevelChanged();
                                   }
                               });
            };
    }

    private void triggerActivateStoryTaskEvent(EventActivateStoryTask taskInfo)
    {
        // An unknown story task ID drops the event, but isStoryTaskCompleted stays false, so
        // module unlocks remain blocked.
        StoryTask taskConfig = StoryTaskCore.Instance.GetStoryTaskConfig(taskInfo.storyTaskID);
        if (taskConfig == null)
        {
            return;
        }

        // The dialog is opened first and then filled with the config's dialogs, Bonus and
        // ItemBonus through StartDialogue.
        GUIManager.Instance.OpenGUI(GUITab.Dialog);

        var dialogGUI = GUIResource.GetGUIBehaviour(GUIPanel.Dialog) as DialogPanelGUIBehaviour;
        dialogGUI.StartDialogue(
            taskConfig.Dialogs,
            taskConfig.Bonus,
            taskConfig.ItemBonus);
    }

    private void triggerModuleUnlockMessageEvent(EventModuleUnlock moduleUnlockInfo)
    {
        // The main button's effect plays before the OnModuleUnlock listeners are told.
        var mainButtonGUI = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
        mainButtonGUI.PlayUnlockModuleEffect(moduleUnlockInfo.moduleName);

        if (OnModuleUnlock != null)
        {
            OnModuleUnlock(moduleUnlockInfo.moduleName);
        }
    }

    #endregion

    private void showCharacterLevelUpPanel(EventLevelup levelupInfo)
    {
        // Turns the snapshot back into a CharacterBeforeLevelUpInfo, the type the panel takes.
        CharacterBeforeLevelUpInfo info = new CharacterBeforeLevelUpInfo()
        {
            Level = levelupInfo.Level,

            TotalAtk = levelupInfo.TotalAtk,
            TotalHp = levelupInfo.TotalHp,
            TotalDef = levelupInfo.TotalDef,
            TotalMagicDef = levelupInfo.ToalMagicDef,

            Vitality = levelupInfo.Vitality,
            Force = levelupInfo.Force,
        };

        var levelupPanel = GUIResource.GetGUIBehaviour(GUIPanel.CharacterLevelUp) as CharacterLevelUpPanelGUIBehaviour;
        // The before-stats are set on the panel before it opens, so they show on its first
        // display.
        levelupPanel.SetAttributeBeforeLevelUp(info);

        GUIManager.Instance.OpenGUI(GUITab.CharacterLevelUp);
    }
}
}
