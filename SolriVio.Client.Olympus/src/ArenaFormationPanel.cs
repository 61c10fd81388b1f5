/*
 * Arena version of the PVP formation panel: it attaches an ArenaFormationDisplayer to the current
 * stage's scene, fills it with the opponent IDs, starts the challenge through the Arena GUI after
 * combat starts, and closes its own GUI panel when closed.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ArenaFormationPanel : PVPFormationPanel
	{
		protected override void ensureFormationDisplayer(IGameStage currentStage)
		{
			GameObject scene = currentStage.Scene;
			formationDisplayer = scene.GetComponent<ArenaFormationDisplayer>();
			if (formationDisplayer == null)
			{
				// The opponent handler is subscribed only when the displayer is first added, so
				// reusing the component never subscribes it twice.
				formationDisplayer = scene.AddComponent<ArenaFormationDisplayer>();
				(formationDisplayer as ArenaFormationDisplayer).OnOpponentPressed += handleOnOpponentPressed;
			}
			formationDisplayer.enabled = true;
			(formationDisplayer as ArenaFormationDisplayer).PrepareForDisplay(opponentUIDs, opponentGoddessUID);
		}

		public override void Init()
		{
			base.Init();
		}

		protected override void startCombat()
		{
			base.startCombat();

			// Requires the Arena panel's behaviour to be an ArenaGUIBehaviour; the cast yields
			// null otherwise.
			ArenaGUIBehaviour tGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;
			tGUIBehaviour.StartChallenge();
		}

		protected override void onClickCloseButton()
		{
			base.onClickCloseButton();
			GUIManager.Instance.CloseGUI(GUIPanel.ArenaFormation, true, false);
		}
	}
}
