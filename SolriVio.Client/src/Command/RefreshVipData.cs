/*
 * Hands a complete snapshot of VIP state, received as separate arguments, to the current character
 * in one call.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class RefreshVipData
    {
        /// <summary>
        /// The arguments are forwarded positionally in declaration order, so adding, removing or
        /// reordering one must be matched in the character's RefreshVipData. None are validated, so
        /// zero or negative counts reach the character as given.
        /// </summary>
        public static void Execute(
            int vipCardDuration, 
            bool isVipCardRewardGot, 
            int vipVitalityBuyTimes,
            int vipArenaBuyChallengeTimes,
            int vipTrialSiteBuyChallengeTimes,
            int vipBleedSlaveTimes,
            int vipeliteResetTimes,
            int vipExpeditionRewardTimes,
            int vipShopResetTimes,//黑市商店
            int vipExchangeMoneyTimes,//兑换金币
            int vipBuyDemonSoulTimes//购买恶魔之魂
            )
        {
            GameWorld.Instance.CurrentCharacter.RefreshVipData(
                vipCardDuration, 
                isVipCardRewardGot, 
                vipVitalityBuyTimes, 
                vipArenaBuyChallengeTimes, 
                vipTrialSiteBuyChallengeTimes,
                vipBleedSlaveTimes,
                vipeliteResetTimes,
                vipExpeditionRewardTimes,
                vipShopResetTimes,
                vipExchangeMoneyTimes,
                vipBuyDemonSoulTimes
                );
        }
    }
}
