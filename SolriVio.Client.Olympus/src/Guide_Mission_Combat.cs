/*
 * Points the player at the grid cell of the first monster step in a mission, and finishes when the
 * monitor raises MissionMeetMonster. canDisplayNewbieGuide requires a mission stage that has
 * finished initialising, a current mission ID of 0, no Dialog panel showing, the MissionChallenge
 * panel showing, and a connection from the current step to the first of the mission's monster
 * steps. displayNewbieGuide reads the same first monster step again and looks it up in the scene's
 * GridSceneConfig step-to-cell map. It asserts the preconditions rather than re-checking them.
 */
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Mission_Combat : NewbieGuide
{
    public Guide_Mission_Combat()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed here and removed in OnDisable, so the finish handler is attached only while
        // the component is enabled.
        NewbieGuideMonitor.Instance.MissionMeetMonster += handleCharacterMeetMonster;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NewbieGuideMonitor.Instance.MissionMeetMonster -= handleCharacterMeetMonster;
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
        // Only mission ID 0 passes, and every later lookup in both methods uses this 0.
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
        // The guide appears only while the current step is connected to the first monster step,
        // before the character stands on it.
        if (MissionCore.Instance.IsStepConnect(missionID, currentStep, firstMonsterStep) == false)
        {
            return false;
        }

        return true;
    }

    protected override void displayNewbieGuide()
    {
        MissionStage stage = GameStageManager.Instance.CurrentStage as MissionStage;
        OlympusDebug.Assert(stage != null && stage.InitOK == true);

        Character c = GameWorld.Instance.CurrentCharacter;
        int missionID = c.CurrentMission;
        List<int> monsterSteps = MissionCore.Instance.GetMonsterSteps(missionID);
        int firstMonsterStep = monsterSteps[0];
        GridSceneConfig sceneConfig = stage.Scene.GetComponent<GridSceneConfig>();
        // The dictionary indexer below needs this key, so the scene must map the first monster
        // step to a cell.
        OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(firstMonsterStep));
        NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, sceneConfig.StepToGridCell[firstMonsterStep], GuideDirection.Up, Vector3.zero, "戳这只怪物进入战斗");
        return;
    }

    // Game Monitor event handlers.
    void handleCharacterMeetMonster()
    {
        // Any monster encounter reported by the monitor ends the guide, with no check of which
        // step it happened on.
        finishNewbieGuide();
    }
}

}
