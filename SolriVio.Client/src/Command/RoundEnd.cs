/*
 * Static hook that announces a finished round by passing its index to any OnExecute subscribers;
 * with no subscribers it does nothing.
 */
namespace SolriVio.Client.Command
{
    public class RoundEnd
    {
        public delegate void RoundEndHandler(int roundIndex);
        public static event RoundEndHandler OnExecute;

        public static void Execute(int roundIndex)
        {
            if (OnExecute != null)
                OnExecute(roundIndex);
        }
    }
}
