/*
 * Passes world chat messages to the current character, which must already exist.
 * BroadcastWorldChatMessage forwards every sender field and the send time in their original order,
 * and WorldChatInfoEnd marks the end of a batch of messages.
 */
namespace SolriVio.Client.Command
{
    public class BroadcastWorldChatMessage
    {
        public static void Execute(string senderUID, string senderName
            , int senderLevel, int senderStarLevel, int senderHallowPowerLevel, uint senderSurface, string msgContent, long time)
        {
            GameWorld.Instance.CurrentCharacter.ReceiveWorldChatMessage(senderUID, senderName, senderLevel, senderStarLevel
                , senderHallowPowerLevel, senderSurface, msgContent, time);
        }
    }
    public class WorldChatInfoEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.WorldChatInfoEnd();
        }
    }
}
