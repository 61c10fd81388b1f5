/*
 * Casts one of the actor's active skills on a given target list; the skill is looked up by ID at
 * construction, and Execute returns false when that lookup gave null.
 */
using System.Collections.Generic;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
	/// <summary>
	/// 施放角色技能
	/// </summary>
	public class CombatActionCast : CombatAction
	{
		private int			  castID;
		private CombatSkillActive skillOb;
		private List<CombatActor> castTargets;

		public CombatActionCast(CombatActor actor, int castID, List<CombatActor>  castTargets) : base(actor)
		{
			this.castID = castID;
			this.castTargets = castTargets;
			this.skillOb = (CombatSkillActive)actor.GetSkillOb(castID);
		}

		public override bool Execute()
		{
			//无技能不施放
			if (skillOb == null)
				return false;
			//执行技能
			return skillOb.Execute(castTargets);
		}
	}
}
