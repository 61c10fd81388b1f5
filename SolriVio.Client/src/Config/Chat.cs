/*
 * Holds the chat limits loaded through ConfigManager, which ChatCore.Init fetches with
 * GetConfig<Chat>. Each setting is a plain read-write integer with no range check.
 */
namespace SolriVio.Client.Config
{
    [SolriVio.Base.ConfigClass]
    public class Chat
    {
        private int maxDisplayedMsgCount;
        public int MaxDisplayedMsgCount { get { return maxDisplayedMsgCount; } set { maxDisplayedMsgCount = value; } }

        private int freeMsgCountPerDay;
        public int FreeMsgCountPerDay { get { return freeMsgCountPerDay; } set { freeMsgCountPerDay = value; } }

        private int gemCostPerMsg;
        public int GemCostPerMsg { get { return gemCostPerMsg; } set { gemCostPerMsg = value; } }
    }
}
