/*
 * Keeps the character's achievement state in a dictionary keyed by task type, which
 * DefaultInitAchievement rebuilds from AchievementCore. RefreshAchievementInfo adds or updates one
 * entry and then recomputes CanRecieveAchievement by scanning all entries. Only after that does it
 * raise OnAchievementInfoRefreshed. GetSortAchievementTaskTypes reads the same dictionary to build
 * an ordered list of task types.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
  public partial class Character : SimpleCharacter, IDisposable
  {
    [DefaultInit]
    public void DefaultInitAchievement()
    {
      CanRecieveAchievement = false;
      // initAchievement replaces Achievements with a new dictionary, so entries from before are
      // dropped.
      initAchievement();
    }

    [PartialDispose]
    private void disposeAchievement()
    {
      OnAchievementInfoRefreshed = null;
    }

    public void RefreshAchievementInfo(AchievementTaskType type, int id, int progress, AchievementCompleteType completeType)
    {
      // A type missing from the dictionary is added here; an existing entry is updated in place
      // and keeps its allocation flag.
      if (Achievements.ContainsKey(type) == false)
        Achievements.Add(type, new AchievementInfo(id, progress, completeType, type));
      else
      {
        Achievements[type].Id = id;
        Achievements[type].Progress = progress;
        Achievements[type].CompleteType = completeType;
      }
      // Recomputing before the event lets handlers read the updated CanRecieveAchievement.
      refreshCanAchievement();
      if (OnAchievementInfoRefreshed != null)
        OnAchievementInfoRefreshed(type, id, progress, completeType);
    }

    /// <summary>
    /// Allocated achievements with rewards ready come first, then the rest; each group is ordered
    /// by completion ratio, highest first.
    /// </summary>
    public List<AchievementTaskType> GetSortAchievementTaskTypes()
    {
      List<AchievementTaskType> result = new List<AchievementTaskType>();
      List<AchievementInfo> levelupInfos = new List<AchievementInfo>();
      List<AchievementInfo> otherInfos = new List<AchievementInfo>();
      foreach (var item in Achievements)
      {
        // Entries marked unallocated in initAchievement are left out of the result entirely.
        if (!item.Value.IsAllocation)
          continue;

        if (item.Value.CompleteType == AchievementCompleteType.CanRecieve ?
          true : false)
          levelupInfos.Add(item.Value);
        else
          otherInfos.Add(item.Value);
      }
      levelupInfos.Sort((a1, a2) => {
        // A complete value of 0 gives an infinite or NaN ratio and can disturb the order.
        float progress1 = (float)a1.Progress / (float)AchievementCore.Instance.GetCompleteValue(a1.Id);
        float progress2 = (float)a2.Progress / (float)AchievementCore.Instance.GetCompleteValue(a2.Id);
        // Comparing the second ratio to the first sorts highest first: 3 of 10 (0.3) comes before
        // 1 of 5 (0.2).
        return progress2.CompareTo(progress1);
      });
      otherInfos.Sort((a1, a2) => {
        float progress1 = (float)a1.Progress / AchievementCore.Instance.GetCompleteValue(a1.Id);
        float progress2 = (float)a2.Progress / AchievementCore.Instance.GetCompleteValue(a2.Id);
        return progress2.CompareTo(progress1);
      });
      for (int i = 0; i < levelupInfos.Count; ++i)
        result.Add(levelupInfos[i].TaskType);
      for (int i = 0; i < otherInfos.Count; ++i)
        result.Add(otherInfos[i].TaskType);
      return result;
    }

    private void initAchievement()
    {
      Achievements = new Dictionary<AchievementTaskType, AchievementInfo>();
      List<AchievementTaskType> allTaskType = AchievementCore.Instance.GetAllAchievementTaskTypes();
      List<AchievementTaskType> allActionTaskType = AchievementCore.Instance.GetAllActionAchievementTaskTypes();
      // If the action type list is missing, the dictionary stays empty.
      if (allActionTaskType == null) return;
      foreach (var item in allTaskType)
      {
        // A type listed twice is only added once.
        if (!Achievements.ContainsKey(item))
        {
          // Each seeded entry starts at progress 0 in the Progress state, using the type's initial
          // id from AchievementCore.
          Achievements.Add(item, new AchievementInfo(AchievementCore.Instance.GetAchievementInitId(item), 0, AchievementCompleteType.Progress, item));
          // Types that are not action types are still tracked but kept out of the sorted list.
          if (!allActionTaskType.Contains(item))
            Achievements[item].SetUnAllocation();
        }
      }
      
    }

    private void refreshCanAchievement()
    {
      if (Achievements == null)
      {
        CanRecieveAchievement = false;
        return;
      }
      // Stops at the first entry that can be received; an empty dictionary ends with false.
      foreach (var pair in Achievements)
      {
        if (pair.Value.CompleteType == AchievementCompleteType.CanRecieve)
        {
          CanRecieveAchievement = true;
          return;
        }

      }
      CanRecieveAchievement = false;
    }
  }
}
