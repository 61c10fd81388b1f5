/*
 * Base for mission goals: subclasses compute a state, the text comes from a config entry looked up
 * by the subclass's runtime name, and achievement defaults to false.
 */
namespace SolriVio.Client
{
    public abstract class MissionGoal
    {
        public abstract MissionGoalState GetMissionGoalState(int mission);

        public MissionGoal()
        {

        }

        public virtual string GetGoalDesc(int mission, MissionType missionType)
        {
            // Keyed by the concrete type name, e.g. "CleanUp"; a missing entry yields an empty
            // description.
            Config.MissionGoalType mgType = MissionCore.Instance.GetMissionGoalConfig(GetType().Name);
            if (mgType == null)
                return string.Empty;

            return mgType.Desc;
        }

        public virtual bool IsAchieveMissionGoal(int mission)
        {
            return false;
        }
    }
}
