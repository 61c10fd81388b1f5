/*
 * Shows a leftward pointer at the Expedition panel's Button_GetResource through
 * NewbieGuideDisplayer. It is eligible when the Expedition module is unlocked, the current stage
 * is an initialised expedition stage, and the Expedition panel is active. It finishes on the
 * monitor's RequestExpeditionBonus event, which is subscribed only between OnEnable and OnDisable.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Request_Expedition_Bouns : NewbieGuide
{
    public Guide_Request_Expedition_Bouns()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        NewbieGuideMonitor.Instance.RequestExpeditionBonus += handleRequestExpeditionBonus;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NewbieGuideMonitor.Instance.RequestExpeditionBonus -= handleRequestExpeditionBonus;
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        if (ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition") == false)
        {
            return false;
        }
        StageTag tag = GameStageManager.Instance.CurrentTag;
        if (tag != StageTag.Expedition)
        {
            return false;
        }
        ExpeditionStage stage = GameStageManager.Instance.CurrentStage as ExpeditionStage;
        if (stage == null || stage.InitOK == false)
        {
            return false;
        }
        // Only activeSelf is tested here; the cast to ExpeditionPanelGUIBehaviour happens in
        // displayNewbieGuide.
        GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Expedition);
        if (guiBehaviour.gameObject.activeSelf == false)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        // Relies on the panel being present and active, the conditions that canDisplayNewbieGuide
        // tests.
        ExpeditionPanelGUIBehaviour expeditionPanel = GUIResource.GetGUIBehaviour(GUIPanel.Expedition) as ExpeditionPanelGUIBehaviour;
        GameObjectRef objRef = expeditionPanel.GetComponent<GameObjectRef>();
        GameObject button = objRef["Button_GetResource"];
        NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, button, GuideDirection.Left, Vector3.zero, "戳这里获取星石");
    }

    // Game Monitor event handlers.
    void handleRequestExpeditionBonus()
    {
        // Any bonus request finishes the guide, whether or not it came through the highlighted
        // button.
        finishNewbieGuide();
    }
}

}
