/*
 * States of a mission goal. Processing is 0 and therefore the default.
 */
namespace SolriVio.Client
{
    public enum MissionGoalState
    {
        Processing,
        Success,
        Failed
    }
}
