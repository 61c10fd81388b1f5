/*
 * Adds "cureValue" to the actor's HP and then finishes. When the previous action was
 * "actorUpdated" or "receiveDamage", the heal and the finish are deferred through Timer.SetTimer
 * with 1000. Otherwise they happen at once in Startup.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class ActionReceiveCure : ActorAction
	{	
		private int cureValue;
		private string lastAction;
		
		public ActionReceiveCure (Dictionary<string,object> actionData, CombatScenarioPlayer player) : base (actionData, player)
		{
			// 接收治疗值.
			cureValue = (int)actionData["cureValue"];
			// 上次的动作.
			lastAction = (string)actionData["lastAction"];
		}
		
		public override void PreloadResource ()
		{
			DidPreloadResourceStart ();
			DidResourcePreloaded ();
		}
		
		public override void Startup ()
		{
			DidActionStartup();
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			if (lastAction == "actorUpdated" || lastAction == "receiveDamage") {
				Timer.SetTimer(1000, (object s, System.Timers.ElapsedEventArgs e) =>	{
					doRecieveCureAction(actor);
				}, false);
			} else {
				doRecieveCureAction(actor);
			}
		}
		
		public override void Dispose ()
		{	
		}
		
		public override void Update ()
		{
		}
		
		private void doRecieveCureAction(CombatActor actor) {
			// The heal is applied with a null source, whereas ActionCure passes its caster's UID.
			actor.AddHp(cureValue, null);	
			DidActionFinished();
		}
	}
}
