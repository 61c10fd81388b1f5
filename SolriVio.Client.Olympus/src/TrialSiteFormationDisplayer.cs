/*
 * Centres the formation on the current trial-site stage; the `as` cast yields null if the current
 * stage is another type.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class TrialSiteFormationDisplayer : PVPFormationDisplayer
    {

        protected override Vector3 formationCenter
        {
            get
            {
                return (GameStageManager.Instance.CurrentStage as TrialSiteStage).SceneCenter;
            }
        }
    }   
}
