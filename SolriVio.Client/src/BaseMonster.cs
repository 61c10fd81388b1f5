/*
 * Builds a client-side record of one monster definition. The constructor copies ids, skill numbers
 * and template numbers from a config Monster record. It then resolves ability names through
 * AbilityCore. Finally, it looks up the Model config entry that matches the monster's model name
 * and copies that entry's attack ranges, radius and dodge offsets. Every setter is private except
 * ID, which is protected, so values are fixed once construction ends, apart from subclasses
 * changing ID.
 */
using System.Linq;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client {

    public class BaseMonster {
        /// <summary>
        /// 怪兽编号
        /// </summary>
        public int ID { get; protected set; }
        /// <summary>
        /// 怪兽名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 基础技能
        /// </summary>
        public int BasicSkill { get; private set; }
        /// <summary>
        /// 普通技能
        /// </summary>
        public int[] NormalSkills { get; private set; }
        /// <summary>
        /// 绝技
        /// </summary>
        public int UniqueSkill { get; private set; }
        /// <summary>
        /// 被动技能
        /// </summary>
        public int[] PassiveSkills { get; private set; }
        /// <summary>
        /// 后排技能
        /// </summary>
        public int HitBackSkill { get; private set; }
        /// <summary>
        /// 冲锋技能
        /// </summary>
        public int RushSkill { get; private set; }
        /// <summary>
        /// 神通套装编号
        /// </summary>
        public int DivinityTemplate { get; private set; }
        /// <summary>
        /// 技能特效
        /// </summary>
        public int AbilityTemplate { get; private set; }
        /// <summary>
        ///  神力模板
        /// </summary>
        public int HallowPowerTemplate { get; private set; }
        /// <summary>
        /// 成长系数模板
        /// </summary>
        public int GrowthFactorTemplate { get; private set; }
        /// <summary>
        /// 技能特性
        /// </summary>
        public string[] Abilities { get; private set; }
        /// <summary>
        /// 初始星级
        /// </summary>
        public int InitStarLevel { get; private set; }
        /// <summary>
        /// 模型
        /// </summary>
        public string Model { get; private set; }
        /// <summary>
        /// 最大攻击范围（普通物理攻击才会受到影响）
        /// </summary>
        public float MaxAttackRange { get; private set; }
        /// <summary>
        /// 最小攻击范围（普通物理攻击才会受到影响）
        /// </summary>
        public float MinAttackRange { get; private set; }
        /// <summary>
        /// 模型半径（x轴旋转撞击位置会影响到）
        /// </summary>
        public float ModelRadius { get; private set; }

        /// <summary>
        /// 闪避动作偏移X
        /// </summary>
        public float DodgeOffsetX { get; private set; }
        /// <summary>
        /// 闪避动作偏移Y
        /// </summary>
        public float DodgeOffsetY { get; private set; }

        /// <summary>
        /// 守护神兽类型
        /// </summary>
        public BossType BossType { get; private set; }

        /// <summary>
        /// 战斗方式（远战 近战 共用）
        /// </summary>
        public FightingMode FightingMode { get; private set; }

        /// <summary>
        /// Every property is read from mc directly, so mc must be non-null or the first read throws
        /// a NullReferenceException.
        /// </summary>
        public BaseMonster(SolriVio.Client.Config.Monster mc) {
            this.ID = mc.ID;
            this.Name = mc.Name;
            this.BasicSkill = mc.BasicSkill;
            // Arrays are assigned by reference, so NormalSkills and PassiveSkills share storage
            // with the config record, and editing an element in one is seen through the other.
            this.NormalSkills = mc.NormalSkills;
            this.UniqueSkill = mc.UniqueSkill;
            this.PassiveSkills = mc.PassiveSkills;
            this.HitBackSkill = mc.HitBackSkill;
            this.RushSkill = mc.RushSkill;
            this.DivinityTemplate = mc.DivinityTemplate;
            this.AbilityTemplate = mc.AbilityTemplate;
            this.HallowPowerTemplate = mc.HallowPowerTemplate;
            this.GrowthFactorTemplate = mc.GrowthFactorTemplate;
            this.InitStarLevel = mc.InitStarLevel;
            this.Model = mc.Model;
            this.FightingMode = mc.FightingMode;
            // The raw config value is cast to the enum, and a number with no named member still
            // casts and is kept unchanged.
            this.BossType = (BossType)mc.BossType;

            // This must stay after AbilityTemplate is assigned above, or the lookup would run with
            // the default 0 instead of the configured template.
            this.Abilities = AbilityCore.Instance.GetAbilityNames(this.AbilityTemplate);

            //获取模型配置
            Client.Config.Model[] modelConfigs = ConfigManager.Instance.GetConfig<Client.Config.Model[]>();
            // Matches by exact, case-sensitive string equality on Name. If several entries share
            // the name, the first in array order wins. If none matches, the result is null.
            Client.Config.Model modelConfig = modelConfigs.Where(c => c.Name == this.Model).FirstOrDefault();

            // When no model entry matches, MaxAttackRange, MinAttackRange, ModelRadius and both
            // dodge offsets stay at their default 0.
            if (modelConfig != null)
            {
                this.MaxAttackRange = modelConfig.MaxAttackRange;
                this.MinAttackRange = modelConfig.MinAttackRange;
                this.ModelRadius = modelConfig.Radius;
                DodgeOffsetX = modelConfig.DodgeOffsetX;
                DodgeOffsetY = modelConfig.DodgeOffsetY;
            }
        }
    }
}
