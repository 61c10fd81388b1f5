/*
 * Declares how a task's goal pattern and completion rule yield goal text, brief text or a mission
 * ID.
 */
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;
using JsonFx.Json;

namespace SolriVio.Client.TaskRule
{
    public interface ITaskRule
    {
        /// <summary>
        /// Each method hands back its result through the ref argument, alongside a bool return.
        /// </summary>
        bool ParseTaskGoal(string goalPattern, string completeRule, ref string goalStr, bool isCompleted);

        bool ParseTaskBrief(string goalPattern, string completeRule, ref string briefStr);

        bool ParseTaskMissionID(string goalPattern, string completeRule, ref int taskMissionID);
    }

}
