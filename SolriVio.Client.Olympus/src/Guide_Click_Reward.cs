/*
 * Points at the reward chest sprite on the Arena panel through a GUINewbieGuide component on that
 * panel. canDisplayNewbieGuide reads named children from the panel's GameObjectRef. The prompt
 * shows only when the "RankingReward" panel is closed, the character has a positive Ranking and
 * RankingForReward, and the reward has not been received. "Sprite_Reward" must also be active both
 * locally and in the hierarchy. The guide finishes through OnGUIGuideFinished, and OnDisable
 * detaches that handler.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Reward : NewbieGuide
    {
        public Guide_Click_Reward()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
            if (arenaPanel != null) {
                GUINewbieGuide guiGuide = arenaPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null) {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Arena")) {
                return false;
            }
            ArenaGUIBehaviour arenaBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
            if (arenaBehaviour == null || !arenaBehaviour.gameObject.activeSelf) {
                return false;
            }
            GameObjectRef reff = arenaBehaviour.GetComponent<GameObjectRef>();
            // The named lookups here and below are used without null checks, so the panel's
            // GameObjectRef must contain both "RankingReward" and "Sprite_Reward".
            GameObject goChestPanel = reff["RankingReward"];
            if (goChestPanel.activeSelf) {
                return false;
            }
            Character character = GameWorld.Instance.CurrentCharacter;
            // Values of zero or below block the prompt; for example, Ranking 0 with
            // RankingForReward 5 returns false at this check.
            if (character.Ranking <= 0) {
                return false;
            }
            if (character.RankingForReward <= 0) {
                return false;
            }
            if (character.IsArenaRankRewardRecieved) {
                return false;
            }
            GameObject goChest = reff["Sprite_Reward"];
            // activeSelf alone is not enough: a chest whose own flag is set but whose parent is
            // hidden has activeInHierarchy false, which blocks the prompt.
            if (!goChest.activeSelf || !goChest.activeInHierarchy) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            ArenaGUIBehaviour arenaBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
            GUINewbieGuide guiGuide = arenaBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null) {
                guiGuide = arenaBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef reff = arenaBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject goChest = reff["Sprite_Reward"];
            // Targets the same "Sprite_Reward" child that canDisplayNewbieGuide checked.
            guiGuide.AddGuideTarget(ID, goChest, GuideDirection.Left, Vector3.zero, "点击领取");
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Runs from the Arena panel component's event, which OnDisable detaches.
            if (!this.enabled) {
                // 引导已经被5秒自动结束, 或者切换上下线等情况下被强制结束...
                return;
            }
            finishNewbieGuide();
        }
    }
}
