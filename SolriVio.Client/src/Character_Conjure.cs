/*
 * Sets the character's conjure state to its starting values: both cooling durations zero, an empty
 * reward list and the ten-conjure flag off. On disposal, it clears every conjure event delegate.
 * This part of Character is the one that declares the SimpleCharacter base class and the
 * IDisposable interface.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
    public partial class Character : SimpleCharacter, IDisposable
    {
        #region 初始化

        [DefaultInit]
        void DefaultInitConjure()
        {
            CommonConjureCoolingDuration            = TimeSpan.Zero;
            GemConjureCoolingDuration               = TimeSpan.Zero;
            ConjureRewardList                       = new List<ConjureOutputBase>();
            isTenConjure                            = false;
        }

        #endregion

        #region 释放

        /// <summary>
        /// Only the delegates are cleared here; ConjureRewardList and the cooling durations keep
        /// their values.
        /// </summary>
        [PartialDispose]
        void disposeConjure()
        {
            OnCommonConjureFreeTimesChanged         = null;
            OnIsInCommonConjureCoolingChanged       = null;
            OnIsInGemConjureCoolingChanged          = null;
            OnCommonConjureCoolingDurationSet       = null;
            OnGemConjureCoolingDurationSet          = null;
            OnIsCommonConjureFreeSet                = null;
            OnIsGemConjureFreeSet                   = null;
            OnConjureOutputSoulOfHero               = null;
            OnConjureOutputHero                     = null;
            OnConjureOutputFaith                    = null;
            OnConjureOutputItem                     = null;
            OnConjureOutputMoney                    = null;
            OnCommonConjureTimesChanged             = null;
            OnGemConjureTimesChanged                = null;
        }

        #endregion
    }
}
