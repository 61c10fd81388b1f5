/*
 * Passes the total damage from the server's god-trial combat-end notice to the current character.
 */
namespace SolriVio.Client.Command
{
    /// <summary>
    /// 服务器告知客户端神迹战斗完成
    /// </summary>
    public class GodTrialCombatEnd
    {
        public static void Execute(int totalDamage)
        {
            GameWorld.Instance.CurrentCharacter.GodTrialCombatEnd(totalDamage);
        }
    }
}
