/*
 * Holds the god trial state: attempts used, top damage, goddess id and first-try flag. Whenever
 * trial data arrives, a fight ends or vitality changes, CanChallengeGodTrial is recomputed from
 * module unlock, remaining attempts and available vitality.
 */
using SolriVio.Base;

namespace SolriVio.Client
{
  public partial class Character
  {
    [PartialDispose]
    private void disposeGodTrial()
    {
      OnGodTrialRecieved = null;
      OnGodTrialCombatEndChanged = null;
    }

    public void RefreshGodTrialInfo(int challengeTimes, int topDamage, int id, bool isFirstChallenge)
    {
      this.GodTrialChallengeTimes = challengeTimes;
      this.GodTrialTopDamage = topDamage;
      this.GodTrialGoddessId = id;
      this.IsFirstGodTrialChallenge = isFirstChallenge;
      if (OnGodTrialRecieved != null)
        OnGodTrialRecieved();
    }

    public void GodTrialCombatEnd(int damage)
    {
      // The attempt count never climbs past the configured limit.
      if (GodTrialChallengeTimes < GodTrialCore.Instance.GodTrialChallengeTimes)
        GodTrialChallengeTimes++;
      // The top damage only ever rises; lower or equal results are ignored.
      if (damage > GodTrialTopDamage)
        GodTrialTopDamage = damage;
      this.IsFirstGodTrialChallenge = false;
      if (OnGodTrialCombatEndChanged != null)
        OnGodTrialCombatEndChanged(damage);
    }

    private void refreshCanChallengeGodTrial()
    {
      if (!ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial"))
      {
        CanChallengeGodTrial = false;
        return;
      }
      // Each failing check returns false right away; true needs all three to pass.
      if (GodTrialChallengeTimes >= GodTrialCore.Instance.GodTrialChallengeTimes)
      {
        CanChallengeGodTrial = false;
        return;
      }
      if (Vitality < GodTrialCore.Instance.VitalityCost)
      {
        CanChallengeGodTrial = false;
        return;
      }
      CanChallengeGodTrial = true;
    }

    [PartialRegisterEvent]
    private void registerGodTrialEventHandlers()
    {
      // The damage argument is unused here; listeners get it through the same event.
      OnGodTrialCombatEndChanged += (int damage) => {
        refreshCanChallengeGodTrial();
      };
      OnGodTrialRecieved += () => {
        refreshCanChallengeGodTrial();
      };
      OnVitalityChanged += () => {
        refreshCanChallengeGodTrial();
      };
    }
  }
}
