/*
 * Points at the demon soul panel's collect area after the character's free random growths are used
 * up, through a GUINewbieGuide component on that panel. canDisplayNewbieGuide requires the
 * DemonSoul module unlocked, the panel active, a UILabel present under its numbers root, no grow
 * effect playing, and no free growths left according to DemonSoulCore's synthesize config.
 * displayNewbieGuide targets Sprite_Collect_Background with a down-left arrow, subscribes to
 * OnGUIGuideFinished and starts the guide. OnDisable unsubscribes, and the handler ignores events
 * while disabled.
 */
using UnityEngine;
using SolriVio.Client;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
public class Guide_Synthesize_DemonSoul_Collect : NewbieGuide
{
    public Guide_Synthesize_DemonSoul_Collect()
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
        // The panel must already show its number labels before the guide can appear.
        if (demonSoulPanel.IsNumbersRootHasUILabel() == false)
        {
            return false;
        }
        // Waits while the grow effect plays, so the guide appears only after the effect stops.
        if (demonSoulPanel.IsPlayingGrowEffect())
        {
            return false;
        }
        Character c = GameWorld.Instance.CurrentCharacter;
        SynthesizeDemonSoul config = DemonSoulCore.Instance.SynthesizeConfig;
        // restTimes is the count of free random growths left. Example: with 3 configured and 1
        // used, restTimes is 2 and the guide stays hidden; with 3 used it is 0 and the check
        // passes. Using more than configured gives a negative value, which also passes.
        int restTimes = config.RandomGrowthFreeTimes - c.GrowDemonSoulRandomlyFreeTimes;
        if (restTimes > 0)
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
        // Looked up by name in the panel's GameObjectRef.
        GameObject collectObj = objRef["Sprite_Collect_Background"];
        GUINewbieGuide.AddGuideTarget(ID, collectObj, GuideDirection.DownLeft, Vector3.zero, "快收集它们去升级技能吧！");
        // Subscribed once the component exists; OnDisable removes it.
        GUINewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
        GUINewbieGuide.StartGuide();
    }

    // Game Monitor event handlers.
    void handleOnGuideFinished()
    {
        if (this.enabled == false)
        {
            // Ignores a finish event that arrives after this guide was disabled.
            return;
        }
        finishNewbieGuide();
    }
}

}
