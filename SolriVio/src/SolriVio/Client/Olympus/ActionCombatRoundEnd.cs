/*
 * Reports the end of a combat round, with its counter from the data, and finishes inside Startup,
 * so the action completes in a single call.
 */
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;

using StringDictionary = System.Collections.Generic.Dictionary<string, object>;
namespace SolriVio.Client.Olympus
{
	public class ActionCombatRoundEnd : BaseAction
	{
		int roundCounter;

		public ActionCombatRoundEnd(StringDictionary actionData, CombatScenarioPlayer player)
			: base(actionData, player)
		{
			// "roundCounter" must be present and hold a boxed int.
			roundCounter = (int)actionData["roundCounter"];
		}

		public override void Startup()
		{
			DidActionStartup();
			// The round-ended event is fired between startup and finish, so listeners run while
			// this action is still in its Startup state.
			Player.FireCombatRoundEnded(roundCounter);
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
