/*
 * Combat actor of the Monster type that records whether it is a boss. It replaces the base
 * enter-battlefield message with one built from its own fields, including the boss flag. It sends
 * that message to the client through its combat object.
 */
#region namespace
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    public class CombatActorMonster : CombatActor
    {
        #region public properties
        public bool IsBoss { get; protected set; }
        #endregion

        #region constructor
        /// <summary>
        /// 创造一个作战角色
        /// </summary>
        /// <param name="campType"></param>
        /// <param name="isBoss"></param>
        public CombatActorMonster(CampType campType, bool isBoss)
            : base(campType)
        {
            CombatantType = CombatantType.Monster;
            IsBoss = isBoss;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// 发送介入战场的信息
        /// </summary>
        protected override void sendEnterBattlefieldMessage()
        {
            // Position is flattened into a two-element array holding X then Y for the message.
            byte[] message = EnterBattlefield.Build(
                UID, Name, CampType, CombatantType, IsBoss, Surface,
                Hp, MaxHp, Rage, MaxRage, HallowPowerLv, StarLevel,
                FormationIndex, new float[2] { Position.X, Position.Y });
            CombatOb.SendCombatMessageToClient(message);
        }


        #endregion
    }
}
