/*
 * Passes the rage value from the action data to one actor's RageChanged, unless that actor is
 * dead. No resources are loaded and there is no per-frame work, so both preloading and the action
 * itself complete immediately.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActionActorRageChanged : ActorAction
    {
        /// <summary>
        /// Read once in the constructor and passed unchanged to the actor's RageChanged.
        /// </summary>
        private int rageValue;

        public ActionActorRageChanged(Dictionary<string, object> actionData, CombatScenarioPlayer player)
                                                        : base(actionData, player)
        {
            // "rageValue" is required and must be a boxed int, or the cast throws.
            rageValue = (int)actionData["rageValue"];
        }

        public override void Startup()
        {
            DidActionStartup();

            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
            // Dead actors ignore rage changes.
            if(!actor.IsDead)
                actor.RageChanged(rageValue);

            // Reached whether or not the actor was dead, so the action always ends inside Startup.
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
