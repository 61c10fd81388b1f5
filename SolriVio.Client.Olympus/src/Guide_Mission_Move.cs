/*
 * Guides the first move in mission 0. While the character is on the mission's first step, inside
 * an initialised mission stage with the MissionChallenge panel up and no Dialog panel, the guide
 * points right at gridCells[1] of the scene's GridSceneConfig. Any CharacterMovedInMission event
 * from the monitor finishes it, wherever the character went. The subscription exists only between
 * OnEnable and OnDisable.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Mission_Move : NewbieGuide
{
    public Guide_Mission_Move()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        NewbieGuideMonitor.Instance.CharacterMovedInMission += handleCharacterMovedInMission;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NewbieGuideMonitor.Instance.CharacterMovedInMission -= handleCharacterMovedInMission;
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        StageTag tag = GameStageManager.Instance.CurrentTag;
        if (tag != StageTag.Mission)
        {
            return false;
        }
        MissionStage stage = GameStageManager.Instance.CurrentStage as MissionStage;
        if (stage == null || stage.InitOK == false)
        {
            return false;
        }

        Character c = GameWorld.Instance.CurrentCharacter;
        OlympusDebug.Assert(c != null);
        int missionID = c.CurrentMission;
        // Only mission 0 is guided, and GetFirstStep below is asked about mission 0.
        if (missionID != 0)
        {
            return false;
        }
        if (GUIResource.GetGUIBehaviour(GUIPanel.Dialog).gameObject.activeSelf)
        {
            return false;
        }
        if (GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge).gameObject.activeSelf == false)
        {
            return false;
        }
        int currentStep = c.CurrentStep;
        int firstStep = MissionCore.Instance.GetFirstStep(missionID);
        // Once the character's step differs from the mission's first step, the guide stays hidden.
        if (currentStep != firstStep)
        {
            return false;
        }

        return true;
    }

    protected override void displayNewbieGuide()
    {
        MissionStage stage = GameStageManager.Instance.CurrentStage as MissionStage;
        OlympusDebug.Assert(stage != null && stage.InitOK == true);

        GridSceneConfig sceneConfig = stage.Scene.GetComponent<GridSceneConfig>();
        // gridCells[1] is the second cell, so the array needs at least two entries.
        OlympusDebug.Assert(sceneConfig.gridCells.Length >= 2);
        NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, sceneConfig.gridCells[1], GuideDirection.Right, Vector3.zero, "戳这个地表格子移动");
        return;
    }

    // Game Monitor event handlers.
    void handleCharacterMovedInMission()
    {
        // Any move counts here, unlike the later move guides, which also test the resulting step.
        finishNewbieGuide();
    }
}

}
