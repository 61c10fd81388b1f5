/*
 * Indexes skill configs, skill effect lists, each role's skill set and the aura attribute lists,
 * then answers lookups with a fallback value whenever an ID is unknown. Skill effects are lists of
 * string-keyed dictionaries. Methods scan these for keys such as AuraType, EffectType, CureRate,
 * or a field name plus an "Increase" suffix, which scales the field by level. switchDescription
 * fills ${Name} placeholders in description text from those effects, from the skill's rage cost
 * and from aura formulas, after normalizing the level through CalcFixSkillLevel. Most effect-based
 * methods need the ID in both the skill configs and the effect table. Init must run once before
 * lookups return real data.
 */
namespace SolriVio.Client
{
    public class SkillCore
    {
        /// <summary>
        /// Keyed by skill ID and filled by Init. An effect-based lookup also requires an entry with
        /// the same ID in allSkillEffects.
        /// </summary>
        System.Collections.Generic.Dictionary<int, SolriVio.RoundCombat.Config.Skill> allSkillConfigs;
        /// <summary>
        /// Keyed by the role's integer Role value cast to RoleType, with one entry per role.
        /// </summary>
        System.Collections.Generic.Dictionary<SolriVio.Base.RoleType, SolriVio.Client.Config.CharacterSkill> allCharacterSkillConfigs;
        /// <summary>
        /// key: skill id
        /// value: skill effect
        /// </summary>
        System.Collections.Generic.Dictionary<int, SolriVio.RoundCombat.Config.SkillEffect> allSkillEffects;

        /// <summary>
        /// key: aura type
        /// value: effects on slot 1..7
        /// </summary>
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SolriVio.Base.AttributeType>> auraSkillEffects;

        public static SkillCore Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 升级消耗蓝魂
        /// </summary>
        public int SkillUpgradeCostBlueSoul
        {
            get;
            // Set only in Init, from the common config.
            private set;
        }

        public SkillCore()
        {
            // All tables start empty, so lookups made before Init fall through to their default
            // values instead of throwing.
            allSkillConfigs = new System.Collections.Generic.Dictionary<int, SolriVio.RoundCombat.Config.Skill>();
            allCharacterSkillConfigs = new System.Collections.Generic.Dictionary<SolriVio.Base.RoleType, SolriVio.Client.Config.CharacterSkill>();
            allSkillEffects = new System.Collections.Generic.Dictionary<int, SolriVio.RoundCombat.Config.SkillEffect>();
            auraSkillEffects = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SolriVio.Base.AttributeType>>();
        }

        /// <summary>
        /// Dictionary.Add is used throughout, so a duplicate skill ID, effect ID or role in the
        /// config throws, and so would a second Init call. Aura effects are built last and keep
        /// only the first row per aura type.
        /// </summary>
        public void Init()
        {
            SolriVio.RoundCombat.Config.Skill[] skillConfigs = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.RoundCombat.Config.Skill[]>();
            foreach (SolriVio.RoundCombat.Config.Skill skill in skillConfigs)
            {
                allSkillConfigs.Add(skill.ID, skill);
            }
            SolriVio.RoundCombat.Config.SkillEffect[] skillEffects = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.RoundCombat.Config.SkillEffect[]>();
            foreach (SolriVio.RoundCombat.Config.SkillEffect skillEffect in skillEffects)
            {
                allSkillEffects.Add(skillEffect.ID, skillEffect);
            }
            SolriVio.Client.Config.CharacterSkill[] characterSkills = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.Client.Config.CharacterSkill[]>();
            foreach (SolriVio.Client.Config.CharacterSkill characterSkill in characterSkills)
            {
                // Each row is stored under its Role integer cast to RoleType.
                SolriVio.Base.RoleType identityRoleType = (SolriVio.Base.RoleType)characterSkill.Role;
                allCharacterSkillConfigs.Add(identityRoleType, characterSkill);
            }

            SkillUpgradeCostBlueSoul = SolriVio.Client.ConfigCore.Instance.CommonConfig.SkillUpgradeCostBlueSoul;
            buildAuraSkillEffects();
        }

        /// <summary>
        /// 得到技能前排攻击加成
        /// </summary>
        /// <param name="id"></param>
        /// <returns>属性类型</returns>
        public SolriVio.Base.AttributeType GetFrontAddition(int id)
        {
            // Attack is returned for an unknown skill, a missing effect entry, or an aura type
            // without data. The first effect carrying AuraType decides the result, even if its
            // aura type is not found.
            SolriVio.Base.AttributeType bonusType = SolriVio.Base.AttributeType.Attack;
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return bonusType;
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
            {
                if (eachEffect.ContainsKey("AuraType"))
                {
                    int auraType = System.Convert.ToInt32(eachEffect["AuraType"]);
                    if (!auraSkillEffects.ContainsKey(auraType)) return bonusType;
                    if (auraSkillEffects[auraType].Count < 1) return bonusType;

                    // Index 0 is the first of the aura's slots, used here as the front bonus. The
                    // check above requires at least one entry.
                    return auraSkillEffects[auraType][0];
                }
            }
            return bonusType;
        }

        /// <summary>
        /// 得到技能中排攻击加成
        /// </summary>
        /// <param name="id"></param>
        /// <returns>属性类型</returns>
        public SolriVio.Base.AttributeType GetMiddleAddition(int id)
        {
            SolriVio.Base.AttributeType bonusType = SolriVio.Base.AttributeType.Attack;
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return bonusType;
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
            {
                if (eachEffect.ContainsKey("AuraType"))
                {
                    int auraType = System.Convert.ToInt32(eachEffect["AuraType"]);
                    if (!auraSkillEffects.ContainsKey(auraType)) return bonusType;
                    // The middle bonus reads slot 4 (index 3), so the aura list needs at least
                    // four entries or Attack is returned.
                    if (auraSkillEffects[auraType].Count < 4) return bonusType;

                    return auraSkillEffects[auraType][3];
                }
            }
            return bonusType;
        }

        /// <summary>
        /// 得到技能后排攻击加成
        /// </summary>
        /// <param name="id"></param>
        /// <returns>属性类型</returns>
        public SolriVio.Base.AttributeType GetBackAddition(int id)
        {
            SolriVio.Base.AttributeType bonusType = SolriVio.Base.AttributeType.Attack;
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return bonusType;
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
            {
                if (eachEffect.ContainsKey("AuraType"))
                {
                    int auraType = System.Convert.ToInt32(eachEffect["AuraType"]);
                    if (!auraSkillEffects.ContainsKey(auraType)) return bonusType;
                    // The back bonus reads slot 7 (index 6), which needs all seven entries. For
                    // example, a six-entry list falls back to Attack.
                    if (auraSkillEffects[auraType].Count < 7) return bonusType;

                    return auraSkillEffects[auraType][6];
                }
            }
            return bonusType;
        }

        /// <summary>
        /// formationIndex is 1-based. For example, with a seven-entry list, index 7 reads element
        /// 6, while 0 or 8 gives an empty string.
        /// </summary>
        public string GetAuraName(int formationIndex, int type)
        {
            if (!auraSkillEffects.ContainsKey(type)) return string.Empty;
            if (formationIndex > auraSkillEffects[type].Count || formationIndex <= 0) return string.Empty;

            SolriVio.Base.AttributeType attrType = auraSkillEffects[type][formationIndex - 1];
            // Returns the enum member's name as text, not a numeric value.
            return System.Enum.GetName(typeof(SolriVio.Base.AttributeType), attrType);
        }

        /// <summary>
        /// 得到技能配置
        /// </summary>
        /// <param name="skillID"></param>
        /// <returns></returns>
        public SolriVio.RoundCombat.Config.Skill GetSkillConfig(int skillID)
        {
            // Returns null for an unknown skill ID.
            if (!allSkillConfigs.ContainsKey(skillID)) return null;

            return allSkillConfigs[skillID];
        }

        /// <summary>
        /// 根据技能编号得到技能名称
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <returns></returns>
        public string GetSkillNameByID(int id)
        {
            if (!allSkillConfigs.ContainsKey(id))
            {
                return string.Empty;
            }
            else
            {
                return allSkillConfigs[id].Name;
            }
        }

        /// <summary>
        /// 根据技能编号得到技能图标名称
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <returns></returns>
        public string GetSkillIconByID(int id)
        {
            if (!allSkillConfigs.ContainsKey(id))
            {
                return string.Empty;
            }
            else
            {
                return allSkillConfigs[id].Icon;
            }
        }

        /// <summary>
        /// 根据技能编号得到技能的类型
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <returns></returns>
        public SolriVio.Base.SkillType GetSkillTypeByID(int id)
        {
            if (!allSkillConfigs.ContainsKey(id))
            {
                // Unknown IDs map to SkillType.Unknown here, whereas GetSkillType below returns
                // Normal for the same case.
                return SolriVio.Base.SkillType.Unknown;
            }
            else
            {
                return allSkillConfigs[id].Type;
            }
        }

        /// <summary>
        /// 根据技能编号得到技能被动属性加成
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <returns></returns>
        public string GetPassiveAttrType(int id)
        {
            // The first effect whose EffectType text contains "Passive" decides the result. The
            // text after the first 'e' in the whole string is returned: for "PassiveAttack" that
            // 'e' is at index 6, so the result is "Attack".
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return string.Empty;

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
            {
                if (eachEffect.ContainsKey("EffectType"))
                {
                    string str = eachEffect["EffectType"].ToString();
                    if(str.Contains("Passive"))
                    {
                        int index = str.IndexOf('e');
                        return str.Substring(index + 1, str.Length - index - 1);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 技能升级描述
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <param name="lv">技能等级</param>
        public string GetSkillUpgradeDescriptionByID(int id, int lv)
        {
            // Uses ValueDescription with isUpgrade set, so level-scaled placeholders render as
            // "+increase" instead of the computed value.
            if (!allSkillConfigs.ContainsKey(id)) return string.Empty;

            return switchDescription(allSkillConfigs[id].ValueDescription, id, lv, true);
        }

        /// <summary>
        /// 技能描述
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <param name="lv">技能等级</param>
        public string GetSkillDescriptionByID(int id, int lv)
        {
            if (!allSkillConfigs.ContainsKey(id)) return string.Empty;

            // Fills placeholders in the plain Description with full values computed for the given
            // level.
            return switchDescription(allSkillConfigs[id].Description, id, lv, false);
        }

        /// <summary>
        /// 技能值描述
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <param name="lv">技能等级</param>
        public string GetSkillValueDescriptionByID(int id, int lv)
        {
            if (!allSkillConfigs.ContainsKey(id)) return string.Empty;

            // Same text as the upgrade description, but placeholders render as full values for the
            // level.
            return switchDescription(allSkillConfigs[id].ValueDescription, id, lv, false);
        }

        /// <summary>
        /// 根据技能ID获取关联的连击名称
        /// </summary>
        /// <param name="skillID"></param>
        /// <returns></returns>
        public string GetComboNameBySkillID(int skillID)
        {
            // Returns null when the skill is unknown, and the configured combo name otherwise.
            if (!allSkillConfigs.ContainsKey(skillID)) return null;
            
            return allSkillConfigs[skillID].ComboAnimation;
        }

        /// <summary>
        /// 根据技能ID获取技能的攻击范围
        /// </summary>
        /// <param name="skillId">技能ID</param>
        /// <returns></returns>
        public int GetSkillRange(int skillId)
        {
            // An unknown skill is treated as having range 1.
            if (!allSkillConfigs.ContainsKey(skillId)) return 1;

            return allSkillConfigs[skillId].Range;
        }

        /// <summary>
        /// 获取技能消耗怒气值
        /// </summary>
        /// <param name="skillId">技能ID</param>
        /// <returns></returns>
        public int GetSkillCostRage(int skillId)
        {
            // An unknown skill costs InitialMaxRage from the common config, not 0.
            if (!allSkillConfigs.ContainsKey(skillId)) return SolriVio.Client.ConfigCore.Instance.CommonConfig.InitialMaxRage;

            return allSkillConfigs[skillId].CostRage;
        }

        /// <summary>
        /// 根据技能ID获取技能类型
        /// </summary>
        /// <param name="skillID"></param>
        /// <returns></returns>
        public SolriVio.Base.SkillStrategy GetSkillStrategy(int skillID)
        {
            // Returns SkillStrategy.None for an unknown skill.
            if (!allSkillConfigs.ContainsKey(skillID)) return SolriVio.Base.SkillStrategy.None;

            return allSkillConfigs[skillID].Strategy;
        }

        /// <summary>
        /// 根据角色类型取得角色基本技能ID
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public int GetCharacterBasicSkill(SolriVio.Base.RoleType role)
        {
            // Returns -1 when the role has no skill row.
            if (!allCharacterSkillConfigs.ContainsKey(role)) return -1;

            return allCharacterSkillConfigs[role].BasicSkill;
        }

        /// <summary>
        /// 根据角色类型取得角色常规技能ID列表
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public int[] GetCharacterNormalSkills(SolriVio.Base.RoleType role)
        {
            // Returns null when the role has no skill row, so callers must check before iterating.
            if (!allCharacterSkillConfigs.ContainsKey(role)) return null;
            
            return allCharacterSkillConfigs[role].NormalSkills;
        }

        /// <summary>
        /// 根据角色类型取得角色绝技技能ID列表
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public int[] GetCharacterUniqueSkills(SolriVio.Base.RoleType role)
        {
            if (!allCharacterSkillConfigs.ContainsKey(role)) return null;
            
            return allCharacterSkillConfigs[role].UniqueSkills;
        }

        /// <summary>
        /// 根据角色类型取得角色被动技能ID列表
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public int[] GetCharacterPassiveSkills(SolriVio.Base.RoleType role)
        {
            // Returns null for an unknown role, like the normal and unique skill lists.
            if (!allCharacterSkillConfigs.ContainsKey(role)) return null;
            return allCharacterSkillConfigs[role].PassiveSkills;
        }      

        /// <summary>
        /// 根据角色类型取得角色反击技ID
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public int GetCharacterHitBackSkill(SolriVio.Base.RoleType role)
        {
            // Returns -1 when the role has no skill row.
            if (!allCharacterSkillConfigs.ContainsKey(role)) return -1;
            
            return allCharacterSkillConfigs[role].HitBackSkill;
        }

        /// <summary>
        /// 根据角色类型取得角色追击技ID
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public int GetCharacterRushSkill(SolriVio.Base.RoleType role)
        {
            // Returns -1 when the role has no skill row.
            if (!allCharacterSkillConfigs.ContainsKey(role)) return -1;
            
            return allCharacterSkillConfigs[role].RushSkill;
        }

        /// <summary>
        /// 判断技能类型是否治疗
        /// </summary>
        /// <param name="id">技能ID</param>
        /// <returns></returns>
        public bool IsCureSkillType(int id)
        {
            // A skill counts as curative if any one of its effects has a CureRate or CureValue
            // key.
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return false;

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
            {
                if (eachEffect.ContainsKey("CureRate") || eachEffect.ContainsKey("CureValue"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 从配置文件中得到技能效果预计的力量百分比加成
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <param name="lv">技能等级</param>
        /// <returns>力量百分比加成值</returns>
        public int GetSkillStrengthAddtion(int id, int lv)
        {
            // AddtionPercent is tried before CureRate, and the first non-zero value wins. A skill
            // whose AddtionPercent evaluates to 0 therefore falls through to CureRate.
            System.Collections.Generic.List<string> additions = new System.Collections.Generic.List<string> { "AddtionPercent", "CureRate" };
            foreach (string additionName in additions)
            {
                int addition = GetSkillAddtion(id, lv, additionName);
                if (addition != 0)
                {
                    return addition;
                }
            }
            return 0;
        }

        /// <summary>
        /// 从配置文件中得到技能效果预计的攻击影响
        /// </summary>
        /// <param name="id">技能编号</param>
        /// <param name="lv">技能等级</param>
        /// <returns>攻击影响值</returns>
        public int GetSkillFixedDamageAddtion(int id, int lv)
        {
            // Reads FixedAddtion with the same level scaling as GetSkillAddtion, and returns 0
            // when the field is absent.
            return GetSkillAddtion(id, lv, "FixedAddtion");
        }

        /// <summary>
        /// 得到技能效果预计的攻击影响类型
        /// </summary>
        /// <param name="skillID">技能编号</param>
        /// <returns></returns>
        public SolriVio.Base.SkillType GetSkillType(int skillID)
        {
            // Returns SkillType.Normal for an unknown skill.
            if (!allSkillConfigs.ContainsKey(skillID)) return SolriVio.Base.SkillType.Normal;

            return allSkillConfigs[skillID].Type;
        }

        public int GetRequiredQualityLevel(int skillID)
        {
            // An unknown skill requires quality level 0, so it always passes the unlock check
            // below.
            if (!allSkillConfigs.ContainsKey(skillID)) return 0;
            return allSkillConfigs[skillID].RequiredQualityLevel;
        }

        public System.Collections.Generic.List<int> GetUnlockedSkills(System.Collections.Generic.List<int> skillIDs, int qualityLv)
        {
            // Keeps input order and copies IDs whose required quality level is at or below
            // qualityLv. For example, with qualityLv 2 and requirements 0 and 3, only the first is
            // kept.
            System.Collections.Generic.List<int> unlockedSkillIDs = new System.Collections.Generic.List<int>(skillIDs.Count);
            int qualityLvRequired;
            foreach (int skillID in skillIDs)
            {
                qualityLvRequired = GetRequiredQualityLevel(skillID);
                if(qualityLv >= qualityLvRequired)
                {
                    unlockedSkillIDs.Add(skillID);
                }
            }
            return unlockedSkillIDs;
        }

        /// <summary>
        /// 从配置文件中得到技能效果预计属性加成
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lv"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public int GetSkillAddtion(int id, int lv, string fieldName)
        {
            // Returns 0 for an unknown skill, a missing effect entry, or a field that no effect
            // contains.
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return 0;

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            // The requested level is normalized against the skill's required quality level before
            // scaling.
            lv = SolriVio.Base.Formulas.CalcFixSkillLevel(allSkillConfigs[id].RequiredQualityLevel, lv);
            int lvStep = lv - 1;
            // Only the first effect that contains the field is used, even if later effects also
            // contain it.
            foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
            {
                if (!eachEffect.ContainsKey(fieldName))
                {
                    continue;
                }
                else
                {
                    int val = System.Convert.ToInt32(eachEffect[fieldName]);
                    string fieldIncreaseName = fieldName + "Increase";
                    if(eachEffect.ContainsKey(fieldIncreaseName))
                    {
                        int increase = System.Convert.ToInt32(eachEffect[fieldIncreaseName]);
                        // The value grows by the increase for each level above 1. For example, a
                        // value of 20 with increase 5 at normalized level 3 gives 20 + 5 * 2 = 30.
                        return val + increase * lvStep;
                    }
                    else
                    {
                        return val;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据技能ID将输入的技能描述换算成数字版描述
        /// </summary>
        /// <param name="description">描述</param>
        /// <param name="id">技能ID</param>
        /// <param name="lv">技能等级</param>
        /// <param name="isUpgrade">是否为技能升级时的描述</param>
        /// <returns></returns>
        string switchDescription(string description, int id, int lv, bool isUpgrade)
        {
            // Unknown skills, or skills without effects, give an empty string rather than the raw
            // description.
            if (!allSkillConfigs.ContainsKey(id) || !allSkillEffects.ContainsKey(id)) return string.Empty;

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> skillEffects = allSkillEffects[id].SkillEffects;
            lv = SolriVio.Base.Formulas.CalcFixSkillLevel(allSkillConfigs[id].RequiredQualityLevel, lv);
            // Matches placeholders of the form ${Name}, where Name is one or more word characters.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\$\{\w+\}");
            string result = string.Empty;
            // Counts how many times each placeholder name has already been filled. The nth
            // occurrence of ${X} in the text then maps to the nth effect that contains X.
            System.Collections.Generic.Dictionary<string, int> statusNameCounts = new System.Collections.Generic.Dictionary<string, int>();
            try
            {
                result = regex.Replace(description, delegate(System.Text.RegularExpressions.Match m)
                {
                    string str = m.ToString();
                    // Strips the leading "${" and the trailing "}" to get the bare name.
                    string statusName = str.Substring(2, str.Length - 3);
                    string substitute = string.Empty;
                    // CostRage and the three aura position values are not read from effects. They
                    // come from the skill config and the aura formulas at the normalized level.
                    if (statusName == "CostRage")
                    {
                        substitute = allSkillConfigs[id].CostRage.ToString();
                        return substitute;
                    }                    
                    else if(statusName == "FrontValue")
                    {
                        return getAuraSkillAddition(GetFrontAddition(id), lv);
                    }
                    else if (statusName == "MidValue")
                    {
                        return getAuraSkillAddition(GetMiddleAddition(id), lv);
                    }
                    else if (statusName == "BackValue")
                    {
                        return getAuraSkillAddition(GetBackAddition(id), lv);
                    }
                    int statusVal;
                    int counter = 0;
                    foreach (System.Collections.Generic.Dictionary<string, object> eachEffect in skillEffects)
                    {
                        if (!eachEffect.ContainsKey(statusName))
                            continue;
                        else
                        {
                            if(!statusNameCounts.ContainsKey(statusName))
                            {
                                statusNameCounts.Add(statusName, 0);
                            }
                            // Skips effects already used by earlier occurrences of the same name.
                            // With two ${Damage} placeholders and effects E1 and E2 both holding
                            // Damage, the first uses E1 and sets the count to 1. The second skips
                            // E1 and uses E2.
                            if(statusNameCounts[statusName] > counter)
                            {
                                counter++;
                                continue;
                            }
                            else
                            {
                                counter++;
                                statusNameCounts[statusName] = counter;
                                statusVal = System.Convert.ToInt32(eachEffect[statusName]);
                                string statusIncreaseName = statusName + "Increase";
                                if (eachEffect.ContainsKey(statusIncreaseName))
                                {
                                    if (isUpgrade)
                                    {  //技能升级页面只显示增加值，不显示计算后的值。
                                        // This is the upgrade view: only the per-level increase is
                                        // shown, with a leading plus sign.
                                        substitute = "+" + System.Convert.ToInt32(eachEffect[statusIncreaseName]).ToString();
                                    }
                                    else
                                    {
                                        int increase = System.Convert.ToInt32(eachEffect[statusIncreaseName]);                                    
                                        // Scales by (lv - 1), matching GetSkillAddtion, so level 1
                                        // shows the base value.
                                        substitute = (statusVal + increase * (lv-1)).ToString();
                                    }
                                }
                                else
                                {
                                    substitute = statusVal.ToString();
                                }
                                break;
                            }
                        }
                    }
                    // This stays empty when no effect holds the name, or when every matching
                    // effect is already used, so the placeholder disappears from the text.
                    return substitute;
                });
            }
            catch (System.Exception)
            {
            }            

            // If anything throws during the replacement, such as a failed Convert, the exception
            // is swallowed and the empty string is returned.
            return result;
        }

        /// <summary>
        /// Maps an aura's attribute type to its level-based increment formula and returns the
        /// number as text. Types without a case give an empty string.
        /// </summary>
        string getAuraSkillAddition(SolriVio.Base.AttributeType attrType, int lv)
        {
            string addition = string.Empty;
            switch (attrType)
            {
                case SolriVio.Base.AttributeType.Attack:
                    addition = SolriVio.Base.Formulas.CalcAuraAttackIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.Block:
                    addition = SolriVio.Base.Formulas.CalcAuraBlockIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.CriticalHit:
                    addition = SolriVio.Base.Formulas.CalcAuraCriticalHitIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.Defence:
                    addition = SolriVio.Base.Formulas.CalcAuraDefenseIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.Dodge:
                    addition = SolriVio.Base.Formulas.CalcAuraDodgeIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.HitBack:
                    addition = SolriVio.Base.Formulas.CalcAuraHitBackIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.Hp:
                    addition = SolriVio.Base.Formulas.CalcAuraHealthIncrement(lv).ToString();
                    break;
                case SolriVio.Base.AttributeType.MagicDefence:
                    addition = SolriVio.Base.Formulas.CalcAuraMagicDefIncrement(lv).ToString();
                    break;
                // MagicAttack uses the same attack increment formula as Attack.
                case SolriVio.Base.AttributeType.MagicAttack:
                    addition = SolriVio.Base.Formulas.CalcAuraAttackIncrement(lv).ToString();
                    break;
            }
            return addition;
        }

        void buildAuraSkillEffects()
        {
            SolriVio.RoundCombat.Config.AuraSkillEffect[] skillEffects = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.RoundCombat.Config.AuraSkillEffect[]>();
            foreach (SolriVio.RoundCombat.Config.AuraSkillEffect effect in skillEffects)
            {
                // Only the first row for each aura type is stored, and its Types list supplies the
                // slot order read by the front/middle/back lookups.
                if (!auraSkillEffects.ContainsKey(effect.AuraType))
                {
                    auraSkillEffects.Add(effect.AuraType, effect.Types);
                }
            }
        }

        /// <summary>
        /// An eagerly created singleton, so the empty tables exist before Init is called.
        /// </summary>
        static readonly SkillCore _instance = new SkillCore();
    }
}
