/*
 * Arena version of the shop panel: it feeds the base shop panel arena data from the current
 * character's per-shop dictionaries, keyed by ShopType.Arena. Refreshes here are paid in Exploit.
 * The refresh click and the cost label both use the same Formulas call on ArenaShopBuyTimes, so
 * the price shown and the price checked always agree.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    public class ArenaShopPanel : BaseShopPanel
    {
		protected override void onClickRefresh ()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			int refreshCost = Formulas.CalcRefreshArenaShopCostExploit(character.ArenaShopBuyTimes);
			// An equal balance is enough, since only a strictly larger cost blocks the request;
			// otherwise the refresh message goes out for the arena shop type.
			if (refreshCost > character.Exploit) {
				NotifyCore.DisplayTextNotify("战绩不足");
			} else {
				NetworkCore.Instance.Send(SolriVio.Message.RefreshShopItems.Build((int)ShopType.Arena));
			}
		}
		
		protected override Dictionary<int, ShopItemInfo> getShopSellItems() {
			Character character = GameWorld.Instance.CurrentCharacter;
			// A missing arena entry yields null instead of the KeyNotFoundException the indexer
			// would throw.
			if (!character.ShopSellItems.ContainsKey(ShopType.Arena)) {
				return null;
			} else {
				return character.ShopSellItems[ShopType.Arena];
			}
		}
		
		protected override List<int> getShopBuyItems() {
			Character character = GameWorld.Instance.CurrentCharacter;
			if (!character.ShopBuyItems.ContainsKey(ShopType.Arena)) {
				return null;
			} else {
				return character.ShopBuyItems[ShopType.Arena];
			}
		}
		
		protected override ShopType getShopType() {
			return ShopType.Arena;
		}
		
		protected override int getShopNextRefreshTime() {
			Character character = GameWorld.Instance.CurrentCharacter;
			// With no stored time for the arena shop, 0 is returned.
			if (!character.ShopNextRefreshTime.ContainsKey(ShopType.Arena)) {
				return 0;
			} else {
				return character.ShopNextRefreshTime[ShopType.Arena];
			}
		}
		
		protected override void redrawShopRemainRefreshTime() {
			Character character = GameWorld.Instance.CurrentCharacter;
			// The cost icon is switched to Exploit and the remaining-refresh label is hidden, so
			// the shared widgets show Exploit cost and balance.
			this.spriteRes.spriteName = "Icon_Exploit";
			labelRemainRefresh.gameObject.SetActive(false);
			labelShopCostGem.text = Formulas.CalcRefreshArenaShopCostExploit(character.ArenaShopBuyTimes).ToString();
			labelShopRemainGem.text = string.Format("(现有{0})", character.Exploit);
			// Realigns the cost group after its label texts change length.
			labelShopCostGem.transform.parent.gameObject.GetComponent<ResourceAlignment>().Reposition();
		}
	}
}
