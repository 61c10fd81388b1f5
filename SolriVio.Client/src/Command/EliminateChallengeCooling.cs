/*
 * Four static entry points pass cooling changes to the current character held by GameWorld. Two
 * clear the challenge or arena cooling outright, and two pass a delay value through unchanged.
 */
namespace SolriVio.Client.Command
{
    public class EliminateChallengeCooling
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.EliminateChallengeCooling();
        }
    }

    public class EliminateArenaCooling
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.EliminateArenaCooling();
        }
    }

    public class ArenaCoolingDelay
    {
        /// <summary>
        /// The delay is passed on untouched, and the character decides what it means.
        /// </summary>
        public static void Execute(int delay)
        {
            GameWorld.Instance.CurrentCharacter.DelayArenaCooling(delay);
        }
    }

    public class ChallengeCoolingDelay
    {
        public static void Execute(int delay)
        {
            GameWorld.Instance.CurrentCharacter.DelayChallengeCooling(delay);
        }
    }
}
