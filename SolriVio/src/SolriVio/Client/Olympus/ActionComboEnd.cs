/*
 * Closes a combo in one step. It ends any dodge still running on a skill target, clears every
 * target's block, dodge, immunity and absorb flags, and clears the attacker's critical-hit flag.
 * It then fires the combo-ended event and finishes immediately, with nothing to preload.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    public class ActionComboEnd : ActorAction
    {
        private string[] skillTargets;
        public ActionComboEnd(Dictionary<string,object> actionData, CombatScenarioPlayer player):base(actionData,player)
        {
            // A direct cast: "skillTargets" must hold a string array, or construction throws.
            this.skillTargets = (string[])actionData["skillTargets"];
        }

        public override void Startup()
        {
            DidActionStartup();

            //end of combo
            foreach (string skillTargetUID in skillTargets)
            {
                CombatActor skillTarget = Player.GetCombatActorByActorUID(skillTargetUID);
                if(skillTarget.IsDodging)
                {
                    //有角色还处于闪避状态，统一结束闪避。
                    skillTarget.FinishDodge();
                }
                skillTarget.BlockFlag=false;
                skillTarget.DodgeFlag=false;
                skillTarget.MagicImmuneFlag=false;
                skillTarget.PhysicalImmuneFlag=false;
                skillTarget.AbsorbDamageFlag = false;
            }
            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
            actor.CriticalHitFlag=false;

            // The event fires only after every target's flags have been cleared.
            Player.FireComboEndedEvent();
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
