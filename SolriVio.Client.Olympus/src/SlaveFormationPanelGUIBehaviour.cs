/*
 * A modal wrapper finds the child "BaseFormationPanel", makes sure it carries a
 * SlaveFormationPanel and forwards lifecycle calls to it. Init runs the panel's Init before the
 * modal's own, while Refresh, Hide and Dispose run the base first.
 */
using UnityEngine;


namespace SolriVio.Client.Olympus
{
	public class SlaveFormationPanelGUIBehaviour : ModalGUIBehaviour
	{
		private SlaveFormationPanel slaveFormationPanel;

		#region MonoBehaviour
		protected void Awake()
		{
			// The prefab needs a child named BaseFormationPanel; without it FindChild returns null
			// and this line throws.
			var slaveFormationPanelGameObject = transform.FindChild( "BaseFormationPanel" ).gameObject;
			slaveFormationPanel = slaveFormationPanelGameObject.GetComponent< SlaveFormationPanel >();
			if( slaveFormationPanel == null )
			{
				slaveFormationPanel = slaveFormationPanelGameObject.AddComponent< SlaveFormationPanel >();
			}
		}
		#endregion
		#region Inherited/Override
		public override void Init()
		{
			slaveFormationPanel.Init();
			base.Init();
		}
		public override void Refresh()
		{
			base.Refresh();

			slaveFormationPanel.Refresh();
		}
		public override void Hide()
		{
			base.Hide();
			slaveFormationPanel.Hide();
		}
		public override void Dispose()
		{
			base.Dispose();
			slaveFormationPanel.Dispose();
		}
		#endregion
	}
}
