/*
 * Passes the server's god-trial state, including challenge time, total damage, goddess id and
 * first flag, to the current character.
 */
namespace SolriVio.Client.Command
{
    /// <summary>
    /// 服务器告知客户端Character当前战讨挑战信息
    /// </summary>
    public class GodTrialInfo
    {
        public static void Execute(int challengeTime, int totalDamage, int goddessId, bool isFirst)
        {
            GameWorld.Instance.CurrentCharacter.RefreshGodTrialInfo(challengeTime, totalDamage, goddessId, isFirst);
        }
    }
}
