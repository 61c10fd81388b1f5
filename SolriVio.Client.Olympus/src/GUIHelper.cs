/*
 * Static GUI helpers open the resource-acquire panel for a missing resource and show confirmation
 * boxes whose OK button tries to buy vitality or exchange strength of faith for gems. They also
 * colour a label by hallow power level and play reusable copies of an effect object. A purchase
 * first checks the daily VIP cap and then the gem balance. If gems are short, the player is sent
 * to the resource-acquire panel instead of a request going to the server. Effect copies are
 * siblings of a template; each copy is switched off again when its animation reaches its last
 * frame, so later calls can reuse it.
 */
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	public class GUIHelper
	{
		public static void ResourceAcquireAppear(Resource resource)
		{
			// The panel is given the missing resource before its tab opens, so it shows the right
			// resource from the start.
			ResourceAcquirePanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.ResourceAcquire) as ResourceAcquirePanelGUIBehaviour;
			behaviour.SetLackingResource(resource);
			GUIManager.Instance.OpenGUI(GUITab.ResourceAcquire);
		}
		
		public static void ShowVitalityNotEnoughMessageBox()
		{
			Character cc = GameWorld.Instance.CurrentCharacter;
			if (null == cc) { return; }
			// The price comes from the number of purchases already made today, the same input
			// buyVitality uses, so the quoted cost matches the one checked later.
			string message = string.Format("体力不足，消耗{0}钻石购买{1}点体力吗？",
			                               Formulas.CalcBuyVitalityCostGem(cc.VipVitalityBuyTimes),
			                               VitalityCore.Instance.BuyRewardVitality);
			ShowBuyVitalityMessageBox(message);
		}
		
		public static void ShowBuyVitalityMessageBox(string message)
		{
			// OK runs buyVitality; Cancel has no action.
			MessageBox.Instance.Show(message, MessageBoxButtons.OK, () => {buyVitality();}, MessageBoxButtons.Cancel, null, true);
		}
		
		public static void ShowExchangeStrengthOfFaithMessageBox(string message)
		{
			MessageBox.Instance.Show(message, MessageBoxButtons.OK, () => {exchangeStrengthOfFaith();}, MessageBoxButtons.Cancel, null, true);
		}
			
		public static void SetAttrColor(int hallowPowerLv, UILabel labelAttr)
		{
			// A single colour index drives both the text colour and the outline colour, so they
			// always belong to the same tier.
			int colorIndex = Utils.GetColorIndexByHallowPower(hallowPowerLv);
			labelAttr.color = GlobalColorInfo.Instance.GetColorByIndex(colorIndex);
			labelAttr.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(colorIndex);
		}
		
		public static void ShowMultipleEffect(GameObject goTemplate)
		{
			GameObject goNewEffect = null;
			// Only inactive siblings with the template's name are candidates, and the template
			// itself is skipped. The loop doesn't break, so the last inactive match found is the
			// one reused.
			foreach (Transform trans in goTemplate.transform.parent)
			{
				if (trans.gameObject == goTemplate) { continue; }
				if (trans.name != goTemplate.name) { continue; }
				if (!trans.gameObject.activeSelf)
				{
					goNewEffect = trans.gameObject;
				}
			}
			if (null == goNewEffect)
			{
				// No idle copy was found, so a clone is made. It stays inactive until the trigger
				// delegate below is registered.
				goNewEffect = GameObject.Instantiate(goTemplate) as GameObject;
				goNewEffect.name = goTemplate.name;
				goNewEffect.SetActive(false);
				CommonUtils.SetParent(goNewEffect, goTemplate.transform.parent);
			}
			UIEffectDisplayer animation = goNewEffect.GetComponent<UIEffectDisplayer>();
			OlympusDebug.Assert(null != animation);
			animation.RegisterAnimationTriggerDelegate(handleOnEffectTriggered);
			goNewEffect.SetActive(true);
		}
		
		private static void buyVitality()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (null == character) { return; }
			
			// The daily cap depends on VIP level and is checked before the gem balance, so a
			// player at the cap gets the limit message even when gems are also short.
			if (character.VipVitalityBuyTimes >= VipCore.Instance.GetVitalityBuyTimes(character.VipLevel)) 
			{
				NotifyCore.DisplayTextNotify("今日体力购买已达上限");
				return; 
			}
			
			int costGem = Formulas.CalcBuyVitalityCostGem(character.VipVitalityBuyTimes);
			if (character.Gem < costGem) 
			{ 
				ResourceAcquireAppear(Resource.Gem);
				return; 
			}
			
			// Only the request is sent here; the gem deduction and vitality gain are not applied
			// locally.
			NetworkCore.Instance.Send(BuyVitality.Build(), null);
		}
		
		private static void exchangeStrengthOfFaith()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character.Gem < character.ExchangeStrengthOfFaithCostGem) 
			{
				ResourceAcquireAppear(Resource.Gem);
				return; 
			}
			// The exchange goes through OperationCore as an online operation instead of a direct
			// network send.
			OperationCore.Instance.DoOnlineOperation(OperationType.Exchange, Exchange.Build(ExchangeType.StrengthOfFaith));
		}
		
		private static void handleOnEffectTriggered(AnimationEventBase e)
		{
			// Only the last-frame event matters here. Deactivating the parent of the animated
			// object makes that parent inactive again, so if the parent is an effect copy,
			// ShowMultipleEffect can reuse it.
			if (AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				e.gameObject.transform.parent.gameObject.SetActive(false);
			}
		}
	}
}
