/*
 * Keeps a character's arena state on the client and raises a matching event for each change.
 * Server values arrive as key/value pairs through refreshArena, and elapsed time arrives through
 * forwardTimeForArena, which counts down the cooling timer and the rank-reward timer. The public
 * methods store the guard, the opponent slots and the reward results. Handlers registered in
 * registerArenaEventHandlers recompute CanChallengeInArena when challenge times, cooling, level,
 * task data, the gem-purchase signal or cooling elimination change. disposeArena drops the guard,
 * the opponents and the arena subscribers.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
    public partial class Character
    {
        #region 初始化

        /// <summary>
        /// A zero duration means no cooling countdown is running, so refreshArenaCoolingDuration
        /// returns at once until the server sends a positive duration.
        /// </summary>
        [DefaultInit]
        public void DefaultInitArena()
        {
            ArenaCoolingDuration    = TimeSpan.Zero;
            ArenaCoolingStartTime   = DateTime.MinValue;
        }

        #endregion

        #region 释放

        [PartialDispose]
        void disposeArena()
        {
            // Clearing the delegates drops the references this character holds to its subscribers,
            // along with the guard and opponent data.
            ArenaGuard              = null;
            ArenaOpponents          = null;
            OnRankingChanged        = null;
            OnArenaGuardChanged     = null;
            OnArenaOpponentsReset   = null;
            OnArenaOpponentChanged  = null;
            OnArenaChallengeTimesChanged    = null;
            OnArenaCoolingEliminated        = null;
            OnIsInArenaCoolingChanged       = null;
            OnArenaCoolingDurationSet       = null;
            OnArenaCoolingEnded             = null;
            OnArenaReward                           = null;
            OnArenaChallengeInvalid                 = null;
            OnIsInArenaRewardRecieveChanged         = null;
            OnReceivedReward                        = null;
            OnArenaRankingForRewardChanged          = null;
            OnArenaWinningStreakChanged             = null;
        }

        #endregion

        #region 协议刷新

        [PartialRefresh]
        void refreshArena(string key, object value)
        {
            // Each key stores one field from value and then fires its change event. The cast is a
            // direct unboxing, so value must be a boxed int, bool or float exactly as the case
            // expects, or it throws InvalidCastException. Unknown keys have no effect.
            switch (key)
            {
                #region Character

                case "Ranking"                      :
                    {
                        Ranking                     = (int)value;
                        if (OnRankingChanged != null)
                            OnRankingChanged();
                    }
                    break;

                case "RankingForReward"             :
                    {
                        RankingForReward            = (int)value;
                        if (OnArenaRankingForRewardChanged != null)
                            OnArenaRankingForRewardChanged();
                    }
                    break;

                case "ArenaChallengeTimes"          :
                    {
                        ArenaChallengeTimes         = (int)value;
                        if (OnArenaChallengeTimesChanged != null)
                            OnArenaChallengeTimesChanged();
                    }
                    break;

                case "IsInArenaCooling"             :
                    {
                        IsInArenaCooling            = (bool)value;
                        if (OnIsInArenaCoolingChanged != null)
                            OnIsInArenaCoolingChanged();
                    }
                    break;

                case "ArenaCoolingDuration"         :
                    {
                        // The value is read as milliseconds, so 90000f becomes 90 seconds. The set
                        // event fires before the start time is stored, so its handlers still see
                        // the previous ArenaCoolingStartTime.
                        ArenaCoolingDuration        = TimeSpan.FromMilliseconds((float)value);
                        if (OnArenaCoolingDurationSet != null)
                            OnArenaCoolingDurationSet();

                        // A start time is recorded only for a positive duration; a zero duration
                        // leaves the old start time in place.
                        if (ArenaCoolingDuration.TotalSeconds > 0d)
                        {
                            ArenaCoolingStartTime   = DateTime.Now;
                        }
                    }
                    break;

                case "BuyArenaChallengeTimeNeedGem" :
                    {
                        // Unlike the other keys, this one fires no event, so a new gem price does
                        // not by itself recompute CanChallengeInArena.
                        BuyArenaChallengeTimeNeedGem = (int)value;
                    }
                    break;

                case "IsArenaRankRewardRecieved"    :
                    {
                        IsArenaRankRewardRecieved   = (bool)value;
                        if (OnIsInArenaRewardRecieveChanged != null)
                            OnIsInArenaRewardRecieveChanged();
                    }
                    break;

                case "ArenaWinningStreak"           :
                    {
                        ArenaWinningStreak          = (int)value;
                        if (OnArenaWinningStreakChanged != null)
                            OnArenaWinningStreakChanged();
                    }
                    break;


                #endregion
            }
        }

        [PartialForwardTime]
        void forwardTimeForArena(TimeSpan timeSpan)
        {
            refreshArenaCoolingDuration(timeSpan);
            refreshArenaRewardDeltaTime(timeSpan);
        }

        #endregion

        #region 事件回调

        [PartialRegisterEvent]
        void registerArenaEventHandlers()
        {
            // All six triggers run the same recompute, so a change to challenge times, cooling,
            // level or task data, a call to BuyArenaChallengeTime, or cooling elimination each
            // refreshes CanChallengeInArena.
            OnArenaChallengeTimesChanged                    += () =>
                {
                    refreshCanChallengeInArena();
                };

            OnIsInArenaCoolingChanged                       += () =>
                {
                    refreshCanChallengeInArena();
                };

            OnLevelChanged                                  += (info) =>
                {
                    refreshCanChallengeInArena();
                };

            OnTaskDataChanged                               += () =>
                {
                    refreshCanChallengeInArena();
                };

            OnArenaChallengeTimeNeedGemChanged              += () =>
                {
                    refreshCanChallengeInArena();
                };

            OnArenaCoolingEliminated                        += () =>
                {
                    refreshCanChallengeInArena();
                };
        }

        #endregion

        #region 竞技场相关

        public void RefreshArenaGuard(int monsterID, int level, int force)
        {
            ArenaGuard                                      = new Guard(monsterID, level, force);
            if (OnArenaGuardChanged != null)
                OnArenaGuardChanged();
        }

        public void ResetArenaOpponents()
        {
            // Every slot starts null, so the next RefreshArenaOpponent for each index builds a new
            // ChallengeCharacter instead of refreshing an old one.
            ArenaOpponents                                  = new ChallengeCharacter[ArenaCore.Instance.ArenaConfig.OpponentNum];
            if (OnArenaOpponentsReset != null)
                OnArenaOpponentsReset();
        }

        public void RefreshArenaOpponent(int characterIndex, string UID, RoleType role, string name, int level, int force, int ranking, UInt32 surface)
        {
            int opponentNum                                 = ArenaCore.Instance.ArenaConfig.OpponentNum;
            // The array is created on demand so that opponents can arrive before any
            // ResetArenaOpponents call. characterIndex must lie between 0 and OpponentNum - 1, or
            // the indexing throws.
            if (ArenaOpponents == null)
            {
                ArenaOpponents                              = new ChallengeCharacter[opponentNum];
            }

            if (ArenaOpponents[characterIndex] == null)
            {
                // A slot whose UID matches this character wraps the character itself. This applies
                // only when the slot is first filled; an existing slot is refreshed with the
                // supplied fields whatever its UID.
                if (UID.Equals(this.UID))
                {
                    ArenaOpponents[characterIndex]          = new ChallengeCharacter(this);
                }
                else
                {
                    ArenaOpponents[characterIndex]          = new ChallengeCharacter(UID, role, name, level, force, surface, ranking);
                }
            }
            else
            {
                ArenaOpponents[characterIndex].Refresh(UID, role, name, level, force, surface, ranking);
            }

            if (OnArenaOpponentChanged != null)
                OnArenaOpponentChanged(characterIndex);
        }

        public void DoArenaReward(Dictionary<RewardType, int> propRewards)
        {
            Dictionary<int, int> itemRewards                = new Dictionary<int,int>();
            if (OnArenaReward != null)
                OnArenaReward(propRewards, itemRewards);
        }

        /// <summary>
        /// Handlers of both events run before the countdown starts, so they still see the previous
        /// RecieveRewardDeltaTime. deltaTime is in seconds.
        /// </summary>
        public void DoArenaRankReward(int deltaTime)
        {
            IsArenaRankRewardRecieved                       = true;
            if (OnIsInArenaRewardRecieveChanged != null)
                OnIsInArenaRewardRecieveChanged();

            if (OnReceivedReward != null)
                OnReceivedReward();

            RecieveRewardArenaCooling(deltaTime);
        }

        public void DelayArenaCooling(int delaySeconds)
        {
            // This fires no event and leaves IsInArenaCooling and the start time unchanged. A
            // negative delaySeconds shortens the remaining time.
            ArenaCoolingDuration                            += TimeSpan.FromSeconds(delaySeconds);
        }

        public void EliminateArenaCooling()
        {
            // OnIsInArenaCoolingChanged is not raised here. The OnArenaCoolingEliminated handler
            // registered above recomputes CanChallengeInArena instead.
            IsInArenaCooling                                = false;
            ArenaCoolingDuration                            = TimeSpan.Zero;
            if (OnArenaCoolingEliminated != null)
                OnArenaCoolingEliminated();
        }

        public void RecieveRewardArenaCooling(int deltaTime)
        {
            // Both fields get the same seconds, but only RecieveRewardDeltaTime is counted down by
            // refreshArenaRewardDeltaTime. RecieveRewardTimeForClient keeps the starting value.
            RecieveRewardDeltaTime                          = TimeSpan.FromSeconds(deltaTime);
            RecieveRewardTimeForClient                      = TimeSpan.FromSeconds(deltaTime);
        }

        public void ArenaChallengeInvalid(ChallengeValidation invalidType)
        {
            if (OnArenaChallengeInvalid != null)
                OnArenaChallengeInvalid(invalidType);
        }

        public ChallengeCharacter GetArenaOpponent(int index)
        {
            // Returns null when the array is missing, the index is out of range or the slot is not
            // yet filled.
            if (ArenaOpponents != null && index >= 0 && index < ArenaOpponents.Length)
            {
                return ArenaOpponents[index];
            }
            return null;
        }

        public void BuyArenaChallengeTime()
        {
            if (OnArenaChallengeTimeNeedGemChanged != null)
                OnArenaChallengeTimeNeedGemChanged();
        }

        #endregion

        #region 辅助函数

        void refreshArenaCoolingDuration(TimeSpan timeSpan)
        {
            // Once the duration reaches zero or below, later ticks return here, so
            // OnArenaCoolingEnded fires once per countdown. For example, 3 s left and a 5 s tick
            // leave -2 s and fire the end event; the next tick returns early.
            if (ArenaCoolingDuration <= TimeSpan.Zero)
                return;

            ArenaCoolingDuration                            -= timeSpan;
            if (OnArenaCoolingDurationSet != null)
                OnArenaCoolingDurationSet();

            // The duration is not clamped and can go negative. The countdown itself never changes
            // IsInArenaCooling.
            if (ArenaCoolingDuration <= TimeSpan.Zero && OnArenaCoolingEnded != null)
                OnArenaCoolingEnded();
        }

        void refreshArenaRewardDeltaTime(TimeSpan timeSpan)
        {
            if (RecieveRewardDeltaTime <= TimeSpan.Zero)
                return;

            RecieveRewardDeltaTime                          -= timeSpan;
            if (RecieveRewardDeltaTime <= TimeSpan.Zero && OnIsInArenaRewardRecieveChanged != null)
            {
                OnIsInArenaRewardRecieveChanged();
            }

            // This fires on every counting tick, including the tick that crosses zero, so handlers
            // can receive a negative span. For example, 1 s left minus a 1.5 s tick passes -0.5 s.
            if (OnArenaRewardDeltaTimeChanged != null)
            {
                OnArenaRewardDeltaTimeChanged(RecieveRewardDeltaTime);
            }
        }

        void refreshCanChallengeInArena()
        {
            // All four conditions must hold: the module is unlocked, the ranking is above zero, at
            // least one challenge is left and no cooling is running. For example, Ranking 0 gives
            // false whatever the other values are. refreshCanChallenge runs only after the new
            // value is stored.
            CanChallengeInArena = ModuleUnlockCore.Instance.IsModuleUnlocked("Arena") &&
                                    Ranking > 0 &&
                                    ArenaChallengeTimes > 0 &&
                                    !IsInArenaCooling;

            refreshCanChallenge();
        }

        #endregion
    }
}
