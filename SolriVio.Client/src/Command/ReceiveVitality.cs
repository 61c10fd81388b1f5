/*
 * Forwards vitality actions to the current character: one asks it to receive vitality, the other
 * passes the received flag and time delta on unchanged.
 */
namespace SolriVio.Client.Command
{
    /// <summary>
    /// 领取活力值
    /// </summary>
    public class RecieveVitality
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.RecieveVitality();
        }
    }

    /// <summary>
    /// 接收玩家活力值信息
    /// </summary>
    public class RecieveVitalityInfo
    {
        public static void Execute(bool hasRecieve, int deltaTime)
        {
            GameWorld.Instance.CurrentCharacter.RefreshHasRecieveVitality(hasRecieve, deltaTime);
        }
    }
}
