/*
 * Singleton index of ItemExchangeMoney configs keyed by id. Init fills it from the config manager,
 * and it is queried for a whole config, its color or background color, or the sorted list of ids.
 * Before Init every lookup misses.
 */
using System;
using System.Collections.Generic;

using SolriVio.Base;
using SolriVio.Client.Config;


namespace SolriVio.Client
{
	public class ExchangeCore
	{
		public static ExchangeCore Instance {
			get { return instance; }
		}
		
		public ExchangeCore()
		{
			itemExchangeMoneyConfigs = new Dictionary<int, ItemExchangeMoney>();
		}
		
		public void Init()
		{
			var configs = ConfigManager.Instance.GetConfig<ItemExchangeMoney[]>();
			foreach (var config in configs)
			{
				// The check keeps Add from throwing on a repeated id, so the first config with an
				// id wins.
				if (!itemExchangeMoneyConfigs.ContainsKey(config.Id))
				{
					itemExchangeMoneyConfigs.Add(config.Id, config);
				}
			}
		}
		
		public ItemExchangeMoney GetItemExcangeMoneyConfig(int id)
		{
			if (! itemExchangeMoneyConfigs.ContainsKey(id))
				return null;
			
			return itemExchangeMoneyConfigs[id];
		}
		
		public int GetItemColor(int id)
		{
			ItemExchangeMoney config = GetItemExcangeMoneyConfig(id);
			if (config == null) {
				// -1 marks an id with no config.
				return -1;
			} else {
				return config.Color;
			}
		}
		
		public int GetItemBackgroundColor(int id)
		{
			ItemExchangeMoney config = GetItemExcangeMoneyConfig(id);
			if (config == null) {
				return -1;
			} else {
				return config.BackgroundColor;
			}
		}
		public List<int> GetItemIds()
		{
			var itemIds = new List<int>();
			if (itemExchangeMoneyConfigs == null)
			{
				return itemIds;
			}
			foreach (var item in itemExchangeMoneyConfigs)
			{
				itemIds.Add(item.Key);
			}
	        // Dictionary order is unspecified, so the ids are sorted ascending: keys 7, 2, 5 give
	        // 2, 5, 7.
	        itemIds.Sort();
			return itemIds;
		}
		
		// 转换材料
		private Dictionary<int, ItemExchangeMoney> itemExchangeMoneyConfigs;
		
		// 单件
		private static readonly ExchangeCore instance = new ExchangeCore();
	}
}
