/*
 * Shows a combat tip tied to an actor. The text comes from the "tip" entry, and the action fires
 * it and finishes within Startup.
 */
using System.Collections.Generic;
using StringDictionary = System.Collections.Generic.Dictionary<string, object>;

namespace SolriVio.Client.Olympus
{
	public class ActionCombatTip : ActorAction
	{
		string tip;

		public ActionCombatTip(StringDictionary actionData, CombatScenarioPlayer player)
			: base(actionData, player)
		{
			// "tip" is required; a missing key throws, and a non-string value fails the cast.
			tip = (string)actionData["tip"];
		}
	
		public override void Startup()
		{
			DidActionStartup();
			Player.FireCombatTipEvent(ActorUID, tip);
			DidActionFinished();
		}

		public override void Update()
		{
		}

		public override void PreloadResource()
		{
			DidPreloadResourceStart();
			DidResourcePreloaded();
		}

		public override void Dispose()
		{
		}
	}
}
