
/*
 * Command that tells the current character the sanctuary formation at this index failed to change.
 */
namespace SolriVio.Client.Command
{
    public class ChangeSanctuaryFormationFailed
    {
        public static void Execute(int index)
        {
            GameWorld.Instance.CurrentCharacter.ChangeSanctuaryFormationFailed(index);
        }
    }
}
