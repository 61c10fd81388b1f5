/*
 * Points at the auto skill toggle on the battlefield panel once the current character reaches the
 * configured AutoSkillUnlockLevel in an initialised battle and the toggle is active in the
 * hierarchy. The guide completes when the monitor raises its AutoSkill event. The subscription to
 * that event is paired in OnEnable and OnDisable.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Auto_Skill : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Auto_Skill()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            NewbieGuideMonitor.Instance.AutoSkill += handleAutoSkill;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            NewbieGuideMonitor.Instance.AutoSkill -= handleAutoSkill;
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

            Character hero = GameWorld.Instance.CurrentCharacter;
            // Example: with an unlock level of 10, a level 9 hero is held back and a level 10 hero
            // passes.
            if( hero.Level < ConfigCore.Instance.CommonConfig.AutoSkillUnlockLevel )
            {
                return false;
            }

            BattlefieldPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Battlefield) as BattlefieldPanelGUIBehaviour;
            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject icon = goRef["AutoSkill"];
            // The icon must be active both by its own flag and through every parent.
            if (!icon.activeSelf || !icon.activeInHierarchy)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            BattlefieldPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Battlefield) as BattlefieldPanelGUIBehaviour;
            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject iconAutoSkill = goRef["AutoSkill"];

            // The guide is shown through the shared NewbieGuideDisplayer rather than a
            // GUINewbieGuide on the panel, so OnDisable only detaches the monitor event.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide( ID, iconAutoSkill, GuideDirection.UpRight, Vector3.zero, "■ 亲自动施放技能功能已经开启啦，戳这里即可体验 ■" );
        }

        /******************************** Event Handlers ********************************/

        void handleAutoSkill()
        {
            // Completes on any AutoSkill event while subscribed, with no enabled check or display
            // check first.
            finishNewbieGuide();
        }
    }
}
