/*
 * Defines the concrete statuses a combat actor can carry. Damage-over-time kinds only supply a
 * display alias. Attack and defense modifiers register a refresher delegate that the owner
 * consults when it recomputes that stat (positive for increases, negative for decreases), then
 * recompute at once. Action-blocking kinds add a checker telling whether the owner may act. These
 * modifier and blocking kinds also advance a valid-time count at each round end, and their Dispose
 * unsubscribes everything and recomputes the stat so the modifier stops applying.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// Poison, fire and curse take all behavior from the damage-over-time base and differ only in
    /// alias.
    /// </summary>
    public class CombatStatusPoison : CombatStatusDamageOverTime
    {
        public CombatStatusPoison(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "中毒";
        }
    }

    public class CombatStatusFire : CombatStatusDamageOverTime
    {
        public CombatStatusFire(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "灼烧";
        }
    }

    public class CombatStatusCurse : CombatStatusDamageOverTime
    {
        public CombatStatusCurse(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "撕裂";
        }
    }

    public class CombatStatusDecreaseAttack : CombatStatus
    {
        private int attackDecrease;

        public CombatStatusDecreaseAttack(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // EffectValue must be present and convertible to int; a value of 20 makes the
            // refresher report -20.
            attackDecrease = Convert.ToInt32(statusInfo["EffectValue"]);
            owner.ExtraAttackRefreshers += refreshExtraAtttack;
            // Recomputing right after registering makes the reduction take effect now rather than
            // at the owner's next refresh.
            owner.RefreshAttack();
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "降攻";
        }

        /// <summary>
        /// The refresher is removed before RefreshAttack runs; refreshing first would recompute
        /// attack with the reduction still included.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraAttackRefreshers -= refreshExtraAtttack;
            owner.RefreshAttack();
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        /// <summary>
        /// Advances the base class's valid-time count once per finished round.
        /// </summary>
        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }

        private int refreshExtraAtttack()
        {
            return -attackDecrease;
        }
    }

    public class CombatStatusDecreaseDefense : CombatStatus
    {
        private int defenseDecrease;

        public CombatStatusDecreaseDefense(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // Same scheme as the attack reduction, applied to defense: EffectValue 15 makes the
            // refresher report -15.
            defenseDecrease = Convert.ToInt32(statusInfo["EffectValue"]);
            owner.ExtraDefenseRefreshers += refreshExtraDefense;
            owner.RefreshDefense();
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "减物防";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraDefenseRefreshers -= refreshExtraDefense;
            owner.RefreshDefense();
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }

        private int refreshExtraDefense()
        {
            return -defenseDecrease;
        }
    }

    /// <summary>
    /// Registers no hooks and does nothing on apply. Its only effect is being present (CheckStatus
    /// and GetBuffNames see it); the FranticFirst targeting strategy ranks by rage, not by it.
    /// </summary>
    public class CombatStatusFrantic : CombatStatus
    {
        public CombatStatusFrantic(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "发怒";
        }
        public override void Dispose()
        {
            base.Dispose();
        }

        public override void ApplyImmediately()
        {
        }
    }

    /// <summary>
    /// Stops the owner from acting while present by adding a checker to its CanActionCheckers;
    /// subclasses override checkCanAction to block only some of the time.
    /// </summary>
    public abstract class CombatStatusForbidden : CombatStatus
    {
        public CombatStatusForbidden(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            owner.CanActionCheckers += checkCanAction;
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.CanActionCheckers -= checkCanAction;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        /// <summary>
        /// Returning false means the owner cannot act on this check.
        /// </summary>
        protected virtual bool checkCanAction()
        {
            return false;
        }

        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }
    }

    public class CombatStatusFreeze : CombatStatusForbidden
    {
        public CombatStatusFreeze(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "眩晕";
        }
    }

    /// <summary>
    /// Keeps Freeze's hooks and round counting but swaps the always-false checker for a random one.
    /// </summary>
    public class CombatStatusLowMorale : CombatStatusFreeze
    {
        private int lowMoraleRate;

        public CombatStatusLowMorale(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            lowMoraleRate = Convert.ToInt32(statusInfo["EffectValue"]);
        }

        public override string GetStatusAlias()
        {
            return "士气低落";
        }

        protected override bool checkCanAction()
        {
            // Draws 0 to 99, so a rate of 30 blocks action on about 30 of every 100 checks; a rate
            // of 0 or less never blocks and 100 or more always does.
            int i = Utils.GetRandom().Next(0, 100);
            if (i < lowMoraleRate)
            {
                return false;
            }
            return true;
        }
    }

    public class CombatStatusIncreaseAttack : CombatStatus
    {
        private int attackIncrease;

        public CombatStatusIncreaseAttack(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // Mirror of the attack reduction with the sign kept positive: EffectValue 20 adds 20.
            attackIncrease = Convert.ToInt32(statusInfo["EffectValue"]);
            owner.ExtraAttackRefreshers += refreshExtraAtttack;
            owner.RefreshAttack();
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "加攻";
        }

        /// <summary>
        /// The refresher is removed after base.Dispose and before the refresh, so the recomputed
        /// attack no longer includes the bonus.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraAttackRefreshers -= refreshExtraAtttack;
            owner.RefreshAttack();
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }

        private int refreshExtraAtttack()
        {
            return attackIncrease;
        }
    }

    public class CombatStatusIncreaseDefense : CombatStatus
    {
        private int defenseIncrease;

        public CombatStatusIncreaseDefense(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // Same scheme as the attack bonus, applied to defense.
            defenseIncrease = Convert.ToInt32(statusInfo["EffectValue"]);
            owner.ExtraDefenseRefreshers += refreshExtraDefense;
            owner.RefreshDefense();
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "加物防";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraDefenseRefreshers -= refreshExtraDefense;
            owner.RefreshDefense();
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }

        private int refreshExtraDefense()
        {
            return defenseIncrease;
        }
    }
}
