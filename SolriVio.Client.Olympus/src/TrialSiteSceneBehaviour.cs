/*
 * Scene behaviour that adds a UI camera on Awake and passes opponent clicks to subscribers of
 * OnClickedOpponent. OnEnable is overridden with an empty body, so the base OnEnable logic does
 * not run.
 */
using System;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
    public class TrialSiteSceneBehaviour : SceneBehaviour
    {
        public event Action<GameObject> OnClickedOpponent;

        private void Awake()
        {
            addUICamera();
        }

        protected override void OnEnable()
        {

        }

        private void onClickOpponent(GameObject opponent)
        {
            // The event is raised only when it has subscribers.
            if (OnClickedOpponent != null)
            {
                OnClickedOpponent(opponent);
            }
        }

        
    }
}
