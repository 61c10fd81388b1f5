/*
 * Mission goal kinds. None is 0, so it is the default value.
 */
namespace SolriVio.Client
{
    public enum GoalType
    {
        None,
        CleanUp,
        NeverLose,
        SeckillBoss,
        ZeroInjury,
        ZeroInjuryInBoss,
        JumpToIsland
    }
}
