/*
 * Wires the mission screen's four sub-panels. After the base Awake resolves their GameObjects,
 * each one gets its concrete panel component, which is added when the object lacks one, so the
 * panel fields are set once Awake finishes.
 */
using JsonFx.Json;
using UnityEngine;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	public class MissionRootPanel : BaseMissionRootPanel
	{	
		protected override void Awake()
		{
			base.Awake();
			
			// Reusing an existing component avoids attaching a second copy when one is already
			// present.
			missionSectionPanel = goMissionSectionPanel.GetComponent<MissionSectionPanel>();
			if (missionSectionPanel == null)
			{
				missionSectionPanel = goMissionSectionPanel.AddComponent<MissionSectionPanel>();
			}
			missionInfoPanel = goMissionInfoPanel.GetComponent<MissionInfoPanel>();
			if (missionInfoPanel == null)
			{
				missionInfoPanel = goMissionInfoPanel.AddComponent<MissionInfoPanel>();
			}
			cleanUpMissionPanel = goCleanUpMissionPanel.GetComponent<CleanUpMissionPanel>();
			if (cleanUpMissionPanel == null)
			{
				cleanUpMissionPanel = goCleanUpMissionPanel.AddComponent<CleanUpMissionPanel>();
			}
			cleanUpResultPanel = goCleanUpResultPanel.GetComponent<CleanUpResultPanel>();
			if (cleanUpResultPanel == null)
			{
				cleanUpResultPanel = goCleanUpResultPanel.AddComponent<CleanUpResultPanel>();
			}
		}
	}
}
