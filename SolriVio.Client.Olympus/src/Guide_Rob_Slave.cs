/*
 * Points at the slave function panel's Button_Rob with a down-left arrow, through a GUINewbieGuide
 * component on that panel. The guide is eligible whenever the Slave module is unlocked and the
 * panel is active, with no check on character state. Finishing comes from the component's
 * OnGUIGuideFinished event, which is subscribed in displayNewbieGuide, unsubscribed in OnDisable,
 * and ignored while this component is disabled.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Rob_Slave : NewbieGuide
{
    public Guide_Rob_Slave()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SlaveFunctionPanelGUIBehaviour slaveFunctionPanel = GUIResource.GetGUIBehaviour(GUIPanel.SlaveFunction) as SlaveFunctionPanelGUIBehaviour;
        if (slaveFunctionPanel != null)
        {
            GUINewbieGuide GUINewbieGuide = slaveFunctionPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (GUINewbieGuide != null)
            {
                GUINewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
            }
        }
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        if (ModuleUnlockCore.Instance.IsModuleUnlocked("Slave") == false)
        {
            return false;
        }
        SlaveFunctionPanelGUIBehaviour slaveFunctionPanel = GUIResource.GetGUIBehaviour(GUIPanel.SlaveFunction) as SlaveFunctionPanelGUIBehaviour;
        // With only these two checks, reopening the panel keeps the guide eligible until it
        // finishes.
        if (slaveFunctionPanel == null || slaveFunctionPanel.gameObject.activeSelf == false)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        SlaveFunctionPanelGUIBehaviour slaveFunctionPanel = GUIResource.GetGUIBehaviour(GUIPanel.SlaveFunction) as SlaveFunctionPanelGUIBehaviour;
        GUINewbieGuide GUINewbieGuide = slaveFunctionPanel.gameObject.GetComponent<GUINewbieGuide>();
        if (GUINewbieGuide == null)
        {
            // The component is added only when the panel has none yet.
            GUINewbieGuide = slaveFunctionPanel.gameObject.AddComponent<GUINewbieGuide>();
        }
        GameObjectRef objRef = slaveFunctionPanel.gameObject.GetComponent<GameObjectRef>();
        GameObject robButtonObj = objRef["Button_Rob"];
        GUINewbieGuide.AddGuideTarget(ID, robButtonObj, GuideDirection.DownLeft, Vector3.zero, "点击开始抢夺奴隶");
        // Attached here because the component may not exist before this method runs.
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
