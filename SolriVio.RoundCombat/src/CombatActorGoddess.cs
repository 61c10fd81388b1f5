/*
 * Combat actor of the Goddess type that carries an aura skill ID and its level. At every round
 * start it runs the base handling and gains the goddess rage set in the Common config. In round
 * one it also casts its aura skill. The aura skill is added to the skill IDs the base class
 * collects, so it is in the actor's skill list alongside the base skills.
 */
#region namespace
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    public class CombatActorGoddess : CombatActor
    {
        #region public properties
        public int AuraSkillLevel { get; private set; }   // 光环技能等级
        public int AuraSkill { get; private set; }    // 光环技能ID
        #endregion

        #region constructor
        /// <summary>
        /// 创造一个天女角色
        /// </summary>
        /// <param name="campType"></param>
        public CombatActorGoddess(CampType campType, int auraSkill, int auraSkillLevel)
            : base(campType)
        {
            CombatantType = CombatantType.Goddess;
            AuraSkill = auraSkill;
            AuraSkillLevel = auraSkillLevel;
        }
        #endregion
        #region protected methods
        /// <summary>
        /// 回合开始事件执行函数
        /// </summary>
        /// <param name="roundIndex"></param>
        protected override void handleRoundStarted(int roundIndex)
        {
            base.handleRoundStarted(roundIndex);
            Base.Config.Common config = ConfigManager.Instance.GetConfig<Base.Config.Common>();

            // Rage is added before the round check, so every round gains it and not only the
            // first.
            AddRage(config.GoddessRoundRage);

            // Only a round index of 1 gets past this check, so later rounds never reach the aura
            // cast below.
            if (roundIndex != 1)
            {
                return;
            }
            // 执行光环
            DoAction(AuraSkill, null, true, null);
        }

        /// <summary>
        /// 收集技能数据
        /// </summary>
        /// <returns></returns>
        protected override List<int> collectSkillIDs()
        {
            List<int> skillIDs = base.collectSkillIDs();
            // Appended after the base list, so the base skills keep their order and the aura skill
            // comes last.
            skillIDs.Add(AuraSkill);
            return skillIDs;
        }
        #endregion
    }
}
