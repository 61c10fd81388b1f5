/*
 * Loads the Galaxy scene and the Galaxy panel from the MainGame GUI, attaches a
 * GalaxySceneBehaviour to the scene and starts it in FinishInit. Unity's OnEnable and OnDisable
 * show or hide both objects and add or remove GUI panel listeners. Both are skipped until the two
 * loads have completed. When another panel appears, the galaxy panel is hidden and the scene
 * behaviour notified; when one disappears, both are restored.
 */
using System;
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
	[ShowCharacter]
	[ShowCharacterName]
	[ShowOtherCharacters]
	public class GalaxyStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage
	{
		private GameObject scene;
		private GameObject gui;
		private GUIResource guiResource;
		private SceneResource sceneResource;
        private GalaxySceneBehaviour galaxySceneBehaviour;

        #region Events
		public event Action OnLoginCharacter;
		#endregion
        #region Interface IGameStage implementation
		
		public bool InitOK
		{
			get { return scene != null && gui != null; }
		}
		
		public GameObject Scene
		{
			get { return scene; }
		}
		
		public void Dispose()
		{
			OnLoginCharacter = null;
			
			guiResource.Release();
			
			sceneResource.Release();
		}
		
		public void OnEnable()
		{
			// OnEnable can run before loading completes; the guard skips it, and OnDisable uses
			// the same guard so listeners are added and removed in pairs.
			if (!InitOK)
				return;

			Show();
			
			NewbieGuideMonitor.Instance.FireGUIPanelAppearedEvent(GUIPanel.Galaxy);
			
			GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;
		}
		
		public void OnDisable()
		{
			if (InitOK == false)
				return;

			Hide();
            
			GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;
		}
		
		public void StartInit()
		{
			sceneResource = new SceneResource("Galaxy", true);
			sceneResource.OnComplete += () =>
			{
				scene = sceneResource.Resource;
                // Added in the load callback so FinishInit can call Init on it.
                galaxySceneBehaviour = scene.AddComponent<GalaxySceneBehaviour>();
			};
			
			guiResource = new GUIResource("MainGame");
			guiResource.OnComplete += () =>
			{
                gui = GUIResource.GetGUIBehaviour(GUIPanel.Galaxy).gameObject;
            };
        }
		
		public float GetInitProcess()
		{
			float process = 0;
			// Scene and GUI each count for half, so one loaded resource reports 0.5.
			if (scene != null)
				process += 0.5f;
			if (gui != null)
				process += 0.5f;
			return process;
		}
		
		public void FinishInit()
		{
            scene.SetActive(true);
            galaxySceneBehaviour.Init();

            guiResource.Resource.SetActive(true);
            gui.SetActive(true);
			
			scene.transform.root.parent = this.transform;

			gui.transform.root.parent = this.transform;
		}
		#endregion
        #region Event handler
		
		public void HandleOnLoginCharacter()
		{
		}
		#endregion
        #region Private methods
		
		/// <summary>
		/// Shows this instance.
		/// </summary>
		private void Show()
		{
			scene.SetActive(true);
			gui.SetActive(true);
		}
		
		/// <summary>
		/// Hides this instance.
		/// </summary>
		private void Hide()
		{
			scene.SetActive(false);
			gui.SetActive(false);
		}
        #endregion

        #region  GUI handler
		private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
		{
			gui.SetActive(false);

            // The scene behaviour is told about panel changes along with the GUI toggle.
            galaxySceneBehaviour.HandleOnPreGUIPanelAppear();
		}
		
		private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
		{
			gui.SetActive(true);

            galaxySceneBehaviour.HandleOnGUIPanelDisappear();
		}
        #endregion
	}
}
