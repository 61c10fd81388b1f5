
/*
 * Command that tells the current character the sanctuary formation at this index changed
 * successfully.
 */
namespace SolriVio.Client.Command
{
    public class ChangeSanctuaryFormationSucceed
    {
        public static void Execute(int index)
        {
            GameWorld.Instance.CurrentCharacter.ChangeSanctuaryFormationSucceed(index);
        }
    }
}
