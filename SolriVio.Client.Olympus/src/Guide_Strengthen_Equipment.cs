/*
 * Guides equipment strengthening on the Equipment panel through a GUINewbieGuide component hosted
 * there. The guide is eligible when the StrengthenEquipment module is unlocked and the panel is
 * active. displayNewbieGuide registers the Anchor_Weapon slot and then Button_Strengthen under one
 * ID, subscribes to OnGUIGuideFinished and starts the guide. The finish event completes it only
 * while this component is enabled, and OnDisable removes the subscription.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Strengthen_Equipment : NewbieGuide
{
    public Guide_Strengthen_Equipment()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EquipmentPanelGUIBehaviour equipmentPanel = GUIResource.GetGUIBehaviour(GUIPanel.Equipment) as EquipmentPanelGUIBehaviour;
        if (equipmentPanel != null)
        {
            GUINewbieGuide GUINewbieGuide = equipmentPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (GUINewbieGuide != null)
            {
                GUINewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
            }
        }
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        if (ModuleUnlockCore.Instance.IsModuleUnlocked("StrengthenEquipment") == false)
        {
            return false;
        }
        // Typed as plain GUIBehaviour here; only displayNewbieGuide needs the cast to
        // EquipmentPanelGUIBehaviour.
        GUIBehaviour equipmentPanel = GUIResource.GetGUIBehaviour(GUIPanel.Equipment);
        if (equipmentPanel == null || equipmentPanel.gameObject.activeSelf == false)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        EquipmentPanelGUIBehaviour equipmentPanel = GUIResource.GetGUIBehaviour(GUIPanel.Equipment) as EquipmentPanelGUIBehaviour;
        GUINewbieGuide GUINewbieGuide = equipmentPanel.gameObject.GetComponent<GUINewbieGuide>();
        if (GUINewbieGuide == null)
        {
            // The component is created on first use and reused afterwards.
            GUINewbieGuide = equipmentPanel.gameObject.AddComponent<GUINewbieGuide>();
        }
        GameObjectRef objRef = equipmentPanel.gameObject.GetComponent<GameObjectRef>();
        // Both objects are fetched by name from the panel's GameObjectRef, so renaming them in the
        // panel breaks these lookups.
        GameObject itemObj = objRef["Anchor_Weapon"];
        GameObject buttonObj = objRef["Button_Strengthen"];
        GUINewbieGuide.AddGuideTarget(ID, itemObj, GuideDirection.Right, Vector3.zero, "选择装备");
        GUINewbieGuide.AddGuideTarget(ID, buttonObj, GuideDirection.Right, Vector3.zero, "戳这个大按钮就可以强化装备啦");
        // Attached after the component is guaranteed to exist; OnDisable removes it.
        GUINewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
        GUINewbieGuide.StartGuide();
    }

    // Game Monitor event handlers.
    void handleOnGuideFinished()
    {
        if (this.enabled == false)
        {
            // Ignores a finish event that reaches a disabled guide.
            return;
        }
        finishNewbieGuide();
    }

}

}
