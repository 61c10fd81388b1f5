/*
 * Loads ability templates from config once, then answers lookups by template ID for ability names
 * and level-scaled values. Init stores each template by ID. Using reflection, it also copies the
 * four default AbilityPropInfo properties into a per-ID map keyed by property name.
 * GetAbilityValue combines the initial and increment values from that map, and GetAbilityNames
 * reads the stored template to append the extra names. Unknown IDs or names give 0 or the four
 * defaults instead of an exception, so Init must run before lookups can return configured data.
 */
using System;
using System.Collections.Generic;
using SolriVio.Client.Config;
using SolriVio.Base;
using System.Reflection;

namespace SolriVio.Client
{
    /// <summary>
    /// 技能核心
    /// </summary>
    public class AbilityCore
    {
        /// <summary>
        /// Created once when the type initializes; Instance always returns this same object.
        /// </summary>
        static readonly AbilityCore instance = new AbilityCore();
        public static AbilityCore Instance
        {
            get
            {
                return instance;
            }
        }


        const string ABILITY_CRITICAL_HIT = "CriticalHit";
        const string ABILITY_HIT_BACK = "HitBack";
        const string ABILITY_DODGE = "Dodge";
        const string ABILITY_BLOCK = "Block";
        const string ABILITY_MAGIC_IMMUNE = "MagicImmune";
        const string ABILITY_PHYSICAL_IMMUNE = "PhysicalImmune";
        const string ABILITY_ONE_SHOT_KILL = "OneShotKill";

        /// <summary>
        /// Each name must match an AbilityPropInfo property name on AbilityTemplate exactly,
        /// because Init resolves it with GetProperty.
        /// </summary>
        List<string> defaultAbilityNames;

        /// <summary>
        /// Maps each template ID to its four default names and their InitValue/AddValue pairs. The
        /// three int-valued names are never stored here, so value lookups for them return 0.
        /// </summary>
        Dictionary<int, Dictionary<string, AbilityPropInfo>> id2AbilityValues;
        Dictionary<int, AbilityTemplate> id2AbilityConfigs;

        public AbilityCore()
        {
            defaultAbilityNames = new List<string>()
            {
                ABILITY_CRITICAL_HIT,
                ABILITY_HIT_BACK,
                ABILITY_DODGE,
                ABILITY_BLOCK
            };

            id2AbilityValues = new Dictionary<int, Dictionary<string, AbilityPropInfo>>();
            id2AbilityConfigs = new Dictionary<int, AbilityTemplate>();
        }

        public void Init()
        {
            AbilityTemplate[] abilityTemplates = ConfigManager.Instance.GetConfig<AbilityTemplate[]>();

            Type typeOfAbilityTemplate;
            PropertyInfo prop;
            Dictionary<string, AbilityPropInfo> propInfoes;
            // Call Init once: Dictionary.Add throws on a repeated template ID, including every ID
            // on a second Init run.
            foreach (var item in abilityTemplates)
            {
                id2AbilityConfigs.Add(item.ID, item);

                propInfoes = new Dictionary<string, AbilityPropInfo>();

                typeOfAbilityTemplate = item.GetType();
                foreach (var abilityName in defaultAbilityNames)
                {
                    prop = typeOfAbilityTemplate.GetProperty(abilityName);
                    AbilityPropInfo propInfo = prop.GetValue(item, null) as AbilityPropInfo;
                    propInfoes.Add(prop.Name, propInfo);
                }
                id2AbilityValues.Add(item.ID, propInfoes);
            }
        }

        /// <summary>
        /// Builds a new array on each call, so callers may change it; an unknown ID gets only the
        /// four defaults.
        /// </summary>
        public string[] GetAbilityNames(int templateID)
        {
            if (!id2AbilityConfigs.ContainsKey(templateID))
                return defaultAbilityNames.ToArray();

            List<string> abilityNames = new List<string>(defaultAbilityNames);
            AbilityTemplate temp = id2AbilityConfigs[templateID];
            // Each extra name is added only when its value is above 0, so 0 or a negative value
            // leaves it out.
            if (temp.MagicImmune > 0)
                abilityNames.Add(ABILITY_MAGIC_IMMUNE);
            if (temp.PhysicalImmune > 0)
                abilityNames.Add(ABILITY_PHYSICAL_IMMUNE);
            if (temp.OneShotKill > 0)
                abilityNames.Add(ABILITY_ONE_SHOT_KILL); 
            return abilityNames.ToArray();
        }

        public int GetInitialAbilityValue(int templateID, string ability)
        {
            if (!id2AbilityValues.ContainsKey(templateID))
                return 0;
            if (!id2AbilityValues[templateID].ContainsKey(ability))
                return 0;

            return id2AbilityValues[templateID][ability].InitValue;
        }

        public int GetAbilityValue(int templateID, string ability, int level)
        {
            int oriValue = GetInitialAbilityValue(templateID, ability);
            int addValue = getIncrementAbilityValue(templateID, ability);
            // Level 1 and below give just InitValue. For example, InitValue 5, AddValue 2 and
            // level 3 give 5 + 2*2 = 9.
            return oriValue + Math.Max(0, level - 1) * addValue;
        }

        private int getIncrementAbilityValue(int templateID, string ability)
        {
            if (!id2AbilityValues.ContainsKey(templateID))
                return 0;
            if (!id2AbilityValues[templateID].ContainsKey(ability))
                return 0;

            return id2AbilityValues[templateID][ability].AddValue;
        }
    }
}
