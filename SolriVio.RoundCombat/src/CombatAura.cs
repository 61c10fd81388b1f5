/*
 * Applies a goddess's aura to her living teammates. The constructor looks up the configured list
 * of attribute types for the aura type, indexed by formation slot, and reads the goddess's aura
 * skill level. ApplyAuraEffect gives each teammate the attribute for its slot: it adds one of this
 * object's increment functions to the actor's matching refresher delegate and asks the actor to
 * recompute that attribute. Each increment is computed from the skill level on first use and
 * cached in a field for later recomputations.
 */
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat.Config;


namespace SolriVio.RoundCombat
{
	/// <summary>
	/// 女神光环
	/// </summary>
	public class CombatAura
	{
		//光环释放人
		private CombatActor				owner = null;
		//被光环影响的属性集合，属性类型用于确定那些属性被加成
		private List<AttributeType>  attributeTypes;
		//光环技能等级：用于确定属性加成的值
		private int						auraSkillLevel;
		//属性增值
		private int				  attackIncrement		   = -1;
		private int				  blockIncrement		   = -1;
		private int				  criticalHitIncrement	   = -1;
		private int				  defenseIncrement		   = -1;
		private int				  dodgeIncrement		   = -1;
		private int				  hpIncrement			   = -1;
		private int				  hitBackIncrement		   = -1;
		private int				  magicDefenseIncrement    = -1;

		/// <summary>
		/// If no configured aura matches auraType, attributeTypes stays null and refreshAttribute
		/// does nothing for any teammate.
		/// </summary>
		public CombatAura(CombatActor owner, int auraType)
		{
			this.owner = owner;
			
			//查看女神光环技能效果配置
			var auraSkillEffect = ConfigManager.Instance.GetConfig<AuraSkillEffect[]>();
			// FirstOrDefault takes the first entry with a matching AuraType; later entries with
			// the same type are ignored.
			var currentAura = auraSkillEffect.Where(c => c.AuraType == auraType).FirstOrDefault();

			//获取所有有效的属性下标
			if(currentAura == null)
			{
				attributeTypes = null;
			}
			else
			{
				attributeTypes = currentAura.Types;
			}
			//获取光环技能等级
			auraSkillLevel = (owner as CombatActorGoddess).AuraSkillLevel;
		}

		/// <summary>
		/// 获取buff状态名字
		/// </summary>
		/// <returns></returns>
		public string GetAuraAlias()
		{
			return "女神光环";
		}


		/// <summary>
		/// 应用女神光环效果:给战场中的友方英雄添加属性修正
		/// </summary>
		public void ApplyAuraEffect()
		{
			// GetAliveTeammates(false) supplies the actors; each one gets at most one attribute,
			// chosen by its formation slot.
			List<CombatActor> teammates = owner.GetAliveTeammates(false);
			foreach (var actor in teammates)
			{
				refreshAttribute(actor);
			}
		}


		/// <summary>
		/// 根据配置的光环类型技能效果刷新英雄属性
		/// </summary>
		/// <param name="actor"></param>
		private void refreshAttribute(CombatActor actor)
		{
			if(attributeTypes == null)
			{
				return;
			}
			// FormationIndex is 1-based against the configured list: with three types, slot 1
			// reads Types[0] and slot 3 reads Types[2], while slot 0 or slot 4 gets nothing.
			int actorIndex = actor.FormationIndex;
			if(actorIndex > attributeTypes.Count || actorIndex <= 0)
			{
				return;
			}
			AttributeType attributeType = attributeTypes[actorIndex-1];
			//增加攻击力
			if(attributeType == AttributeType.Attack)
			{
				// The attack bonus applies only to physical attackers. MagicAttack gives the same attack
				// bonus, but only to magical attackers.
				if(actor.AttackType == AttackType.PhysicalAttack)
				{
					// The refresher is registered before RefreshAttack, so the recomputed value
					// already includes this aura's bonus; the other branches keep the same order.
					actor.ExtraAttackRefreshers += refreshExtraAttack;
					actor.RefreshAttack();
				}
			}
			//增加格挡
			else if(attributeType == AttributeType.Block)
			{
				actor.ExtraBlockRefreshers += refreshExtraBlock;
				actor.RefreshBlock();
			}
			//增加暴击
			else if(attributeType == AttributeType.CriticalHit)
			{
				actor.ExtraCriticalHitRefreshers += refreshExtraCriticalHit;
				actor.RefreshCriticalHit();
			}
			//增加防御
			else if(attributeType == AttributeType.Defence)
			{
				actor.ExtraDefenseRefreshers += refreshExtraDefense;
				actor.RefreshDefense();
			}
			//增加闪避
			else if(attributeType == AttributeType.Dodge)
			{
				actor.ExtraDodgeRefreshers += refreshExtraDodge;
				actor.RefreshDodge();
			}
			//增加生命
			else if (attributeType == AttributeType.Hp)
			{
				actor.ExtraHpRefreshers += refreshExtraHp;
				actor.RefreshHp();

				// Only the Hp branch notifies the client, sending both the new MaxHp and Hp after
				// the refresh.
				actor.CombatOb.SendCombatMessageToClient(ActorUpdated.Build(actor.UID, "MaxHp", actor.MaxHp));
				actor.CombatOb.SendCombatMessageToClient(ActorUpdated.Build(actor.UID, "Hp", actor.Hp));
			}
			//增加反击
			else if (attributeType == AttributeType.HitBack)
			{
				actor.ExtraHitBackRefreshers += refreshExtraHitBack;
				actor.RefreshHitBack();
			}
			//增加法术免抗
			else if(attributeType == AttributeType.MagicDefence)
			{
				actor.ExtraMagicDefRefreshers += refreshExtraMagicDef;
				actor.RefreshMagicDefense();
			}
			//增加法攻
			else if(attributeType == AttributeType.MagicAttack)
			{
				// MagicAttack feeds the same attack refresher, so a magic attacker's bonus also
				// comes from CalcAuraAttackIncrement.
				if(actor.AttackType == AttackType.MagicAttack)
				{
					actor.ExtraAttackRefreshers += refreshExtraAttack;
					actor.RefreshAttack();
				}
			}
		}

		/// <summary>
		/// -1 marks the increment as not yet computed; the first call fills it from the skill level
		/// and later refreshes reuse it. The other refreshExtra methods follow the same pattern,
		/// each with its own field.
		/// </summary>
		private int refreshExtraAttack()
		{
			if(attackIncrement == -1)
				attackIncrement = Formulas.CalcAuraAttackIncrement(auraSkillLevel);
			return attackIncrement;
		}
		
		private int refreshExtraBlock()
		{
			if(blockIncrement == -1)
				blockIncrement = Formulas.CalcAuraBlockIncrement(auraSkillLevel);
			return blockIncrement;
		}

		private int refreshExtraCriticalHit()
		{
			if(criticalHitIncrement == -1)
				criticalHitIncrement = Formulas.CalcAuraCriticalHitIncrement(auraSkillLevel);
			return criticalHitIncrement;
		}

		private int refreshExtraDefense()
		{
			if(defenseIncrement == -1)
				defenseIncrement = Formulas.CalcAuraDefenseIncrement(auraSkillLevel);
			return defenseIncrement;
		}

		private int refreshExtraDodge()
		{
			if(dodgeIncrement == -1)
				dodgeIncrement = Formulas.CalcAuraDodgeIncrement(auraSkillLevel);
			return dodgeIncrement;
		}

		private int refreshExtraHp()
		{
			if(hpIncrement == -1)
				hpIncrement = Formulas.CalcAuraHealthIncrement(auraSkillLevel);
			return hpIncrement;
		}

		private int refreshExtraHitBack()
		{
			if(hitBackIncrement == -1)
				hitBackIncrement =  Formulas.CalcAuraHitBackIncrement(auraSkillLevel);
			return hitBackIncrement;
		}

		private int refreshExtraMagicDef()
		{
			if(magicDefenseIncrement == -1)
				magicDefenseIncrement = Formulas.CalcAuraMagicDefIncrement(auraSkillLevel);
			return magicDefenseIncrement;
		}
	}
}
