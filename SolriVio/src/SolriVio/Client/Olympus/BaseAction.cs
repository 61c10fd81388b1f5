/*
 * Holds the data shared by every scenario action and enforces a fixed lifecycle: Init,
 * ResourcePreloadStart, ResourcePreloaded, Startup, Finished. Subclasses move through it by
 * calling the Did methods in that order from PreloadResource, Startup and their later callbacks.
 * CanDispose is true only once the action has reached Finished.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// 基本行为类，战斗剧本里所有类型的行为类（例如移动，播放动画等）皆是继承自它。
	/// </summary>
	public abstract class BaseAction
	{	
		protected Dictionary<string, object> actionData;
		private string actionType;
		private CombatScenarioPlayer player;
		private ActionState state;
		
		public BaseAction (Dictionary<string, object> actionData, CombatScenarioPlayer player)
		{
			CurrentState = ActionState.Init;
			
			this.actionData = actionData;
			this.player = player;
			// A missing "action" key throws KeyNotFoundException.
			actionType = (string)actionData["action"];
		}
		
		/// <summary>
		/// 获得Action当前状态.
		/// </summary>
		/// <value>状态</value>
		public ActionState CurrentState {
			get { return state; }
			protected set { state = value; }
		}
		
		/// <summary>
		/// 获得Action数据，由Json数据转换而来.
		/// </summary>
		/// <value>数据集合</value>
		public Dictionary<string,object> ActionData {
			get { return actionData; }
		}
		
		/// <summary>
		/// 获得Action类型，类型和战斗剧本里Action一一对应.
		/// </summary>
		/// <value>Action类型</value>
		public string ActionType {
			get { return actionType; }
		}

		/// <summary>
		/// 战斗剧本播放器.
		/// </summary>	
		/// <value>战斗剧本播放器.</value>
		public CombatScenarioPlayer Player {
			get { return player; }
		}
		
		public void DidPreloadResourceStart() {
			// Each Did method advances exactly one step and asserts the state before it. Skipping
			// or repeating a step, such as reporting the preload twice, trips the assert.
			OlympusDebug.Assert(CurrentState == ActionState.Init);
			CurrentState = ActionState.ResourcePreloadStart;
		}
		
		
		public void DidResourcePreloaded() {
			OlympusDebug.Assert(CurrentState == ActionState.ResourcePreloadStart);
			CurrentState = ActionState.ResourcePreloaded;
		}
		
		public void DidActionStartup() {
			OlympusDebug.Assert(CurrentState == ActionState.ResourcePreloaded);
			CurrentState = ActionState.Startup;
		}
		
		public void DidActionFinished() {
			OlympusDebug.Assert(CurrentState == ActionState.Startup);
			CurrentState = ActionState.Finished;
		}
		
		/// <summary>
		/// Virtual so that a subclass can change when disposal is allowed.
		/// </summary>
		public virtual bool CanDispose() {
			return CurrentState == ActionState.Finished;
		}

		/// <summary>
		/// 加载Action所需的资源数据.
		/// </summary>
		public abstract void PreloadResource();
		
		/// <summary>
		/// 开始执行Action行为.
		/// </summary>
		public abstract void Startup();
		
		/// <summary>
		/// 更新个Action.
		/// </summary>
		public abstract void Update();

		/// 释放掉Action占有的资源，释放掉之前，该Action对象必现为Finished状态。
		public abstract void Dispose();
	}
}
