/*
 * Applies the status change given by "statusName" and "duration" to the actor and finishes in
 * Startup.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
	public class ActionUpdateStatusInfo : ActorAction
	{
		private string statusName;
		private int duration;
		
		public ActionUpdateStatusInfo (Dictionary<string, object> actionData, CombatScenarioPlayer player) : base(actionData, player)
		{
			// 获得效果名字和效果持续回合.
			statusName = (string)actionData["statusName"];
			duration = (int)actionData["duration"];
		}

		public override void PreloadResource ()
		{
			DidPreloadResourceStart();
			DidResourcePreloaded();
		}

		public override void Startup ()
		{
			DidActionStartup();
			
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			// For a status the actor already has, duration 0 clears it, a positive value updates
			// it, and a negative value is ignored. A new status is applied with whatever duration
			// was given.
			if (actor.StatusInfos.ContainsKey(statusName)) { // 如果是之前存在的buff效果.
				if (duration == 0) {
					actor.ClearStatus(statusName);
				} else if (duration > 0) {
					actor.UpdateStatusInfo(statusName, duration);
				}
			} else { // 是新出的buff效果.
				actor.ApplyStatus(statusName, duration);
			}
			
			DidActionFinished();
		}

		public override void Update ()
		{
		}

		public override void Dispose ()
		{
		}
	}
}
