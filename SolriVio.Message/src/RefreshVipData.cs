/*
 * Carries a set of VIP counters as ten 4-byte integers followed by one reward-claimed flag, 41
 * bytes in all. Wire order differs from parameter order: the flag is the second parameter but the
 * last byte on the wire. Unpack puts the values back so the returned array follows Build's
 * parameter list.
 */
using System;

namespace SolriVio.Message {
    public static class RefreshVipData {
        public static byte[] Build(
            int vipCardDuration, bool isVipCardRewardGot,
            int vipVitalityBuyTimes, int vipArenaBuyChallengeTimes,
            int vipTrialSiteBuyChallengeTimes, int vipBleedSlaveTimes,
            int vipEliteResetTimes, int vipExpeditionRewardTimes,
            int vipShopResetTimes, int vipExchangeMoneyTimes,
            int vipDemonSoulBuyTimes) {
            // 41 = 10 integers × 4 bytes + 1 flag byte.
            byte[] data = new byte[41];
            int offset = 0;
            // The integers are the parameters in declared order, leaving out isVipCardRewardGot.
            Buffer.BlockCopy(new int[] { vipCardDuration,
                vipVitalityBuyTimes, vipArenaBuyChallengeTimes,
                vipTrialSiteBuyChallengeTimes, vipBleedSlaveTimes,
                vipEliteResetTimes, vipExpeditionRewardTimes,
                vipShopResetTimes, vipExchangeMoneyTimes,
                vipDemonSoulBuyTimes }, 0, data, offset, 40);
            offset += 40;
            // The flag lands at byte 40, after all ten integers.
            Buffer.BlockCopy(new bool[] { isVipCardRewardGot }, 0, data, offset, 1);

            return MessageCore.Instance.BuildWithCode(typeof(RefreshVipData), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int vipCardDuration = BitConverter.ToInt32(data, offset); offset += 4;
            int vipVitalityBuyTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipArenaBuyChallengeTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipTrialSiteBuyChallengeTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipBleedSlaveTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipEliteResetTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipExpeditionRewardTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipShopResetTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipExchangeMoneyTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int vipDemonSoulBuyTimes = BitConverter.ToInt32(data, offset); offset += 4;
            // The flag is read last because it was written last, although it is returned second.
            bool isVipCardRewardGot = BitConverter.ToBoolean(data, offset); offset += 1;

            // Index 1 of the result is the flag, and the other positions follow Build's
            // parameters, not the wire layout.
            return new object[] { vipCardDuration, isVipCardRewardGot,
                vipVitalityBuyTimes, vipArenaBuyChallengeTimes,
                vipTrialSiteBuyChallengeTimes, vipBleedSlaveTimes,
                vipEliteResetTimes, vipExpeditionRewardTimes,
                vipShopResetTimes, vipExchangeMoneyTimes,
                vipDemonSoulBuyTimes,};
        }
    }
}
