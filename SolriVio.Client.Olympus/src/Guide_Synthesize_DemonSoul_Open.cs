/*
 * Points at the demon soul panel's open control through a GUINewbieGuide component on that panel,
 * for a character with no demon soul progress yet. The guide is eligible when the DemonSoul module
 * is unlocked, the panel is active, and the panel reports CanOpenSynthesizeDemonSoul.
 * displayNewbieGuide targets Sprite_Open_Background with a down-left arrow, subscribes to
 * OnGUIGuideFinished and starts the guide. It shares the panel's component with the collect guide
 * and detaches only its own handler in OnDisable.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Synthesize_DemonSoul_Open : NewbieGuide
{
    public Guide_Synthesize_DemonSoul_Open()
    {
    }


    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SynthesizeDemonSoulPanelGUIBehaviour demonSoulPanel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
        if (demonSoulPanel != null)
        {
            GUINewbieGuide GUINewbieGuide = demonSoulPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (GUINewbieGuide != null)
            {
                GUINewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
            }
        }
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        if (ModuleUnlockCore.Instance.IsModuleUnlocked("DemonSoul") == false)
        {
            return false;
        }
        SynthesizeDemonSoulPanelGUIBehaviour demonSoulPanel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
        if (demonSoulPanel == null || demonSoulPanel.gameObject.activeSelf == false)
        {
            return false;
        }
        // The panel decides whether opening is currently possible.
        if (demonSoulPanel.CanOpenSynthesizeDemonSoul() == false)
        {
            return false;
        }
        Character c = GameWorld.Instance.CurrentCharacter;
        // Once the character has demon soul progress, the open guide stays hidden.
        if (c.HasDemonSoulProgress)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        SynthesizeDemonSoulPanelGUIBehaviour demonSoulPanel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
        GUINewbieGuide GUINewbieGuide = demonSoulPanel.gameObject.GetComponent<GUINewbieGuide>();
        if (GUINewbieGuide == null)
        {
            GUINewbieGuide = demonSoulPanel.gameObject.AddComponent<GUINewbieGuide>();
        }
        GameObjectRef objRef = demonSoulPanel.gameObject.GetComponent<GameObjectRef>();
        // Looked up by name in the panel's GameObjectRef; the collect guide uses
        // Sprite_Collect_Background on the same panel.
        GameObject openObj = objRef["Sprite_Open_Background"];
        GUINewbieGuide.AddGuideTarget(ID, openObj, GuideDirection.DownLeft, Vector3.zero, "点击开启聚魂");
        // The same component may already carry the collect guide's handler; this adds its own.
        GUINewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
        GUINewbieGuide.StartGuide();
    }

    // Game Monitor event handlers.
    void handleOnGuideFinished()
    {
        if (this.enabled == false)
        {
            // A finish event that reaches a disabled guide leaves it unfinished.
            return;
        }
        finishNewbieGuide();
    }
}

}
