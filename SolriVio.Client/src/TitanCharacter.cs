using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
	/// <summary>
	/// 巨神角色
	/// </summary>
	public class TitanCharacter
	{
		/// <summary>
		/// 玩家UID
		/// </summary>
		public string UID { get; private set; }
		/// <summary>
		/// 角色姓名
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// 等级
		/// </summary>
		public int Level {get; private set; }
		/// <summary>
		/// 造型代码
		/// </summary>
		public uint Surface {get; private set; }
		/// <summary>
		/// 神格
		/// </summary>
		public int Divinity { get; private set; }
		/// <summary>
		/// 总生命值
		/// </summary>
		public int TotalHp { get; private set; }
		/// <summary>
		/// 总攻击力
		/// </summary>
		public int TotalAtk { get; private set; }
		/// <summary>
		/// 总防御力
		/// </summary>
		public int TotalDef { get; private set; }
		/// <summary>
		/// 总速度
		/// </summary>
		public int TotalSpeed { get; private set; }
		/// <summary>
		/// 总魔防
		/// </summary>
		public int TotalMagicDef { get; private set; }
		/// <summary>
		/// 总暴击值
		/// </summary>
		public int TotalCriticalHit { get; private set; }
		/// <summary>
		/// 总格挡值
		/// </summary>
		public int TotalBlock { get; private set; }
		/// <summary>
		/// 总反击值
		/// </summary>
		public int TotalHitBack { get; private set; }
		/// <summary>
		/// 总闪避值
		/// </summary>
		public int TotalDodge { get; private set; }
		/// <summary>
		/// 暴击伤害
		/// </summary>
		public float CriticalHitDamage { get; private set; }
		/// <summary>
		/// 技能信息
		/// </summary>
		public Dictionary<int, int> SkillsInfo { get; private set; }
		/// <summary>
		/// 神力等级
		/// </summary>
		public int HallowPowerLv { get; private set; }
		/// <summary>
		/// 星级
		/// </summary>
		public int StarLevel { get; private set; }
		/// <summary>
		/// PVP最易防守队型
		/// </summary>
		public Dictionary<string, int> FormationForPVPGuard { get; private set; }
		/// <summary>
		/// 装备战力
		/// </summary>
		public int EquipmentForce { get; private set; }
		/// <summary>
		/// 技能战力
		/// </summary>
		public int SkillForce { get; private set; }
		/// <summary>
		/// 神力战力
		/// </summary>
		public int HallowPowerForce { get; private set; }
		/// <summary>
		/// 神格战力
		/// </summary>
		public int DivinityForce { get; private set; }
		/// <summary>
		/// 功勋战力
		/// </summary>
		public int HonorForce { get; private set; }
		/// <summary>
		/// 星级战力
		/// </summary>
		public int StarLevelForce { get; private set; }
		/// <summary>
		/// 总战力
		/// </summary>
		public int Force { get; private set; }
		/// <summary>
		/// 角色类型
		/// </summary>
		public RoleType Role { get; private set; }
		/// <summary>
		/// 战斗类型
		/// </summary>
		public FightingMode FightingMode { get; private set; }
		/// <summary>
		/// 能力模板
		/// </summary>
		public int AbilityTemplate { get; private set; }
		/// <summary>
		/// 能力
		/// </summary>
		public string[] Abilities { get; private set; }
		#region 巨神数据
		/// <summary>
		/// 神像初始怒气
		/// </summary>
		public int DivinityRage { get; private set; }
		/// <summary>
		/// 巨神消息
		/// </summary>
		public TitanConsumeInfo TitanConsume { get; private set; }
		/// <summary>
		/// 巨神宠物
		/// </summary>
		public List<TitanPet> Pets { get; private set; }
		/// <summary>
		/// 巨神女神
		/// </summary>
		public TitanGoddess Goddess { get; private set; }
		/// <summary>
		/// 对手角色
		/// </summary>
		public Character Opponent { get; private set; }
		#endregion
		/// <summary>
		/// 普通技能
		/// </summary>
		public Dictionary<int, int> NormalSkills { 
			get { 
				// Builds a new dictionary on every read, so callers may change the result without
				// touching SkillsInfo; throws if SkillsInfo is still null.
				Dictionary<int, int> normalSkills = new Dictionary<int, int> ();
        
				// Each key is looked up in SkillCore, so every read costs one type lookup per
				// skill.
				foreach (KeyValuePair<int, int> skill in SkillsInfo) {
					SkillType type = SkillCore.Instance.GetSkillType (skill.Key);
                
					if (type != SkillType.Normal) {
						continue;
					}
                
					normalSkills.Add (skill.Key, skill.Value);
				}
                
				return normalSkills;
			} 
		}
		/// <summary>
		/// 绝技
		/// </summary>
		public Dictionary<int, int> UniqueSkills { 
			get { 
				// Same filter as NormalSkills but keeps only unique skills; a fresh copy on every
				// read.
				Dictionary<int, int> uniqueSkills = new Dictionary<int, int> ();
        
				foreach (KeyValuePair<int, int> skill in SkillsInfo) {
					SkillType type = SkillCore.Instance.GetSkillType (skill.Key);
                
					if (type != SkillType.Unique) {
						continue;
					}
                
					uniqueSkills.Add (skill.Key, skill.Value);
				}
                
				return uniqueSkills;
			} 
		}
		/// <summary>
		/// 被动技能
		/// </summary>
		public Dictionary<int, int> PassiveSkills { 
			get { 
				// Same filter again for passive skills; a skill whose type is none of the three
				// appears in no list.
				Dictionary<int, int> passiveSkills = new Dictionary<int, int> ();
        
				foreach (KeyValuePair<int, int> skill in SkillsInfo) {
					SkillType type = SkillCore.Instance.GetSkillType (skill.Key);
                
					if (type != SkillType.Passive) {
						continue;
					}
                
					passiveSkills.Add (skill.Key, skill.Value);
				}
                
				return passiveSkills;
			} 
		}


    	/// <summary>
    	/// 构造
    	/// </summary>
    	public TitanCharacter(Character opponent)
    	{
			// Pets starts empty so AddPet and GetPetByUID work before any pet message arrives.
			Pets = new List<TitanPet> ();
			// Opponent is read by GetInitRage to learn whether this is the first titan combat.
			Opponent = opponent;
    	}

		/// <summary>
		/// 刷新属性
		/// </summary>
		/// <param name="fields">属性字典</param>
		public void RefreshFields(Dictionary<string, object> fields) 
		{
			// Keys not named in refresh are ignored, and a key repeated in later calls overwrites
			// the earlier value.
			foreach (KeyValuePair<string, object> field in fields) 
			{
				refresh(field.Key, field.Value);
			}
		}

		/// <summary>
		/// 刷新技能信息
		/// </summary>
		/// <param name="uid">UID</param>
		/// <param name="skillsInfo">技能信息</param>
		public void RefreshSkillsInfo(string uid, Dictionary<int, int> skillsInfo)
		{
			// The character's own UID must be set through RefreshFields first; until then any uid
			// falls through to the pet search.
			if(uid == UID)
			{
				// 角色
				SkillsInfo = skillsInfo;
				// The dictionary is stored as given, not copied, so later changes by the caller
				// show up here.
				return;
			}
			
			// 宠物
			TitanPet pet = GetPetByUID (uid);
			
			// Skill info for a uid matching neither the character nor a pet is dropped without
			// notice.
			if (pet != null) 
			{
				pet.RefreshSkillsInfo(skillsInfo);
				return;
			}
		}

		/// <summary>
		/// 刷新PVP最易防守队型
		/// </summary>
		/// <param name="formationInfo">队型信息</param>
		public void RefreshFormationForPVPGuard(Dictionary<string, int> formationInfo)
		{
			// The reference is stored as given; a null here leaves no formation.
			FormationForPVPGuard = formationInfo;
		}

		/// <summary>
		/// 更新巨神消息
		/// </summary>
		/// <param name="consumeInfo">巨神消息</param>
		public void UpdateTitanConsume(TitanConsumeInfo consumeInfo)
		{
			TitanConsume = consumeInfo;
		}

		/// <summary>
		/// 添加宠物
		/// </summary>
		/// <param name="titanPet">巨神宠物</param>
		public void AddPet(TitanPet titanPet)
		{
			// Pets is set in the constructor; this keeps AddPet working if the list was ever
			// cleared to null.
			if (Pets == null) 
			{
				Pets = new List<TitanPet>();
			}
			// Owner is set before the add so the pet already points back here once it is in the
			// list.
			titanPet.SetOwner (this);
			Pets.Add (titanPet);
		}

		/// <summary>
		/// 添加女神
		/// </summary>
		/// <param name="titanGoddess">巨神女神</param>
		public void AddGoddess(TitanGoddess titanGoddess)
		{
			// A second goddess replaces the first; the old one keeps its Owner link.
			titanGoddess.SetOwner (this);
			Goddess = titanGoddess;
		}

		/// <summary>
		/// 根据UID获取宠物
		/// </summary>
		/// <returns>巨神宠物</returns>
		/// <param name="UID">UID</param>
		public TitanPet GetPetByUID(string UID)
		{
			if (Pets == null) 
			{
				return null;
			}
			
			// Linear scan; with duplicate UIDs the first match in insertion order wins.
			foreach (TitanPet pet in Pets) 
			{
				if (pet == null)
					continue;
				
				// Throws if a stored pet has a null UID; a null argument simply matches nothing.
				if (pet.UID.Equals(UID))
				{
					return pet;
				}
			}
			
			return null;
		}

		/// <summary>
		/// (第一场战斗)获取初始怒气值
		/// </summary>
		/// <returns>初始怒气值</returns>
		public int GetInitRage()
		{
			// On the first combat the larger of the divinity rage and the consumed rage is used,
			// e.g. DivinityRage 30 and Rage 20 gives 30; after that only TitanConsume.Rage counts.
			// TitanConsume must be set before this is called.
			return Opponent.IsFirstTitanCombat ? Math.Max (DivinityRage, TitanConsume.Rage) : TitanConsume.Rage;
		}

		#region 私有方法
		/// <summary>
		/// 私有刷新属性方法
		/// </summary>
		/// <param name="key">刷新的Key值</param>
		/// <param name="value">刷新的Value值</param>
		private void refresh(string key, object value)
		{
			switch (key)
			{
			case "UID":
				// Each cast must match the boxed type from the server, otherwise an
				// InvalidCastException is thrown.
				UID = (string)value;
				break;
			case "Name":
				Name = (string)value;
				break;
			case "Level":
				Level = (int)value;
				break;
			case "Surface":
				// A boxed int will not unbox to uint, so the sender must supply a uint.
				Surface = (uint)value;
				// The role, fighting mode, ability template and abilities all follow from the
				// surface, and this order is required because each step needs the one before.
				Role = Character.GetRoleBySurface(Surface);
				FightingMode = RoleCore.Instance.GetFightingModeByRoleType(Role);
				AbilityTemplate = RoleCore.Instance.GetAbilityTemplateByRoleType(Role);
				Abilities = AbilityCore.Instance.GetAbilityNames(AbilityTemplate);
				break;
			case "Divinity":
				Divinity = (int)value;
				// The rage is recomputed only when Divinity itself arrives, so a config change
				// later has no effect until the next Divinity update.
				DivinityRage = Formulas.CalcDivinityRage((int)value, ConfigCore.Instance.CommonConfig.DivinityUpgradeRage);
				break;
			case "TotalHp":
				TotalHp = (int)value;
				break;
			case "TotalAtk":
				TotalAtk = (int)value;
				break;
			case "TotalDef":
				TotalDef = (int)value;
				break;
			case "TotalSpeed":
				TotalSpeed = (int)value;
				break;
			case "TotalMagicDef":
				TotalMagicDef = (int)value;
				break;
			case "TotalCriticalHit":
				TotalCriticalHit = (int)value;
				break;
			case "TotalBlock":
				TotalBlock = (int)value;
				break;
			case "TotalHitBack":
				TotalHitBack = (int)value;
				break;
			case "TotalDodge":
				TotalDodge = (int)value;
				break;
			case "CriticalHitDamage":
				// The value must be a boxed float; a double will not unbox here.
				CriticalHitDamage = (float)value;
				break;
			case "HallowPowerLv":
				HallowPowerLv = (int)value;
				break;
			case "StarLevel":
				StarLevel = (int)value;
				break;
			case "EquipmentForce":
				EquipmentForce = (int)value;
				break;
			case "SkillForce":
				SkillForce = (int)value;
				break;
			case "HallowPowerForce":
				HallowPowerForce = (int)value;
				break;
			case "DivinityForce":
				DivinityForce = (int)value;
				break;
			case "HonorForce":
				HonorForce = (int)value;
				break;
			case "StarLevelForce":
				StarLevelForce = (int)value;
				break;
			case "Force":
				Force = (int)value;
				break;
			}
		}
		#endregion
    }
}
