/*
 * Base for single-actor actions. It reads the actor's UID from "source" once, and subclasses look
 * the actor up by that UID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public abstract class ActorAction : BaseAction
    {
		private string actorUID;
		
		public ActorAction (Dictionary<string, object> actionData, CombatScenarioPlayer player) : base(actionData, player)
		{	
			actorUID = (string)actionData["source"];
		}
		
		public string ActorUID {
			get { return actorUID; }
		}
    }
}
