/*
 * Separates normal missions from elite ones. Mission is 0, the default value.
 */
namespace SolriVio.Client
{
    public enum MissionType
    {
        Mission,
        EliteMission
    }
}
