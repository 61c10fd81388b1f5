/*
 * Newbie guide that points at the first slot of the combat formation's goddess grid. It may show
 * only while the formation panel is active and the character owns at least one goddess with none
 * active. An already active goddess only blocks display and does not finish the guide. It finishes
 * on the monitor's ActivateGoddess event while enabled.
 */
using System;
using UnityEngine;

using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
	public class Guide_Active_Goddess : NewbieGuide
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			// Subscribed only while enabled; OnDisable removes the handler.
			NewbieGuideMonitor.Instance.ActivateGoddess += handleActivateGoddess;
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			NewbieGuideMonitor.Instance.ActivateGoddess -= handleActivateGoddess;
		}
		
		protected override bool canDisplayNewbieGuide()
		{
			// 阵型界面存在且激活，上阵女神按钮存在且激活
			GUIBehaviour formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation);
			if (formationPanel == null || !formationPanel.gameObject.activeSelf)
			{
				return false;
			}
			Character mainCharacter = GameWorld.Instance.CurrentCharacter;
			// Goddesses is checked for null before Count, so a character without the collection is
			// treated as owning none.
			if (mainCharacter.Goddesses == null || mainCharacter.Goddesses.Count <= 0)
			{
				return false;
			}
            if (mainCharacter.GetActiveGoddess() != null)
            {
                return false;
            }

            return true;
		}
		
		protected override void displayNewbieGuide()
		{
			var formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
			
			GameObject goGoddessGridFormation = formationPanel.GetGoGridGoddessFormation();
			OlympusDebug.Assert(goGoddessGridFormation.transform.GetChild(0) != null);
			GameObject targetButton = goGoddessGridFormation.transform.GetChild(0).gameObject;
			
			NewbieGuideDisplayer.Instance.DisplayNewbieGuide(
				this.ID, targetButton, GuideDirection.Left, Vector3.zero, "点击让女神上阵", true);	
		}
		
		/// <summary>
		/// Any goddess activation while the guide is enabled finishes it, whatever its guide state.
		/// </summary>
		private void handleActivateGoddess()
		{
			if (!this.enabled)
			{
				return;
			}
			this.finishNewbieGuide();
		}
		
	}
}
