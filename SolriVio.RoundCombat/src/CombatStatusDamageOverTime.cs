/*
 * Debuff that deals a fixed amount of damage each time its owner starts an action and counts down
 * its duration at each round end. The damage is computed once in the constructor from the source's
 * level and normal attack, the owner's defense and EffectValue; without a Source it stays 0.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
	/// <summary>
	/// buff扣除生命类型（中毒等）
	/// </summary>
	public abstract class CombatStatusDamageOverTime : CombatStatus
	{
		private int damage;
		public CombatStatusDamageOverTime(Dictionary<string, object> statusInfo, CombatActor owner) : base(statusInfo, owner)
		{
			int effectValue = 0;
			if (statusInfo.ContainsKey("EffectValue"))
			{
				effectValue = Convert.ToInt32(statusInfo["EffectValue"]);
			}
			CombatActor source = null;
			if (statusInfo.ContainsKey("Source"))
			{
				source = (CombatActor)statusInfo["Source"];
			}
			//给定技能源不为空
			if (source != null)
			{
				damage = Formulas.CalcStatusOverTimeDamage(source.Level, source.NormalAttack, owner.Defense, effectValue);
			}
			//不同的tigger对应的事件不同
			owner.ActionStarted += handleActionStarted;
			owner.CombatOb.RoundEnded += handleRoundEnded;
		}

		/// <summary>
		/// Both handlers stay subscribed until Dispose runs.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			owner.ActionStarted -= handleActionStarted;
			owner.CombatOb.RoundEnded -= handleRoundEnded;
		}

		public override void ApplyImmediately()
		{
		}

		/// <summary>
		/// A dead owner takes no damage, but the duration still counts down in handleRoundEnded.
		/// </summary>
		private void handleActionStarted()
		{
			if (owner.IsDead)
				return;

			owner.CombatOb.SendCombatMessageToClient(ReceiveDamage.Build(owner.UID, damage, statusName));
			owner.ReceiveDamage(damage);
		}

		private void handleRoundEnded(int round)
		{
			AddValidTimes();
		}
	}
}
