/*
 * Describes one mission map as step numbers: first, final, boss, and island entry and exit steps,
 * plus arrays of monster steps, event steps with teleport targets, and connections between steps.
 * It is registered under "MissionMaps" as an array. Every property has a public setter with no
 * checks, so nothing here keeps the steps consistent with each other.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("MissionMaps", typeof(MissionMap[]))]
    public class MissionMap
    {
        private string mapName;
        public string MapName
        {
            get { return mapName; }
            set { mapName = value; }
        }

        private int firstStep;
        public int FirstStep
        {
            get { return firstStep; }
            set { firstStep = value; }
        }

        private int finalStep;
        public int FinalStep
        {
            get { return finalStep; }
            set { finalStep = value; }
        }

        private int bossStep;
        public int BossStep
        {
            get { return bossStep; }
            set { bossStep = value; }
        }

        private int islandEntryStep;
        public int IslandEntryStep
        {
            get { return islandEntryStep; }
            set { islandEntryStep = value; }
        }

        private int islandExitStep;
        public int IslandExitStep
        {
            get { return islandExitStep; }
            set { islandExitStep = value; }
        }

        private int[] monsterSteps;
        public int[] MonsterSteps
        {
            get { return monsterSteps; }
            set { monsterSteps = value; }
        }

        private TeleporterInfo[] eventSteps;
        public TeleporterInfo[] EventSteps
        {
            get { return eventSteps; }
            set { eventSteps = value; }
        }

        /// <summary>
        /// Starts as null and stays null unless a value is assigned, so readers must handle a
        /// missing value.
        /// </summary>
        private int[][] connections = null;
        public int[][] Connections
        {
            get { return connections; }
            set { connections = value; }
        }
    }

    /// <summary>
    /// Pairs an event step with the step number it sends to, as held in the EventSteps array.
    /// </summary>
    public class TeleporterInfo
    {
        public int EventStep;
        public int TeleportTarget;
    }
}
