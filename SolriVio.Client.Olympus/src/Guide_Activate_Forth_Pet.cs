/*
 * Newbie guide that points at the pet slot at child index 4 of the combat formation's pet grid. It
 * may show only while the formation panel is active, the character has at least four pets, and
 * that slot is empty; a filled slot finishes the guide instead. It finishes when the monitor
 * raises ActivatePet while the guide is enabled and in its InGuide state.
 */
using UnityEngine;

using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
	public class Guide_Activate_Forth_Pet : NewbieGuide
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			// Subscribed only while enabled, so a disabled guide receives no activation events.
			NewbieGuideMonitor.Instance.ActivatePet += handleActivatePet;
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			NewbieGuideMonitor.Instance.ActivatePet -= handleActivatePet;
		}
		
		protected override bool canDisplayNewbieGuide()
		{
			// 免费神灵上阵位置存在，且存在按钮
			var formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
			if (formationPanel == null || !formationPanel.gameObject.activeSelf)
			{
				return false;
			}
			Character currentCharater = GameWorld.Instance.CurrentCharacter;
			if (currentCharater.Pets == null || currentCharater.Pets.Length < 4)
			{
				return false;
			}
			// The slot is already filled, so the guide is marked done instead of being shown.
			if (formationPanel.IsPetInFormation(4))
			{
				this.finishNewbieGuide();
				return false;
			}
			return true;
		}
		
		protected override void displayNewbieGuide()
		{
			var formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
			GameObject goPetGridFormation = formationPanel.GetGoGridPetFormation();
			OlympusDebug.Assert(goPetGridFormation.transform.GetChild(4) != null);
			GameObject targetButton = goPetGridFormation.transform.GetChild(4).gameObject;

			NewbieGuideDisplayer.Instance.DisplayNewbieGuide(
				this.ID, targetButton, GuideDirection.Left, Vector3.zero, "戳这里让英雄上阵", true);	
		}

		private void handleActivatePet()
		{
			if (!this.enabled || this.currentGuideState != GuideState.InGuide)
			{
				return;
			}
			this.finishNewbieGuide();
		}
		
	}
}
