/*
 * Guides a second move in mission 0. When the character is on step 1 of an initialised mission
 * stage, with no Dialog panel and the MissionChallenge panel shown, the guide points right at
 * gridCells[2] of the scene's GridSceneConfig. It finishes on a CharacterMovedInMission event only
 * if the character's step is then 2. The monitor subscription is added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Mission_Move_Again : NewbieGuide
{
    public Guide_Mission_Move_Again()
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
        int currentStep = c.CurrentStep;
        // Step 1 is a literal here, not a value read from MissionCore the way the first-move guide
        // reads its first step.
        if (currentStep != 1)
        {
            return false;
        }
        if (GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge).gameObject.activeSelf == false)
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
        // Index 2 needs at least three cells.
        OlympusDebug.Assert(sceneConfig.gridCells.Length >= 3);
        NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, sceneConfig.gridCells[2], GuideDirection.Right, Vector3.zero, "戳这里再次移动");
        return;
    }

    // Game Monitor event handlers.
    void handleCharacterMovedInMission()
    {
        Character c = GameWorld.Instance.CurrentCharacter;
        int currentStep = c.CurrentStep;
        // A move that ends on any step other than 2 is ignored, and the guide stays active.
        if (currentStep != 2)
        {
            return;
        }
        finishNewbieGuide();
    }
}

}
