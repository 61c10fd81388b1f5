/*
 * Turns client-side pet, titan pet and monster data into the round-combat actor objects a battle
 * runs on. Each constructor passes the camp, plus the boss flag for monsters, to its RoundCombat
 * base class. It then copies HP, rage, combat stats, skills, model geometry, formation slot and
 * force values onto the actor. Pets and titan pets read range, radius and dodge offsets from the
 * Model config entry that matches their model name, while monsters carry those values themselves.
 * In every constructor the formation index is set before CombatCore turns it into a starting
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;

namespace SolriVio.Client.Combat
{
    /// <summary>
    /// [Client]战斗角色_宠物
    /// </summary>
    public class CombatActorPetClient : RoundCombat.CombatActorPet
    {
        /// <summary>
        /// The combat source decides starting HP and rage through the pet, and the formation slot
        /// through its owner. Skill collections are assigned by reference. DefaultUniqueSkill,
        /// however, is a new list copied from the unique skill keys, so adding to or removing from
        /// it leaves UniqueSkillsInfo unchanged. GoddessForce and HonorForce are set to 0.
        /// </summary>
        public CombatActorPetClient(Pet pet, CampType campType,CombatSource combatSource)
            :base(campType)
        {
            //获取模型配置
            Client.Config.Model[] modelConfigs = ConfigManager.Instance.GetConfig<Client.Config.Model[]>();
            // This takes the first config entry whose Name equals the pet's model, or null when
            // none matches. The geometry assignments further down read members from this result.
            Client.Config.Model modelConfig = modelConfigs.Where(c => c.Name == pet.Model).FirstOrDefault();

            this.UID = pet.UID;//角色ID(全服唯一)
            this.Level = pet.Level;//角色等级

            this.BaseHp = pet.TotalHp;//基础生命总量
            // Current HP comes from the combat source, while MaxHp is the full BaseHp, so a pet
            // can start a battle below full health.
            this.Hp = pet.GetInitHp(combatSource);//当前生命值
            this.MaxHp = this.BaseHp;//最大生命总量（可能动态变化）
            // getMaxRage comes from the base class, so the cap is not taken from the pet. Only the
            // current Rage on the next line depends on the combat source.
            this.MaxRage = getMaxRage();//最大怒气值
            this.Rage = pet.GetInitRage(combatSource);//当前怒气值
            this.Name = pet.Name;//名称

            //基础攻击力
            this.BaseAttack = pet.TotalAtk;
            //基础物理防御
            this.BaseDefense = pet.TotalDef;
            //基础魔法防御
            this.BaseMagicDefense = pet.TotalMagicDef;
            //基础几率
            this.BaseCriticalHit = pet.TotalCriticalHit;
            //基础格档
            this.BaseBlock = pet.TotalBlock;
            //基础反击
            this.BaseHitBack = pet.TotalHitBack;
            //基础闪避
            this.BaseDodge = pet.TotalDodge;
            //暴击伤害比例
            this.CriticalHitDamage = pet.CriticalHitDamage;

            //磨损
            this.Surface = pet.Surface;

            // 模型半径（x轴旋转撞击位置会影响到）
            this.ModelRadius = modelConfig.Radius;

            // 最大攻击范围（普通物理攻击才会受到影响）
            this.MaxAttackRange = modelConfig.MaxAttackRange;

            // 最小攻击范围（普通物理攻击才会受到影响）
            this.MinAttackRange = modelConfig.MinAttackRange;

            // 闪避动作偏移X
            this.DodgeOffsetX = modelConfig.DodgeOffsetX;

            // 闪避动作偏移Y
            this.DodgeOffsetY = modelConfig.DodgeOffsetY;

            // 模型或者角色
            this.ModelOrRole = pet.Model;

            //基本技能
            this.BasicSkill = pet.BasicSkill;

            //普通技能信息
            this.NormalSkills = pet.NormalSkillsInfo;

            //必杀技能
            this.UniqueSkills = pet.UniqueSkillsInfo;

            //被动技能
            this.PassiveSkills = pet.PassiveSkillsInfo;

            // 默认必杀技能
            this.DefaultUniqueSkill = new List<int>(pet.UniqueSkillsInfo.Keys);

            // 受击技能
            this.HitBackSkill = pet.HitBackSkill;

            // 冲锋技能
            this.RushSkill = pet.RushSkill;

            // 技能特性
            this.Abilities = pet.Abilities;

            //阵型位置
            this.FormationIndex = pet.Owner.GetFormationIndex(campType, combatSource, pet.UID);

            // The position lookup uses the FormationIndex assigned just above, so this call must
            // stay after that assignment.
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, this.FormationIndex);

            // 出手速度
            this.Speed = pet.TotalSpeed;
            // 攻击类型
            this.AttackType = Formulas.CalcAttackTypeByFightingMode(pet.FightingMode);

            // 神力等级
            this.HallowPowerLv = pet.HallowPowerLv;

            // 星级
            this.StarLevel = pet.StarLevel;

            // 装备战力
            this.EquipmentForce = pet.EquipmentForce;

            // 技能战力
            this.SkillForce = pet.SkillForce;

            // 主角神器战力
            this.GoddessForce = 0;//暂无

            // 神力战力
            this.HallowPowerForce = pet.HallowPowerForce;

            // 神通战力
            this.DivinityForce = pet.DivinityForce;

            // 荣誉战力
            this.HonorForce = 0;//暂无

            // 变异战力
            this.StarLevelForce = pet.StarLevelForce;

            // 战力
            this.Force = pet.Force;
        }

        /// <summary>
        /// 灵兽出战的构造函数
        /// </summary>
        public CombatActorPetClient(TitanPet titanPet, CampType campType)
            : base(campType)
        {
            //获取模型配置
            Client.Config.Model[] modelConfigs = ConfigManager.Instance.GetConfig<Client.Config.Model[]>();
            // This is the same first-match lookup by model name as in the pet constructor, and its
            // result is read directly for radius, ranges and dodge offsets below.
            Client.Config.Model modelConfig = modelConfigs.Where(c => c.Name == titanPet.Model).FirstOrDefault();

            this.UID = titanPet.UID;//角色ID(全服唯一)
            this.Level = titanPet.Level;//角色等级

            //基础生命总量
            this.BaseHp = titanPet.TotalHp;

            // 使用当前生命值初始化
            this.Hp = titanPet.TotalHp - titanPet.TitanConsume.LostHp;
            // Hp, set above, is TotalHp minus the HP already recorded as lost in TitanConsume,
            // while MaxHp stays the full total. For example, TotalHp 1000 and LostHp 300 start the
            // actor at 700 of 1000.
            this.MaxHp = this.BaseHp;//最大生命总量（可能动态变化）
            this.MaxRage = getMaxRage();//最大怒气值
            // Unlike the pet constructor, initial rage here does not depend on a combat source.
            this.Rage = titanPet.GetInitRage();//当前怒气值
            this.Name = titanPet.Name;//名称

            //基础攻击力
            this.BaseAttack = titanPet.TotalAtk;
            //基础物理防御
            this.BaseDefense = titanPet.TotalDef;
            //基础魔法防御
            this.BaseMagicDefense = titanPet.TotalMagicDef;
            //基础几率
            this.BaseCriticalHit = titanPet.TotalCriticalHit;
            //基础格档
            this.BaseBlock = titanPet.TotalBlock;
            //基础反击
            this.BaseHitBack = titanPet.TotalHitBack;
            //基础闪避
            this.BaseDodge = titanPet.TotalDodge;
            //暴击伤害比例
            this.CriticalHitDamage = titanPet.CriticalHitDamage;

            //磨损
            this.Surface = titanPet.Surface;

            // 模型半径（x轴旋转撞击位置会影响到）
            this.ModelRadius = modelConfig.Radius;

            // 最大攻击范围（普通物理攻击才会受到影响）
            this.MaxAttackRange = modelConfig.MaxAttackRange;

            // 最小攻击范围（普通物理攻击才会受到影响）
            this.MinAttackRange = modelConfig.MinAttackRange;

            // 闪避动作偏移X
            this.DodgeOffsetX = modelConfig.DodgeOffsetX;

            // 闪避动作偏移Y
            this.DodgeOffsetY = modelConfig.DodgeOffsetY;

            // 模型或者角色
            this.ModelOrRole = titanPet.Model;

            //基本技能
            this.BasicSkill = titanPet.BasicSkill;

            //普通技能信息
            this.NormalSkills = titanPet.NormalSkills;

            //必杀技能
            this.UniqueSkills = titanPet.UniqueSkills;

            //被动技能
            this.PassiveSkills = titanPet.PassiveSkills;

            // 默认必杀技能
            this.DefaultUniqueSkill = new List<int>(titanPet.UniqueSkills.Keys);

            // 受击技能
            this.HitBackSkill = titanPet.HitBackSkill;

            // 冲锋技能
            this.RushSkill = titanPet.RushSkill;

            // 技能特性
            this.Abilities = titanPet.Abilities;

            //阵型位置
            this.FormationIndex = titanPet.Owner.FormationForPVPGuard[titanPet.UID];

            // Here FormationIndex is read from the owner's FormationForPVPGuard, indexed by this
            // titan pet's UID, instead of from GetFormationIndex. The position is then derived
            // from that index.
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, this.FormationIndex);
            
            // 出手速度
            this.Speed = titanPet.TotalSpeed;
            // 攻击类型
            this.AttackType = Formulas.CalcAttackTypeByFightingMode(titanPet.FightingMode);

            // 神力等级
            this.HallowPowerLv = titanPet.HallowPowerLv;

            // 星级
            this.StarLevel = titanPet.StarLevel;

            // 装备战力
            this.EquipmentForce = titanPet.EquipmentForce;

            // 技能战力
            this.SkillForce = titanPet.SkillForce;

            // 主角神器战力
            this.GoddessForce = 0;//暂无

            // 神力战力
            this.HallowPowerForce = titanPet.HallowPowerForce;

            // 神通战力
            this.DivinityForce = titanPet.DivinityForce;

            // 荣誉战力
            this.HonorForce = 0;//暂无

            // 变异战力
            this.StarLevelForce = titanPet.StarLevelForce;

            // 战力
            this.Force = titanPet.Force;
        }
    }

    /// <summary>
    /// [Client]战斗角色_怪兽
    /// </summary>
    public class CombatActorMonsterClient : RoundCombat.CombatActorMonster
    {
        /// <summary>
        /// Builds a monster actor straight from the Monster object's own stats, skills and model
        /// geometry, without a Model config lookup. Within this constructor, isBoss is only passed
        /// on to the base class.
        /// </summary>
        public CombatActorMonsterClient(Monster monster, CampType campType,bool isBoss)
            :base(campType,isBoss)
        {
            // The UID is generated here by UIDUTIL and is not taken from the monster, unlike the
            // pet constructors, which copy the pet's UID.
            this.UID = UIDUTIL.CreateUID();//角色ID(全服唯一)
            this.Level = monster.Level;//角色等级

            this.BaseHp = monster.TotalHp;//基础生命总量
            // Monsters start at full health: Hp, BaseHp and MaxHp all equal TotalHp.
            this.Hp = this.BaseHp;//当前生命值
            this.MaxHp = this.BaseHp;//最大生命总量（可能动态变化）
            // The rage cap comes from the base class, while the starting rage on the next line is
            // the monster's InitialRage.
            this.MaxRage = getMaxRage();//最大怒气值
            this.Rage = monster.InitialRage;//当前怒气值
            this.Name = monster.Name;//名称

            //基础攻击力
            this.BaseAttack = monster.TotalAtk;
            //基础物理防御
            this.BaseDefense = monster.TotalDef;
            //基础魔法防御
            this.BaseMagicDefense = monster.TotalMagicDef;
            //基础几率
            this.BaseCriticalHit = monster.CriticalHit;
            //基础格档
            this.BaseBlock = monster.Block;
            //基础反击
            this.BaseHitBack = monster.HitBack;
            //基础闪避
            this.BaseDodge = monster.Dodge;
            //暴击伤害比例
            this.CriticalHitDamage = monster.CriticalHitDamage;

            //磨损
            this.Surface = monster.Surface;

            // 模型半径（x轴旋转撞击位置会影响到）
            this.ModelRadius = monster.ModelRadius;

            // 最大攻击范围（普通物理攻击才会受到影响）
            this.MaxAttackRange = monster.MaxAttackRange;

            // 最小攻击范围（普通物理攻击才会受到影响）
            this.MinAttackRange = monster.MinAttackRange;

            // 闪避动作偏移X
            this.DodgeOffsetX = monster.DodgeOffsetX;

            // 闪避动作偏移Y
            this.DodgeOffsetY = monster.DodgeOffsetY;

            // 模型或者角色
            this.ModelOrRole = monster.Model;

            //基本技能
            this.BasicSkill = monster.BasicSkill;

            //普通技能信息
            this.NormalSkills = monster.NormalSkillsInfo;

            //必杀技能
            this.UniqueSkills = monster.UniqueSkillsInfo;

            //被动技能
            this.PassiveSkills = monster.PassiveSkillsInfo;

            // 默认必杀技能
            this.DefaultUniqueSkill = new List<int>(monster.UniqueSkillsInfo.Keys);

            // 受击技能
            this.HitBackSkill = monster.HitBackSkill;

            // 冲锋技能
            this.RushSkill = monster.RushSkill;

            // 技能特性
            this.Abilities = monster.Abilities;

            //阵型位置
            this.FormationIndex = monster.FormationIndex;

            // Placement follows the monster's own FormationIndex, set above. After this, Speed is
            // fixed at 0, HallowPowerLv is computed from the monster's level by Formulas, and
            // DivinityForce, GoddessForce and HonorForce are set to 0.
            this.InitialPos = CombatCore.Instance.GetCombatantPosition(campType, this.FormationIndex);

            //出手速度
            this.Speed = 0;
            // 攻击类型
            this.AttackType = Formulas.CalcAttackTypeByFightingMode(monster.FightingMode);

            // 神力等级
            this.HallowPowerLv = Formulas.CalcMonsterHallowPowerLv(monster.Level);

            // 星级
            this.StarLevel = monster.StarLevel;

            // 装备战力
            this.EquipmentForce = monster.EquipmentForce;

            // 技能战力
            this.SkillForce = monster.SkillForce;

            // 主角神器战力
            this.GoddessForce = 0;//暂无

            // 神力战力
            this.HallowPowerForce = monster.HallowPowerForce;

            // 神通战力
            this.DivinityForce = 0;//暂无

            // 荣誉战力
            this.HonorForce = 0;//暂无

            // 变异战力
            this.StarLevelForce = monster.StarLevelForce;

            // 战力
            this.Force =monster.Force;
        }
    }
}
