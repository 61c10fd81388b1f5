/*
 * Teaches the hero's unique skill during a battle. Once the sole attacking hero's rage reaches the
 * cost of the character's first unique skill, combat is paused and the first skill icon is pointed
 * out. Casting the skill resumes combat and completes the guide. OnEnable and OnDisable pair the
 * subscriptions to the monitor's skill-cast and rage-changed events, and each rage change calls
 * Update directly.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class Guide_Cast_Skill : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Cast_Skill()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            NewbieGuideMonitor.Instance.CharacterCastUniqueSkill += handleCharacterCastUniqueSkill;
            NewbieGuideMonitor.Instance.ActorRageChanged += handleActorRageChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            NewbieGuideMonitor.Instance.CharacterCastUniqueSkill -= handleCharacterCastUniqueSkill;
            NewbieGuideMonitor.Instance.ActorRageChanged -= handleActorRageChanged;
        }

        /******************************** Virtual Methods ********************************/

        protected override bool canDisplayNewbieGuide()
        {
            StageTag tag = GameStageManager.Instance.CurrentTag;
            if( tag != StageTag.Battlefield )
            {
                return false;
            }

            BattlefieldStage stage = GameStageManager.Instance.CurrentStage as BattlefieldStage;
            if( stage == null || !stage.InitOK )
            {
                return false;
            }

            CombatScenarioPlayer combatPlayer = stage.GetComponent<CombatScenarioPlayer>();
            List<CombatActor> heros = combatPlayer.GetCombatActors(CampType.Attacker, CombatantType.Character);
            // Exactly one attacking character is expected, and heros[0] below is taken as that
            // hero.
            OlympusDebug.Assert(heros.Count == 1);

            Character hero = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(hero.UniqueSkillsInfo.Count > 0);
            List<int> uniqueSkillIDs = new List<int>(hero.UniqueSkillsInfo.Keys);
            int[] canCastUniqueSkills = uniqueSkillIDs.ToArray();
            OlympusDebug.Assert(canCastUniqueSkills.Length > 0);
            // Only the first key taken from UniqueSkillsInfo sets the rage threshold; any other
            // unique skills are not considered.
            int firstUniqueSkill = canCastUniqueSkills[0];

            int need = SkillCore.Instance.GetSkillCostRage(firstUniqueSkill);
            // Example: with a cost of 100, rage 80 keeps the guide hidden and rage 100 lets it
            // show, because equality is enough.
            if( heros[0].Rage < need )
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            BattlefieldPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Battlefield) as BattlefieldPanelGUIBehaviour;
            // Combat stays paused until handleCharacterCastUniqueSkill calls ContinueCombat.
            guiBehaviour.PauseCombat();

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject icon = goRef["Skill1"];
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide( ID, icon, GuideDirection.DownLeft, Vector3.zero, "怒气已经满啦，速度戳这里释放技能", true );
        }

        /******************************** Event Handlers ********************************/

        void handleCharacterCastUniqueSkill()
        {
            BattlefieldPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Battlefield) as BattlefieldPanelGUIBehaviour;
            // Resumes the combat paused in displayNewbieGuide before marking the guide finished,
            // so the battle is not left halted.
            guiBehaviour.ContinueCombat();

            finishNewbieGuide();
        }

        void handleActorRageChanged()
        {
            // Runs Update on each rage change instead of waiting for the engine's next frame call.
            Update();
        }
    }
}
