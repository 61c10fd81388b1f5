/*
 * Loads task configs into a lookup by ID and a list kept in config order, and gathers by
 * reflection every class implementing ITaskRule. Queries for a task's mission, goal text or brief
 * pass its Goal and CompleteRule to each rule in turn until one claims it. Progress questions
 * compare the character's current mainline task with others by position in the ordered list. Init
 * must run before any query; until then both collections are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using JsonFx.Json;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Client.TaskRule;
using SolriVio.Message;

namespace SolriVio.Client
{
    public class TaskCore
    {
        private readonly static TaskCore _instance = new TaskCore();
        public static TaskCore Instance
        {
            get { return _instance; }
        }

        protected Dictionary<int, Task> taskConfigs = null;

        private List<ITaskRule> taskRules = null;
        public TaskCore()
        {
            taskRules = new List<ITaskRule>();
            taskConfigs = new Dictionary<int, Task>();
            taskIDList = new List<int>();
        }

        /// <summary>
        /// Configs load before rules; running Init twice adds the same IDs again, and
        /// Dictionary.Add throws on duplicate keys, as it also does for an ID repeated in the
        /// config.
        /// </summary>
        public void Init()
        {
            loadTaskConfigs();
            loadSubModules();
        }

        public Task GetTaskConfig(int taskID)
        {
            if (!taskConfigs.ContainsKey(taskID))
                return null;

            return taskConfigs[taskID];
        }

        public string GetTaskPrompt(int taskID)
        {
            Task task = GetTaskConfig(taskID);
            if (task == null)
                return string.Empty;

            return task.Prompt;
        }

        /// <summary>
        /// The first rule whose pattern matches wins; -1 stays when the task is missing or no rule
        /// matches, and GetTaskMissionName passes it on as is.
        /// </summary>
        public int GetTaskMissionID(int taskID)
        {
            Task task = GetTaskConfig(taskID);
            int missionID = -1;
            if (task == null)
                return missionID;

            foreach (var rule in taskRules)
            {
                if (rule.ParseTaskMissionID(task.Goal, task.CompleteRule, ref missionID))
                    break;
            }

            return missionID;
        }

        public string GetTaskMissionName(int taskID)
        {
            int mission = GetTaskMissionID(taskID);
            return MissionCore.Instance.GetMissionNameByStage(mission);
        }

        public string GetTaskGoal(int taskID, bool isComplete = false)
        {
            Task task = GetTaskConfig(taskID);
            string goal = string.Empty;

            if (task == null)
                return goal;

            // Rules are tried in the order reflection found them; if none matches, the goal stays
            // empty.
            foreach (var rule in taskRules)
            {
                if (rule.ParseTaskGoal(task.Goal, task.CompleteRule, ref goal, isComplete))
                    break;
            }

            return goal;
        }

        public string GetTaskBrief(int taskID)
        {
            Task task = GetTaskConfig(taskID);
            string brief = string.Empty;

            if (task == null)
                return brief;

            foreach (var rule in taskRules)
            {
                if (rule.ParseTaskBrief(task.Goal, task.CompleteRule, ref brief))
                    break;
            }

            return brief;
        }

        /// <summary>
        /// True for the current mainline task or any task placed before it in config order.
        /// </summary>
        public bool IsTaskAssigned(int taskID)
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            if (taskID == player.CurrentMainlineTask)
                return true;

            if (AlreadyCompleteTask(taskID))
                return true;

            return false;
        }

        public bool AlreadyCompleteTask(int taskID)
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            int currentTaskID = player.CurrentMainlineTask;

            if (!taskConfigs.ContainsKey(taskID))
                return false;

            // Positions come from config order: with tasks [101, 102, 103] and current 103, task
            // 101 gives 2 > 0, so true; an unknown current task gives -1 and so false.
            int currentTaskIndex = taskIDList.IndexOf(currentTaskID);
            int taskIndex = taskIDList.IndexOf(taskID);

            if (currentTaskIndex > taskIndex)
                return true;

            return false;
        }

        public Dictionary<string, int> GetTaskBonus(int taskID)
        {
            Task task = GetTaskConfig(taskID);
            if (task == null)
                return null;

            return task.Bonus;
        }

        public List<ItemBonusInfo> GetTaskItemBonus(int taskID)
        {
            Task task = GetTaskConfig(taskID);
            if (task == null)
                return null;

            return task.ItemBonus;
        }

        /// <summary>
        /// Reports the character's completed flag only when the current task has a config;
        /// otherwise false.
        /// </summary>
        public bool IsCurrentTaskCompleted()
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            Task task = GetTaskConfig(player.CurrentMainlineTask);

            if (task == null)
                return false;

            return player.IsTaskCompleted;
        }

        #region Calculate Global Task Bonus
        /// <summary>
        /// Task IDs in the order the config listed them, the order AlreadyCompleteTask and
        /// GetNextBonusTask treat as progression.
        /// </summary>
        private List<int> taskIDList = null;

        /// <summary>
        /// Scans from the current task inclusive for the first task whose bonus values sum above
        /// zero; with bonus sums [0, 0, 50] starting at index 0 it returns the third ID. If none
        /// qualifies or the ID is unknown, the input comes back.
        /// </summary>
        public int GetNextBonusTask(int currentTaskID)
        {
            if (!taskIDList.Contains(currentTaskID))
                return currentTaskID;

            int currentTaskIdx = taskIDList.IndexOf(currentTaskID);
            int nextBonusTask = currentTaskID;

            for (int i = currentTaskIdx; i < taskIDList.Count; i++)
            {
                int taskID = taskIDList[i];
                Dictionary<string, int> bonus = GetTaskBonus(taskID);
                if (bonus != null && bonus.Values.Sum() > 0)
                {
                    nextBonusTask = taskID;
                    break;
                }
            }

            return nextBonusTask;
        }

        #endregion

        /// <summary>
        /// Instantiates each class in every loaded assembly that implements ITaskRule, through its
        /// parameterless constructor; the interface itself is skipped because it is not a class.
        /// </summary>
        private void loadSubModules()
        {
            var domain = AppDomain.CurrentDomain;
            Assembly[] asmbys = domain.GetAssemblies();
            foreach (var asmby in asmbys)
            {
                foreach (Type t in asmby.GetTypes())
                {
                    if (!t.IsClass) continue;
                    if (!typeof(ITaskRule).IsAssignableFrom(t))
                        continue;
                    ITaskRule rule = (ITaskRule)Activator.CreateInstance(t);
                    taskRules.Add(rule);
                }
            }
        }

        /// <summary>
        /// The array order from ConfigManager becomes the order of taskIDList.
        /// </summary>
        private void loadTaskConfigs()
        {
            Task[] configs = ConfigManager.Instance.GetConfig<Task[]>();
            foreach (Task config in configs)
            {
                taskConfigs.Add(config.ID, config);
                taskIDList.Add(config.ID);
            }
        }
    }
}
