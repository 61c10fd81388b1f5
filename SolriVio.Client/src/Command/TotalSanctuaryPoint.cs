
/*
 * Command that passes the total sanctuary point value unchanged to the current character for
 * refresh.
 */
namespace SolriVio.Client.Command
{
    public class TotalSanctuaryPoint
    {
        public static void Execute(int totalSanctuaryPoint)
        {
            GameWorld.Instance.CurrentCharacter.RefreshTotalSanctuaryPoint(totalSanctuaryPoint);
        }
    }
}
