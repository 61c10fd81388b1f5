/*
 * These handlers pass daily task messages to the current character. Each one returns without doing
 * anything when no character is loaded yet.
 */
namespace SolriVio.Client.Command
{
    public class RecieveDailyTaskReward
    {
        public static void Execute(int type)
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return;
            }
            // The int from the message is cast straight to DailyTaskType, so a value with no named
            // enum member still passes through as that number.
            ch.RecieveDailyTaskSuccessed((Base.DailyTaskType)type);
        }
    }

    public class DailyTaskInfo
    {
        public static void Execute(int type, int progress, bool hasRecieved)
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return;
            }
            // progress and hasRecieved are passed on exactly as received, with no range check
            // here.
            ch.RefreshDailyTaskInfo((Base.DailyTaskType)type, progress, hasRecieved);
        }
    }

    public class ResetDailyTask
    {
        public static void Execute()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return;
            }
            ch.ResetDailyTask();
        }
    }
}
