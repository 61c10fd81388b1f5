/*
 * Builds the client-side combat actor for a goddess, ordinary or titan, which has no body in the
 * fight: zero HP, rage and speed, defenses set to int.MaxValue, zero radius and an attack range
 * from 0 to float.MaxValue. Its aura skill and aura level go to the base constructor, and its only
 * active skill is its unique skill. The two constructors differ only in the source object and in
 * how the formation index is found. In the force fields only GoddessForce is non-zero.
 */
using System.Collections.Generic;
using SolriVio.RoundCombat;
using SolriVio.Base;

namespace SolriVio.Client.Combat
{
    public class CombatActorGoddessClient : CombatActorGoddess
    {
        public CombatActorGoddessClient(Goddess goddess, CampType campType, CombatSource combatSource)
            : base(campType, goddess.AuraSkill, goddess.AuraSkillLevel)
        {
            // ICombatActor
            this.UID = goddess.UID;
            this.Level = goddess.Level;
            this.BaseHp = 0;
            this.Hp = BaseHp;
            this.MaxHp = BaseHp;
            this.MaxRage = getMaxRage();
            this.Rage = 0;
            this.Name = goddess.Name;
            // Base attack is not copied directly; Formulas derives it from the goddess's attack
            // value.
            this.BaseAttack = Formulas.CalcBaseSkillAttackForGoddess(goddess.Attack, 1);
            this.BaseDefense = int.MaxValue;
            this.BaseMagicDefense = int.MaxValue;
            this.BaseCriticalHit = goddess.CriticalHit;
            this.BaseBlock = 0;
            this.BaseHitBack = 0;
            this.BaseDodge = 0;
            this.CriticalHitDamage = goddess.CriticalHitDamage;
            this.Surface = goddess.Surface;
            
            // ICombatActorCharacter
            this.ModelRadius = 0;
            // With MinAttackRange 0 and MaxAttackRange float.MaxValue, any non-negative distance
            // lies inside the goddess's range.
            this.MaxAttackRange = float.MaxValue;
            this.MinAttackRange = 0;
            this.DodgeOffsetX = 0;
            this.DodgeOffsetY = 0;
            this.ModelOrRole = goddess.Model;
            this.BasicSkill = 0;
            this.NormalSkills = new Dictionary<int, int>();
            // The unique skill is the single entry in UniqueSkills and also the sole default
            // unique skill; normal and passive skill tables stay empty.
            this.UniqueSkills = new Dictionary<int, int>() { { goddess.UniqueSkill, 1 } };
            this.PassiveSkills = new Dictionary<int, int>();
            this.DefaultUniqueSkill = new List<int>() { goddess.UniqueSkill };
            // Hit-back and rush use -1, while BasicSkill above uses 0, instead of ids looked up
            // from SkillCore as characters do.
            this.HitBackSkill = -1;
            this.RushSkill = -1;
            this.Abilities = goddess.Abilities;
            // The formation index comes from the owning character's formation, looked up with the
            // goddess's own UID, and must be set before InitialPos reads it.
            this.FormationIndex = goddess.Owner.GetFormationIndex(campType, combatSource, goddess.UID);
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, FormationIndex);
            this.Speed = 0;
            this.AttackType = goddess.AttackType;

            // 战报用
            this.EquipmentForce = 0;
            this.SkillForce = 0;
            this.GoddessForce = goddess.GoddessForce;
            this.HallowPowerForce = 0;
            this.DivinityForce = 0;
            this.HonorForce = 0;
            this.StarLevelForce = 0;
            this.Force = 0;
        }

        public CombatActorGoddessClient(TitanGoddess titanGoddess, CampType campType)
            : base(campType, titanGoddess.AuraSkill, titanGoddess.AuraSkillLevel)
        {
            // ICombatActor
            this.UID = titanGoddess.UID;
            this.Level = titanGoddess.Level;
            this.BaseHp = 0;
            this.Hp = BaseHp;
            this.MaxHp = BaseHp;
            this.MaxRage = getMaxRage();
            this.Rage = 0;
            this.Name = titanGoddess.Name;
            this.BaseAttack = Formulas.CalcBaseSkillAttackForGoddess(titanGoddess.Atk, 1);
            this.BaseDefense = int.MaxValue;
            this.BaseMagicDefense = int.MaxValue;
            this.BaseCriticalHit = titanGoddess.CriticalHit;
            this.BaseBlock = 0;
            this.BaseHitBack = 0;
            this.BaseDodge = 0;
            this.CriticalHitDamage = titanGoddess.CriticalHitDamage;
            this.Surface = titanGoddess.Surface;
            
            // ICombatActorCharacter
            this.ModelRadius = 0;
            this.MaxAttackRange = float.MaxValue;
            this.MinAttackRange = 0;
            this.DodgeOffsetX = 0;
            this.DodgeOffsetY = 0;
            this.ModelOrRole = titanGoddess.Model;
            this.BasicSkill = 0;
            this.NormalSkills = new Dictionary<int, int>();
            this.UniqueSkills = new Dictionary<int, int>() { { titanGoddess.UniqueSkill, 1 } };
            this.PassiveSkills = new Dictionary<int, int>();
            this.DefaultUniqueSkill = new List<int>() { titanGoddess.UniqueSkill };
            this.HitBackSkill = -1;
            this.RushSkill = -1;
            this.Abilities = titanGoddess.Abilities;
            // Titan goddesses take their index from the owner's guard formation map keyed by the
            // goddess UID, not from a combat source.
            this.FormationIndex = titanGoddess.Owner.FormationForPVPGuard[titanGoddess.UID];
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, FormationIndex);
            this.Speed = 0;
            this.AttackType = titanGoddess.AttackType;

            // 战报用
            this.EquipmentForce = 0;
            this.SkillForce = 0;
            this.GoddessForce = titanGoddess.GoddessForce;
            this.HallowPowerForce = 0;
            this.DivinityForce = 0;
            this.HonorForce = 0;
            this.StarLevelForce = 0;
            this.Force = 0;
        }
    }
}
