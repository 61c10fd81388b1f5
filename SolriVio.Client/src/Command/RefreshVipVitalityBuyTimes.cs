/*
 * Forwards an updated vitality purchase count to the current character, without validating it.
 */
namespace SolriVio.Client.Command
{
    public class RefreshVipVitalityBuyTimes
    {
        
         public RefreshVipVitalityBuyTimes()
        {}

        public static void Execute(int times)
        {
            GameWorld.Instance.CurrentCharacter.RefreshVipVitalityBuyTimes(times);
        }       
    }
}
