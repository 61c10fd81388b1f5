/*
 * Passes the received divinity value to the current character's RefreshDivinity.
 */
namespace SolriVio.Client.Command
{
    public class DivinityInfo
    {
        public static void Execute(int divinity)
        {
            GameWorld.Instance.CurrentCharacter.RefreshDivinity(divinity);
        }
    }
}
