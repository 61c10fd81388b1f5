/*
 * Coordinates four mission sub-panels (section map, stage info, clean-up and clean-up result) by
 * switching their GameObjects on and forwarding their events. Init subscribes the root's handlers
 * to each sub-panel's events, and Close removes the same handlers, so the two calls must stay
 * paired. Control moves from a stage click in the section panel to the info panel, then to the
 * clean-up panel, then to the result panel. Dismissing the result refreshes the section map.
 * Section changes are re-raised to outside listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class BaseMissionRootPanel : SubGUIBehaviour 
	{
		public event Action<int> OnCurrentMissionSectionChanged;
			
		protected GameObject goMissionSectionPanel;
		protected GameObject goMissionInfoPanel;
		protected GameObject goCleanUpMissionPanel;
		protected GameObject goCleanUpResultPanel;
		
		protected BaseMissionSectionPanel missionSectionPanel;
		protected BaseMissionInfoPanel missionInfoPanel;
		protected BaseCleanUpMissionPanel cleanUpMissionPanel;
		protected BaseCleanUpResultPanel cleanUpResultPanel;
		
		#region Methods about Panel Event
		protected virtual void Awake() 
		{
			// Looks up only the four panel GameObjects by name. The four component fields next to
			// them are not set in this Awake and must be non-null before Init, or the
			// subscriptions below throw.
			GameObjectRef goRef = GetComponent<GameObjectRef>();
			goMissionSectionPanel = goRef["MissionSectionPanel"];
			goMissionInfoPanel = goRef["MissionInfoPanel"];
			goCleanUpMissionPanel = goRef["CleanUpMissionPanel"];
			goCleanUpResultPanel = goRef["CleanUpResultPanel"];
		} 
		
		public override void Init()
		{
			base.Init();
			// Every += here has a matching -= in Close. Calling Init twice without Close in
			// between would subscribe twice, so each sub-panel event would open or close a panel
			// twice.
			missionSectionPanel.OnOpenMissionInfoPanel += handleOnOpenMissionInfoPanel;
			missionSectionPanel.OnCurrentMissionSectionChanged += handleOnCurrentMissionSectionChanged;
			
			missionInfoPanel.OnOpenCleanUpMissionPanel += handleOnOpenCleanUpMissionPanel;
			missionInfoPanel.OnCloseMissionInfoPanel += handleOnCloseMissionInfoPanel;
			
			cleanUpMissionPanel.OnCloseCleanUpMissionPanel += handleOnCloseCleanUpMissionPanel;
			cleanUpMissionPanel.OnOpenCleanUpResultPanel += handleOnOpenCleanUpResultPanel;
			cleanUpMissionPanel.OnReturnFromCleanUpMissionPanel += handleOnReturnFromCleanUpMissionPanel;
			
			cleanUpResultPanel.OnCloseCleanUpResultPanel += handleOnCloseCleanUpResultPanel;
			
			redraw();
		}
		
		public override void Close()
		{
			base.Close();
			missionSectionPanel.OnOpenMissionInfoPanel -= handleOnOpenMissionInfoPanel;
			missionSectionPanel.OnCurrentMissionSectionChanged -= handleOnCurrentMissionSectionChanged;
			
			missionInfoPanel.OnOpenCleanUpMissionPanel -= handleOnOpenCleanUpMissionPanel;
			missionInfoPanel.OnCloseMissionInfoPanel -= handleOnCloseMissionInfoPanel;
			
			cleanUpMissionPanel.OnCloseCleanUpMissionPanel -= handleOnCloseCleanUpMissionPanel;
			cleanUpMissionPanel.OnOpenCleanUpResultPanel -= handleOnOpenCleanUpResultPanel;
			cleanUpMissionPanel.OnReturnFromCleanUpMissionPanel -= handleOnReturnFromCleanUpMissionPanel;
			
			cleanUpResultPanel.OnCloseCleanUpResultPanel -= handleOnCloseCleanUpResultPanel;
		}
		#endregion
		
		public bool CanShowStartMissionGuide()
		{
			return missionSectionPanel.CanShowStartMissionGuide();
		}
		
		public GameObject GetButtonStartMission()
		{
			return missionInfoPanel.GetButtonStartMission();
		}
		
		public GameObject GetSecondMissionCell()
		{
			return missionSectionPanel.GetSecondMissionCell();
		}
		
		/// <summary>
		/// Returns true only when the section map is the sole visible panel. For example, if the
		/// section map is shown and the info panel is also open, it returns false.
		/// </summary>
		public bool CanGuideClickEliteMission()
		{
			if ((!goMissionSectionPanel.activeSelf) || goMissionInfoPanel.activeSelf 
				|| goCleanUpMissionPanel.activeSelf || goCleanUpResultPanel.activeSelf)
				return false;
			return true;
		}
		
		public string GetCurrentMissionSectionBackgroundName()
		{
			return GetMissionSectionBackgroundName(missionSectionPanel.CurrentMissionSection);
		}
		
		public string GetMissionSectionBackgroundName(int section)
		{
			return missionSectionPanel.GetMissionSectionBackgroundName(section);
		}
		
		public int GetCurrentMissionSection()
		{
			return missionSectionPanel.CurrentMissionSection;
		}
		
		public int GetSelectedMissionStage()
		{
			return missionSectionPanel.SelectedMissionStage;
		}
		
		#region Methods about Panels
		/// <summary>
		/// The fields are set before Init because the section panel's Init redraws from
		/// CurrentMissionSection and the selected stages. A jump stage of -1 is also the field's
		/// own default.
		/// </summary>
		public void OpenMissionSectionPanel(int currentMissionSection, int selectedMissionStage, int jumpSelectedMissionStage = -1)
		{
			goMissionSectionPanel.SetActive(true);
			missionSectionPanel.CurrentMissionSection = currentMissionSection;
            missionSectionPanel.SelectedMissionStage = selectedMissionStage;
			missionSectionPanel.JumpSelectedMissionStage = jumpSelectedMissionStage;
			missionSectionPanel.Init();
		}
		
		public void RefreshMissionSectionPanel()
		{
			missionSectionPanel.Refresh();
		}
		
		public void CloseMissionSectionPanel()
		{
			missionSectionPanel.Close();
		}
		
		/// <summary>
		/// Reuses the stage stored on the info panel from its previous opening.
		/// </summary>
		public void OpenMissionInfoPanel()
		{
			OpenMissionInfoPanel(missionInfoPanel.SelectedStage);
		}

		public void OpenMissionInfoPanel(int stage)
		{
			goMissionInfoPanel.SetActive(true);
			missionInfoPanel.SelectedStage = stage;
			missionInfoPanel.Init();
		}

		public void CloseMissionInfoPanel()
		{
			missionInfoPanel.Close();
		}
		
		public void OpenCleanUpMissionPanel(int stage)
		{
			goCleanUpMissionPanel.SetActive(true);
			cleanUpMissionPanel.SelectedStage = stage;
			cleanUpMissionPanel.Init();
		}

		public void CloseCleanUpMissionPanel()
		{
			cleanUpMissionPanel.Close();
		}
		
		/// <summary>
		/// Init runs before SetCleanUpResultInfo, so the reward data is applied after the panel's
		/// own setup.
		/// </summary>
		public void OpenCleanUpResultPanel(int mission, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			goCleanUpResultPanel.SetActive(true);
			cleanUpResultPanel.Init();
			cleanUpResultPanel.SetCleanUpResultInfo(mission, times, propRewards, itemRewards);
		}

		public void CloseCleanUpResultPanel()
		{
			cleanUpResultPanel.Close();
		}
		#endregion
		
		private void redraw()
		{
		}
		
		#region Handlers
		private void handleOnOpenMissionInfoPanel(int stage)
		{
			OpenMissionInfoPanel(stage);
		}
		
		private void handleOnCurrentMissionSectionChanged(int section)
		{
			// Only re-raises the section panel's change; the root itself does not redraw when the
			// section changes.
			if (OnCurrentMissionSectionChanged != null)
				OnCurrentMissionSectionChanged(section);
		}
		
		private void handleOnOpenCleanUpMissionPanel(int stage)
		{
			OpenCleanUpMissionPanel(stage);
		}
		
		private void handleOnCloseMissionInfoPanel()
		{
			CloseMissionInfoPanel();
		}
		
		private void handleOnCloseCleanUpMissionPanel()
		{
			CloseCleanUpMissionPanel();
		}
		
		private void handleOnOpenCleanUpResultPanel(int mission, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			OpenCleanUpResultPanel(mission, times, propRewards, itemRewards);
		}
		
		private void handleOnReturnFromCleanUpMissionPanel()
		{
			// The info panel is reopened for its stored stage before the clean-up panel is closed.
			OpenMissionInfoPanel();
			CloseCleanUpMissionPanel();
		}
		
		private void handleOnCloseCleanUpResultPanel()
		{
			CloseCleanUpResultPanel();
			// After a clean-up result is dismissed, the section map is redrawn so the stage states
			// shown on it are rebuilt.
			RefreshMissionSectionPanel();
		}
		#endregion
	}
}
