/*
 * Builds the client-side combat actor for a player character, either an ordinary one or a titan,
 * copying its totals, skills and force values onto the base actor. Collision and range geometry
 * come from the Models config entry whose Name matches the role's string form. Basic, hit-back and
 * rush skill ids come from SkillCore by role. The start position comes from CombatCore using the
 * camp and the formation index. The two constructors differ only in where starting HP, rage and
 * the formation index come from.
 */
using System;
using System.Collections.Generic;
using SolriVio.RoundCombat;
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Client.Config;

namespace SolriVio.Client.Combat
{
    public class CombatActorCharacterClient : CombatActorCharacter
    {
        public CombatActorCharacterClient(Character character, CampType campType, CombatSource combatSource)
            : base(campType)
        {
            ConfigManager configManager = ConfigManager.Instance;
            Model[] modelArray = configManager.GetConfig<Model[]>();
            // Array.Find returns the first Model whose Name equals the role string, or null when
            // none matches, in which case reading model.Radius below throws
            // NullReferenceException; the Models config therefore needs an entry for every role
            // used in combat.
            Model model = Array.Find(
                modelArray,
                delegate(Model m)
                {
                    return m.Name == character.Role.ToString();
                }
            );

            // ICombatActor
            this.UID = character.UID;
            this.Level = character.Level;
            this.BaseHp = character.TotalHp;
            // Starting HP depends on the combat source rather than being TotalHp, so an actor can
            // begin a fight already damaged while MaxHp stays at the full BaseHp.
            this.Hp = character.GetInitHp(combatSource);
            // Reads the BaseHp property, so it must come after BaseHp is assigned; moving it
            // earlier would leave MaxHp at the property's prior value.
            this.MaxHp = BaseHp;
            this.MaxRage = getMaxRage();
            this.Rage = character.GetInitRage(combatSource);
            this.Name = character.Name;
            this.Surface = character.Surface;
            this.BaseAttack = character.TotalAtk;
            this.BaseDefense = character.TotalDef;
            this.BaseMagicDefense = character.TotalMagicDef;
            this.BaseCriticalHit = character.TotalCriticalHit;
            this.BaseBlock = character.TotalBlock;
            this.BaseHitBack = character.TotalHitBack;
            this.BaseDodge = character.TotalDodge;
            this.CriticalHitDamage = character.CriticalHitDamage;

            // ICombatActorCharacter
            this.ModelRadius = model.Radius;
            this.MaxAttackRange = model.MaxAttackRange;
            this.MinAttackRange = model.MinAttackRange;
            this.DodgeOffsetX = model.DodgeOffsetX;
            this.DodgeOffsetY = model.DodgeOffsetY;
            this.ModelOrRole = character.Role.ToString();
            this.BasicSkill = SkillCore.Instance.GetCharacterBasicSkill(character.Role);
            this.NormalSkills = character.NormalSkillsInfo;
            this.UniqueSkills = character.UniqueSkillsInfo;
            this.PassiveSkills = character.PassiveSkillsInfo;
            // A new list built from the dictionary's keys, so later key changes in the character's
            // UniqueSkillsInfo do not alter this default list; order follows the dictionary's
            // enumeration.
            this.DefaultUniqueSkill = new List<int>(character.UniqueSkillsInfo.Keys);
            this.HitBackSkill = SkillCore.Instance.GetCharacterHitBackSkill(character.Role);
            this.RushSkill = SkillCore.Instance.GetCharacterRushSkill(character.Role);
            this.Abilities = character.Abilities;
            this.AttackType = Formulas.CalcAttackTypeByFightingMode(character.FightingMode);
            this.HallowPowerLv = character.HallowPowerLv;
            this.StarLevel = character.StarLevel;
            // FormationIndex must be set before InitialPos, because the position lookup on the
            // next line reads it.
            this.FormationIndex = character.GetFormationIndex(campType, combatSource, character.UID);
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, FormationIndex);
            this.Speed = character.TotalSpeed;
            this.EquipmentForce = character.EquipmentForce;
            this.SkillForce = character.SkillForce;
            // Characters carry no goddess force; the goddess actor holds that value in its own
            // GoddessForce.
            this.GoddessForce = 0;
            this.HallowPowerForce = character.HallowPowerForce;
            this.DivinityForce = character.DivinityForce;
            this.HonorForce = character.HonorForce;
            this.StarLevelForce = character.StarLevelForce;
            this.Force = character.Force;
        }

        public CombatActorCharacterClient(TitanCharacter titanCharacter, CampType campType)
            : base(campType)
        {
            ConfigManager configManager = ConfigManager.Instance;
            Model[] modelArray = configManager.GetConfig<Model[]>();
            Model model = Array.Find(
                modelArray,
                delegate(Model m)
                {
                    return m.Name == titanCharacter.Role.ToString();
                }
            );

            // ICombatActor
            this.UID = titanCharacter.UID;
            this.Level = titanCharacter.Level;
            this.BaseHp = titanCharacter.TotalHp;
            // HP carries over titan losses, e.g. TotalHp 5000 with LostHp 1200 starts the actor at
            // 3800 while MaxHp stays at 5000.
            this.Hp = titanCharacter.TotalHp - titanCharacter.TitanConsume.LostHp;
            this.MaxHp = BaseHp;
            this.MaxRage = getMaxRage();
            this.Rage = titanCharacter.GetInitRage();
            this.Name = titanCharacter.Name;
            this.Surface = titanCharacter.Surface;
            this.BaseAttack = titanCharacter.TotalAtk;
            this.BaseDefense = titanCharacter.TotalDef;
            this.BaseMagicDefense = titanCharacter.TotalMagicDef;
            this.BaseCriticalHit = titanCharacter.TotalCriticalHit;
            this.BaseBlock = titanCharacter.TotalBlock;
            this.BaseHitBack = titanCharacter.TotalHitBack;
            this.BaseDodge = titanCharacter.TotalDodge;
            this.CriticalHitDamage = titanCharacter.CriticalHitDamage;

            // ICombatActorCharacter
            this.ModelRadius = model.Radius;
            this.MaxAttackRange = model.MaxAttackRange;
            this.MinAttackRange = model.MinAttackRange;
            this.DodgeOffsetX = model.DodgeOffsetX;
            this.DodgeOffsetY = model.DodgeOffsetY;
            this.ModelOrRole = titanCharacter.Role.ToString();
            this.BasicSkill = SkillCore.Instance.GetCharacterBasicSkill(titanCharacter.Role);
            this.NormalSkills = titanCharacter.NormalSkills;
            this.UniqueSkills = titanCharacter.UniqueSkills;
            this.PassiveSkills = titanCharacter.PassiveSkills;
            // Copies the unique skill keys into a separate list, as the other constructor does.
            this.DefaultUniqueSkill = new List<int>(titanCharacter.UniqueSkills.Keys);
            this.HitBackSkill = SkillCore.Instance.GetCharacterHitBackSkill(titanCharacter.Role);
            this.RushSkill = SkillCore.Instance.GetCharacterRushSkill(titanCharacter.Role);
            this.Abilities = titanCharacter.Abilities;
            this.AttackType = Formulas.CalcAttackTypeByFightingMode(titanCharacter.FightingMode);
            this.HallowPowerLv = titanCharacter.HallowPowerLv;
            this.StarLevel = titanCharacter.StarLevel;
            // The index is read from the guard formation map keyed by this character's UID rather
            // than computed from a combat source; campType still selects which side's position
            // table is used.
            this.FormationIndex = titanCharacter.FormationForPVPGuard[titanCharacter.UID];
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, FormationIndex);
            this.Speed = titanCharacter.TotalSpeed;
            this.EquipmentForce = titanCharacter.EquipmentForce;
            this.SkillForce = titanCharacter.SkillForce;
            this.GoddessForce = 0;
            this.HallowPowerForce = titanCharacter.HallowPowerForce;
            this.DivinityForce = titanCharacter.DivinityForce;
            this.HonorForce = titanCharacter.HonorForce;
            this.StarLevelForce = titanCharacter.StarLevelForce;
            this.Force = titanCharacter.Force;
        }
    }
}
