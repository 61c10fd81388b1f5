/*
 * Forwards an arena challenge-time purchase to the current character of the game world.
 */
namespace SolriVio.Client.Command {
    public class BuyArenaChallengeTime {
        public static void Execute () {
            GameWorld.Instance.CurrentCharacter.BuyArenaChallengeTime ();
        }
    }
}
