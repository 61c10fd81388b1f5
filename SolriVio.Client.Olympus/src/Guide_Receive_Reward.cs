/*
 * Highlights the Arena panel's receive-reward button through a GUINewbieGuide component hosted on
 * that panel, not through NewbieGuideDisplayer. canDisplayNewbieGuide needs the Arena module
 * unlocked, the Arena panel and its RankingReward object active, positive Ranking and
 * RankingForReward values, and the reward not yet received. displayNewbieGuide adds the component
 * if it is missing, registers one target, subscribes to OnGUIGuideFinished and starts the guide.
 * OnDisable removes that subscription, and the handler ignores the event while this component is
 * disabled.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
public class Guide_Receive_Reward : NewbieGuide
{
    public Guide_Receive_Reward()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // OnEnable subscribes nothing, so this cleanup targets the handler that displayNewbieGuide
        // attached; the null checks cover a missing panel or a panel that never got the component.
        ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
        if (arenaPanel != null)
        {
            GUINewbieGuide GUINewbieGuide = arenaPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (GUINewbieGuide != null)
            {
                GUINewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
            }
        }
    }

    // Override functions.
    protected override bool canDisplayNewbieGuide()
    {
        if (ModuleUnlockCore.Instance.IsModuleUnlocked("Arena") == false)
        {
            return false;
        }
        ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
        if (arenaPanel == null || arenaPanel.gameObject.activeSelf == false)
        {
            return false;
        }
        GameObjectRef objRef = arenaPanel.GetComponent<GameObjectRef>();
        GameObject rewardObj = objRef["RankingReward"];
        if (rewardObj == null || rewardObj.activeSelf == false)
        {
            return false;
        }
        Character c = GameWorld.Instance.CurrentCharacter;
        // A zero or negative value for either Ranking or RankingForReward blocks the guide.
        if (c.Ranking <= 0)
        {
            return false;
        }
        if (c.RankingForReward <= 0)
        {
            return false;
        }
        if (c.IsArenaRankRewardRecieved == true)
        {
            return false;
        }
        return true;
    }

    protected override void displayNewbieGuide()
    {
        ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
        GUINewbieGuide GUINewbieGuide = arenaPanel.gameObject.GetComponent<GUINewbieGuide>();
        // Reuses a component already on the panel and adds one only when none exists.
        if (GUINewbieGuide == null)
        {
            GUINewbieGuide = arenaPanel.gameObject.AddComponent<GUINewbieGuide>();
        }
        GameObjectRef objRef = arenaPanel.gameObject.GetComponent<GameObjectRef>();
        GameObject receiveButtonObj = objRef["Button_ReceiveReward"];
        GUINewbieGuide.AddGuideTarget(ID, receiveButtonObj, GuideDirection.Right, Vector3.zero, "点击领取奖励");
        // The handler is attached here rather than in OnEnable because the component may not exist
        // until the lines above create it.
        GUINewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
        GUINewbieGuide.StartGuide();
    }

    // Game Monitor event handlers.
    void handleOnGuideFinished()
    {
        // Ignores a finish event that arrives after this guide was disabled.
        if (this.enabled == false)
        {
            return;
        }
        finishNewbieGuide();
    }
}

}
