/*
 * Shows an exploration scene and its panel, and plays one scene animation until an event marks the
 * end of the exploration. StartInit begins loading the scene and the MainGame GUI; their
 * completion callbacks set scene and gui, which InitOK and GetInitProcess check. FinishInit then
 * parents, activates and wires them. StartExplore loads the model for the character's explore
 * event and resumes the animation. An animation trigger calls afterExplore, which pauses it, shows
 * the model and fills the reward panel. Closing that panel releases the model.
 */
using System;
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
	[ShowCharacter(false)]
	public class ExploreStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage
	{
		private GameObject scene;
		private GameObject gui;
		private GameObject goPos;
		private GUIResource guiResource;
		private SceneResource sceneResource;
		private CharacterResource characterResource;
		/// <summary>
		/// Name of the first non-null animation state in the scene; animationSpeed keeps its
		/// authored speed so playback can resume.
		/// </summary>
		private string animationClipName;
		private float animationSpeed;
		private ExplorePanelGUIBehaviour explorePanelGUIBehaviour;

        #region Events
		public event Action OnLoginCharacter;
		#endregion
        #region Interface IGameStage implementation
		
		public bool InitOK
		{
			// Both fields are set only by the load callbacks in StartInit.
			get { return scene != null && gui != null; }
		}
		
		public GameObject Scene
		{
			get { return scene; }
		}

		public void StartInit()
		{
			sceneResource = new SceneResource("Forest07", true);
			sceneResource.OnComplete += () =>
			{
				scene = sceneResource.Resource;
			};
            
			guiResource = new GUIResource("MainGame");
			guiResource.OnComplete += () =>
			{
                guiResource.Resource.SetActive(true);
				explorePanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Explore) as ExplorePanelGUIBehaviour;
				gui = explorePanelGUIBehaviour.gameObject;
			};
		}
		
		public float GetInitProcess()
		{
			// Loading is weighted 0.8 for the scene and 0.2 for the GUI, so a loaded scene alone
			// reports 0.8.
			float process = 0;
			if (scene != null)
				process += 0.8f;
			if (gui != null)
				process += 0.2f;
			return process;
		}
		
		public void FinishInit()
		{
			scene.transform.root.parent = this.transform;
			gui.transform.root.parent = this.transform;

			ExploreAnimationListener animationListener = scene.GetComponent<ExploreAnimationListener>();
			if (animationListener == null)
			{
				animationListener = scene.AddComponent<ExploreAnimationListener>();
			}
			// The animation trigger ends the exploration through afterExplore.
			animationListener.RegisterAnimationTriggerDelegate(handleOnTriggerExploreAnimation);

            //加载场景实体
			scene.SetActive(true);
			gui.SetActive(true);

			GameObjectRef sceneGameObjectRef = scene.GetComponent<GameObjectRef>();
			goPos = sceneGameObjectRef["Pos"];

            //初始化动画信息
			initSceneAnimation();

            //初始化UI
			explorePanelGUIBehaviour.Init();

			// These subscriptions and the reward OnClosed one are removed in Dispose.
			GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;

			CommonRewardPanelGUIBehaviour rewardGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
			rewardGUIBehaviour.OnClosed += handleOnRewardClosed;
		}
		
		public void Dispose()
		{
			OnLoginCharacter = null;
			GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;

			CommonRewardPanelGUIBehaviour rewardGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
			rewardGUIBehaviour.OnClosed -= handleOnRewardClosed;
			
			explorePanelGUIBehaviour.Dispose();

			guiResource.Release();
			
			sceneResource.Release();
			
			// Null when no model was loaded or it was already released after the reward panel
			// closed.
			if (characterResource != null)
			{
				characterResource.Release();
			}
		}
        #endregion
		#region Event handler
		
		public void HandleOnLoginCharacter()
		{
			if (OnLoginCharacter != null)
				OnLoginCharacter();
		}
        #endregion
        #region Functions
		public void StartExplore()
		{
			loadModel();
			PlaySceneAnimation(true);
		}
		
		public void PlaySceneAnimation(bool canPlay)
		{
			if (canPlay)
			{
				// Pausing sets speed to 0 rather than stopping, so the clip keeps its position and
				// resumes at the saved speed.
				scene.animation[animationClipName].speed = animationSpeed;
			}
			else
			{
				scene.animation[animationClipName].speed = 0;
			}
		}
		
		private void initSceneAnimation()
		{
			OlympusDebug.Assert(scene.animation != null);
			
			foreach (AnimationState state in scene.animation)
			{
                if (state != null)
                {
                	// get the first animation that is not null;
                    animationClipName = state.name; 
                    break;
                }
			}
			animationSpeed = scene.animation[animationClipName].speed;
			// The scene starts paused until StartExplore.
			PlaySceneAnimation(false);
		}
		
		private void loadModel()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			
            //如果玩家没有事件则不需要加载模型
			if (character.ExploreEventID == -1)
                return;
            //获得要探险事件的模型
			string modelName = ExploreCore.Instance.GetExploreEventModelName(character.ExploreEventID, character.ExploreItemRewards, character.ExplorePropRewards);
			if (string.IsNullOrEmpty(modelName))
				return;

			loadModelResource(modelName, null);
		}

		private void loadModelResource(string modelName, Action<GameObject> todo)
		{
			// The field is set only when this load completes, so afterExplore shows the model only
			// once it exists.
			CharacterResource characterResource = new CharacterResource(modelName, null, false);
			characterResource.AddAnimationClip("Combat_Idle", false);
			characterResource.OnComplete += () =>
			{
				this.characterResource = characterResource;
				CommonUtils.SetParent(characterResource.Resource, goPos.transform);
				if (todo != null)
					todo(characterResource.Resource);
			};
		}

		private void afterExplore()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;

			OlympusDebug.Assert(character.ExplorePropRewards != null && character.ExploreItemRewards != null);
			
			PlaySceneAnimation(false);
			
			if (characterResource != null)
			{
				// Only a model that has finished loading is shown and played.
				characterResource.Resource.SetActive(true);
				characterResource.Resource.animation.Play("Combat_Idle");
			}

			CommonRewardPanelGUIBehaviour rewardGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
			rewardGUIBehaviour.SetRewardInfo(ExploreCore.Instance.GetExploreEventDialog(character.ExploreEventID), character.ExplorePropRewards, character.ExploreItemRewards);
		}
        #endregion

        #region  GUI handler
		private void handleOnTriggerExploreAnimation()
		{
			afterExplore();
		}
		
		private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
		{
			gui.SetActive(false);
		}
		
		private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
		{
			gui.SetActive(true);
		}
		
		private void handleOnRewardClosed()
		{
			// Releasing here means the next exploration loads its model again.
			if (characterResource != null)
			{
				characterResource.Release();
				characterResource = null;
			}
		}
        #endregion
	}
}
