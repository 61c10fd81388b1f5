/*
 * Newbie guide for the arena. Once the Arena module is unlocked and its panel is active and
 * showing opponents, it attaches a GUINewbieGuide to the panel if needed and registers two targets
 * under its ID: the first opponent's frame, then that opponent's challenge button. It finishes
 * when the GUI guide reports completion while this guide is enabled. OnDisable removes that
 * handler from the panel's guide.
 */
using UnityEngine;

using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
	public class Guide_Arena_Challenge_Opponent : NewbieGuide
	{
		protected override void OnEnable()
		{
			base.OnEnable();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			// The finish handler is subscribed in displayNewbieGuide, so it is removed here only
			// if the panel and its GUINewbieGuide still exist.
			ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
			if (arenaPanel != null)
			{
				GUINewbieGuide newbieGuide = arenaPanel.gameObject.GetComponent<GUINewbieGuide>();
				if (newbieGuide != null)
				{
					newbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
				}
			}
		}
		
		protected override bool canDisplayNewbieGuide()
		{
			// 众神之战界面存在且激活，挑战按钮存在且激活
			if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Arena"))
			{
				return false;
			}
			ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
			// IsDisplayingOpponent must be true, since both targets are taken from the first
			// opponent shown.
			if (arenaPanel == null || !arenaPanel.gameObject.activeSelf
				|| !arenaPanel.IsDisplayingOpponent())
			{
				return false;
			}
			return true;
		}
		
		protected override void displayNewbieGuide()
		{
			ArenaGUIBehaviour arenaPanel = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
			GUINewbieGuide newbieGuide = arenaPanel.gameObject.GetComponent<GUINewbieGuide>();
			if (newbieGuide == null)
			{
				newbieGuide = arenaPanel.gameObject.AddComponent<GUINewbieGuide>();
			}
            GameObject opponent1 = arenaPanel.GetOppoent1SpriteFrame();
            GameObject buttonChallenge = arenaPanel.GetOppoent1ButtonChallenge();
            // Targets are added in this order, frame before challenge button, each with its own
            // arrow direction.
            newbieGuide.AddGuideTarget(this.ID, opponent1, GuideDirection.Right, Vector3.zero, "戳这里选择对手");
			newbieGuide.AddGuideTarget(this.ID, buttonChallenge, GuideDirection.Up, Vector3.zero, "戳这里挑战对手");
			newbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
			
			newbieGuide.StartGuide();
		}
		
		private void handleOnGuideFinished()
		{
			if (!this.enabled)
			{
				return;
			}
			this.finishNewbieGuide();
		}
	}
}
