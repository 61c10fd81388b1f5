/*
 * Points at the dragon treasure panel's refresh button using a GUINewbieGuide component hosted on
 * that panel. The guide is eligible when the Dragon module is unlocked, no stage switch is in
 * progress, the panel is active with its cooldown inactive, and Button_Refresh_Dragon is active
 * both itself and in the hierarchy. displayNewbieGuide creates the component if needed, registers
 * the button with a rightward pointer, subscribes to OnGUIGuideFinished and starts the guide. The
 * finish event completes the guide only while this component is enabled, and OnDisable detaches
 * the handler from the component the panel carries.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Refresh_Dragon : NewbieGuide
{
    public Guide_Refresh_Dragon()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DragonTreasurePanelGUIBehaviour dragonTreasurePanel = GUIResource.GetGUIBehaviour(GUIPanel.DragonTreasure) as DragonTreasurePanelGUIBehaviour;
        if (dragonTreasurePanel != null)
        {
            GUINewbieGuide GUINewbieGuide = dragonTreasurePanel.gameObject.GetComponent<GUINewbieGuide>();
            if (GUINewbieGuide != null)
            {
                GUINewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
            }
        }
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        if (ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon") == false)
        {
            return false;
        }
        // No guide is offered while GameStageManager reports a stage switch.
        if (GameStageManager.Instance.IsSwitchingStage())
        {
            return false;
        }
        DragonTreasurePanelGUIBehaviour dragonTreasurePanel = GUIResource.GetGUIBehaviour(GUIPanel.DragonTreasure) as DragonTreasurePanelGUIBehaviour;
        if (dragonTreasurePanel == null || dragonTreasurePanel.gameObject.activeSelf == false)
        {
            return false;
        }
        // An active cooldown blocks the guide; it becomes eligible again once IsCoolDownActive
        // returns false.
        if (dragonTreasurePanel.IsCoolDownActive() == true)
        {
            return false;
        }
        GameObjectRef objRef = dragonTreasurePanel.gameObject.GetComponent<GameObjectRef>();
        GameObject refreshButtonObj = objRef["Button_Refresh_Dragon"];
        // activeSelf alone would pass for a button under an inactive parent; activeInHierarchy
        // also requires every ancestor to be active.
        if (refreshButtonObj.activeSelf == false || refreshButtonObj.activeInHierarchy == false)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        DragonTreasurePanelGUIBehaviour dragonTreasurePanel = GUIResource.GetGUIBehaviour(GUIPanel.DragonTreasure) as DragonTreasurePanelGUIBehaviour;
        GUINewbieGuide GUINewbieGuide = dragonTreasurePanel.gameObject.GetComponent<GUINewbieGuide>();
        if (GUINewbieGuide == null)
        {
            // The component is created on first use, so later guides on this panel find and reuse
            // it.
            GUINewbieGuide = dragonTreasurePanel.gameObject.AddComponent<GUINewbieGuide>();
        }
        GameObjectRef objRef = dragonTreasurePanel.gameObject.GetComponent<GameObjectRef>();
        GameObject refreshButtonObj = objRef["Button_Refresh_Dragon"];
        GUINewbieGuide.AddGuideTarget(ID, refreshButtonObj, GuideDirection.Right, Vector3.zero, "戳我可以获得更多钻石哦！");
        // Subscribed only after the component is known to exist; OnDisable removes this
        // subscription.
        GUINewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
        GUINewbieGuide.StartGuide();
    }

    // Game Monitor event handlers.
    void handleOnGuideFinished()
    {
        // A finish event that reaches a disabled guide leaves it unfinished.
        if (this.enabled == false)
        {
            return;
        }
        finishNewbieGuide();
    }
}

}
