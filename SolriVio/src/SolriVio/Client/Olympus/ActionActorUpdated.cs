/*
 * Writes one numeric property of an actor, chosen by name from the action data: rage, max Hp or
 * Hp. The whole update happens inside Startup, which finishes before returning. Preloading also
 * completes at once because nothing is loaded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActionActorUpdated : ActorAction
    {
        private string propName;
        /// <summary>
        /// Handed as-is to the matching update method, with no range check here.
        /// </summary>
        private int propValue;

        public ActionActorUpdated(Dictionary<string, object> actionData, CombatScenarioPlayer player)
                                                            : base(actionData, player)
        {
            propName = (string)actionData["propName"];
            // "propName" and "propValue" are required; propValue must be a boxed int.
            propValue = (int)actionData["propValue"];
        }

        public override void Startup()
        {
            DidActionStartup();

            // Names are matched with case-sensitive string equality, so "hp" or "maxHp" falls
            // through with no change. A null propName matches none of the names.
            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
            // Only "Rage", "MaxHp" and "Hp" are handled. Any other name finishes the action with
            // no change.
            if (propName == "Rage")
            {
                actor.UpdateRage(propValue, false);
            }
            else if (propName == "MaxHp")
            {
                actor.UpdateMaxHp(propValue);
            }
            else if (propName == "Hp")
            {
                actor.UpdateHp(propValue);
            }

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
