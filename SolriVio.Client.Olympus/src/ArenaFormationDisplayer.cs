/*
 * Places the PVP formation around the scene center of the current stage, read as an arena stage.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ArenaFormationDisplayer : PVPFormationDisplayer
    {
        protected override Vector3 formationCenter { get { return (GameStageManager.Instance.CurrentStage as ArenaStage).SceneCenter; } }
    }
}
