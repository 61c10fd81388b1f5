/*
 * Tells the current character to reset its mission progress.
 */
namespace SolriVio.Client.Command
{
    public class ResetMissionProgress
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetMissionProgress();
        }
    }
}
