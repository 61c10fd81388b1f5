/*
 * PvP formation view for slave battles, centred on the current SlaveStage's scene centre.
 */
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SlaveFormationDisplayer : PVPFormationDisplayer
    {
        protected override Vector3 formationCenter{
            get {
                // The current stage must be a SlaveStage; otherwise the cast gives null and this
                // throws.
                return (GameStageManager.Instance.CurrentStage as SlaveStage).SceneCenter;
            }
        }
    }
}
