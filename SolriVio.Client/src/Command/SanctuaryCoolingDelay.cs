
/*
 * Command that passes the sanctuary cooling delay value unchanged to the current character.
 */
namespace SolriVio.Client.Command
{
    public class SanctuaryCoolingDelay
    {
        public static void Execute(int delay)
        {
            GameWorld.Instance.CurrentCharacter.DelaySanctuaryCooling(delay);
        }
    }
}
