/*
 * Action that moves an actor to a destination point and then sends a CombatMove message with the
 * actor's UID and coordinates to the client; Execute always reports success.
 */
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
	/// <summary>
	/// 战斗事件：移动角色位置
	/// </summary>
	public class CombatActionMove : CombatAction
	{
		private PointF dstPos;

		public PointF DstPos
		{ 
			get { return dstPos;  }
		}

		public CombatActionMove(CombatActor actor, PointF dstPos): base (actor)
		{
			this.dstPos = dstPos;
		}

		public override bool Execute()
		{
			actor.MoveTo(dstPos);
			//通知战斗方移动
			actor.CombatOb.SendCombatMessageToClient(CombatMove.Build(actor.UID, dstPos.X, dstPos.Y));
			return true;
		}
	}
}
