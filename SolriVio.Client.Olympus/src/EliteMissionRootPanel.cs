/*
 * Fills the base root panel's four sub-panel fields with their elite variants. Each panel object
 * reuses an elite component already on it and gets one added only when none exists.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class EliteMissionRootPanel : BaseMissionRootPanel
	{
		public EliteMissionRootPanel ()
		{
		}

		protected override void Awake()
		{
			base.Awake ();

			missionSectionPanel = goMissionSectionPanel.GetComponent<EliteMissionSectionPanel>();
			if(missionSectionPanel == null)
			{
				missionSectionPanel = goMissionSectionPanel.AddComponent<EliteMissionSectionPanel>();
			}
			
			missionInfoPanel = goMissionInfoPanel.GetComponent<EliteMissionInfoPanel>();
			if(missionInfoPanel == null)
			{
				missionInfoPanel = goMissionInfoPanel.AddComponent<EliteMissionInfoPanel>();
			}

			cleanUpMissionPanel = goCleanUpMissionPanel.GetComponent<EliteCleanUpMissionPanel>();
			if(cleanUpMissionPanel == null)
			{
				cleanUpMissionPanel = goCleanUpMissionPanel.AddComponent<EliteCleanUpMissionPanel>();
			}

			cleanUpResultPanel = goCleanUpResultPanel.GetComponent<EliteCleanUpResultPanel>();
			if(cleanUpResultPanel == null)
			{
				cleanUpResultPanel = goCleanUpResultPanel.AddComponent<EliteCleanUpResultPanel>();
			}
		}
	}
}
