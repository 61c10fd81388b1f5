/*
 * Runs the city-town stage: StartInit starts asynchronous loads of the scene and the main GUI, and
 * their completion callbacks fill scene, gui and cityTownSceneBehaviour. GetInitProcess reports
 * weighted progress, InitOK waits on those plus the player's character, and FinishInit then
 * parents the loaded objects under this component and activates them. Unity's OnEnable and
 * OnDisable bind and unbind the GUI, ground-click and combat handlers in matching pairs and send
 * enter and leave messages to the server. Overlay stages switch the whole object off and on, which
 * drives that same enable/disable path.
 */
using System;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Message;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
	[ShowCharacterAttribute(true)]
	[ShowCharacterNameAttribute(true)]
	[ShowOtherCharactersAttribute(true)]
	public class CityTownStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage, IOverlayableStage
	{
		#region IGameStage

		public bool InitOK
		{
			get
			{
				// MyCharacter is checked here although this class never sets it; scene and gui
				// stay null until their resources' OnComplete callbacks have run.
				return (CharacterManager.Instance.MyCharacter != null) && (scene != null) && (gui != null);
			}
		}
	
		public GameObject Scene
		{
			get
			{
				return scene;
			}
		}

		private void Awake()
		{

		}
		
		public void Dispose()
		{
			// Requires StartInit to have run, since both resource wrappers are created there;
			// clearing the event drops every subscriber first.
			OnLoginCharacter = null;
			
			// dispose scene resource
			sceneResource.Release();
			
			// dispose gui resources
			guiResource.Release();
		}
		
		private void OnEnable()
		{
			// Unity can call OnEnable before loading has finished; returning here skips binding
			// until the resources exist, and OnDisable uses the same test so subscriptions stay
			// paired.
			if (!InitOK)
			{
				return;
			}
			
			// bind events
			GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;
			// Each handler added here is removed in OnDisable with the same delegate, so repeated
			// overlay toggles do not stack duplicate subscriptions.
			TaskPanelGUIBehaviour taskPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;
			taskPanelGUIBehaviour.OnClickGoToMission += handleOnClickGoToMission;
			
			MainButtonGUIBehaviour mainButtonGUIBehaviour = gui.GetComponent<MainButtonGUIBehaviour>();
			cityTownSceneBehaviour.OnClickGround += mainButtonGUIBehaviour.HandleClickGround;
			
			CombatMonitor.Instance.OnCombatEnded += handleCombatEnded;
			
			// tell server character enter city town
			GameObject myCharacter = CharacterManager.Instance.MyCharacter;
			Vector3 pos = myCharacter.transform.position;
			Quaternion rot = myCharacter.transform.rotation;
			// The first argument is passed as 0; the position and the quaternion's four components
			// are sent straight from the character's current transform.
			NetworkCore.Instance.Send(EnterCityTown.Build(0,
				pos.x, pos.y, pos.z,
				rot.x, rot.y, rot.z, rot.w));
			
			// enable character behaviour
			myCharacter.GetComponent<CharacterBehaviour>().enabled = true;
			
			// clear non existent other characters
			if (CharacterManager.Instance.OtherCharactersCount > 0)
			{
				// The delayed cleanup after 2000 ms is only scheduled when other characters were
				// already present on entry.
				Timer.SetTimer(2000, (object s, System.Timers.ElapsedEventArgs e) => {
					CharacterManager.Instance.ClearNonexistentOtherCharacters();
				});
			}
			
			// fire event
			StoryTaskCore.Instance.FireEnterCityTownEvent();
		}

		private void OnDisable()
		{
			if (!InitOK)
			{
				return;
			}
			
			// unbind events
			GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;
			TaskPanelGUIBehaviour taskPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;
			taskPanelGUIBehaviour.OnClickGoToMission -= handleOnClickGoToMission;
			
			MainButtonGUIBehaviour mainButtonGUIBehaviour = gui.GetComponent<MainButtonGUIBehaviour>();
			cityTownSceneBehaviour.OnClickGround -= mainButtonGUIBehaviour.HandleClickGround;

			CombatMonitor.Instance.OnCombatEnded -= handleCombatEnded;
			
			
			// tell server character leave city town
			NetworkCore.Instance.Send(LeaveCityTown.Build());
			
			// disable character behaviour
			GameObject myCharacter = CharacterManager.Instance.MyCharacter;
			myCharacter.GetComponent<CharacterBehaviour>().enabled = false;
		}
		
		#endregion IGameStage

		#region IInGameStage
		public event Action OnLoginCharacter;
		
		/// <summary>
		/// Both loads only register callbacks here; results arrive later and are observed through
		/// GetInitProcess and InitOK, after which FinishInit must be called.
		/// </summary>
		public void StartInit()
		{
			// load scene
			sceneResource = new SceneResource("CityTown01");
			sceneResource.OnComplete += () => {
				scene = sceneResource.Resource;
				cityTownSceneBehaviour = scene.AddComponent<CityTownSceneBehaviour>();
			};
			
			// load gui
			guiResource = new GUIResource("MainGame");
			guiResource.OnComplete += () => {
				// The GUI resource root is activated, but the stage keeps the MainButton panel's
				// GameObject as gui rather than the resource root.
				guiResource.Resource.SetActive(true);
				MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
 				gui = mainButtonGUIBehaviour.gameObject;
			};
		}
		
		public float GetInitProcess()
		{
			// Weights sum to 1.0; for example with scene and gui loaded but no character yet, the
			// result is 0.3 + 0.4 = 0.7.
			float process = 0.0f;
			
			// scene 30%
			if (scene != null)
			{
				process += 0.3f;
			}
			
			// gui 40%
			if (gui != null)
			{
				process += 0.4f;
			}
			
			// character 30%
			if (CharacterManager.Instance.MyCharacter != null)
			{
				process += 0.3f;
			}

			
			return process;
		}
		
		public void FinishInit()
		{
			// mount resources
			sceneResource.Resource.transform.parent = this.transform;
			// The GUI resource is attached through its grandparent, while the scene resource is
			// attached directly.
			guiResource.Resource.transform.parent.parent = this.transform;
			
			CharacterManager.Instance.CharactersRoot.transform.parent = this.transform;
			CommonUtils.SetTransformToIdentity(CharacterManager.Instance.CharactersRoot.transform);
			
			// activate resources
			scene.SetActive(true);
			gui.SetActive(true);

			MainButtonGUIBehaviour mainButtonGUIBehaviour = gui.GetComponent<MainButtonGUIBehaviour>();
			mainButtonGUIBehaviour.ChangeMode(MainButtonMode.CityTown);
			CharacterManager.Instance.MyCharacter.GetComponent<CharacterBehaviour>().ResumeMoving();
			
			// change refetch chatInfo flag
			Character character = GameWorld.Instance.CurrentCharacter;
			character.SetRefetchWorldChatInfo(true);
		}
		#endregion IInGameStage

		#region IOverlayableStage

		public void OnOverlayStageAdded(IInGameStage stage)
		{
			// Deactivating the GameObject fires OnDisable, which unbinds handlers and sends
			// LeaveCityTown.
			gameObject.SetActive(false);
		}
		
		public void OnOverlayStageRemoved()
		{
			gameObject.SetActive(true);
			
			// The main GUI is only brought back when no other GUI panel is open, and its mode is
			// reset to CityTown.
			if (!GUIManager.Instance.HasGUI)
			{
				gui.SetActive(true);
				
				MainButtonGUIBehaviour mainButtonGUIBehaviour = gui.GetComponent<MainButtonGUIBehaviour>();
				mainButtonGUIBehaviour.ChangeMode(MainButtonMode.CityTown);
			}
			
			GameWorld.Instance.CurrentCharacter.SetRefetchWorldChatInfo(true);
		}
		
		#endregion
		
		/// <summary>
		/// Sends the same EnterCityTown message as OnEnable, built from the character's current
		/// transform, without touching handlers or behaviours.
		/// </summary>
		public void HandleOnLoginCharacter()
		{

			GameObject myCharacter = CharacterManager.Instance.MyCharacter;

			Vector3 pos = myCharacter.transform.position;
			Quaternion rot = myCharacter.transform.rotation;

			NetworkCore.Instance.Send(
				EnterCityTown.Build(0,pos.x,pos.y,pos.z,rot.x,rot.y,rot.z,rot.w));

		}
		
		private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
		{
			// 判断当前状态
			if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
			{
				return;
			}
			
			// 隐藏主界面GUI
			gui.SetActive(false);
			
			//任务结束后直接跳出结算，怪物不显示
			cityTownSceneBehaviour.HandleOnPreGUIPanelAppear();
		}
		
		private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
		{
			// 判断当前状态
			if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
			{
				return;
			}
			
			// 重现主界面GUI
			gui.SetActive(true);
			
			cityTownSceneBehaviour.HandleOnGUIPanelDisappear();
			
			// autoMissionFlag is set by the task panel's go-to-mission click; the mission starts
			// only once that panel has closed, and clearing the flag makes it fire once.
			if (autoMissionFlag)
			{
				MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
				mainButtonGUIBehaviour.GotoMission();
				autoMissionFlag = false;
			}
		}
		
		private void handleOnClickGoToMission()
		{
			autoMissionFlag = true;
		}
		
		private void handleCombatEnded(CombatSource source, CombatResult result)
		{
			// Only wins whose source is not a world mission open the comparison tab; losses and
			// mission fights return without opening it.
			if (result == CombatResult.AttackerWin && CombatMonitor.Instance.CombatSource != CombatSource.Mission)
			{
				GUIManager.Instance.OpenGUI(GUITab.ForceComparison);
			}
			
		}
		
		/// <summary>
		/// Places the given root under the scene at the character's local position with no rotation
		/// and unit scale.
		/// </summary>
		private void displayFormationCells(GameObject formationCellsRoot)
		{
			
			formationCellsRoot.transform.parent = scene.transform;
			formationCellsRoot.transform.localPosition = CharacterManager.Instance.MyCharacter.transform.localPosition;
			formationCellsRoot.transform.localRotation = Quaternion.identity;
			formationCellsRoot.transform.localScale = Vector3.one;
		}
		
		#region PRIVATE_DATA
		private GameObject scene;
		private GameObject gui;

		private SceneResource 		sceneResource;
		private GUIResource 		guiResource;
		
		private bool autoMissionFlag;

		private CityTownSceneBehaviour cityTownSceneBehaviour;
		#endregion
	}
}
