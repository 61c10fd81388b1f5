/*
 * Does all its work at startup in one call: it reports startup, raises the player's
 * actor-action-end event and reports itself finished. Preloading has nothing to load, so it
 * reports start and completion back to back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActionActorActionEnd : BaseAction
    {
        public ActionActorActionEnd(Dictionary<string, object> actionData, CombatScenarioPlayer player) 
                                                        : base(actionData, player)
        {

        }

        public override void Startup()
        {
            DidActionStartup();
            Player.FireActorActionEndEvent();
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
