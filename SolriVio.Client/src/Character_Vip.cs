/*
 * Holds VIP state: saved gem total and derived VIP level, first-charge list, card duration and
 * reward flag, and the per-feature purchase counters. Values arrive either one key at a time
 * through refreshVip or together through RefreshVipData. RecoverVipData resets the counters and
 * shortens the card by one.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
  public partial class Character
  {
    [DefaultInit]
    private void DefaultInitVip()
    {
      this.IsVipCardRewardGot = false;
      this.VipCardDuration = 0;
      this.TotalSavedGem = 0;
      this.VipLevel = 0;
      this.FirstCharges = new List<int>();
      this.VipVitalityBuyTimes = 0;
      this.VipArenaBuyChallengeTimes = 0;
      this.VipTrialSiteBuyChallengeTimes = 0;
      this.VipBleedSlaveTimes = 0;
      this.VipEliteResetTimes = 0;
      this.VipExpeditionRewardTimes = 0;
      this.VipShopResetTimes = 0;
      this.VipExchangeMoneyTimes = 0;
      this.VipDemonSoulBuyTimes = 0;
    }

    [PartialRefresh]
    private void refreshVip(string key, object value)
    {
      switch (key)
      {
        case "TotalSavedGem":
          this.TotalSavedGem = (int)value;
          // VipLevel is recomputed from the new total before the event fires, so listeners see
          // both updated together.
          this.VipLevel = VipCore.Instance.GetVipLevel( TotalSavedGem );
          if (OnTotalSavedGemChanged != null)
            OnTotalSavedGemChanged();
          break;
        case "FirstCharges":
          // A value that is not an int[] becomes null through as, and the List constructor then
          // throws ArgumentNullException.
          this.FirstCharges = new List<int>(value as int[]);
          if (OnVipDataRefreshed != null)
            OnVipDataRefreshed();
          break;
        case "VipCardDuration":
          this.VipCardDuration = (int)value;
          if (OnVipDataRefreshed != null)
            OnVipDataRefreshed();
          break;
        case "IsVipCardRewardGot":
          this.IsVipCardRewardGot = (bool)value;
          if (OnVipCardRewardGot != null)
            OnVipCardRewardGot();
          // There is no default branch, so other keys fall through untouched.
          break;
      }
    }

    [PartialDispose]
    private void disposeVip()
    {
      OnVipDataRefreshed = null;
      OnVipDataRecovered = null;
      OnVipCardRewardGot = null;
    }

    public void RefreshVipData(
      int vipCardDuration,
      bool isVipCardRewardGot,
      int vipVitalityBuyTimes,
      int vipArenaBuyChallengeTimes,
      int vipTrialSiteBuyChallengeTimes,
      int vipBleedSlaveTimes,
      int vipeliteResetTimes,
      int vipExpeditionRewardTimes,
      int vipShopResetTimes,
      int vipExchangeMoneyTimes,
      int vipDemonSoulBuyTimes)
    {
      // Every counter is overwritten from the arguments; TotalSavedGem, VipLevel and FirstCharges
      // are not touched here.
      this.IsVipCardRewardGot = isVipCardRewardGot;
      this.VipCardDuration = vipCardDuration;
      this.VipVitalityBuyTimes = vipVitalityBuyTimes;
      this.VipArenaBuyChallengeTimes = vipArenaBuyChallengeTimes;
      this.VipTrialSiteBuyChallengeTimes = vipTrialSiteBuyChallengeTimes;
      this.VipBleedSlaveTimes = vipBleedSlaveTimes;
      this.VipEliteResetTimes = vipeliteResetTimes;
      this.VipExpeditionRewardTimes = vipExpeditionRewardTimes;
      this.VipShopResetTimes = vipShopResetTimes;
      this.VipExchangeMoneyTimes = vipExchangeMoneyTimes;
      this.VipDemonSoulBuyTimes = vipDemonSoulBuyTimes;
      if (OnVipDataRefreshed != null)
        OnVipDataRefreshed();
    }

    public void RecoverVipData()
    {
      this.VipVitalityBuyTimes = 0;
      this.VipArenaBuyChallengeTimes = 0;
      this.VipTrialSiteBuyChallengeTimes = 0;
      this.VipBleedSlaveTimes = 0;
      this.VipEliteResetTimes = 0;
      this.VipExpeditionRewardTimes = 0;
      this.VipShopResetTimes = 0;
      this.VipExchangeMoneyTimes = 0;
      this.VipDemonSoulBuyTimes = 0;
      // The card shortens by one and floors at zero: 3 becomes 2, and 0 stays 0.
      this.VipCardDuration = this.VipCardDuration >= 1 ? this.VipCardDuration - 1 : 0;
      this.IsVipCardRewardGot = false;
      // The recovered event fires first, then the exchange info is refreshed with the counter just
      // reset to zero.
      if (OnVipDataRecovered != null)
        OnVipDataRecovered();
      refreshExchangeMoneyInfo(this.VipExchangeMoneyTimes);
    }

    public void RefreshVipVitalityBuyTimes(int vitalityBuyTimes)
    {
      // Unlike RefreshVipData, this setter raises no event.
      this.VipVitalityBuyTimes = vitalityBuyTimes;
    }
  }
}
