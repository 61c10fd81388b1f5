/*
 * A modal wrapper makes sure the child "BaseFormationPanel" carries a SlaveGuardFormationPanel and
 * forwards lifecycle calls to it. The slave index given to Prepare is stored and passed to the
 * panel's Prepare at the start of each Init. Prepare must therefore be called before the GUI is
 * initialised for the right slave to be edited. Refresh, Hide and Dispose run the base first.
 */
using UnityEngine;


namespace SolriVio.Client.Olympus
{
	public class SlaveGuardFormationPanelGUIBehaviour : ModalGUIBehaviour
	{
		private SlaveGuardFormationPanel slaveGuardFormationPanel;

		/// <summary>
		/// This holds the index until Init and stays 0 if Prepare was never called.
		/// </summary>
		private int currentSlaveIndex;

		#region MonoBehaviour
		protected void Awake()
		{
			var slaveGuardFormationPanelGameObject = transform.FindChild( "BaseFormationPanel" ).gameObject;
			slaveGuardFormationPanel = slaveGuardFormationPanelGameObject.GetComponent< SlaveGuardFormationPanel >();
			if( slaveGuardFormationPanel == null )
			{
				slaveGuardFormationPanel = slaveGuardFormationPanelGameObject.AddComponent< SlaveGuardFormationPanel >();
			}
		}
		#endregion
		#region Inherited/Override
		public override void Init()
		{
			// The index is passed before the panel's Init, since the panel reads it when it builds
			// its displayer and formation info.
			slaveGuardFormationPanel.Prepare( currentSlaveIndex );
			slaveGuardFormationPanel.Init();
			base.Init();
		}

		public override void Refresh()
		{
			base.Refresh();

			slaveGuardFormationPanel.Refresh();
		}

		public override void Hide()
		{
			base.Hide();
			slaveGuardFormationPanel.Hide();
		}

		public override void Dispose()
		{
			base.Dispose();
			slaveGuardFormationPanel.Dispose();
		}
		#endregion
		public void Prepare( int currentSlaveIndex )
		{
			this.currentSlaveIndex = currentSlaveIndex;
		}
	}
}
