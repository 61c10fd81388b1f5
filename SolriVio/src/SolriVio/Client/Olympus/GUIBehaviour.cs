/*
 * Gives GUI panels overridable hooks. Init, Refresh and SetGUITab do nothing by default, Hide and
 * Dispose both just deactivate the game object, and multiple instances are off with a count of
 * zero.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class GUIBehaviour : MonoBehaviour
	{
		// public methods
		public virtual void Init()
		{
		}

		public virtual void Refresh()
		{
		}

		public virtual void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public virtual void Dispose()
		{
			this.gameObject.SetActive(false);
		}

		public virtual void SetGUITab(int guiTabIndex)
		{
		}

		public virtual bool AllowMultipleInstance
		{
			get
			{
				return false;
			}
		}

		public virtual int MultipleInstanceTimes
		{
			get
			{
				return 0;
			}
		}
	}

}
