/*
 * Defines the config records for roles and their templates. CharacterRole ties a role number to a
 * fighting mode and three template IDs, which RoleCore loads into per-role maps. DivinityTemplate
 * holds loose prop entries. AbilityTemplate holds per-ability values that AbilityCore reads by ID,
 * and reads by property name through reflection for the four AbilityPropInfo properties.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("CharacterRoles", typeof(CharacterRole[]))]
    public class CharacterRole
    {
        /// <summary>
        /// RoleCore casts this to RoleType and uses it as the key of all its maps, so two entries
        /// with the same value make RoleCore.Init throw.
        /// </summary>
        int role;
        public int Role
        {
            get { return role; }
            private set { role = value; }
        }

        FightingMode fightingMode;
        public FightingMode FightingMode
        {
            get { return fightingMode; }
            private set { fightingMode = value; }
        }

        int abilityTemplate;
        public int AbilityTemplate
        {
            get { return abilityTemplate; }
            private set { abilityTemplate = value; }
        }

        int hallowPowerTemplate;
        public int HallowPowerTemplate
        {
            get { return hallowPowerTemplate; }
            private set { hallowPowerTemplate = value; }
        }

        int divinityTemplate;
        public int DivinityTemplate
        {
            get { return divinityTemplate; }
            private set { divinityTemplate = value; }
        }
    }

    /// <summary>
    /// 德尼神系统天赋模板
    /// </summary>
    [ConfigClass("DivinityTemplates", typeof(DivinityTemplate[]))]
    public class DivinityTemplate
    {
        int m_ID;
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        /// <summary>
        /// Each dictionary holds object values, so readers must cast them; the list is null until
        /// set.
        /// </summary>
        List<Dictionary<string, object>> m_Props;
        /// <summary>
        /// [[ID, Amount]]
        /// </summary>
        public List<Dictionary<string, object>> Props
        {
            get
            {
                return m_Props;
            }
            set
            {
                m_Props = value;
            }
        }
    }

    [ConfigClass("AbilityTemplates", typeof(AbilityTemplate[]))]
    public class AbilityTemplate
    {
        /// <summary>
        /// 技能模板ID
        /// </summary>
        int m_ID;
        /// <summary>
        /// Private setters let other code read loaded template values but not assign them.
        /// </summary>
        public int ID
        {
            get
            {
                return m_ID;
            }
            private set
            {
                m_ID = value;
            }
        }

        /// <summary>
        /// 暴击概率
        /// </summary>
        AbilityPropInfo m_CriticalHit;
        /// <summary>
        /// CriticalHit, HitBack, Dodge and Block must keep names equal to the AbilityCore
        /// constants, since AbilityCore finds them with GetProperty and copies them into its value
        /// map.
        /// </summary>
        public AbilityPropInfo CriticalHit
        {
            get
            {
                return m_CriticalHit;
            }
            private set
            {
                m_CriticalHit = value;
            }
        }

        /// <summary>
        /// 反击概率
        /// </summary>
        AbilityPropInfo m_HitBack;
        public AbilityPropInfo HitBack
        {
            get
            {
                return m_HitBack;
            }
            private set
            {
                m_HitBack = value;
            }
        }

        /// <summary>
        /// 闪避概率
        /// </summary>
        AbilityPropInfo m_Dodge;
        public AbilityPropInfo Dodge
        {
            get
            {
                return m_Dodge;
            }
            private set
            {
                m_Dodge = value;
            }
        }

        /// <summary>
        /// 格挡概率
        /// </summary>
        AbilityPropInfo m_Block;
        public AbilityPropInfo Block
        {
            get
            {
                return m_Block;
            }
            private set
            {
                m_Block = value;
            }
        }

        /// <summary>
        /// 天赋,对抗技能的概率 对新神一对一对一有用
        /// </summary>
        private int magicImmune;
        /// <summary>
        /// AbilityCore.GetAbilityNames lists MagicImmune only when this value is above 0; the same
        /// rule holds for PhysicalImmune and OneShotKill.
        /// </summary>
        public int MagicImmune
        {
            get { return magicImmune; }
            private set { magicImmune = value; }
        }

        /// <summary>
        /// 天赋,对抗物理的概率 对新神一对一对一有用
        /// </summary>
        private int physicalImmune;
        public int PhysicalImmune
        {
            get { return physicalImmune; }
            private set { physicalImmune = value; }
        }

        /// <summary>
        /// 斩杀概率
        /// </summary>
        private int oneShotKill;
        public int OneShotKill
        {
            get { return oneShotKill; }
            private set { oneShotKill = value; }
        }
    }

    /// <summary>
    /// Per AbilityCore.GetAbilityValue, an ability's value at level n is InitValue + (n - 1) *
    /// AddValue. For example, InitValue 10 and AddValue 3 give 10, 13 and 16 for levels 1 to 3.
    /// </summary>
    public class AbilityPropInfo
    {
        public int InitValue;
        public int AddValue;
    }
}
