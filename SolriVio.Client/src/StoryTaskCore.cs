/*
 * Decides when the current character's story task fires. Init loads StoryTask rows by ID and
 * subscribes to TaskCompleted. Three entry points (entering a city town, meeting a monster,
 * completing a task) each check the task's trigger string and confirm that its related main-line
 * task is already complete. When every check passes, they send a SubmitStoryTask request and raise
 * OnStoryTaskActivated with the story task ID.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Message;

namespace SolriVio.Client
{
	public class StoryTaskCore 
	{
		static readonly StoryTaskCore instance = new StoryTaskCore();

		Dictionary<int, SolriVio.Client.Config.StoryTask> storyTaskConfigs;

		public StoryTaskCore()
		{
			storyTaskConfigs = new Dictionary<int, SolriVio.Client.Config.StoryTask> ();
		}

		public static StoryTaskCore Instance 
		{
			get 
			{
				return instance;
			}
		}

		public event Action<int> OnStoryTaskActivated;

		/// <summary>
		/// Until Init runs the lookup is empty, so every Fire method returns early; a second call
		/// throws in loadTaskConfigs on IDs already present.
		/// </summary>
		public void Init()
		{
			loadTaskConfigs ();

			Command.TaskCompleted.OnTaskCompleted += handleOnTaskCompleted;
		}

		public SolriVio.Client.Config.StoryTask GetStoryTaskConfig(int taskID)
		{
			if (!storyTaskConfigs.ContainsKey (taskID)) 
			{
				return null;
			}

			return storyTaskConfigs [taskID];
		}

		public void FireEnterCityTownEvent()
		{
			Character user = GameWorld.Instance.CurrentCharacter;
			int storyTaskID = user.CurrentStoryTask;
			SolriVio.Client.Config.StoryTask storyTaskConfig = GetStoryTaskConfig (storyTaskID);
			if (storyTaskConfig == null) 
			{
				return;
			}

			string trigger = storyTaskConfig.DialogTriggerCondition;
			if (trigger != "EnterCityTown") 
			{
				return;
			}

			if (!TaskCore.Instance.AlreadyCompleteTask(storyTaskConfig.RelativeMainLineTask)) 
			{
				return;
			}

			// The server request is sent first, and the local event is raised right after Send
			// returns.
			byte[] request = Message.SubmitStoryTask.Build ();
			NetworkCore.Instance.Send(request, null);

			activateStoryTask (storyTaskID);
		}

		public void FireMeetMonsterEvent(int missionStage, int step)
		{
			Character user = GameWorld.Instance.CurrentCharacter;
			int storyTaskID = user.CurrentStoryTask;
			SolriVio.Client.Config.StoryTask storyTaskConfig = GetStoryTaskConfig (storyTaskID);
			if (storyTaskConfig == null) 
			{
				return;
			}

			string trigger = storyTaskConfig.DialogTriggerCondition;
			if (trigger == null) 
			{
				return;
			}
			// A trigger such as "MeetBoss:3" splits into two parts; any other part count,
			// including a plain "EnterCityTown", stops here.
			string[] triggerItems = trigger.Split (new char[]{ ':' });
			if (triggerItems.Length != 2) 
			{
				return;
			}

			if (triggerItems [0] != "MeetBoss") 
			{
				return;
			}

			// Convert.ToInt32 throws FormatException when the part after the colon is not a
			// number, as in "MeetBoss:x".
			int bossStage = Convert.ToInt32 (triggerItems [1]);
			if (bossStage != missionStage) 
			{
				return;
			}

			// For the trigger "MeetBoss:3", the task fires only when missionStage is 3 and step
			// equals the boss step MissionCore reports for stage 3.
			int bossStep = MissionCore.Instance.GetBossStep (missionStage);
			if (step != bossStep) 
			{
				return;
			}

			if (!TaskCore.Instance.AlreadyCompleteTask(storyTaskConfig.RelativeMainLineTask)) 
			{
				return;
			}

			byte[] request = Message.SubmitStoryTask.Build ();
			NetworkCore.Instance.Send(request, null);

			activateStoryTask (storyTaskID);
		}

		void loadTaskConfigs()
		{
			SolriVio.Client.Config.StoryTask[] configs = ConfigManager.Instance.GetConfig<SolriVio.Client.Config.StoryTask [] > ();
			foreach (var config in configs) 
			{
				storyTaskConfigs.Add(config.ID, config);
			}
		}

		void activateStoryTask(int taskID)
		{
			if (OnStoryTaskActivated != null) 
			{
				OnStoryTaskActivated (taskID);
			}
		}

		/// <summary>
		/// Runs on every TaskCompleted broadcast once Init has subscribed it. Module unlocks are
		/// handled first, so they apply even when no story task follows.
		/// </summary>
		void handleOnTaskCompleted (int taskID, Dictionary<RewardType, int> bonusInfo, Dictionary<int, int> soulOfHeroInfo)
		{
			Character user = GameWorld.Instance.CurrentCharacter;
			if (user == null) 
			{
				return;
			}

			List<string> moduleNames = ModuleUnlockCore.Instance.GetUnlockedModuleNamesForTaskID (taskID);
			foreach (var module in moduleNames) 
			{
				if (module == "HallowPower") 
				{
					user.RefreshCanInstallItemForCurrent ();
				}
			}

			int storyTaskID = user.CurrentStoryTask;
			SolriVio.Client.Config.StoryTask storyTaskConfig = GetStoryTaskConfig (storyTaskID);
			if (storyTaskConfig == null) 
			{
				return;
			}

			string trigger = storyTaskConfig.DialogTriggerCondition;
			// Unlike the other triggers, an empty string also passes here; a null trigger equals
			// neither value and returns.
			if (trigger != "CompleteTask" && trigger != string.Empty) 
			{
				return;
			}

			if (!TaskCore.Instance.AlreadyCompleteTask(storyTaskConfig.RelativeMainLineTask)) 
			{
				return;
			}

			byte[] request = Message.SubmitStoryTask.Build ();
			NetworkCore.Instance.Send(request, null);

			activateStoryTask (storyTaskID);
		}
	}
}
