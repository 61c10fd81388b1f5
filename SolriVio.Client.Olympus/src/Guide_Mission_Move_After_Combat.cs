/*
 * Guides the move after the first fight in mission 0. It is eligible while the character stands on
 * the first of the mission's monster steps, inside an initialised mission stage with the
 * MissionChallenge panel up and no Dialog panel. It points right at gridCells[4] of the scene's
 * GridSceneConfig. Movement events from the monitor finish it only when the character's current
 * step has become 4, so moves that land elsewhere leave it active.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Mission_Move_After_Combat : NewbieGuide
{
    public Guide_Mission_Move_After_Combat()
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
        List<int> monsterSteps = MissionCore.Instance.GetMonsterSteps(missionID);
        // Index 0 below needs at least one monster step.
        OlympusDebug.Assert(monsterSteps.Count >= 1);
        int firstMonsterStep = monsterSteps[0];
        // The combat guide tests a connection to this step, while this guide requires standing on
        // it.
        if (currentStep != firstMonsterStep)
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
        // gridCells[4] is the fifth cell, hence the minimum length of 5.
        OlympusDebug.Assert(sceneConfig.gridCells.Length >= 5);
        NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, sceneConfig.gridCells[4], GuideDirection.Right, Vector3.zero, "还是戳这里");
        return;
    }

    // Game Monitor event handlers.
    void handleCharacterMovedInMission()
    {
        Character c = GameWorld.Instance.CurrentCharacter;
        int currentStep = c.CurrentStep;
        // Example: a move that leaves the character on step 3 returns here and the guide stays
        // active; a move onto step 4 finishes it.
        if (currentStep != 4)
        {
            return;
        }
        finishNewbieGuide();
    }
}

}
