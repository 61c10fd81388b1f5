using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on a grid (mission dungeon) scene: the cells with their step numbers (steps[i] is the
    /// step of gridCells[i]), the links between steps, the bridge steps and the finishing step.
    /// Links go both ways; the lookups are built in Awake.
    /// </summary>
    public class GridSceneConfig : MonoBehaviour
    {
        public GameObject[] gridCells;
        public int[] steps;
        public StepLink[] links;
        public int[] bridges;
        public int finishingStep;

        public Dictionary<int, GameObject> StepToGridCell = new Dictionary<int, GameObject>();
        public Dictionary<int, List<int>> StepToConnections = new Dictionary<int, List<int>>();

        void Awake()
        {
            for (int i = 0; i < steps.Length; i++)
            {
                StepToGridCell[steps[i]] = gridCells[i];
                StepToConnections[steps[i]] = new List<int>();
            }
            if (links == null)
                return;
            foreach (var link in links)
            {
                StepToConnections[link.from].Add(link.to);
                StepToConnections[link.to].Add(link.from);
            }
        }

        [Serializable]
        public class StepLink
        {
            public int from;
            public int to;
        }
    }
}
