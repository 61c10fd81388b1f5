/*
 * A sub-panel for one selected stage that hands user actions to listeners through two events
 * instead of acting itself. The auto button raises the clean-up request with SelectedStage and
 * then the close request, while the close button raises only the close request. Close also
 * deactivates the panel's GameObject.
 */
using UnityEngine;
using System;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class BaseMissionInfoPanel : SubGUIBehaviour 
	{
		public int SelectedStage = -1;
		
		public event Action<int> OnOpenCleanUpMissionPanel;
		public event Action OnCloseMissionInfoPanel;
		
		protected virtual void Awake() 
		{
		} 
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void Close()
		{
			base.Close();
			gameObject.SetActive(false);
		}
		
		public GameObject GetButtonStartMission()
		{
			GameObjectRef goRef = GetComponent<GameObjectRef>();
			return goRef["Button_Start_Background"];
		}

        protected virtual void onAutoButtonClick(GameObject button) 
        {
            // The clean-up request goes out before the close request, so the root panel's handlers
            // open the clean-up panel first and then close this one.
            if (OnOpenCleanUpMissionPanel != null)
                OnOpenCleanUpMissionPanel(SelectedStage);
            if (OnCloseMissionInfoPanel != null)
                OnCloseMissionInfoPanel();
        }
		
        private void onClickCloseButton()
        {
            if (OnCloseMissionInfoPanel != null)
                OnCloseMissionInfoPanel();
        }
	}
}
