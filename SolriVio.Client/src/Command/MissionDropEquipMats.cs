/*
 * Tells the current character to apply its mission drop bonus; the command carries no data.
 */
namespace SolriVio.Client.Command {
    public class MissionDropEquipMats {
        public static void Execute () {
            GameWorld.Instance.CurrentCharacter.DoMissionDropBonus ();
        }
    }
}
