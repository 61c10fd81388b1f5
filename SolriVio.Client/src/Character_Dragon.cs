/*
 * Tracks the character's daily dragon challenge: attempts used, gems earned, dragon type, monster
 * group and a cooldown timer. Server-driven setters store these fields and raise matching events.
 * registerDragonEventHandlers hooks seven dragon events, plus OnTaskDataChanged, to
 * refreshCanChallengeDragon, so CanChallengeDragon is recomputed after each change.
 * forwardTimeForDragon passes elapsed time to refreshDragonCoolingDuration, which counts the
 * cooldown down.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client
{
  public partial class Character : SimpleCharacter, IDisposable
  {
    [DefaultInit]
    public void DefaultInitDragon()
    {
      // DragonCanRequire stays true until RefreshDragonData clears it. Only DragonNextDay sets it
      // back to true.
      DragonCanRequire = true;
      CanChallengeDragon = false;
      DragonCoolDuration = TimeSpan.Zero;
    }

    [PartialDispose]
    private void disposeDragon()
    {
      OnDragonDataRecieved = null;
      OnDragonChanged = null;
      OnDragonDayChanged = null;
      OnDragonCoolingTimeCleared = null;
      OnDragonChanged = null;
      OnDragonCoolingTimeChanged = null;
      OnDragonCoolingTimeStarted = null;
      OnDragonCombatEnded = null;
    }

    [PartialForwardTime]
    private void forwardTimeForDragon(System.TimeSpan timeSpan)
    {
      // Each forwarded slice of elapsed time is taken off the remaining cooldown.
      refreshDragonCoolingDuration(timeSpan);
    }

    [PartialRegisterEvent]
    private void registerDragonEventHandlers()
    {
      OnDragonCoolingTimeCleared += () => {
        refreshCanChallengeDragon();
      };
      OnDragonDataRecieved += () => {
        refreshCanChallengeDragon();
      };
      OnDragonDayChanged += () => {
        refreshCanChallengeDragon();
      };
      OnDragonChanged += () => {
        refreshCanChallengeDragon();
      };
      OnDragonCoolingTimeChanged += () => {
        refreshCanChallengeDragon();
      };
      OnDragonCoolingTimeStarted += () => {
        refreshCanChallengeDragon();
      };
      OnDragonCombatEnded += () => {
        refreshCanChallengeDragon();
      };
      OnTaskDataChanged += () => {
        refreshCanChallengeDragon();
      };
    }

    /// <summary>
    /// deltaTime is the seconds already passed since cooling began; while cooling, the rest of
    /// DragonCoolTime is the remaining cooldown, clamped at zero.
    /// </summary>
    public void RefreshDragonData(int challengeTimes, int deltaTime, int totalGem, DragonType type, bool isCooling, int monsterGroup)
    {
      DragonChallengeTimes = challengeTimes;
      DragonTotalGem = totalGem;
      DragonType = type;
      DragonIsCooling = isCooling;
      DragonCanRequire = false;
      DragonMonsterGroup = monsterGroup;
      // The elapsed seconds become the remaining seconds. For example, a DragonCoolTime of 600
      // with 150 already passed leaves 450. If 700 had passed, the result is -100 and the duration
      // clamps to zero.
      deltaTime = DragonCore.Instance.DragonCoolTime - deltaTime;
      // When the server reports no cooling, the duration is zero whatever the arithmetic gives.
      DragonCoolDuration = isCooling && deltaTime > 0 ? TimeSpan.FromSeconds(deltaTime) : TimeSpan.Zero;
      // A positive remaining time keeps cooling on.
      if (DragonCoolDuration > TimeSpan.Zero)
        DragonIsCooling = true;
      // The event fires only after every field is set, so the recomputed CanChallengeDragon sees
      // the complete new state.
      if (OnDragonDataRecieved != null)
        OnDragonDataRecieved();
    }

    public void DragonNextDay()
    {
      // A new day clears attempts, gems and cooldown. DragonType and DragonMonsterGroup are left
      // as they were.
      DragonCanRequire = true;
      DragonChallengeTimes = 0;
      DragonTotalGem = 0;
      DragonIsCooling = false;
      DragonCoolDuration = TimeSpan.Zero;
      if (OnDragonDayChanged != null)
        OnDragonDayChanged();
    }

    public void DragonClearCoolingTime()
    {
      DragonIsCooling = false;
      DragonCoolDuration = TimeSpan.Zero;
      if (OnDragonCoolingTimeCleared != null)
        OnDragonCoolingTimeCleared();
    }

    public void RefreshDragon(DragonType type, int monsterGroup)
    {
      DragonType = type;
      DragonMonsterGroup = monsterGroup;
      if (OnDragonChanged != null)
        OnDragonChanged();
    }

    public void DragonCombatEndAndOpenCoolingTime(DragonType type, int monsterGroup)
    {
      // The attempt count is capped at the configured daily limit, so it never exceeds
      // DragonCore's DragonChallengeTimes.
      if (DragonChallengeTimes < DragonCore.Instance.DragonChallengeTimes)
        DragonChallengeTimes++;
      // The reward is read before the next line replaces DragonType, so the gems follow the dragon
      // that was just fought.
      DragonTotalGem += DragonCore.Instance.GetRewardGem(DragonType);
      DragonIsCooling = true;
      DragonType = type;
      // Each fight ending this way restarts the full configured cooldown.
      DragonCoolDuration = TimeSpan.FromSeconds(DragonCore.Instance.DragonCoolTime);
      DragonMonsterGroup = monsterGroup;
      if (OnDragonCoolingTimeStarted != null)
        OnDragonCoolingTimeStarted();
    }

    public void DragonCombatEndAndGetReward()
    {
      // Unlike the cooling variant above, this path raises the count without checking the daily
      // limit.
      DragonChallengeTimes++;
      DragonTotalGem += DragonCore.Instance.GetRewardGem(DragonType);
      if (OnDragonCombatEnded != null)
        OnDragonCombatEnded();
    }

    private void refreshDragonCoolingDuration(TimeSpan timeSpan)
    {
      // Once the cooldown is zero or below, ticks do nothing, so OnDragonCoolingTimeCleared fires
      // only once per cooldown.
      if (DragonCoolDuration <= TimeSpan.Zero)
        return;
      // The duration can go negative. With 2 seconds left and a 5-second tick it becomes -3, which
      // still counts as finished below.
      DragonCoolDuration -= timeSpan;
      if (OnDragonCoolingTimeChanged != null)
        OnDragonCoolingTimeChanged();
      if (DragonCoolDuration <= TimeSpan.Zero)
      {
        DragonIsCooling = false;
        if (OnDragonCoolingTimeCleared != null)
          OnDragonCoolingTimeCleared();
      }
    }

    private void refreshCanChallengeDragon()
    {
      if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon"))
      {
        CanChallengeDragon = false;
        return;
      }
      // Both conditions are needed: attempts remain, and the remaining duration (not the
      // DragonIsCooling flag) has run out.
      if (DragonChallengeTimes < DragonCore.Instance.DragonChallengeTimes &&
        DragonCoolDuration <= TimeSpan.Zero)
        CanChallengeDragon = true;
      else
        CanChallengeDragon = false;
    }


  }
}
