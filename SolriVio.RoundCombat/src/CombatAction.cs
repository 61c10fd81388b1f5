namespace SolriVio.RoundCombat
{
	/// <summary>
	/// 战斗事件抽象类
	/// </summary>
	public abstract class CombatAction
	{
		protected CombatActor	actor;	//英雄/女神
		public CombatAction(CombatActor actor)
		{ 
			this.actor = actor;
		}
		/// <summary>
		/// 执行战斗事件
		/// </summary>
		/// <returns></returns>
		public abstract bool Execute();
	}
}
