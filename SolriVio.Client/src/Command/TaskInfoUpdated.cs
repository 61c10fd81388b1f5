/*
 * Applies a task's completion flag to the current character.
 */
namespace SolriVio.Client.Command
{
    public class TaskInfoUpdated
    {
        public static void Execute(int taskID, bool isCompleted)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Returns quietly when no character is loaded yet.
            if (character == null)
                return;
            character.RefreshTaskInfo(taskID, isCompleted);
        }
    }
}
