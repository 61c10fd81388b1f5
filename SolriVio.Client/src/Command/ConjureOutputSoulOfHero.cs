/*
 * Passes the monster id and soul amount to the current character's ObtainConjureOutputSoulOfHero.
 */
namespace SolriVio.Client.Command
{
    public class ConjureOutputSoulOfHero
    {
        public static void Execute(int monsterID, int amount)
        {
            GameWorld.Instance.CurrentCharacter.ObtainConjureOutputSoulOfHero(monsterID, amount);
        }
    }
}
