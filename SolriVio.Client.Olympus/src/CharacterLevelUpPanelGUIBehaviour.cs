/*
 * Shows a modal comparison of the character's stats before and after a level-up. The caller hands
 * over a snapshot of the old values through SetAttributeBeforeLevelUp, and Init then calls redraw.
 * redraw fills the left labels from that snapshot and the right labels from the current character
 * in GameWorld. It also adds up the vitality recovered over the levels gained, picks the attack
 * caption from the fighting mode and lists the modules unlocked at the new level. A click closes
 * the panel through GUIManager, but only after every scale tween in its animation has stopped.
 */
using System.Collections.Generic;

using UnityEngine;

using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Modal summary of stats before and after a level-up, plus features unlocked at the new level.
    /// </summary>
    public class CharacterLevelUpPanelGUIBehaviour : ModalGUIBehaviour
    {
        /// <summary>
        /// Each pair holds the old value in the plain label and the new value in the To label.
        /// </summary>
        private UILabel labelLv;
        private UILabel labelToLv;

        private UILabel labelAtk;
        private UILabel labelToAtk;

        private UILabel labelHp;
        private UILabel labelToHp;

        private UILabel labelDef;
        private UILabel labelToDef;

        private UILabel labelMagicDef;
        private UILabel labelToMagicDef;

        private UILabel labelVitality;
        private UILabel labelToVilality;

        private UILabel labelLevelUpTips;

        private UILabel labelAtkName;
        private UILabel labelVitalityRecover;

        private UILabel labelForce;
        private UILabel labelToForce;

        /// <summary>
        /// GetComponentsInChildren without includeInactive collects only tweens on objects that are
        /// active when Awake runs.
        /// </summary>
        private TweenScale[] tweenScales;

        
        /// <summary>
        /// Must be set through SetAttributeBeforeLevelUp before Init, since redraw reads it without
        /// a null check.
        /// </summary>
        private CharacterBeforeLevelUpInfo beforeLevelUpInfo;
        private bool isAnimFinished;

        public CharacterLevelUpPanelGUIBehaviour() { }

        private void Awake()
        {
            GameObjectRef gor = GetComponent<GameObjectRef>();

            this.labelLv = gor["Label_Lv"].GetComponent<UILabel>();
            this.labelToLv = gor["Label_ToLv"].GetComponent<UILabel>();

            this.labelAtk = gor["Label_Atk"].GetComponent<UILabel>();
            this.labelToAtk = gor["Label_ToAtk"].GetComponent<UILabel>();

            this.labelHp = gor["Label_Hp"].GetComponent<UILabel>();
            this.labelToHp = gor["Label_ToHp"].GetComponent<UILabel>();

            this.labelDef = gor["Label_Def"].GetComponent<UILabel>();
            this.labelToDef = gor["Label_ToDef"].GetComponent<UILabel>();

            this.labelMagicDef = gor["Label_MagicDef"].GetComponent<UILabel>();
            this.labelToMagicDef = gor["Label_ToMagicDef"].GetComponent<UILabel>();

            this.labelVitality = gor["Label_Vitality"].GetComponent<UILabel>();
            this.labelToVilality = gor["Label_ToVitality"].GetComponent<UILabel>();

            this.labelLevelUpTips = gor["Label_LevelUp_Tips"].GetComponent<UILabel>();

            this.labelAtkName = gor["Label_Atk_Name"].GetComponent<UILabel>();

            this.labelVitalityRecover = gor["Label_Vitality_Recover"].GetComponent<UILabel>();

            this.labelForce = gor["Label_Force"].GetComponent<UILabel>();
            this.labelToForce = gor["Label_ToForce"].GetComponent<UILabel>();

            this.tweenScales = gor["Anim"].GetComponentsInChildren<TweenScale>();

        }


        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Without a current character, nothing is drawn and the labels keep their earlier
            // text.
            if (character == null)
                return;


            this.redraw();
        }

        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;
        }

        public void SetAttributeBeforeLevelUp(CharacterBeforeLevelUpInfo info)
        {
            this.beforeLevelUpInfo = info;
        }

        private void redraw()
        {
            this.redrawAttributeBeforeLevelUp();

            this.redrawAttributeAfterLevelUp();

            this.redrawLevelUpTips();
        }

        private void redrawAttributeBeforeLevelUp()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            // All left-hand values come from the snapshot, not from the character.
            this.labelLv.text = "Lv." + this.beforeLevelUpInfo.Level;
            this.labelAtk.text = this.beforeLevelUpInfo.TotalAtk.ToString();
            this.labelHp.text = this.beforeLevelUpInfo.TotalHp.ToString();
            this.labelDef.text = this.beforeLevelUpInfo.TotalDef.ToString();
            this.labelMagicDef.text = this.beforeLevelUpInfo.TotalMagicDef.ToString();
            this.labelVitality.text = this.beforeLevelUpInfo.Vitality.ToString();
            this.labelForce.text = this.beforeLevelUpInfo.Force.ToString();
        }

        private void redrawAttributeAfterLevelUp()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            labelToLv.text = "Lv." + character.Level.ToString();
            labelToAtk.text = character.TotalAtk.ToString();
            labelToHp.text = character.TotalHp.ToString();
            labelToDef.text = character.TotalDef.ToString();
            labelToMagicDef.text = character.TotalMagicDef.ToString();
            // The vitality shown is the maximum for the new level, not the character's current
            // vitality.
            this.labelToVilality.text = Formulas.CalcMaxVitality(character.Level).ToString();
            this.labelToForce.text = character.Force.ToString();

            // Adds the recovery for every level gained, excluding the old level: going from 5 to 7
            // adds the amounts for levels 6 and 7. No gain gives 0.
            int addVitality = 0;
            for (int lv = this.beforeLevelUpInfo.Level + 1; lv <= character.Level; ++lv)
            {
                addVitality += Formulas.CalcRecoverVitalityWhenUpgrade(lv);
            }
            this.labelVitalityRecover.text = string.Format("体力恢复{0}点",
                addVitality);
            // One caption is used for the physical attack type, and the other for every other
            // attack type.
            if (Formulas.CalcAttackTypeByFightingMode(character.FightingMode) == AttackType.PhysicalAttack)
                this.labelAtkName.text = "主角物攻";
            else
                this.labelAtkName.text = "主角魔攻";
        }


        private void redrawLevelUpTips()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;
            
            // Assigning the text resets it on every redraw, and the module lines are then added to
            // it.
            this.labelLevelUpTips.text = string.Format("所有英雄等级提升至 Lv.{0}",
                character.Level);

            // Only features tied to the exact new level are listed; levels skipped in a
            // multi-level jump are not queried.
            List<string> unlockedModuleAlias = ModuleUnlockCore.Instance.GetUnlockedModuleAliasesForLevel(character.Level);
            // An empty list leaves only the first line of the tips.
            foreach (string moduleAlias in unlockedModuleAlias)
            {
                labelLevelUpTips.text += "\n" + string.Format("功能开启: {0}",
                    moduleAlias);
            }
        }

      

        /// <summary>
        /// Clicks are ignored while any active scale tween is still running, so the panel cannot
        /// close mid-animation.
        /// </summary>
        private void onClickLevelup()
        {

            foreach (TweenScale ts in this.tweenScales)
            {
                if (ts.gameObject.activeInHierarchy && ts.enabled)
                    return;
            }

            
            // Reached only when none of the collected tweens is both active in the hierarchy and
            // still enabled.
            GUIManager.Instance.CloseGUI(GUIPanel.CharacterLevelUp, true, false);
            return;
        }
    }
}
