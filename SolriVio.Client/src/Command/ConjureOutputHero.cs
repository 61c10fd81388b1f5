/*
 * Passes the monster id and converted amount to the current character's ObtainConjureOutputHero.
 */
namespace SolriVio.Client.Command
{
    public class ConjureOutputHero
    {
        public static void Execute(int monsterID, int convertedAmount)
        {
            GameWorld.Instance.CurrentCharacter.ObtainConjureOutputHero(monsterID, convertedAmount);
        }
    }
}
