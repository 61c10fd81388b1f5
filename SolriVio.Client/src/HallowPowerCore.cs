/*
 * Builds and serves hallow power attribute tables per template and level from two config sets.
 * Template rows give each template level its item list and extra-attribute list, info rows give
 * each item an attribute type and addition, and a derived table sums these per attribute. Init
 * must be called once before any query; until then every lookup misses and MaxHallowLv stays 0.
 * The stat getters read running totals, so a level's value includes all lower consecutive levels,
 * and they look up level minus one. The item and upgrade queries read the per-level item lists
 * directly and return 0 or null when a template, level or slot is absent.
 */
using System;
using System.Collections.Generic;

using SolriVio.Base;
using SolriVio.Client.Config;


namespace SolriVio.Client
{
	public class HallowPowerCore
	{
		public static HallowPowerCore Instance {
			get { return instance; }
		}
		
		/// <summary>
		/// Highest level found in any template's item lists, set by buildLvFixedAddition; it is
		/// int.MinValue after Init with an empty template config.
		/// </summary>
		public int MaxHallowLv {
			get { return maxHallowLv; }
			private set { maxHallowLv = value; }
		}
		

		/// <summary>
		/// Private, so the eagerly created static instance is the only one; the dictionaries start
		/// empty and Init fills them.
		/// </summary>
		private HallowPowerCore()
		{
			allHallowPowerExtraAdditionConfigs = new Dictionary<int, Dictionary<int, List<HallowPowerTemplate.ExtraAdditionAttr>>>();
			allHallowPowerInfoConfigs = new Dictionary<int, HallowPowerInfo>();
			allHallowPowerPositionConfigs = new Dictionary<int, Dictionary<int, List<int>>>();
			hallowPowerLvFixedAddition = new Dictionary<int, Dictionary<int, Dictionary<AttributeType, int>>>();
		}
		
		// 初始化
		public void Init()
		{
			// Order matters: buildLvFixedAddition reads both tables the first two steps fill.
			// Calling Init again would add every sum a second time, because the fixed table is
			// accumulated with += into dictionaries that already hold values.
			buildPositionConfig();
			buildAdditionConfig();
			buildLvFixedAddition();
		}
		
		// 获得圣光指定Id的附加属性
		public HallowPowerInfo GetItemAdditionInfo(int itemId)
		{
			// Returns null for an item id missing from the info config, or for any id before Init.
			if (!allHallowPowerInfoConfigs.ContainsKey(itemId))
			{
				return null;
			}
			
			return allHallowPowerInfoConfigs[itemId];
		}
		
		/// <summary>
		/// Each stat getter passes its attribute to getFixedValue, so all share its level-minus-one
		/// lookup and return 0 on any miss.
		/// </summary>
		public int GetHallowPowerAttack(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.Attack);
		}
		
		public int GetHallowPowerDefence(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.Defence);
		}
		
		public int GetHallowPowerHp(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.Hp);
		}
		
		public int GetHallowPowerMagicDefence(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.MagicDefence);
		}
		
		public int GetHallowPowerHitBack(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.HitBack);
		}
		
		public int GetHallowPowerCriticalHit(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.CriticalHit);
		}

		public int GetHallowPowerDodge(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.Dodge);
		}

		public int GetHallowPowerBlock(int templateID, int lv)
		{
			return getFixedValue(templateID, lv, AttributeType.Block);
		}

        public int GetHallowPowerMagicAttack(int templateID, int lv)
        {
            return getFixedValue(templateID, lv, AttributeType.MagicAttack);
        }
		
		// 获取指定圣光位置上的道具ID
		public int GetHallowPowerItemId(int templateID, int lv, int pos)
		{
			// Returns 0 when the template or level is unknown, or when pos is at or past the end
			// of the list (for example pos 4 on a four-item level). Only the upper bound is
			// checked, so pos must not be negative. Unlike the stat getters, lv is used as stored,
			// not minus one.
			if (!allHallowPowerPositionConfigs.ContainsKey(templateID))
			{
				return 0;
			}
			
			if (!allHallowPowerPositionConfigs[templateID].ContainsKey(lv))
			{
				return 0;
			}
			
			if (allHallowPowerPositionConfigs[templateID][lv].Count <= pos)
			{
				return 0;
			}
			
			return allHallowPowerPositionConfigs[templateID][lv][pos];
		}
		
		// 获取升级圣光需要的合成道具
		public List<int> GetUpgradeItems(int templateID, int lv)
		{
			// Returns the same per-level item list that GetHallowPowerItemId indexes, as the
			// stored object itself, so changing it changes later lookups; null means an unknown
			// template or level.
			if (!allHallowPowerPositionConfigs.ContainsKey(templateID))
			{
				return null;
			}
			
			if (!allHallowPowerPositionConfigs[templateID].ContainsKey(lv))
			{
				return null;
			}
			
			return allHallowPowerPositionConfigs[templateID][lv];
		}
		
		// 创建位置配置字典
		private void buildPositionConfig()
		{
			// 从配置管理器中获取所有的圣光配置
			HallowPowerTemplate[] configs = ConfigManager.Instance.GetConfig<HallowPowerTemplate[]>();
			
			// 建立字典
			foreach (HallowPowerTemplate info in configs)
			{
				// ID ==> TemplateID
				int templateID = info.ID;
				
				// 创建位置字典
				if (!allHallowPowerExtraAdditionConfigs.ContainsKey(templateID))
				{
					// Each template row describes one ID and level pair and fills both the
					// extra-attribute table and the item-list table; when two rows share an ID and
					// level, only the first is kept in each.
					allHallowPowerExtraAdditionConfigs.Add(templateID, new Dictionary<int, List<HallowPowerTemplate.ExtraAdditionAttr>>());
				}
				if (!allHallowPowerExtraAdditionConfigs[templateID].ContainsKey(info.Lv))
				{
					// The extra-attribute list is stored as the row gives it and may be null,
					// which buildLvFixedAddition checks before reading it.
					allHallowPowerExtraAdditionConfigs[templateID].Add(info.Lv, info.ExtraAdditionAttrs);
				}
				
				if (!allHallowPowerPositionConfigs.ContainsKey(templateID))
				{
					allHallowPowerPositionConfigs.Add(templateID, new Dictionary<int, List<int>>());
				}
				if (!allHallowPowerPositionConfigs[templateID].ContainsKey(info.Lv))
				{
					allHallowPowerPositionConfigs[templateID].Add(info.Lv, info.Items);
				}
			}
		}
		
		// 创建附加属性配置字典
		private void buildAdditionConfig()
		{
			// 从配置管理器中获取所有的圣光附加属性配置
			HallowPowerInfo[] configs = ConfigManager.Instance.GetConfig<HallowPowerInfo[]>();
			
			// 建立字典
			foreach (HallowPowerInfo info in configs)
			{
				// Duplicate info ids keep the first row, so a later row with the same id is
				// ignored.
				if (!allHallowPowerInfoConfigs.ContainsKey(info.Id))
				{
					allHallowPowerInfoConfigs.Add(info.Id, info);
				}
			}
		}
		
		/// <summary>
		/// Works in two passes. The first pass goes through each template level: it sums the
		/// addition of every known item in that level's list by attribute type, then adds a
		/// level-based formula value for each extra attribute. The second pass turns those
		/// per-level sums into running totals. Along the way it records the highest level in
		/// MaxHallowLv.
		/// </summary>
		private void buildLvFixedAddition()
		{
			// 最终等级
			int maxLv = int.MinValue;
			
			// 只需要遍历到指定的位置级别即可
			foreach (KeyValuePair<int, Dictionary<int, List<int>>> kp1 in allHallowPowerPositionConfigs)
			{
				foreach (int lv in kp1.Value.Keys)
				{
					List<int> posItems = kp1.Value[lv];
					
					// 固定的属性附加
					int templateID = kp1.Key;
					// Item ids with no info row are skipped and add nothing; an id repeated in the
					// list is counted each time it appears.
					foreach (int itemId in posItems)
					{
						
						// 加载这个圣光道具的附加属性
						if (!allHallowPowerInfoConfigs.ContainsKey(itemId))
						{
							continue;
						}

						// 计算属性加成
						HallowPowerInfo item = allHallowPowerInfoConfigs[itemId];
						// The info row's Type number is cast directly to AttributeType to pick the
						// bucket the addition goes into.
						AttributeType attrType = (AttributeType)item.Type;

						// 初始化固定属性加成
						if (!hallowPowerLvFixedAddition.ContainsKey(templateID))
						{
							// A level gets a table entry only when an item or extra attribute
							// lands in it. A level whose items are all unknown and which has no
							// extra attributes therefore has no entry, and that later breaks the
							// running-total chain.
							hallowPowerLvFixedAddition.Add(templateID, new Dictionary<int, Dictionary<AttributeType, int>>());
						}
						if (!hallowPowerLvFixedAddition[templateID].ContainsKey(lv))
						{
							hallowPowerLvFixedAddition[templateID].Add(lv, new Dictionary<AttributeType, int>());
						}
						if (!hallowPowerLvFixedAddition[templateID][lv].ContainsKey(attrType))
						{
							hallowPowerLvFixedAddition[templateID][lv].Add(attrType, 0);
						}
						hallowPowerLvFixedAddition[templateID][lv][attrType] += item.Addition;
					}
					// 额外属性
					if (allHallowPowerExtraAdditionConfigs.ContainsKey(templateID)
					    && allHallowPowerExtraAdditionConfigs[templateID].ContainsKey(lv))
					{
						List<HallowPowerTemplate.ExtraAdditionAttr> extraAttr = allHallowPowerExtraAdditionConfigs[templateID][lv];
						if (extraAttr != null)
						{
							foreach (HallowPowerTemplate.ExtraAdditionAttr atr in extraAttr)
							{
								int attr = atr.Attribute;
								AttributeType attrType = (AttributeType)attr;
								
								// 初始化固定属性加成
								if (!hallowPowerLvFixedAddition.ContainsKey(templateID))
								{
									hallowPowerLvFixedAddition.Add(templateID, new Dictionary<int, Dictionary<AttributeType, int>>());
								}
								if (!hallowPowerLvFixedAddition[templateID].ContainsKey(lv))
								{
									hallowPowerLvFixedAddition[templateID].Add(lv, new Dictionary<AttributeType, int>());
								}
								if (!hallowPowerLvFixedAddition[templateID][lv].ContainsKey(attrType))
								{
									hallowPowerLvFixedAddition[templateID][lv].Add(attrType, 0);
								}

								// 计算额外增幅属性值
								int deltaValue = 0;
								// The added value depends only on the level, not on the item. For
								// example, every Attack extra at level 3 adds
								// CalcHallowPowerExtraAttack(3). Magic attack reuses the attack
								// formula and magic defence the defence formula; any other type
								// adds 0 but still leaves a zero entry.
								switch (attrType)
								{
									case AttributeType.Attack:
										deltaValue = Formulas.CalcHallowPowerExtraAttack(lv);
										break;
									case AttributeType.Block:
										deltaValue = Formulas.CalcHallowPowerExtraBlock(lv);
										break;
									case AttributeType.Hp:
										deltaValue = Formulas.CalcHallowPowerExtraHp(lv);
										break;
									case AttributeType.CriticalHit:
										deltaValue = Formulas.CalcHallowPowerExtraCriticalHit(lv);
										break;
									case AttributeType.Defence:
										deltaValue = Formulas.CalcHallowPowerExtraDefense(lv);
										break;
									case AttributeType.Dodge:
										deltaValue = Formulas.CalcHallowPowerExtraDodge(lv);
										break;
									case AttributeType.HitBack:
										deltaValue = Formulas.CalcHallowPowerExtraHitBack(lv);
										break;
                                    case AttributeType.MagicAttack:
                                        deltaValue = Formulas.CalcHallowPowerExtraAttack(lv);
                                        break;
                                    case AttributeType.MagicDefence:
                                        deltaValue = Formulas.CalcHallowPowerExtraDefense(lv);
                                        break;
									default:
										deltaValue = 0;
										break;
								}
								
								hallowPowerLvFixedAddition[templateID][lv][attrType] += deltaValue;
							}
						}
					}
					
					// 顺便也记录一下最高的圣光等级
					if (maxLv < lv)
					{
						// maxLv is the highest level across all templates, so the running-total
						// loop below covers every template up to that level.
						maxLv = lv;
					}
				}
			}
			
			// 累加上一个等级的属性到这次等级中
			foreach (int templateID in hallowPowerLvFixedAddition.Keys)
			{
				// Walking upward turns the sums into running totals. With Attack 10, 20, 30 at
				// levels 1 to 3, level 2 becomes 30, then level 3 adds that 30 and reaches 60. A
				// level missing from a template stops the carry, so levels above a gap start over.
				// Levels below 1 are never carried, and with maxLv at int.MinValue the loop does
				// not run.
				for (int lv = 1; lv < maxLv; lv++)
				{
					// 如果没有这个属性或者没有下一个属性将不执行
					if (!hallowPowerLvFixedAddition[templateID].ContainsKey(lv)) continue;
					if (!hallowPowerLvFixedAddition[templateID].ContainsKey(lv + 1)) continue;
				
					// 累加到下一个属性中去
					foreach (AttributeType attrType in hallowPowerLvFixedAddition[templateID][lv].Keys)
					{
						// The loop enumerates level lv's dictionary while adding to level lv+1's,
						// a different object, so the enumeration stays valid; an attribute present
						// only in the lower level is created in the higher one.
						if (!hallowPowerLvFixedAddition[templateID][lv + 1].ContainsKey(attrType))
						{
							hallowPowerLvFixedAddition[templateID][lv + 1].Add(attrType, 0);
						}
						hallowPowerLvFixedAddition[templateID][lv + 1][attrType] += hallowPowerLvFixedAddition[templateID][lv][attrType];
					}
				}			
			}
			
			// With an empty template config, maxLv is still int.MinValue here, and that is what
			// MaxHallowLv reports.
			MaxHallowLv = maxLv;
		}
		
		/// <summary>
		/// Reads the entry for lv minus one, so a caller's level maps to the stored level below it.
		/// With the totals above, GetHallowPowerAttack(t, 3) returns level 2's 30. Passing lv 1
		/// reads stored level 0, which returns 0 unless the config defines level 0.
		/// </summary>
		private int getFixedValue(int templateID, int lv, AttributeType attrType)
		{
			if (!hallowPowerLvFixedAddition.ContainsKey(templateID)) return 0;
			if (!hallowPowerLvFixedAddition[templateID].ContainsKey(lv - 1)) return 0;
			if (!hallowPowerLvFixedAddition[templateID][lv - 1].ContainsKey(attrType)) return 0;
			
			return hallowPowerLvFixedAddition[templateID][lv - 1][attrType];
		}

		// 固定量圣光附加属性配置表
		private Dictionary<int, Dictionary<int, Dictionary<AttributeType, int>>> hallowPowerLvFixedAddition;
		private int maxHallowLv;
		/// <summary>
		/// Template ID to level to that template row's extra-attribute list.
		/// </summary>
		private Dictionary<int, Dictionary<int, List<HallowPowerTemplate.ExtraAdditionAttr>>> allHallowPowerExtraAdditionConfigs;
		/// <summary>
		/// Item id to its info row, which supplies the attribute type and addition for the item.
		/// </summary>
		private Dictionary<int, HallowPowerInfo> allHallowPowerInfoConfigs;
		/// <summary>
		/// Template ID to level to the item ids at each position, indexed by position.
		/// </summary>
		private Dictionary<int, Dictionary<int, List<int>>> allHallowPowerPositionConfigs;
		
		// 单件
		private static readonly HallowPowerCore instance = new HallowPowerCore();
	}
}
