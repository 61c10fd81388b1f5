/*
 * Specialises the shared shop panel for the normal shop. Its getters read the current character's
 * per-shop-type dictionaries under ShopType.Normal. A refresh is checked against the VIP reset
 * allowance and the gem cost before the request is sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class NormalShopPanel : BaseShopPanel
	{	
		protected override void onClickRefresh()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			// The reset allowance comes from the VIP level; once the used count reaches it, only a
			// notice is shown.
			if (cht.VipShopResetTimes >= VipCore.Instance.GetShopResetTimes(cht.VipLevel))
			{
				NotifyCore.DisplayTextNotify("■ 没有刷新次数啦 ■");
				return;
			}
			
			// The cost depends on how many resets were already used; if gems fall short, the gem
			// acquisition panel opens instead.
			int refreshCostGem = Formulas.CalcRefreshShopCostGem(cht.VipShopResetTimes);
			if (refreshCostGem > cht.Gem)
			{
				GUIHelper.ResourceAcquireAppear(SolriVio.Base.Resource.Gem);
				return;
			}

			// Only the request is sent here; no local shop state changes in this method.
			NetworkCore.Instance.Send(SolriVio.Message.RefreshShopItems.Build((int)ShopType.Normal), null);
		}
		
		protected override Dictionary<int, ShopItemInfo> getShopSellItems()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			// A missing entry gives null here; getShopNextRefreshTime gives 0 in the same case.
			if (!cht.ShopSellItems.ContainsKey(ShopType.Normal))
			{
				return null;
			}
			return cht.ShopSellItems[ShopType.Normal];
		}
		
		protected override List<int> getShopBuyItems()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			if (!cht.ShopBuyItems.ContainsKey(ShopType.Normal))
			{
				return null;
			}
			return cht.ShopBuyItems[ShopType.Normal];
		}
		
		protected override ShopType getShopType()
		{
			return ShopType.Normal;
		}
		
		protected override int getShopNextRefreshTime()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			if (!cht.ShopNextRefreshTime.ContainsKey(ShopType.Normal))
			{
				return 0;
			}
			
			return cht.ShopNextRefreshTime[ShopType.Normal];
		}

		protected override void redrawShopRemainRefreshTime()
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			spriteRes.spriteName = "Icon_Gem";
			// Remaining refreshes are the allowance minus the used count. With an allowance of 5
			// and 2 used, the label reads 3.
			int remainTimes = VipCore.Instance.GetShopResetTimes(cht.VipLevel) - cht.VipShopResetTimes;
			labelRemainRefresh.gameObject.SetActive(true);
			labelRemainRefresh.text = String.Format("今日还可刷新{0}次", remainTimes);
			labelShopCostGem.text = Formulas.CalcRefreshShopCostGem(cht.VipShopResetTimes).ToString();
			labelShopRemainGem.text = String.Format("(现有{0})", cht.Gem);
			
			// The alignment is recalculated because the cost and gem texts above may have changed
			// width.
			labelShopCostGem.transform.parent.gameObject.GetComponent<ResourceAlignment>().Reposition();
		}
	}
}
