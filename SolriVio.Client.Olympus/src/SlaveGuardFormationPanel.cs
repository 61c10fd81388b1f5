/*
 * Edits the guard lineup of one slave, chosen by an index that Prepare sets. The wrapper calls
 * Prepare before Init, and the displayer and the formation info both read that index. Units
 * guarding other slaves are marked unusable. On confirm, no change closes the panel with a success
 * notice, and otherwise an online ChangeSlaveGuardFormation operation is sent. Success and failure
 * events from the character, subscribed in Init and removed in Dispose, finish that operation only
 * when the reported slave UID matches the current slave.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	public class SlaveGuardFormationPanel : GuardFormationPanel
	{
		/// <summary>
		/// This is the index into both GetSlave and FormationForSlaveGuard, and it stays 0 until
		/// Prepare sets it.
		/// </summary>
		private int currentSlaveIndex
		{
			get;
			set;
		}

		#region Inherited/Override
		public override void Init()
		{
			base.Init();

			var character = GameWorld.Instance.CurrentCharacter;
			if( character == null )
				return;

			// The same method groups are removed in Dispose, so these subscriptions do not outlive
			// the panel.
			character.OnChangeSlaveGuardFormationSucceed += handleOnChangeSlaveGuardFormationSucceed;
			character.OnChangeSlaveGuardFormationFailed += handleOnChangeSlaveGuardFormationFailded;
		}

		public override void Dispose()
		{
			base.Dispose();

			var character = GameWorld.Instance.CurrentCharacter;
			if( character == null )
				return;

			character.OnChangeSlaveGuardFormationSucceed -= handleOnChangeSlaveGuardFormationSucceed;
			character.OnChangeSlaveGuardFormationFailed -= handleOnChangeSlaveGuardFormationFailded;
		}

		public void Prepare( int currentSlaveIndex )
		{
			this.currentSlaveIndex = currentSlaveIndex;
		}

		protected override void ensureFormationDisplayer( IGameStage currentStage )
		{
			var stageGameObject = currentStage.Scene;

			formationDisplayer = stageGameObject.GetComponent< SlaveGuardFormationDisplayer >();
			if( formationDisplayer == null )
			{
				formationDisplayer = stageGameObject.AddComponent< SlaveGuardFormationDisplayer >();
			}
			formationDisplayer.enabled = true;
			( formationDisplayer as SlaveGuardFormationDisplayer ).PrepareDisplay( currentSlaveIndex );
		}

		/// <summary>
		/// Units guarding other servants are passed as the displayer's unusable UIDs, so they are
		/// shown as unavailable; the character's own UID is excluded because it may appear in every
		/// guard lineup.
		/// </summary>
		protected override void setFormationInfo()
		{
			var character = GameWorld.Instance.CurrentCharacter;
			var otherGuardUIDs = new List< string >();
			if( character.FormationForSlaveGuard != null )
			{
				// For example, with three lineups and currentSlaveIndex 1, lineups 0 and 2 add
				// their unit UIDs except the character's own, and lineup 1 is skipped because its
				// units are the ones being edited. A unit found in two other lineups is added
				// twice.
				for( var i = 0; i < character.FormationForSlaveGuard.Length; ++i )
				{
					if( i == currentSlaveIndex )
						continue;
					if( character.FormationForSlaveGuard[ i ] == null )
						continue;
					foreach( var unitUID in character.FormationForSlaveGuard[ i ].Keys )
					{
						if( !unitUID.Equals( character.UID ) )
						{
							otherGuardUIDs.Add( unitUID );
						}
					}
				}
			}

			( formationDisplayer as SlaveGuardFormationDisplayer ).SetFormationInfo( attackerFormationRoot, sortedPets, otherGuardUIDs, sortedGoddesses );
		}

		protected override void confirmFormationChange()
		{
			var character = GameWorld.Instance.CurrentCharacter;
			// If no slave is found at the index, a notice is shown and the panel closes without
			// sending anything.
			var slave = character.GetSlave( currentSlaveIndex );
			if( slave == null )
			{
				NotifyCore.DisplayTextNotify( "■ 呃啊！这个家伙突然间就消失了 ■\n看来只能再找一个了" );
				GUIManager.Instance.CloseGUI( GUIPanel.SlaveGuardFormation, true, false );
				return;
			}

			// The index must fall inside FormationForSlaveGuard, and that slot must hold a lineup.
			OlympusDebug.Assert( character.FormationForSlaveGuard != null && currentSlaveIndex < character.FormationForSlaveGuard.Length );
			var formation = character.FormationForSlaveGuard[ currentSlaveIndex ];
			OlympusDebug.Assert( formation != null );

			confirmFormationChangeInfo( formation );
			// After confirmFormationChangeInfo runs against the stored lineup, an empty
			// formationChangeInfo means there is nothing to send, so the panel closes with the
			// success notice at once.
			if( formationChangeInfo.Count <= 0 )
			{
				NotifyCore.DisplayTextNotify( "■ 布置守卫阵型成功 ■" );
				GUIManager.Instance.CloseGUI( GUIPanel.SlaveGuardFormation, true, false );
			}
			else
			{
				// The request carries the slave's UID, which is the value the result handlers
				// compare against.
				OperationCore.Instance.DoOnlineOperation(
					OperationType.ChangeSlaveGuardFormation,
					ChangeSlaveGuardFormation.Build( character.GetSlave( currentSlaveIndex ).UID, formationChangeInfo ),
					false );
			}
		}

		protected override void onClickCloseButton()
		{
			base.onClickCloseButton();
			GUIManager.Instance.CloseGUI( GUIPanel.SlaveGuardFormation, true, false );
		}

		protected override void redrawSpeed()
		{
			var character = GameWorld.Instance.CurrentCharacter;

			goSpeed.SetActive( true );

			// goSpeed must have a child named Label_Money.
			var moneyNumLabel = goSpeed.transform.Find( "Label_Money" ).gameObject.GetComponent< UILabel >();
			var slave = character.GetSlave( currentSlaveIndex );
			// The formula result is multiplied by 3600 and truncated toward zero by the int cast.
			// For example, 0.5 gives 1800, and 0.1234 gives 444 from 444.24.
			moneyNumLabel.text = ( ( int )( Formulas.CalcSlaveProductMoney( getTotalForce(), slave.Level ) * 3600 ) ).ToString();
		}
		#endregion
		private void handleOnChangeSlaveGuardFormationSucceed( string slaveUID )
		{
			var character = GameWorld.Instance.CurrentCharacter;
			// A result for another slave is ignored, so it neither completes the pending operation
			// nor closes this panel.
			if( !string.IsNullOrEmpty( slaveUID ) && slaveUID.Equals( character.GetSlave( currentSlaveIndex ).UID ) )
			{
				OperationCore.Instance.CompleteOnlineOperation( OperationType.ChangeSlaveGuardFormation );
				NotifyCore.DisplayTextNotify( "■ 布置守卫阵型成功 ■" );
				GUIManager.Instance.CloseGUI( GUIPanel.SlaveGuardFormation, true, false );
			}
		}

		private void handleOnChangeSlaveGuardFormationFailded( string slaveUID )
		{
			var character = GameWorld.Instance.CurrentCharacter;
			// This uses the same UID match as the success handler, and only the notice differs.
			if( !string.IsNullOrEmpty( slaveUID ) && slaveUID.Equals( character.GetSlave( currentSlaveIndex ).UID ) )
			{
				OperationCore.Instance.CompleteOnlineOperation( OperationType.ChangeSlaveGuardFormation );
				NotifyCore.DisplayTextNotify( "■ 设置守卫阵型失败 ■" );
				GUIManager.Instance.CloseGUI( GUIPanel.SlaveGuardFormation, true, false );
			}
		}
	}
}
