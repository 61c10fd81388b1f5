/*
 * Runs the slave-combat formation screen on top of the PVP formation panel. It puts a
 * slave-specific displayer on the current stage scene and hands it the opponent UIDs and the
 * opponent goddess UID. When combat starts, it has the current SlaveStage begin the fight, and
 * closing also closes the SlaveFormation GUI.
 */
using UnityEngine;


using SolriVio.RoundCombat;
using SolriVio.Message;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class SlaveFormationPanel : PVPFormationPanel
	{
		protected override void ensureFormationDisplayer( IGameStage currentStage )
		{
			var stageGameObject = currentStage.Scene;

			// An existing displayer on the scene is reused; a new component is added only when
			// none is found.
			formationDisplayer = stageGameObject.GetComponent< SlaveFormationDisplayer >();
			if( formationDisplayer == null )
			{
				// The opponent-pressed handler is subscribed only when the component is first
				// added, so repeated calls do not attach it more than once.
				formationDisplayer = stageGameObject.AddComponent< SlaveFormationDisplayer >();
				( formationDisplayer as SlaveFormationDisplayer ).OnOpponentPressed += handleOnOpponentPressed;
			}
			formationDisplayer.enabled = true;
			// 修改为可以根据OpponentUDID 进行阵型显示
			( formationDisplayer as SlaveFormationDisplayer ).PrepareForDisplay( opponentUIDs, opponentGoddessUID );
		}

		#region Inherited/Override
		public override void Init()
		{
			base.Init();
		}
		#endregion
		protected override void startCombat()
		{
			base.startCombat();

			// The base combat start runs first, then the current stage is cast to SlaveStage and
			// told to start the fight.
			var currentStage = GameStageManager.Instance.CurrentStage as SlaveStage;
			currentStage.StartCombat();
		}
		protected override void onClickCloseButton()
		{
			base.onClickCloseButton();
			GUIManager.Instance.CloseGUI( GUIPanel.SlaveFormation, true, false );
		}
	}
}
