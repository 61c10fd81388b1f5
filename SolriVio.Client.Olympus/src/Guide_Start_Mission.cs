/*
 * Walks a player through entering a mission from the Mission panel using a two-target
 * GUINewbieGuide hosted on that panel. It is eligible only when the panel is active, the
 * character's MaxMission is exactly 1, and the panel's own CanShowStartMissionGuide check passes.
 * displayNewbieGuide registers the second mission cell and then the start button, subscribes to
 * OnGUIGuideFinished and starts the guide. The finish event completes it while enabled, and
 * OnDisable unsubscribes.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Start_Mission : NewbieGuide
{
    public Guide_Start_Mission()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        MissionPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
        if (panel != null)
        {
            GUINewbieGuide GUINewbieGuide = panel.gameObject.GetComponent<GUINewbieGuide>();
            if (GUINewbieGuide != null)
            {
                GUINewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
            }
        }
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        MissionPanelGUIBehaviour missionPanel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
        if (missionPanel == null || missionPanel.gameObject.activeSelf == false)
        {
            return false;
        }
        Character c = GameWorld.Instance.CurrentCharacter;
        // Any MaxMission other than 1, including 0, hides the guide.
        if (c.MaxMission != 1)
        {
            return false;
        }
        // The panel decides the remaining condition itself.
        if (missionPanel.CanShowStartMissionGuide() == false)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        MissionPanelGUIBehaviour missionPanel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
        GUINewbieGuide GUINewbieGuide = missionPanel.gameObject.GetComponent<GUINewbieGuide>();
        if (GUINewbieGuide == null)
        {
            GUINewbieGuide = missionPanel.gameObject.AddComponent<GUINewbieGuide>();
        }
        // Two targets are added in this order under the same guide ID: the mission cell, then the
        // start button.
        GameObject missionCellObj = missionPanel.GetSecondMissionCell();
        GameObject startButtonObj = missionPanel.GetButtonStartMission();
        GUINewbieGuide.AddGuideTarget(ID, missionCellObj, GuideDirection.Right, Vector3.zero, "■ 戳这里选择副本 ■");
        GUINewbieGuide.AddGuideTarget(ID, startButtonObj, GuideDirection.DownLeft, Vector3.zero, "■ 戳这里进入副本 ■");
        // Subscribed after the targets are registered and before StartGuide runs.
        GUINewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
        GUINewbieGuide.StartGuide();
    }

    // Game Monitor event handlers.
    void handleOnGuideFinished()
    {
        if (this.enabled == false)
        {
            return;
        }
        // Finishing is driven only by the component's event, not by the monitor.
        finishNewbieGuide();
    }
}

}
