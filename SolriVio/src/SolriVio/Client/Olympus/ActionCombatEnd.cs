/*
 * Ends the combat. It keeps the outcome read from the action data, waits about one second of
 * wall-clock time after Startup, then finishes and reports the outcome to the player.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using StringDictionary = System.Collections.Generic.Dictionary<string, object>;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// 战斗结束.
	/// </summary>
	public class ActionCombatEnd : BaseAction
	{
		/// <summary>
		/// Minimum delay in seconds between Startup and reporting the result.
		/// </summary>
		const int actionPeriod = 1;

		CombatResult result;

		DateTime startupTime;

		public ActionCombatEnd(StringDictionary actionData, CombatScenarioPlayer player)
			: base(actionData, player)
		{
			// The result may be the name of a CombatResult member (Enum.Parse matches
			// case-sensitively) or a boxed int, which must be exactly int to unbox.
			if(actionData["result"] is string)
			{
				result = (CombatResult)Enum.Parse(typeof(CombatResult), (string)actionData["result"]);
			}
			else
			{
				result = (CombatResult)(int)actionData["result"];
			}
		}

		public CombatResult Result
		{
			get
			{
				return result;
			}
		}

		public override void Startup()
		{
			DidActionStartup();
			startupTime = DateTime.Now;
		}

		public override void Update()
		{
			// Uses DateTime.Now, so the delay is real time and does not follow game time scaling.
			// Each Update before the second has passed does nothing.
			if((DateTime.Now - startupTime).TotalSeconds >= actionPeriod)
			{
				// The action is marked finished before the player learns the combat ended.
				DidActionFinished();
				Player.DidCombatEnd(result);
				OlympusDebug.Log("Scenario", string.Format("战斗结果: {0}.", result.ToString()));
			}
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
