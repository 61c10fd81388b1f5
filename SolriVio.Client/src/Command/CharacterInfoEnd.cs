/*
 * Command that passes the end-of-character-info signal on to the current character.
 */
namespace SolriVio.Client.Command
{
    public class CharacterInfoEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.CharacterInfoEnd();
        }
    }
}
