/*
 * Holds one pet's PvP stats, forces and skills, which change only through RefreshFields and
 * RefreshSkillsInfo because every settable property has a private setter. RefreshFields passes
 * each key and boxed value to refresh, which unboxes the value into the matching property. An "ID"
 * key also copies the name, model, surface, skill IDs, abilities and fighting mode from the
 * monster config, and a "Divinity" key derives DivinityRage. NormalSkills and UniqueSkills rebuild
 * filtered copies of SkillsInfo by skill type on each read.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
	public class PVPPet
	{
		private string uID;

		private int id;

		private int level;

		private int divinity;

		private int totalHp;

		private int totalAtk;

		private int totalDef;

		private int totalSpeed;

		private int totalMagicDef;

		private int totalCriticalHit;

		private int totalBlock;

		private int totalHitBack;

		private int totalDodge;

		/// <summary>
		/// The only float stat; refresh unboxes it with (float), so the value must arrive as a
		/// boxed float, and a boxed double would throw InvalidCastException.
		/// </summary>
		private float criticalHitDamage;

		private int hallowPowerLv;

		private int starLevel;

		private int equipmentForce;

		private int skillForce;

		private int hallowPowerForce;

		private int divinityForce;

		private int starLevelForce;

		private int force;

		private string name;

		private string model;

		/// <summary>
		/// Built by SurfaceHelper from the monster's index in MonsterCore, not from the monster ID.
		/// </summary>
		private uint surface;

		private int basicSkill;

		/// <summary>
		/// Maps skill IDs, as looked up in SkillCore, to int values; it stays null until
		/// RefreshSkillsInfo runs, and reading NormalSkills or UniqueSkills before then throws
		/// NullReferenceException from the foreach.
		/// </summary>
		private Dictionary<int, int> skillsInfo;

		private int hitBackSkill;

		private int rushSkill;

		private string[] abilities;

		private FightingMode fightingMode;
		/// <summary>
		/// Derived only: refresh sets it when a Divinity key arrives, and no key in the fields
		/// dictionary sets it directly.
		/// </summary>
		private int divinityRage;

		public string UID
		{
			get
			{
				return this.uID;
			}
			private set
			{
				this.uID = value;
			}
		}

		public int ID
		{
			get
			{
				return this.id;
			}
			private set
			{
				this.id = value;
			}
		}

		public int Level
		{
			get
			{
				return this.level;
			}
			private set
			{
				this.level = value;
			}
		}

		public int Divinity
		{
			get
			{
				return this.divinity;
			}
			private set
			{
				this.divinity = value;
			}
		}

		public int TotalHp
		{
			get
			{
				return this.totalHp;
			}
			private set
			{
				this.totalHp = value;
			}
		}

		public int TotalAtk
		{
			get
			{
				return this.totalAtk;
			}
			private set
			{
				this.totalAtk = value;
			}
		}

		public int TotalDef
		{
			get
			{
				return this.totalDef;
			}
			private set
			{
				this.totalDef = value;
			}
		}

		public int TotalSpeed
		{
			get
			{
				return this.totalSpeed;
			}
			private set
			{
				this.totalSpeed = value;
			}
		}

		public int TotalMagicDef
		{
			get
			{
				return this.totalMagicDef;
			}
			private set
			{
				this.totalMagicDef = value;
			}
		}

		public int TotalCriticalHit
		{
			get
			{
				return this.totalCriticalHit;
			}
			private set
			{
				this.totalCriticalHit = value;
			}
		}

		public int TotalBlock
		{
			get
			{
				return this.totalBlock;
			}
			private set
			{
				this.totalBlock = value;
			}
		}

		public int TotalHitBack
		{
			get
			{
				return this.totalHitBack;
			}
			private set
			{
				this.totalHitBack = value;
			}
		}

		public int TotalDodge
		{
			get
			{
				return this.totalDodge;
			}
			private set
			{
				this.totalDodge = value;
			}
		}

		public float CriticalHitDamage
		{
			get
			{
				return this.criticalHitDamage;
			}
			private set
			{
				this.criticalHitDamage = value;
			}
		}

		public int HallowPowerLv
		{
			get
			{
				return this.hallowPowerLv;
			}
			private set
			{
				this.hallowPowerLv = value;
			}
		}

		public int StarLevel
		{
			get
			{
				return this.starLevel;
			}
			private set
			{
				this.starLevel = value;
			}
		}

		public int EquipmentForce
		{
			get
			{
				return this.equipmentForce;
			}
			private set
			{
				this.equipmentForce = value;
			}
		}

		public int SkillForce
		{
			get
			{
				return this.skillForce;
			}
			private set
			{
				this.skillForce = value;
			}
		}

		public int HallowPowerForce
		{
			get
			{
				return this.hallowPowerForce;
			}
			private set
			{
				this.hallowPowerForce = value;
			}
		}

		public int DivinityForce
		{
			get
			{
				return this.divinityForce;
			}
			private set
			{
				this.divinityForce = value;
			}
		}

		public int StarLevelForce
		{
			get
			{
				return this.starLevelForce;
			}
			private set
			{
				this.starLevelForce = value;
			}
		}

		public int Force
		{
			get
			{
				return this.force;
			}
			private set
			{
				this.force = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			private set
			{
				this.name = value;
			}
		}

		public string Model
		{
			get
			{
				return this.model;
			}
			private set
			{
				this.model = value;
			}
		}

		public uint Surface
		{
			get
			{
				return this.surface;
			}
			private set
			{
				this.surface = value;
			}
		}

		public int BasicSkill
		{
			get
			{
				return this.basicSkill;
			}
			private set
			{
				this.basicSkill = value;
			}
		}

		public Dictionary<int, int> SkillsInfo
		{
			get
			{
				return this.skillsInfo;
			}
			private set
			{
				this.skillsInfo = value;
			}
		}

		public int HitBackSkill
		{
			get
			{
				return this.hitBackSkill;
			}
			private set
			{
				this.hitBackSkill = value;
			}
		}

		public int RushSkill
		{
			get
			{
				return this.rushSkill;
			}
			private set
			{
				this.rushSkill = value;
			}
		}

		public string[] Abilities
		{
			get
			{
				return this.abilities;
			}
			private set
			{
				this.abilities = value;
			}
		}

		public FightingMode FightingMode
		{
			get
			{
				return this.fightingMode;
			}
			private set
			{
				this.fightingMode = value;
			}
		}

		public int DivinityRage
		{
			get
			{
				return this.divinityRage;
			}
			private set
			{
				this.divinityRage = value;
			}
		}

		/// <summary>
		/// Builds a new dictionary on every read, holding only entries whose SkillCore type is
		/// Normal; for example, SkillsInfo {101:3, 205:1} with only 101 Normal yields {101:3}, and
		/// editing the result leaves SkillsInfo untouched.
		/// </summary>
		public Dictionary<int, int> NormalSkills
		{
			get
			{
				Dictionary<int, int> normalSkills = new Dictionary<int, int>();
				// Keys come from a dictionary, so the Add below never meets a duplicate.
				foreach (KeyValuePair<int, int> pair in SkillsInfo) {
					SkillType type = SkillCore.Instance.GetSkillType(pair.Key);
					if (type != SkillType.Normal) {
						continue;
					}
					normalSkills.Add(pair.Key, pair.Value);
				}
				return normalSkills;
			}
		}

		/// <summary>
		/// Same filter for Unique; skills of any other type appear in neither property.
		/// </summary>
		public Dictionary<int, int> UniqueSkills
		{
			get {
				Dictionary<int, int> uniqueSkills = new Dictionary<int, int>();
				foreach (KeyValuePair<int, int> pair in SkillsInfo) {
					SkillType type = SkillCore.Instance.GetSkillType(pair.Key);
					if (type != SkillType.Unique) {
						continue;
					}
					uniqueSkills.Add(pair.Key, pair.Value);
				}
				return uniqueSkills;
			}
		}

		public PVPPet()
		{
		}

		/// <summary>
		/// Applies keys in the dictionary's enumeration order and changes only the properties whose
		/// keys are present, so a partial dictionary updates just those; unknown keys fall through
		/// the switch and are ignored.
		/// </summary>
		public void RefreshFields(Dictionary<string, object> fields)
		{
			foreach (KeyValuePair<string, object> pair in fields) {
				refresh(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Keeps the caller's dictionary reference rather than a copy, so later edits by the caller
		/// show up in the skill filters.
		/// </summary>
		public void RefreshSkillsInfo(Dictionary<int, int> skillsInfo)
		{
			SkillsInfo = skillsInfo;
		}

		/// <summary>
		/// Each cast unboxes, so the boxed type must match exactly; a boxed long sent for "Level"
		/// throws InvalidCastException rather than converting.
		/// </summary>
		private void refresh(string key, object value)
		{
			switch (key) {
			case "UID":	UID = (string)value; break;
			case "ID":
				// ID is stored first so the monster lookup below uses the new value; every
				// monster-derived property is overwritten each time an ID key arrives.
				ID = (int)value;
				Config.Monster monster = MonsterCore.Instance.GetMonsterByID(ID);
				Name = monster.Name;
				Model = monster.Model;
				Surface = SurfaceHelper.BuildMonsterSurface(MonsterCore.Instance.GetMonsterIndex(ID));
				HitBackSkill = monster.HitBackSkill;
				RushSkill = monster.RushSkill;
				BasicSkill = monster.BasicSkill;
				// Ability names come from the monster's AbilityTemplate through AbilityCore and
				// replace any earlier array.
				Abilities = AbilityCore.Instance.GetAbilityNames(monster.AbilityTemplate);
				FightingMode = monster.FightingMode;
				break;
			case "Level":	Level = (int)value; break;
			case "Divinity": 
				Divinity = (int)value;
				// DivinityRage is recomputed from the new divinity and the common config's
				// DivinityUpgradeRage, so it follows every Divinity update.
				DivinityRage = Formulas.CalcDivinityRage(Divinity, ConfigCore.Instance.CommonConfig.DivinityUpgradeRage);
				break;
			case "TotalHp":	TotalHp = (int)value;  break;
			case "TotalAtk":	TotalAtk = (int)value;  break;
			case "TotalDef":	TotalDef = (int)value;  break;
			case "TotalSpeed":	TotalSpeed = (int)value;  break;
			case "TotalMagicDef":	TotalMagicDef = (int)value;  break;
			case "TotalCriticalHit":	TotalCriticalHit = (int)value;  break;
			case "TotalBlock": TotalBlock = (int)value;  break;
			case "TotalHitBack":	TotalHitBack = (int)value;  break;
			case "TotalDodge":	TotalDodge = (int)value;  break;
			case "CriticalHitDamage":	CriticalHitDamage = (float)value;  break;
			case "HallowPowerLv":	HallowPowerLv = (int)value;  break;
			case "StarLevel":	StarLevel = (int)value;  break;
			case "EquipmentForce":	EquipmentForce = (int)value;  break;
			case "SkillForce":	SkillForce = (int)value;  break;
			case "HallowPowerForce":	HallowPowerForce = (int)value;  break;
			case "DivinityForce":	DivinityForce = (int)value;  break;
			case "StarLevelForce":	StarLevelForce = (int)value;  break;
			// Force is stored as sent; the separate force parts above are not summed into it here.
			case "Force":	Force = (int)value;  break;
			}
		}
	}
}
