/*
 * Marks the start of a combat. It has no data and no resources, and it starts and finishes inside
 * Startup, so a sequence runner moves past it in the same pass.
 */
using System.Collections.Generic;
using UnityEngine;
using StringDictionary = System.Collections.Generic.Dictionary<string, object>;
namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// 战斗开始.
	/// </summary>
	public class ActionCombatStart : BaseAction
	{
		public ActionCombatStart(StringDictionary actionData, CombatScenarioPlayer player)
			: base(actionData, player)
		{ }

		public override void Startup()
		{
			DidActionStartup();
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
