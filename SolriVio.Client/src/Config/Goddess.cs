/*
 * Describes one goddess as loaded from the Goddesses configuration array: identity, model, skills,
 * the honor level that unlocks her, ability weights, attack type and an achievement condition. All
 * properties are plain get/set pairs except AbilitiesArr, which computes the names of abilities
 * with a positive value.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// Read as a Goddess array, which is the type GoddessCore.Init requests from ConfigManager.
    /// </summary>
    [ConfigClass ("Goddesses", typeof(Goddess[]))]
    public class Goddess
    {
        private int id;
        /// <summary> 实际的女神ID </summary>
        public int ID { get { return this.id; } set { this.id = value; } }

        private string name;
        /// <summary> 女神的名称 </summary>
        public string Name { get { return this.name; } set { this.name = value; } }

        private string model;
        /// <summary> 女神的模型 </summary>
        public string Model { get { return this.model; } set { this.model = value; } }

        private int uniqueSkill;
        /// <summary> 绝技技能 </summary>
        public int UniqueSkill { get { return this.uniqueSkill; } set { this.uniqueSkill = value; } }

        private int auraSkill;
        /// <summary> 女神技能ID </summary>
        public int AuraSkill { get { return this.auraSkill; } set { this.auraSkill = value; } }

        /// <summary>
        /// GoddessCore maps this level to the goddess only when the level is above zero and
        /// CompleteValue is zero or less.
        /// </summary>
        private int requiredHonorLv;
        /// <summary> 激活要求，达到神宠院某等级可以激活使用 </summary>
        public int RequiredHonorLv { get { return this.requiredHonorLv; } set { this.requiredHonorLv = value; } }

        private Dictionary<string, int> abilities;
        /// <summary> 天赋计算，not null </summary>
        public Dictionary<string, int> Abilities { get { return this.abilities; } set { this.abilities = value; } }
        
        private int attackType;
        /// <summary> 攻击类型 </summary>
        public int AttackType { get { return this.attackType; } set { this.attackType = value; } }

        private AchievementTaskType achievementType;
        /// <summary> 成就类型. </summary>
        public AchievementTaskType AchievementType { get { return this.achievementType; } set { this.achievementType = value; } }

        private int completeValue;
        /// <summary> 完成条件数. </summary>
        public int CompleteValue { get { return this.completeValue; } set { this.completeValue = value; } }

        private string prompt;
        /// <summary> 完成提示. </summary>
        public string Prompt { get { return this.prompt; } set { this.prompt = value; } }

        private int index;
        /// <summary> 索引. </summary>
        public int Index { get { return this.index; } set { this.index = value; } }
        
        /// <summary> Gets the abilities by array format. </summary>
        private string[] abilitiesArr;

        /// <summary>
        /// Built on first access and then cached, so later changes to Abilities are not reflected.
        /// Only keys with a value above zero are kept, in dictionary order; for example, Str 3 and
        /// Agi 0 give [Str]. A null Abilities throws when the property is first read.
        /// </summary>
        public string[] AbilitiesArr {
            get {
                if (abilitiesArr != null)
                    return abilitiesArr;

                List<string> lst = new List<string> ();
                foreach (var item in Abilities) {
                    if (item.Value > 0)
                        lst.Add (item.Key);
                }
                abilitiesArr = lst.ToArray ();
                return abilitiesArr;
            }
        }
    }
}
