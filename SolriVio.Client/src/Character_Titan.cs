/*
 * Holds the character's Titan mode state: reset counts, current and occupied steps, events,
 * rewards, consume info and the current opponent. Server values arrive through refreshTitan by key
 * or through the setters below, which mostly store the given collections as-is. Consume updates go
 * to the character itself or one of its pets by UID, and opponent updates go to TitanOpponent once
 * one has been set.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
  public partial class Character
  {
    [DefaultInit]
    private void defaultInitTitan()
    {
      TitanResetTimes = 0;
      // CurrentTitanStep starts at -1 and keeps that value until the server sends one.
      CurrentTitanStep = -1;
      OccupiedTitanSteps = new int[0];
      TitanEvents = new Dictionary<int, int>();
      TitanEventStatuses = new Dictionary<int, MissionEventStatus>();
      TitanPropRewards = new Dictionary<RewardType, int>();
      TitanItemRewards = new Dictionary<int, int>();
      TitanRewardTakenSteps = new List<int>();
    }

    [PartialDispose]
    private void disposeTitan()
    {
      OnPreJumpToTitanStep = null;
      OnTitanEventFired = null;
      OnTitanEventOpened = null;
      OnTitanEventFinished = null;
      OnTitanInfoEnded = null;
      OnTitanOpponentRefreshed = null;
      OnRequestTitanOpponentFailed = null;
      OnTitanProgressReset = null;
      OnTitanResetTimesChanged = null;
      OnTitanStepBonus = null;
      OnTitanProgressChanged = null;
    }

    [PartialRefresh]
    private void refreshTitan(string key, object value)
    {
      switch (key)
      {
        case "MaxTitanResetTimes":
          // Each cast assumes the sent value has exactly the expected type; a mismatch throws
          // InvalidCastException.
          MaxTitanResetTimes = (int)value;
          break;
        case "TitanResetTimes":
          TitanResetTimes = (int)value;
          if (OnTitanResetTimesChanged != null)
            OnTitanResetTimesChanged();
          break;
        case "CurrentTitanStep":
          CurrentTitanStep = (int)value;
          break;
        case "OccupiedTitanSteps":
          OccupiedTitanSteps = (int[])value;
          // The reset and combat eligibility checks run after the new occupied steps are stored,
          // since they depend on them.
          refreshCanResetTitan();
          refreshCanCombatTitan();
          break;
        case "TitanRewardTakenSteps":
          // The array is copied into a new list rather than kept.
          TitanRewardTakenSteps = new List<int>((int[])value);
          break;
        case "IsFirstTitanCombat":
          IsFirstTitanCombat = (bool)value;
          break;
        case "TitanProgress":
          TitanProgress = (int)value;
          break;
        // Unrecognised keys are ignored so other partial refresh handlers can handle them.
        default: break;
      }
    }

    public void RefreshTitanEvents(Dictionary<int, int> events)
    {
      // The dictionary is stored by reference, not copied; later changes by the caller show
      // through.
      TitanEvents = events;
    }

    public void RefreshTitanEventStatuses(Dictionary<int, MissionEventStatus> statuses)
    {
      TitanEventStatuses = statuses;
    }

    public void SetTitanConsume(string uid, TitanConsumeInfo consumeInfo)
    {
      // A UID matching the character's own updates the character; any other is looked up among its
      // pets. Unknown UIDs are ignored, and a null uid throws.
      if (uid.Equals(UID))
        TitanConsume = consumeInfo;
      else
      {
        Pet pet = GetPetByUID(uid);
        if (pet != null)
          pet.SetTitanConsume(consumeInfo);
      }
    }

    public void UpdateTitanConsume(TitanConsumeInfo consumeInfo)
    {
      // Updates are ignored unless the character is in the Titan formation. A non-alive result
      // removes the character from it.
      if (!IsInTitanFormation)
        return;
      TitanConsume = consumeInfo;
      if (!TitanConsume.Alive)
        RemoveFromFormationForTitan(UID);
    }

    public void RefreshTitanOpponent(Dictionary<string, object> fields)
    {
      TitanCharacter newOpponent = new TitanCharacter(this);
      // The opponent is fully filled before it replaces TitanOpponent, so listeners never see a
      // half-built one.
      newOpponent.RefreshFields(fields);
      TitanOpponent = newOpponent;
      if (OnTitanOpponentRefreshed != null)
        OnTitanOpponentRefreshed();
    }

    public void RequestTitanOpponentFailed()
    {
      if (OnRequestTitanOpponentFailed != null)
        OnRequestTitanOpponentFailed();
    }

    public void RefreshTitanItemRewards(Dictionary<int, int> itemRewards)
    {
      TitanItemRewards = itemRewards;
    }

    public void RefreshTitanPropRewards(Dictionary<RewardType, int> propRewards)
    {
      TitanPropRewards = propRewards;
    }

    public void SetTitanOpponentConsume(string uid, TitanConsumeInfo consumeInfo)
    {
      // Opponent updates before any opponent exists are dropped.
      if (TitanOpponent == null) return;
      if (uid.Equals(TitanOpponent.UID))
        TitanOpponent.UpdateTitanConsume(consumeInfo);
      else
      {
        TitanPet pet = TitanOpponent.GetPetByUID(uid);
        if (pet != null)
          pet.UpdateTitanConsume(consumeInfo);
      }
    }

    public void RefreshTitanOpponentSkillsInfo(string uid, Dictionary<int, int> skillsInfo)
    {
      if (TitanOpponent != null)
        TitanOpponent.RefreshSkillsInfo(uid, skillsInfo);
    }

    public void RefreshTitanOpponentFormationForPVPGuard(Dictionary<string, int> formationInfo)
    {
      if (TitanOpponent != null)
        TitanOpponent.RefreshFormationForPVPGuard(formationInfo);
    }
  }
}
