/*
 * Stores sign-in reward outputs, the indexes already claimed and whether today's reward was taken.
 * Each refresh method replaces its data and raises its own event, and SignIn records a claim in
 * place.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
  public partial class Character : SimpleCharacter, IDisposable
  {
    [DefaultInit]
    private void DefaultInitSignIn()
    {
      SignInOutputs = new List<SignInOutput>();
      RecievedSignInIndexes = new List<int>();
      HasRecieveTodaySignInReward = false;
    }

    [PartialDispose]
    private void disposeSignIn()
    {
      OnSignInSuccessed = null;
      OnSignInOutputRefreshed = null;
      OnRecieveSignInRefreshed = null;
      OnRecieveSignInChanged = null;
    }

    public void RefreshSignInOutputs(int[] types, int[] ids, int[] amounts, int[] classifies)
    {
      // A fresh list replaces the old one, so a caller still holding the previous list does not
      // see the new entries.
      SignInOutputs = new List<SignInOutput>();
      // The four arrays are read in parallel by index, driven by types.Length. Any shorter array
      // throws IndexOutOfRangeException.
      for (int i = 0; i < types.Length; ++i)
      {
        SignInRewardType type = (SignInRewardType)types[i];
        int amount = amounts[i];
        int id = ids[i];
        int classify = classifies[i];
        // The constructor takes amount before classify and id, unlike the parameter order of this
        // method.
        SignInOutput output = new SignInOutput(type, amount, classify, id);
        SignInOutputs.Add(output);
      }
      if (OnSignInOutputRefreshed != null)
        OnSignInOutputRefreshed();
    }

    public void RefreshRecieveSignIn(int[] recieves)
    {
      // The incoming array is copied into a new list, so later SignIn calls do not change the
      // caller's array.
      RecievedSignInIndexes = new List<int>(recieves);
      if (OnRecieveSignInRefreshed != null)
        OnRecieveSignInRefreshed();
    }

    public void RefreshHasRecieveSignIn(bool hasRecieveTodaySignInReward)
    {
      HasRecieveTodaySignInReward = hasRecieveTodaySignInReward;
      if (OnRecieveSignInChanged != null)
        OnRecieveSignInChanged();
    }

    public void SignIn(int index)
    {
      HasRecieveTodaySignInReward = true;
      // The index is appended without a duplicate check.
      RecievedSignInIndexes.Add(index);
      if (OnSignInSuccessed != null)
        OnSignInSuccessed(index);
    }
  }
}
