/*
 * Builds a client-side boss combat actor from a Monster. The constructor passes the monster's
 * unique skill, camp and boss flag to the base class. It then copies the monster's level, combat
 * stats, skills, model data and force values onto the actor. The starting position is taken from
 * CombatCore using the camp and the monster's formation index.
 */
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Combat
{
    public class CombatActorBossSaTanClient : CombatActorBossSaTan
    {
        public CombatActorBossSaTanClient(Monster monster, CampType campType, bool isBoss)
            : base(monster.UniqueSkill, campType, isBoss)
        {
            // A new UID is created for each actor rather than taken from the monster.
            UID = UIDUTIL.CreateUID();
            Level = monster.Level;
            BaseHp = monster.TotalHp;
            // Hp and MaxHp both start at BaseHp, so the actor enters combat at full health, and
            // rage starts empty.
            Hp = BaseHp;
            MaxHp = BaseHp;
            MaxRage = getMaxRage();
            Rage = 0;
            Name = monster.Name;
            BaseAttack = monster.TotalAtk;
            BaseDefense = monster.TotalDef;
            BaseMagicDefense = monster.TotalMagicDef;
            BaseCriticalHit = monster.CriticalHit;
            BaseBlock = monster.Block;
            BaseHitBack = monster.HitBack;
            BaseDodge = monster.Dodge;
            CriticalHitDamage = monster.CriticalHitDamage;
            Surface = monster.Surface;
            ModelRadius = monster.ModelRadius;
            MaxAttackRange = monster.MaxAttackRange;
            MinAttackRange = monster.MinAttackRange;
            DodgeOffsetX = monster.DodgeOffsetX;
            DodgeOffsetY = monster.DodgeOffsetY;
            ModelOrRole = monster.Model;
            BasicSkill = monster.BasicSkill;
            NormalSkills = new System.Collections.Generic.Dictionary<int, int>();
            // The monster's single unique skill becomes the only entry in UniqueSkills, mapped to
            // 1, and also the sole default unique skill, while normal skills stay empty.
            UniqueSkills = new System.Collections.Generic.Dictionary<int, int> { { monster.UniqueSkill, 1 } }; ;
            DefaultUniqueSkill = new System.Collections.Generic.List<int> { monster.UniqueSkill };
            PassiveSkills = monster.PassiveSkillsInfo;
            HitBackSkill = monster.HitBackSkill;
            RushSkill = monster.RushSkill;
            Abilities = monster.Abilities;
            FormationIndex = monster.FormationIndex;
            // FormationIndex must be assigned before this call, because the start position is
            // looked up by camp and that index.
            InitialPos = CombatCore.Instance.GetCombatantPosition(campType, FormationIndex);
            Speed = 0;
            AttackType = Formulas.CalcAttackTypeByFightingMode(monster.FightingMode);

            // The hallow power level is derived from the monster's level through Formulas rather
            // than copied.
            HallowPowerLv = Formulas.CalcMonsterHallowPowerLv(monster.Level);
            StarLevel = monster.StarLevel;

            // 计算战力
            EquipmentForce = monster.EquipmentForce;
            SkillForce = monster.SkillForce;
            // Goddess, divinity and honor force are fixed at zero. Force itself is copied from the
            // monster, not summed from these parts.
            GoddessForce = 0;
            HallowPowerForce = monster.HallowPowerForce;
            DivinityForce = 0;
            HonorForce = 0;
            StarLevelForce = monster.StarLevelForce;
            Force = monster.Force;
        }
    }
}
