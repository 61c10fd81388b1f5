/*
 * Keeps the character's client-side formation maps, sanctuary state and explore state in step with
 * server data, and tells listeners through events. Formations are uid-to-slot dictionaries: Titan
 * has its own map, every other formation type reads the mission map, and sanctuary keeps one map
 * per round. All edits to these maps go through changeFormationInfo, which merges a change set in
 * place. Server pushes arrive as key/value pairs in refreshSanctuary and refreshExplore, and time
 * ticks arrive through the forward-time methods, which count cooldowns down. The handlers
 * registered at startup recompute CanChallengeInSanctuary whenever one of its inputs changes.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
	public partial class Character : SimpleCharacter, IDisposable
	{
		/// <summary>
		/// Takes the caller's dictionary as the Titan formation, so later merges through
		/// ChangeTitanFormation edit that same object.
		/// </summary>
		public void RefreshFormationForTitan(Dictionary<string, int> titanFormation)
		{
			if (FormationForTitan == null)
			{
				FormationForTitan = new Dictionary<string, int>();
			}
			FormationForTitan = titanFormation;
		}

		/// <summary>
		/// OperationChangeTitanFormation applies this locally. If FormationForTitan is still null,
		/// the change is dropped, because changeFormationInfo returns early.
		/// </summary>
		public void ChangeTitanFormation (Dictionary<string, int> formationChangeInfo)
		{
			changeFormationInfo (FormationForTitan, formationChangeInfo);
		}

		/// <summary>
		/// index picks an entry of FormationForSanctuaryGuard and must be in its range. The success
		/// event fires after the merge, so listeners read the updated formation.
		/// </summary>
		public void ChangeSanctuaryGuardFormationClient (int index, Dictionary<string, int> formationChangeInfo)
		{
			changeFormationInfo (FormationForSanctuaryGuard [index], formationChangeInfo);

			if(OnSanctuaryChangedGuardFormationClientSucceed != null)
			{
				OnSanctuaryChangedGuardFormationClientSucceed();
			}
		}

		/// <summary>
		/// A null map or an unknown uid is a silent no-op.
		/// </summary>
		public void RemoveFromFormationForTitan(string uid){
			if (FormationForTitan == null || !FormationForTitan.ContainsKey (uid)) {
				return;
			}

			FormationForTitan.Remove (uid);
		}

		public void ChangeTitanFormationSucceeded()
		{
			if(OnChangeTitanFormationSucceeded != null)
			{
				OnChangeTitanFormationSucceeded();
			}
		}

		public void ChangeTitanFormationFailed()
		{
			if(OnChangeTitanFormationFailed != null)
			{
				OnChangeTitanFormationFailed();
			}
		}

		/// <summary>
		/// Maps camp and combat source to a formation type first. For example, an attacker in Titan
		/// combat looks in the Titan map, and a defender in Titan combat looks in the mission map.
		/// </summary>
		public int GetFormationIndex(CampType campType, CombatSource combatSource, string uid)
		{
			FormationType formationType = GetFormationType (campType, combatSource);

			return GetFormationIndex (formationType, uid);
		}

		/// <summary>
		/// Returns the hero's slot. It returns -1 when the map is null or lacks uid, which is the
		/// same value changeFormationInfo treats as removal.
		/// </summary>
		public int GetFormationIndex(FormationType formationType, string uid)
		{
			Dictionary<string, int> formationInfo = GetFormationInfo (formationType);

			if (formationInfo != null && formationInfo.ContainsKey (uid))
			{
				return formationInfo [uid];
			} 

			return -1;
		}

		/// <summary>
		/// Only Titan has its own dictionary; Mission and every other type all read the
		/// mission formation.
		/// </summary>
		public Dictionary<string, int> GetFormationInfo(FormationType formationType)
		{
			if (formationType == FormationType.Titan)
			{
				return FormationForTitan;
			} 

			return FormationForMission;
		}

		/// <summary>
		/// Get the formation of pets with the specified formation type.
		/// </summary>
		/// <returns>The formation info.</returns>
		/// <param name="formationType">Formation type.</param>
		public Pet[] GetFormationPets(FormationType formationType)
		{
			// The result follows the order of pets, not slot order. With pets [A, B, C] and a
			// formation holding C at slot 0 and A at slot 2, the array is [A, C]. A null map gives
			// an empty array.
			Dictionary<string, int> formationInfo = GetFormationInfo (formationType);

			List<Pet> petList = new List<Pet> ();

			if (formationInfo != null)
			{
				foreach (Pet pet in pets)
				{
					if (formationInfo.ContainsKey (pet.UID))
					{
						petList.Add (pet);
					}
				}
			}

			return petList.ToArray ();
		}

		/// <summary>
		/// Get the goddess in the formation of the specified formation type.
		/// </summary>
		/// <returns>The formation goddess.</returns>
		/// <param name="formationType">Formation type.</param>
		public Goddess GetFormationGoddess(FormationType formationType)
		{
			// Returns the first goddess in Goddesses whose UID is a key in the map, so at most one
			// is reported. Returns null when none match or the map is null.
			Dictionary<string, int> formationInfo = GetFormationInfo (formationType);

			if (formationInfo != null)
			{
				foreach (Goddess goddess in Goddesses)
				{
					if (formationInfo.ContainsKey (goddess.UID))
					{
						return goddess;
					}
				}
			}

			return null;
		}

		public bool IsCharacterInFormation(FormationType formationType)
		{
			// The character's own UID as a key marks it as placed in this formation.
			Dictionary<string, int> formationInfo = GetFormationInfo (formationType);

			if (formationInfo != null && formationInfo.ContainsKey (UID))
			{
				return true;
			} 

			return false;
		}
			
		/// <summary>
		/// Titan combat picks Titan for the attacker camp and Mission for any other camp; every
		/// other source falls back to Mission.
		/// </summary>
		private FormationType GetFormationType(CampType campType, CombatSource combatSource)
		{
			// Mission is the result for every combat source other than Titan.
			FormationType formationType = FormationType.Mission;

			if (combatSource == CombatSource.Titan)
			{
				if (campType == CampType.Attacker)
				{
					formationType = FormationType.Titan;
				} else {
					formationType = FormationType.Mission;
				}
			}

			return formationType;
		}

		/// <summary>
		/// Merges in place. For a uid already present, -1 removes it and any other value moves it
		/// to that slot; a uid not present is added with its value as given. Example: {a:0, b:1}
		/// merged with {b:-1, c:2} becomes {a:0, c:2}. A null target is skipped. A null change set
		/// throws when the loop enumerates it.
		/// </summary>
		private void changeFormationInfo(Dictionary<string, int> formationInfo, Dictionary<string, int> formationChangeInfo)
		{
			if (formationInfo == null)
			{
				return;
			}

			foreach (KeyValuePair<string, int> change in formationChangeInfo)
			{
				string uid = change.Key;
				int index = change.Value;

				if (formationInfo.ContainsKey (uid))
				{
					if (index == -1)
					{
						formationInfo.Remove (uid);
					} 
					else 
					{
						formationInfo [uid] = index;
					}
				} else {
					formationInfo.Add (uid, index);
				}
			}
		}

		//
		// Sanctuary
		//
		[DefaultInit]
		public void DefaultInitSanctuary()
		{
			// A zero duration means no cooldown is running, so refreshSanctuaryCoolingDuration
			// returns at once on each tick.
			SanctuaryCoolingDuration = TimeSpan.Zero;
			SanctuaryCoolingStartTime = DateTime.MinValue;

			SanctuaryCurrentRound = 0;
			TotalSanctuaryPoint = 0;

			// Three rounds, each marked -1 until RefreshSanctuaryRound supplies real indices.
			// ResetSanctuaryRound restores the same values.
			SanctuaryRounds = new List<int>{-1, -1, -1 };
			// One empty formation per round, so ChangeSanctuaryFormation with round 0, 1 or 2
			// finds a dictionary.
			FormationForSanctuary = new Dictionary<string, int>[3];
			FormationForSanctuary [0] = new Dictionary<string, int> ();
			FormationForSanctuary [1] = new Dictionary<string, int> ();
			FormationForSanctuary [2] = new Dictionary<string, int> ();
		}

		[PartialDispose]
		private void disposeSanctuary()
		{
			// Dropping the opponent array and every subscriber list lets listeners be released
			// with the character. Several of these events also hold the handlers added in
			// registerSanctuaryEventHandlers, and those are removed here too.
			SanctuaryOpponents = null;

			OnSanctuaryRankingChanged = null;
			OnSanctuaryOpponentsReset = null;
			OnSanctuaryOpponentChanged = null;
			OnSanctuaryChallengeTimesChanged = null;
			OnSanctuaryCoolingEliminated = null;
			OnIsInSanctuaryCoolingChanged = null;
			OnSanctuaryCoolingDurationSet = null;
			OnSanctuaryCoolingEnded = null;
			OnSanctuaryReward = null;
			OnSanctuaryChallengeInvalid = null;
			OnSanctuaryReceivedReward = null;
			OnSanctuaryChangeFormationSucceed = null;
			OnSanctuaryRoundRefreshed = null;
			OnSanctuaryChangeFormationFailed = null;
			OnSanctuaryPointChanged = null;
			OnTotalSanctuaryPointChanged = null;

			OnCanSanctuaryCombatRequested = null;
		}

		[PartialRefresh]
		private void refreshSanctuary(string key, object value)
		{
			// Each key unboxes value to its exact type: an int for the counters and a float for
			// the duration. A differently boxed type throws InvalidCastException.
			switch (key)
			{
			case "SanctuaryRanking":
				SanctuaryRanking = (int)value;
				if (OnSanctuaryRankingChanged != null)
				{
					OnSanctuaryRankingChanged ();
				}
				break;
			case "SanctuaryChallengeTimes":
				SanctuaryChallengeTimes = (int)value;
				if (OnSanctuaryChallengeTimesChanged != null)
				{
					OnSanctuaryChallengeTimesChanged ();
				}
				break;
			case "IsInSanctuaryCooling":
				IsInSanctuaryCooling = (bool)value;
				if (OnIsInSanctuaryCoolingChanged != null)
				{
					OnIsInSanctuaryCoolingChanged ();
				}
				break;
			case "SanctuaryCoolingDuration":
				// The duration arrives in milliseconds, so 90000 becomes 90 s. The start time is
				// stamped only for a positive duration, so a zero push leaves the previous start
				// time in place.
				SanctuaryCoolingDuration = TimeSpan.FromMilliseconds((float)value);
				if (OnSanctuaryCoolingDurationSet != null)
				{
					OnSanctuaryCoolingDurationSet ();
				}

				if (SanctuaryCoolingDuration.TotalSeconds > 0)
				{
					SanctuaryCoolingStartTime = DateTime.Now;
				}

				break;
			case "BuySanctuaryChallengeTimeNeedGem":
				// Stored without firing an event. The gem-cost event is raised by
				// BuySanctuaryChallengeTime instead.
				BuySanctuaryChallengeTimeNeedGem = (int)value;
				break;
			case "SanctuaryPoint":
				SanctuaryPoint = (int)value;
				if (OnSanctuaryPointChanged != null)
				{
					OnSanctuaryPointChanged();
				}
				break;

			default:
				break;
			}
		}

		[PartialForwardTime]
		private void forwardTimeForSanctuary(TimeSpan timeSpan)
		{
			// timeSpan is the time elapsed since the last tick, and it is subtracted from the
			// running cooldown.
			refreshSanctuaryCoolingDuration (timeSpan);
		}

		[PartialRegisterEvent]
		private void registerSanctuaryEventHandlers()
		{
			// Each of the seven handlers recomputes CanChallengeInSanctuary. Because they are
			// added with +=, registering twice would run the recompute twice per event.
			OnSanctuaryChallengeTimesChanged += delegate {
				refreshCanChallengeInSanctuary ();
			};
			OnIsInSanctuaryCoolingChanged += delegate {
				refreshCanChallengeInSanctuary ();
			};
			OnLevelChanged += delegate {
				refreshCanChallengeInSanctuary ();
			};
			OnTaskDataChanged += delegate {
				refreshCanChallengeInSanctuary ();
			};
			OnSanctuaryChallengeTimeNeedGemChanged += delegate {
				refreshCanChallengeInSanctuary();
			};
			OnSanctuaryCoolingEliminated += delegate {
				refreshCanChallengeInSanctuary();
			};
			OnSanctuaryRankingChanged += delegate {
				refreshCanChallengeInSanctuary();
			};
		}

		/// <summary>
		/// only to inform client that we have received sanctuaryUnlock response
		/// </summary>
		public void OpenSanctuarySystem()
		{
			if(OnSanctuaryOpened != null)
			{
				OnSanctuaryOpened();
			}
		}

		public void RefreshTotalSanctuaryPoint(int totalSanctuaryPoint)
		{
			TotalSanctuaryPoint = totalSanctuaryPoint;
			if (OnTotalSanctuaryPointChanged != null) {
				OnTotalSanctuaryPointChanged ();
			}
		}

		/// <summary>
		/// Refreshes the sanctuary rounds.
		///
		/// rounds: the indices of the available rounds
		/// </summary>
		/// <param name="rounds">Rounds.</param>
		public void RefreshSanctuaryRound(int[] rounds, int currentRound)
		{
			// Copies rounds into a new list, so later edits to the caller's array do not reach
			// SanctuaryRounds.
			SanctuaryRounds = new List<int>(rounds);

			if(OnSanctuaryRoundRefreshed != null)
			{
				OnSanctuaryRoundRefreshed();
			}
		}

		/// <summary>
		/// Jumps to next round.
		/// </summary>
		public void AddSanctuaryRound()
		{
			// Advances the current round by one. ResetSanctuaryRound sets it back to 0 without
			// firing OnSanctuaryRoundRefreshed.
			SanctuaryCurrentRound ++;

			if(OnSanctuaryRoundRefreshed != null)
			{
				OnSanctuaryRoundRefreshed();
			}
		}

		public void ResetSanctuaryRound()
		{
			SanctuaryCurrentRound = 0;
			SanctuaryRounds = new List<int>{-1, -1, -1 };
		}

		public void ResetSanctuaryOpponents()
		{
			// Creates a fresh array of OpponentNum null slots. The next RefreshSanctuaryOpponent
			// for each index therefore builds a new ChallengeCharacter.
			SanctuaryOpponents = new ChallengeCharacter[SanctuaryCore.Instance.SanctuaryConfig.OpponentNum];

			if(OnSanctuaryOpponentsReset != null)
			{
				OnSanctuaryOpponentsReset();
			}
		}

		/// <summary>
		/// Merges the panel's changes (-1 takes a hero out) into the round formation; round must
		/// be 0 to 2.
		/// </summary>
		public void ChangeSanctuaryFormation(int round, Dictionary<string, int> formations)
		{
			changeFormationInfo (FormationForSanctuary [round], formations);
		}

		public void ChangeSanctuaryFormationSucceed(int round)
		{
			if(OnSanctuaryChangeFormationSucceed != null)
			{
				OnSanctuaryChangeFormationSucceed();
			}
		}

		public void ChangeSanctuaryFormationFailed(int round)
		{
			if(OnSanctuaryChangeFormationFailed != null)
			{
				OnSanctuaryChangeFormationFailed();
			}
		}

		public void RefreshSanctuaryOpponent(int characterIndex, 
			string UID, 
			RoleType role, 
			string name, int level, 
			int force, 
			int ranking, 
			uint surface)
		{
			// The array is created lazily with OpponentNum slots. characterIndex must be below
			// that count, or the indexing throws.
			int opponentsNum = SanctuaryCore.Instance.SanctuaryConfig.OpponentNum;

			if (SanctuaryOpponents == null)
			{
				SanctuaryOpponents = new ChallengeCharacter[opponentsNum];
			}

			if (SanctuaryOpponents [characterIndex] == null)
			{
				// When the listed opponent is the player, the entry is built from this character.
				// That choice is made only when the slot is first filled; later updates go through
				// Refresh.
				if (UID.Equals (this.UID))
				{
					SanctuaryOpponents [characterIndex] = new ChallengeCharacter (this);
				} else {
					SanctuaryOpponents [characterIndex] = new ChallengeCharacter (UID, role, name, level, force, surface, ranking);
				}
			} else {
				SanctuaryOpponents [characterIndex].Refresh (UID, role, name, level, force, surface, ranking);
			}

			if (OnSanctuaryOpponentChanged != null)
			{
				OnSanctuaryOpponentChanged (characterIndex);
			}
		}

		public void DoSanctuaryReward(Dictionary<RewardType, int> propRewards)
		{
			// itemRewards is an empty dictionary here, so listeners get data only through
			// propRewards.
			Dictionary<int, int> itemRewards = new Dictionary<int, int> ();

			if (OnSanctuaryReward != null)
			{
				OnSanctuaryReward(propRewards, itemRewards);
			}
		}

		public void DoSanctuaryRankReward()
		{
			if (OnSanctuaryReceivedReward != null)
			{
				OnSanctuaryReceivedReward ();
			}
		}

		public void DelaySanctuaryCooling(int delaySeconds)
		{
			// Extends the remaining cooldown, for example 30 s left plus 10 becomes 40 s. No event
			// fires, and the start time is left unchanged.
			SanctuaryCoolingDuration += TimeSpan.FromSeconds (delaySeconds);
		}

		public void EliminateSanctuaryCooling()
		{
			// Clears the flag and the duration directly. OnSanctuaryCoolingEliminated then
			// triggers the registered handler that recomputes CanChallengeInSanctuary.
			IsInSanctuaryCooling = false;
			SanctuaryCoolingDuration = TimeSpan.Zero;

			if (OnSanctuaryCoolingEliminated != null)
			{
				OnSanctuaryCoolingEliminated ();
			}
		}

		public void SanctuaryChallengeInvalid(ChallengeValidation invalidType)
		{
			if (OnSanctuaryChallengeInvalid != null)
			{
				OnSanctuaryChallengeInvalid (invalidType);
			}
		}

		public ChallengeCharacter GetSanctuaryOpponent(int index)
		{
			// A bounds-checked read that returns null for a missing array, an index outside it, or
			// a slot not yet filled.
			if (SanctuaryOpponents != null &&
				index >= 0 && 
				index < SanctuaryOpponents.Length)
			{
				return SanctuaryOpponents [index];
			} 

			return null;
		}

		public void BuySanctuaryChallengeTime()
		{
			if(OnSanctuaryChallengeTimeNeedGemChanged != null)
			{
				OnSanctuaryChallengeTimeNeedGemChanged();
			}
		}

		public void CanRequestSanctuaryCombat()
		{
			if(OnCanSanctuaryCombatRequested != null)
			{
				OnCanSanctuaryCombatRequested();
			}
		}

		private void refreshSanctuaryCoolingDuration(TimeSpan timeSpan)
		{
			// Returns early when no cooldown is running, so the ended event fires only on the tick
			// that crosses zero. Example: with 3 s left, a 5 s tick leaves -2 s and both events
			// fire, and later ticks return here.
			if (SanctuaryCoolingDuration <= TimeSpan.Zero) {
				return;
			}

			SanctuaryCoolingDuration -= timeSpan;

			if (OnSanctuaryCoolingDurationSet != null)
			{
				OnSanctuaryCoolingDurationSet ();
			}

			if (SanctuaryCoolingDuration <= TimeSpan.Zero) {
				if (OnSanctuaryCoolingEnded != null) {
					OnSanctuaryCoolingEnded ();
				}
			}
		}

		private void refreshCanChallengeInSanctuary()
		{
			// All four conditions must hold: the module is unlocked, the ranking is positive,
			// challenges are left, and no cooldown is running. refreshCanChallenge runs after the
			// flag is updated.
			CanChallengeInSanctuary = 
				ModuleUnlockCore.Instance.IsModuleUnlocked ("Sanctuary") && 
				SanctuaryRanking > 0 && 
				SanctuaryChallengeTimes > 0 && 
				!IsInSanctuaryCooling;
			refreshCanChallenge ();
		}

		[DefaultInit]
		private void defaultInitExplore()
		{
			// Empty reward maps, so readers see no rewards before the first ExploreSucceed.
			ExplorePropRewards = new Dictionary<RewardType, int> ();
			ExploreItemRewards = new Dictionary<int, int> ();
		}

		[PartialDispose]
		private void disposeExplore()
		{
			OnExploreTimesChanged = null;
			OnExploreExpChanged = null;
			OnExploreSucceed = null;
			OnExploreTimesRecoveringDurationSet = null;
		}

		[PartialRefresh]
		private void refreshExplore(string key, object value)
		{
			switch (key) {
			case "ExploreTimes":
				ExploreTimes = (int)value;
				// CanExplore is updated before the event fires, so listeners read the new flag.
				refreshCanExplore ();
				if (OnExploreTimesChanged != null) {
					OnExploreTimesChanged ();
				}

				break;
			case "ExploreExp":
				// The delta is taken before ExploreExp is overwritten, so a change from 120 to 150
				// passes 30 to listeners.
				int deltaExploreExp = (int)value - ExploreExp;
				ExploreExp = (int)value;
				if (OnExploreExpChanged != null) {
					OnExploreExpChanged (deltaExploreExp);
				}

				break;
			case "ExploreTimesRecoveringDuration":
				// Also in milliseconds, and unboxed as a float like the sanctuary cooldown.
				ExploreTimesRecoveringDuration = TimeSpan.FromMilliseconds((float)value);
				if (OnExploreTimesRecoveringDurationSet != null) {
					OnExploreTimesRecoveringDurationSet ();
				}

				break;
			default:
				break;
			}
		}

		[PartialForwardTime]
		private void forwardExploreTime(TimeSpan timeSpan)
		{
			refreshExploreTimesRecoveringDuration (timeSpan);
		}

		public void ExploreSucceed(int exploreEventID, 
							Dictionary<RewardType, int> propRewards,
							Dictionary<int, int> itemRewards)
		{
			ExploreEventID = exploreEventID;
			// Stores the caller's dictionaries by reference, and listeners then read them through
			// the properties.
			ExploreItemRewards = itemRewards;
			ExplorePropRewards = propRewards;

			if (OnExploreSucceed != null) {
				OnExploreSucceed ();
			}
		}

		private void refreshExploreTimesRecoveringDuration(TimeSpan timeSpan)
		{
			// Unlike the sanctuary cooldown, there is no ended event. The value can fall below
			// zero on the last tick and then stays there; for example, 1 s left and a 3 s tick
			// leave -2 s.
			if (ExploreTimesRecoveringDuration <= TimeSpan.Zero) {
				return;
			}

			ExploreTimesRecoveringDuration -= timeSpan;

			if (OnExploreTimesRecoveringDurationSet != null) {
				OnExploreTimesRecoveringDurationSet ();
			}
		}
			
		private void refreshCanExplore()
		{
			// Recomputed only on an ExploreTimes push and on OnTaskDataChanged.
			CanExplore = ModuleUnlockCore.Instance.IsModuleUnlocked ("Explore") && this.ExploreTimes > 0;
		}

		[PartialRegisterEvent]
		private void registerExploreEventHandlers()
		{
			OnTaskDataChanged += delegate {
				refreshCanExplore();
			};
		}
	}
}
