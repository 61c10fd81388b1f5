/*
 * Drives the character-creation screen: StartInit loads the scene, GUI and an audio clip, and the
 * scene's completion callback in turn loads the three role models and the monster, since those are
 * mounted onto placeholders found in the scene. InitOK waits for all seven assets, and FinishInit
 * starts the pose, monster attack, camera and position animations and registers animation-event
 * listeners. Choosing a role walks a small camera state machine through firstSelect, curRole and
 * curCameraAnimClipName: base-to-role, then role-to-base followed by base-to-new-role once the
 * camera clip ends. A character login sends a mission start, and the resulting MissionStart
 * command switches to the Mission stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	public class CreateCharacterStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage
	{
		public bool InitOK
		{
			get
			{
				// Because the models and monster only start loading after the scene completes,
				// this can stay false well after scene and gui are set.
				return (scene != null) && (gui != null) &&
					   (warrior != null) && (assassin != null) && (sorceress != null) && (monster != null) &&
					   (monsterAttackAudioClip != null);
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
			// The name dictionaries must exist before the scene callback in StartInit fills them;
			// firstSelect starts true so the first role choice plays base-to-role directly.
			curMonsterAnimClipName = string.Empty;
			cameraAnimNames = new Dictionary<string, string>();
			curCameraAnimClipName = string.Empty;
			positionAnimNames = new Dictionary<string, string>();
			firstSelect = true;
		}
		
		public void Dispose()
		{
			OnLoginCharacter = null;
			
			// dispose resources
			
			sceneResource.Release();
			guiResource.Release();
			
			warriorResource.Release();
			assassinResource.Release();
			sorceressResource.Release();
			monsterResource.Release();
			
			monsterAttackAudioClipResource.Release();
		}
		
		public void OnEnable()
		{
			// Skips show() and event binding until every asset is loaded; OnDisable applies the
			// same test so binding and unbinding stay paired.
			if (!InitOK)
			{
				return;
			}
			
			show();
			
			Command.MissionStart.OnExecute += handleMissionStart;
			
			// Login is only acted on while this stage is enabled, through handleLoginCharacter.
			GameWorld.Instance.OnLoginCharacter += handleLoginCharacter;
		}
		
		
		public void OnDisable()
		{
			if (!InitOK)
			{
				return;
			}
			
			hide();
			
			Command.MissionStart.OnExecute -= handleMissionStart;

			GameWorld.Instance.OnLoginCharacter -= handleLoginCharacter;
		}
		
		public void StartInit()
		{
			// load scene
			sceneResource = new SceneResource("CreateCharacter");
			// loadCharacter and loadMonster run inside this callback because they read the scene's
			// GameObjectRef and replace its placeholders.
			sceneResource.OnComplete += () => {
				scene = sceneResource.Resource;
				
				// add scene behaviour
				sceneBehaviour = scene.AddComponent<CreateCharacterSceneBehaviour>();
				
				// load 3 characters
				loadCharacter("WarriorModel",  RoleType.Warrior,  ref warriorResource);
				loadCharacter("AssassinModel", RoleType.Assassin, ref assassinResource);
				loadCharacter("SorceressModel", RoleType.Sorceress, ref sorceressResource);
				loadMonster();
				
				// setup animations
				Transform camera = scene.transform.Find("1Camera");
				// The camera child must carry an Animation; playAutomatically is turned off so
				// nothing plays until FinishInit chooses the Start clip.
				OlympusDebug.Assert(camera != null);
				cameraAnim = camera.gameObject.animation;
				OlympusDebug.Assert(cameraAnim != null);
				cameraAnim.playAutomatically = false;
				collectAnimClipNames(cameraAnim, cameraAnimNames);
				
				GameObjectRef sceneRef = scene.GetComponent<GameObjectRef>();
				GameObject position = sceneRef["Position"];
				OlympusDebug.Assert(position != null);
				positionAnim = position.animation;
				OlympusDebug.Assert(positionAnim != null);
				positionAnim.playAutomatically = false;
				collectAnimClipNames(positionAnim, positionAnimNames);
			};
			
			// load gui
			guiResource = new GUIResource("CreateCharacter");
			guiResource.OnComplete += () => {
				gui = guiResource.Resource;
				
				// get gui behaviour
				guiBehaviour = gui.GetComponent<CreateCharacterGUIBehaviour>();
				// Role clicks and the back button from the GUI feed the camera state machine in
				// handleSelectRole and handleClickBack.
				guiBehaviour.OnClickRole += handleSelectRole;
				guiBehaviour.onClickBack += handleClickBack;
			};
			
			monsterAttackAudioClipResource = new AudioClipResource("Other_Dragon_Growl");
			monsterAttackAudioClipResource.OnComplete += () => {
				monsterAttackAudioClip = monsterAttackAudioClipResource.Resource;
			};
		}
		
		public float GetInitProcess()
		{
			float process = 0.0f;
			
			// Six objects weigh 0.15 each and the audio clip 0.1, totalling 1.0; for example
			// scene, gui and warrior loaded gives 0.45.
			if (scene != null)
			{
				process += 0.15f;
			}
			
			if (gui != null)
			{
				process += 0.15f;
			}

			if (warrior != null)
			{
				process += 0.15f;
			}
			
			if (assassin != null)
			{
				process += 0.15f;
			}

			if (sorceress != null)
			{
				process += 0.15f;
			}
			
			if (monster != null)
			{
				process += 0.15f;
			}

			if (monsterAttackAudioClip != null)
			{
				process += 0.1f;
			}
			
			return process;
		}
		
		public void FinishInit()
		{
			// show() is called here because OnEnable skips it while InitOK is still false.
			show();
			
			// mount resources
			scene.transform.root.parent = this.transform;
			gui.transform.root.parent = this.transform;
			
			// play pose animation
			warrior.animation.Play("Pose");
			assassin.animation.Play("Pose");
			sorceress.animation.Play("Pose");
			
			// play monster attack
			string curMonsterAnimClipName = "Attack_001";
			monster.animation.Play(curMonsterAnimClipName);
			// The local shadows the field; the field is what handleMonsterAnimEventTriggered
			// checks to tell the attack from idle.
			this.curMonsterAnimClipName = curMonsterAnimClipName;
			
			AnimationListener animationListener = monster.GetComponent<AnimationListener>();
			// maybe not needed, since this only occurs once when we load resource
			if (animationListener == null)
			{
				animationListener = monster.AddComponent<AnimationListener>();
			}
			animationListener.RegisterAnimationTriggerDelegate(handleMonsterAnimEventTriggered);
			
			// play camera animation
			string cameraAnimClipName = "Start";
			OlympusDebug.Assert(cameraAnimNames.ContainsKey(cameraAnimClipName));
			// Start is a logical key filled by collectAnimClipNames from a clip whose name
			// contains Start; the assert catches a scene without such a clip.
			cameraAnim.Play(cameraAnimNames[cameraAnimClipName]);
			curCameraAnimClipName = cameraAnimClipName;
			
			animationListener = cameraAnim.gameObject.GetComponent<AnimationListener>();
			// maybe not needed, since this only occurs once when we load scene
			if (animationListener == null)
			{
				animationListener = cameraAnim.gameObject.AddComponent<AnimationListener>();
			}
			animationListener.RegisterAnimationTriggerDelegate(handleCameraAnimEnded);
			
			OlympusDebug.Assert(positionAnim.clip != null);
			string positionAnimClipName = positionAnim.clip.name;
			// The position animation plays its default clip rather than a mapped key.
			positionAnim.Play(positionAnimClipName);
			
		}
		
		public void HandleOnLoginCharacter()
		{
		}

		#region PRIVATE_METHODS
		private void show()
		{
			scene.SetActive(true);
			gui.SetActive(true);
			
			warrior.SetActive(true);
			assassin.SetActive(true);
			sorceress.SetActive(true);
			monster.SetActive(true);
		}
		
		private void hide()
		{
			scene.SetActive(false);
			gui.SetActive(false);
			
			warrior.SetActive(false);
			assassin.SetActive(false);
			sorceress.SetActive(false);
			monster.SetActive(false);
		}

		private void loadCharacter(string refKey, RoleType role, ref CharacterResource resource)
		{
			// The role's default model and weapon are loaded along with the Pose clip that
			// FinishInit plays.
			string model = CharacterResource.GetDefaultCharacterModelName(role);
			string weapon = CharacterResource.GetDefaultWeaponName(role);
			resource = new CharacterResource(model, weapon, false);
			resource.AddAnimationClip("Pose");
			// A ref parameter cannot be used inside a lambda, so the wrapper is copied into this
			// local for the completion callback.
			CharacterResource theResource = resource;
			resource.OnComplete += () => {
				if (role == RoleType.Warrior)
				{
					warrior = theResource.Resource;
				}
				else if (role == RoleType.Assassin)
				{
					assassin = theResource.Resource;
				}
				else if (role == RoleType.Sorceress)
				{
					sorceress = theResource.Resource;
				}
				
				mountCharacter(theResource.Resource, refKey);
			};
		}
		
		private void loadMonster()
		{
			GameObjectRef sceneRef = scene.GetComponent<GameObjectRef>();
			// The scene's Monster placeholder supplies the name of the model to load and is later
			// replaced by that model in mountCharacter.
			GameObject rawMonster = sceneRef["Monster"];
			OlympusDebug.Assert(rawMonster != null);
			monsterResource = new CharacterResource(rawMonster.name);
			monsterResource.AddAnimationClip("Attack_001");
			monsterResource.AddAnimationClip("Combat_Idle");
			monsterResource.OnComplete += () => {
				monster = monsterResource.Resource;
				
				mountCharacter(monster, "Monster");
			};
		}
		
		// replace the placeholder in the scene with the loaded character
		private void mountCharacter(GameObject theChar, string refKey)
		{
			GameObjectRef sceneRef = scene.GetComponent<GameObjectRef>();
			GameObject placeholder = sceneRef[refKey];
			OlympusDebug.Assert(placeholder != null);
			
			theChar.transform.parent = placeholder.transform.parent;
			theChar.transform.localPosition = placeholder.transform.localPosition;
			theChar.transform.localRotation = placeholder.transform.localRotation;
			theChar.transform.localScale = placeholder.transform.localScale;
			
			// role models can be clicked, copy collider and button message from placeholder
			if (refKey == "WarriorModel" || refKey == "AssassinModel" || refKey == "SorceressModel")
			{
				// The loaded model's Bip01 bone gets a CapsuleCollider and UIButtonMessage copied
				// from the placeholder, so clicks reach the same target and function; the
				// placeholder must carry both components and the model must have a Bip01 child.
				GameObject bone = theChar.transform.Find("Bip01").gameObject;
				
				CapsuleCollider boneCollider = bone.AddComponent<CapsuleCollider>();
				CapsuleCollider placeholderCollider = placeholder.GetComponent<CapsuleCollider>();
				boneCollider.isTrigger = placeholderCollider.isTrigger;
				boneCollider.center = placeholderCollider.center;
				boneCollider.radius = placeholderCollider.radius;
				boneCollider.height = placeholderCollider.height;
				boneCollider.direction = placeholderCollider.direction;
				
				UIButtonMessage boneButtonMessage = bone.AddComponent<UIButtonMessage>();
				UIButtonMessage placeholderButtonMessage = placeholder.GetComponent<UIButtonMessage>();
				boneButtonMessage.functionName = placeholderButtonMessage.functionName;
				boneButtonMessage.target = placeholderButtonMessage.target;
			}
			
			// Taking the placeholder's name and replacing its GameObjectRef entry lets later
			// lookups by refKey find the loaded model before the placeholder is destroyed.
			theChar.name = placeholder.name;
			sceneRef[refKey] = theChar;
			Destroy(placeholder);
		}
		
		//collect anim clip names
		private void collectAnimClipNames(Animation anim, Dictionary<string, string> names)
		{
			// Maps logical keys to the animation's real clip names by substring, so a clip named
			// Cam_BaseToWarrior is stored under BaseToWarrior. The else-if order decides which key
			// a clip gets, clips matching nothing are skipped, and Dictionary.Add throws if two
			// clips map to the same key.
			string WarriorStr = RoleType.Warrior.ToString();
			string AssassinStr = RoleType.Assassin.ToString();
			string SorceressStr = RoleType.Sorceress.ToString();
			
			foreach (AnimationState animState in anim)
			{
				string clipName = animState.clip.name;
				
				if(clipName.Contains(WarriorStr) && clipName.Contains("BaseTo"))
				{
					names.Add("BaseToWarrior", clipName);
				}
				else if(clipName.Contains(WarriorStr) && clipName.Contains("ToBase"))
				{
					names.Add("WarriorToBase", clipName);
				}
				else if(clipName.Contains(AssassinStr) && clipName.Contains("BaseTo"))
				{
					names.Add("BaseToAssassin", clipName);
				}
				else if(clipName.Contains(AssassinStr) && clipName.Contains("ToBase"))
				{
					names.Add("AssassinToBase", clipName);
				}
				else if(clipName.Contains(SorceressStr) && clipName.Contains("BaseTo"))
				{
					names.Add("BaseToSorceress", clipName);
				}
				else if(clipName.Contains(SorceressStr) && clipName.Contains("ToBase"))
				{
					names.Add("SorceressToBase", clipName);
				}
				else if (clipName.Contains("Start"))
				{
					names.Add("Start", clipName);
				}
			}
		}
		#endregion
		
		#region PRIVATE_META
		private void handleLoginCharacter()
		{
			// 发送开始战斗的消息
			NetworkCore.Instance.Send(SolriVio.Message.MissionStart.Build(0));
			AppCPAWrapper.Instance.OnLogin(LoginCharacter.Instance.Account);
		}
		
		private void handleMissionStart()
		{
			GameStageManager.Instance.ChangeStage(StageTag.Mission);
		}
		
		private void handleMonsterAnimEventTriggered(AnimationEventBase e)
		{
			// play attack
			if (!curMonsterAnimClipName.Equals("Attack_001"))
			{
				return;
			}
			
			// play attack sound
			if (AnimationEventHelper.TriggerSoundEvent(e))
			{
				var sound = e as AnimationEventSound;
				// Any sound event during the attack must name the loaded monster clip, which is
				// then played.
				OlympusDebug.Assert(sound.sound.Equals(monsterAttackAudioClip.name));
				
				AudioPlayer.PlaySound(monsterAttackAudioClip);
			}
			// if attack finished play idle animation
			else if (AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				string curMonsterAnimClipName = "Combat_Idle";
				monster.animation.Play(curMonsterAnimClipName);
				this.curMonsterAnimClipName = curMonsterAnimClipName;
				
				guiBehaviour.ShowControls(true);
				
				// must put it here, because before camera animation finished, player can't draw role
				sceneBehaviour.OnClickedRoleModel += role => {
					guiBehaviour.SelectRole(role);
				};
			}
		}
		
		private void handleCameraAnimEnded(AnimationEventBase e)
		{
			if (!AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				return;
			}
			
			// if current animation is BaseToRole, alreay displayed, so do nothing	
			if (firstSelect)
			{
				return;
			}
			
			// cur animation is RoleToBase, need play BaseToRole
			// only when current animation name contains ToBase
			if (curCameraAnimClipName.Contains("ToBase"))
			{
				string camClipName = "BaseTo" + curRole.ToString();
				playCameraAnim(camClipName);
				playPositionAnim(camClipName);
			}
		}
		
		private void handleSelectRole(RoleType role)
		{
			// display role anim
			if (firstSelect)
			{
				string camClipName = "BaseTo" + role.ToString();
				playCameraAnim(camClipName);
				playPositionAnim(camClipName);
				
				firstSelect = false;
				curRole = role;
			}
			// hide role anim by display RoleToBase
			// auto show selected role then
			else
			{
				string camClipName = curRole.ToString() + "ToBase";
				playCameraAnim(camClipName);
				playPositionAnim(camClipName);
				
				curRole = role;
			}
		}
		
		private void handleClickBack()
		{
			// Setting firstSelect back makes the ending ToBase clip stop at base, and the next
			// role choice again plays base-to-role directly; curRole keeps the last role.
			firstSelect = true;
			
			string clipName = curRole.ToString() + "ToBase";
			playCameraAnim(clipName);
			playPositionAnim(clipName);
		}
		
		private void playCameraAnim(string clipName)
		{
			OlympusDebug.Assert(cameraAnimNames.ContainsKey(clipName));
			cameraAnim.Play(cameraAnimNames[clipName]);
			// The logical key, not the real clip name, is stored, since handleCameraAnimEnded
			// tests it for ToBase.
			curCameraAnimClipName = clipName;
		}
		
		private void playPositionAnim(string clipName)
		{
			OlympusDebug.Assert(positionAnimNames.ContainsKey(clipName));
			// Camera and position clips share the same logical keys, so both animations switch
			// together.
			positionAnim.Play(positionAnimNames[clipName]);
		}
		#endregion
		
		public event Action OnLoginCharacter;
		
		#region PRIVATE_DATA
		// scene resources
		private GameObject scene;
		
		// gui resources
		private GameObject gui;
		
		// character resources, just use for display
		private GameObject warrior; 
		private GameObject assassin;
		private GameObject sorceress;
		
		// monster, play 'Attack_001' repeatlyand 'Combat_Idle' at last
		private GameObject monster;
		
		// sounds
		private AudioClip monsterAttackAudioClip;
		
		// resource wrappers
		private SceneResource					sceneResource;
		private GUIResource 					guiResource;
		private CharacterResource 				warriorResource;
		private CharacterResource				assassinResource;
		private CharacterResource				sorceressResource;
		private CharacterResource 				monsterResource;
		private AudioClipResource				monsterAttackAudioClipResource;
		
		// monster current anim clip
		private string curMonsterAnimClipName;
		
		// self
		private CreateCharacterGUIBehaviour guiBehaviour;
		
		private CreateCharacterSceneBehaviour sceneBehaviour;
	
		/// <summary>
		/// Role whose model the camera is showing or moving toward; only meaningful after a first
		/// selection.
		/// </summary>
		private RoleType curRole;
		
		private bool firstSelect;
		#endregion
		
		#region PRIVATE_ANIMATION_DATA
		private Animation cameraAnim;
		private Dictionary<string, string> cameraAnimNames;
		/// <summary>
		/// Logical key of the last camera clip started, such as Start or WarriorToBase.
		/// </summary>
		private string curCameraAnimClipName;
		private Animation positionAnim;
		private Dictionary<string, string> positionAnimNames;
		#endregion
	}
}
