using System.Collections.Generic;
using SolriVio.Client.Config;
using SolriVio.Base;

namespace SolriVio.Client
{
    /// <summary>
    /// 巨神女神
    /// </summary>
    public class TitanGoddess
    {
		/// <summary>
		/// UID
		/// </summary>
		public string UID { get; private set; }
        /// <summary>
        /// 女神ID
        /// </summary>
        public int ID { get; private set; }
        /// <summary>
        /// 等级
        /// </summary>
        public int Level { get; private set; }
        /// <summary>
        /// 品质等级
        /// </summary>
        public int QualityLv { get; private set; }
        /// <summary>
        /// 攻击力
        /// </summary>
        public int Atk { get; private set; }
        /// <summary>
        /// 暴击
        /// </summary>
        public int CriticalHit { get; private set; }
        /// <summary>
        /// 暴击伤害
        /// </summary>
        public float CriticalHitDamage { get; private set; }
        /// <summary>
        /// 女神战力
        /// </summary>
        public int GoddessForce { get; private set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 模型
        /// </summary>
        public string Model { get; private set; }
        /// <summary>
        /// 造型代码
        /// </summary>
        public uint Surface { get; private set; }
        /// <summary>
        /// 绝技
        /// </summary>
        public int UniqueSkill { get; private set; }
        /// <summary>
        /// 之光技能
        /// </summary>
        public int AuraSkill { get; private set; }
		/// <summary>
		/// 之光技能等级
		/// </summary>
		public int AuraSkillLevel { get; private set; }
        /// <summary>
        /// 能力
        /// </summary>
        public string[] Abilities { get; private set; }
        /// <summary>
        /// 攻击类型
        /// </summary>
        public AttackType AttackType { get; private set; }

        /// <summary>
        /// 巨神角色
        /// </summary>
        public TitanCharacter Owner { get; private set; }
        
        /// <summary>
        /// 构造
        /// </summary>
        public TitanGoddess ()
        {
        }

        /// <summary>
        /// 设置巨神角色
        /// </summary>
        /// <param name="owner">角色</param>
        public void SetOwner (TitanCharacter owner)
        {
			// Set by TitanCharacter.AddGoddess; it stays null until the goddess is added.
			Owner = owner;
        }

		/// <summary>
		/// 刷新女神属性
		/// </summary>
		/// <param name="fields">属性字典</param>
		public void RefreshFields(Dictionary<string, object> fields) {
			
			// Unknown keys are ignored; if ID and QualityLv come in the same message, their order
			// does not matter.
			foreach(KeyValuePair<string, object> field in fields) {
				refresh(field.Key, field.Value);
			}
		}

		#region 私有方法
		/// <summary>
		/// 刷新属性
		/// </summary>
		/// <param name="key">刷新的Key值</param>
		/// <param name="value">刷新的Value值</param>
		private void refresh(string key, object value)
		{
			switch (key)
			{
			case "UID":
				UID = (string)value;
				break;
			case "ID":
				ID = (int)value;
                // The config must exist for this ID, or reading its fields throws.
                Config.Goddess GoddessConfig = GoddessCore.Instance.GetGoddessConfig(ID);
                Name = GoddessConfig.Name;
                Model = GoddessConfig.Model;
                // The surface is built from the ID alone, not read from config.
                Surface = SurfaceHelper.BuildGoddessSurface (ID);
                UniqueSkill = GoddessConfig.UniqueSkill;
                AuraSkill = GoddessConfig.AuraSkill;
                // The config's array is shared, not copied.
                Abilities = GoddessConfig.AbilitiesArr;
                AttackType = (AttackType)GoddessConfig.AttackType;
				break;
			case "Level":
				Level = (int)value;
				break;
			case "QualityLv":
				QualityLv = (int)value;
				// The aura skill level follows the quality level and is updated only when
				// QualityLv arrives.
				AuraSkillLevel = Formulas.CalcAuraSkillQualityLvOfGoddess((int)value);
				break;
			case "Atk":
				Atk = (int)value;
				break;
			case "CriticalHit":
				CriticalHit = (int)value;
				break;
			case "CriticalHitDamage":
				// The value must be a boxed float, as in TitanCharacter.
				CriticalHitDamage = (float)value;
				break;
			case "GoddessForce":
				GoddessForce = (int)value;
				break;
			}
		}
		#endregion
    }
}
