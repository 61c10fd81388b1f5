/*
 * Holds one goddess for a PVP character, filled from string-keyed field dictionaries through
 * RefreshFields, which passes each entry to refresh. Most keys copy a single value. "ID" also
 * loads the goddess config and fills name, model, surface, skills, abilities and attack type, and
 * "QualityLv" derives AuraSkillLevel through a formula. Those derived properties have no keys of
 * their own, so they stay at their defaults until their source key arrives.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
	public class PVPGoddess
	{
		#region Fields

        string uid;
		int id;
		int level;
		int qualityLv;
		int atk;
        int criticalHit;
		float criticalHitDamage;
        int goddessForce;

		/// <summary>
		/// Name through attackType are filled when the "ID" key is refreshed; auraSkillLevel is the
		/// exception and comes from QualityLv instead.
		/// </summary>
		string name;
		string model;
		uint surface;
		int uniqueSkill;
		int auraSkill;
		int auraSkillLevel;
		string[] abilities;
        AttackType attackType;

		#endregion Fields

		#region Properties

        public string UID
        {
            get { return uid; }
            private set { uid = value; }
        }

		public int ID
		{
			get { return id; }
			private set { id = value; }
		}

		public int Level
		{
			get { return level; }
			private set { level = value; }
		}

		/// <summary>
		/// 	品质等级
		/// </summary>
		public int QualityLv
		{
			get { return qualityLv; }
			private set { qualityLv = value; }
		}

		/// <summary>
		/// 	攻击力
		/// </summary>
		public int Atk
		{
			get { return atk; }
			private set { atk = value; }
		}

        /// <summary>
        /// 	暴击
        /// </summary>
        public int CriticalHit
        {
            get { return criticalHit; }
            private set { criticalHit = value; }
        }

		/// <summary>
		/// 	暴击伤害
		/// </summary>
		public float CriticalHitDamage
		{
			get { return criticalHitDamage; }
			private set { criticalHitDamage = value; }
		}

		public int GoddessForce
		{
			get { return goddessForce; }
			private set { goddessForce = value; }
		}

		public string Name
		{
			get { return name; }
			private set { name=value; }
		}

        public string Model
        {
            get { return model; }
            private set { model = value; }
        }

		public uint Surface
		{
			get { return surface; }
			private set { surface = value; }
		}

		public int UniqueSkill
		{
			get { return uniqueSkill; }
			private set { uniqueSkill=value; }
		}

        /// <summary>
        /// The aura skill
        /// </summary>
        public int AuraSkill
        {
            get { return auraSkill; }
            private set { auraSkill=value; }
        }

        /// <summary>
        /// 	光环技级别
        /// </summary>
        public int AuraSkillLevel
        {
            get { return auraSkillLevel; }
            private set { auraSkillLevel=value; }
        }

        /// <summary>
        /// The abilities
        /// </summary>
        public string[] Abilities
        {
            get { return abilities; }
            private set { abilities=value; }
        }

        /// <summary>
        /// The attack type
        /// </summary>
        public AttackType AttackType
        {
            get { return attackType; }
            private set { attackType=value; }
        }

        #endregion Properties

        public PVPGoddess() { 
        }

       /// <summary>
       /// Unknown keys are ignored, and a value boxed as the wrong type throws InvalidCastException
       /// after earlier entries have been applied.
       /// </summary>
       public void RefreshFields(Dictionary<string, object> fields)
        {
            foreach (var pairs in fields)
            {
                refresh(pairs.Key, pairs.Value);
            }
        }

		void refresh(string key, object value)
		{
			switch (key)
			{
                case "UID":
                    UID = (string)value;
                    break;
				case "ID":
					ID = (int)value;
                    // Refreshing ID again replaces every config-derived property, so they follow
                    // the latest ID.
                    var goddessConfig = GoddessCore.Instance.GetGoddessConfig(ID);
                    Name = goddessConfig.Name;
                    Model = goddessConfig.Model;
                    // Surface is built from the ID itself rather than read from the config like
                    // the other derived fields.
                    Surface = SurfaceHelper.BuildGoddessSurface(ID);
                    UniqueSkill = goddessConfig.UniqueSkill;
                    AuraSkill = goddessConfig.AuraSkill;
                    Abilities = goddessConfig.AbilitiesArr;
                    // The cast does not check that the config value is a defined AttackType
                    // member.
                    AttackType = (AttackType)goddessConfig.AttackType;
					break;
				case "Level":
					Level = (int)value;
					break;
				case "QualityLv":
					QualityLv = (int)value;
                    // AuraSkillLevel has no key of its own and is recomputed from the quality
                    // level each time QualityLv is refreshed.
                    AuraSkillLevel = Formulas.CalcAuraSkillQualityLvOfGoddess(QualityLv);
					break;
				case "Atk":
					Atk = (int)value;
					break;
                case "CriticalHit":
                    CriticalHit = (int)value;
                    break;
				case "CriticalHitDamage":
					CriticalHitDamage = (float)value;
					break;
				case "GoddessForce":
                    GoddessForce = (int)value;
					break;
			}
		}
	}
}
