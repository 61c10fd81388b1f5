/*
 * Runs the trial-site stage. It loads the "TrialSite01" scene and the "MainGame" GUI in parallel
 * and asks the server for challenge opponents. Each opponent model loads asynchronously when the
 * character reports a change in a slot. The model is cached by slot index and placed on that
 * slot's PlayerN scene marker once the scene exists. Models and the panel are hidden while another
 * GUI panel or an overlay stage is shown. Clicking an undefeated opponent starts a chain: opponent
 * info request, then formation request, then formation panel, then StartChallenge. The expected
 * call order is StartInit, polling GetInitProcess until it reaches 1, then FinishInit.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Timers;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;

using UObject = UnityEngine.Object;

#pragma warning disable 169,414

namespace SolriVio.Client.Olympus
{
	[ShowCharacter]
	[ShowOtherCharacters]
	[ShowCharacterName]
	public class TrialSiteStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage, IOverlayableStage
	{
		public bool InitOK
		{
			// True only after both load callbacks in StartInit have run.
			get { return (null != scene) && (null != gui); }
		}
		
		/// <summary>
		/// Set from the scene's "Center" marker when the scene finishes loading; until then it is
		/// the zero vector.
		/// </summary>
		public Vector3 SceneCenter { get; private set; }
		
		public GameObject Scene { get { return scene; } }
		
		public event Action OnLoginCharacter = null;
		
		private void Awake()
		{
			scene = null;
			gui = null;
			// The configured opponent count sets the length of both slot arrays and the number of
			// PlayerN markers read from the scene.
			maxOpponentNum = TrialSiteCore.Instance.TrialSiteConfig.OpponentNum;
			opponentTransforms = new List<Transform>();
			opponentResources = new List<CharacterResource>();
			cachedOpponentResources = new List<CharacterResource>();
			defeatedShader = ShadersLoader.GetShader("GreyOutline");
		}
		
		/// <summary>
		/// Expects StartInit to have run and the scene to be loaded, because scene, sceneResource
		/// and guiResource are used without checks.
		/// </summary>
		public void Dispose()
		{
			OnLoginCharacter = null;
			scene.GetComponent<TrialSiteSceneBehaviour>().OnClickedOpponent -= handleOnClickOpponent;
			if (null != trialSiteGUIBehaviour)
			{
				trialSiteGUIBehaviour.Dispose();
			}
			// Only the array references are dropped here. Models that setOpponent placed under
			// opponentsParent are destroyed along with it below.
			loadedOpponents = null;
			loadedOpponentSurfaces = null;
			foreach (var resource in opponentResources) { resource.Release(); }
			opponentResources.Clear();
			// Cached resources belong to opponent sets discarded by an earlier reset; they are
			// released only at this point.
			foreach (var resource in cachedOpponentResources) { resource.Release(); }
			cachedOpponentResources.Clear();
			sceneResource.Release();
			guiResource.Release();
			if(null != opponentsParent) { Destroy(opponentsParent); }
			deregisterEventHandlers();
		}
		
		public void StartInit()
		{
			// attach event handlers
			registerEventHandlers();
			
			//发送网络消息，请求挑战对手的初始数据
			NetworkCore.Instance.Send(RequestChallengeOpponents.Build(), null);
			OlympusDebug.Log("TrialSite", "Requesting TrialSite challenge opponents msg sent.");
			
			sceneResource = new SceneResource("TrialSite01");
			sceneResource.OnComplete += () =>
			{
				scene = sceneResource.Resource;
				TrialSiteSceneBehaviour sceneBehaviour = scene.AddComponent<TrialSiteSceneBehaviour>();
				sceneBehaviour.OnClickedOpponent += handleOnClickOpponent;
				GameObjectRef sceneComp = scene.GetComponent<GameObjectRef>();
				// Markers are numbered from 1 (Player1..PlayerN) but stored from slot 0. They are
				// hidden so only loaded models are visible, and each one must exist.
				for (int i = 1; i <= maxOpponentNum; ++i)
				{
					GameObject goOpponentRef = sceneComp["Player" + i];
					OlympusDebug.Assert(null != goOpponentRef);
					opponentTransforms.Add(goOpponentRef.transform);
					goOpponentRef.SetActive(false);
				}
				// Places models that finished loading before the scene; setOpponent was skipped
				// for them at that time.
				if (null != loadedOpponents)
				{
					for (int i = 0; i < loadedOpponents.Length; ++i)
					{
						if (null != loadedOpponents[i])
						{
							setOpponent(loadedOpponents[i], i);
						}
					}
				}
				SceneCenter = sceneComp["Center"].transform.position;
			};
			guiResource = new GUIResource("MainGame");
			guiResource.OnComplete += () =>
			{
				// gui is the TrialSite panel's object, not the MainGame root, although the root is
				// the object activated here.
				trialSiteGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TrialSite) as TrialSiteGUIBehaviour;
				gui = trialSiteGUIBehaviour.gameObject;	
				guiResource.Resource.SetActive(true);
			};
		}

		public float GetInitProcess()
		{
			// Each of the two loads counts for half, so the result is 0, 0.5 or 1.
			float process = 0;
			if (null != scene) { process += .5f; }
			if (null != gui) { process += .5f; }
			
			return process;
		}
		
		public void FinishInit()
		{
			// Reparenting the roots under this stage means that deactivating the stage object, as
			// OnOverlayStageAdded does, also hides the scene and GUI.
			scene.transform.root.parent = transform;
			gui.transform.root.parent = transform;
			gui.SetActive(true); scene.SetActive(true);
			
			// Clears any click lock and shows the models that are already loaded.
			challengeLocked = false;
			showOpponents();
			trialSiteGUIBehaviour.Init();
		}
		
		public void OnOverlayStageAdded(IInGameStage stage)
		{
			// The overlaying stage's login event re-requests opponents through
			// HandleOnLoginCharacter, so the list is refreshed after a re-login.
			stage.OnLoginCharacter += HandleOnLoginCharacter;
			gameObject.SetActive(false);
		}
		
		public void OnOverlayStageRemoved()
		{
			//显示GUIManage中可能避免的东西
			gameObject.SetActive(true);
			// With a panel still open, the GUI and models stay hidden; handleOnGUIPanelDisappear
			// restores them once the panel closes.
			if (!GUIManager.Instance.HasGUI)
			{
				MainGameGUIBehaviour.Instance.DisableBackground(false);
				gui.SetActive(true);
				showOpponents();
			}
		}
		
		public void HandleOnLoginCharacter()
		{
			//发送网络消息，请求挑战对手的初始数据
			NetworkCore.Instance.Send(RequestChallengeOpponents.Build(), null);
			OlympusDebug.Log("TrialSite", "Requesting TrialSite challenge opponents msg sent.");
		}
		
		// 发送开始战斗消息之前操作
		public void StartChallenge()
		{
			Character cc = GameWorld.Instance.CurrentCharacter;
			string[] opponentUIDs = cc.ChallengeOpponentUIDs;
			if (null == opponentUIDs || selectOpponentIndex >= opponentUIDs.Length) { return; }
			string opponentUID = opponentUIDs[selectOpponentIndex];
			if (string.IsNullOrEmpty(opponentUID)) { return; }
			OperationCore.Instance.DoOnlineOperation(OperationType.ChallengeStart, ChallengeStart.Build(opponentUID));
		}
		
		/// <summary>
		/// True only when the slot array covers every current opponent and the GUI shows the slot
		/// of the opponent with the lowest Force.
		/// </summary>
		public bool IsOpponentLoaded()
		{
			Character cc = GameWorld.Instance.CurrentCharacter;
			if (null == cc) { return false; }
			if (null == loadedOpponents || loadedOpponents.Length < cc.ChallengeOpponents.Length) { return false; }
			if (null == trialSiteGUIBehaviour) { return false; }
			int minForceOpponentIndex = getMinForceOpponentIndex();
			if (!trialSiteGUIBehaviour.IsGoOpponentActive(minForceOpponentIndex)) { return false; }
			return true;
		}
		
		/// <summary>
		/// Call only after IsOpponentLoaded returns true, because the slot can be empty and the
		/// index can be -1.
		/// </summary>
		public GameObject GetMinForceOpponent()
		{
			return loadedOpponents[getMinForceOpponentIndex()];
		}
		
		/// <summary>
		/// Finds the lowest Force by linear scan. Ties keep the earlier index, and the scan stops
		/// at the first null entry, so forces [500, 300, null, 100] give index 1. Returns -1 when
		/// there is no character or no opponents.
		/// </summary>
		private int getMinForceOpponentIndex()
		{
			Character cc = GameWorld.Instance.CurrentCharacter;
			if (null == cc) { return -1; }
			ChallengeCharacter[] opponents = cc.ChallengeOpponents;
			if (null == opponents || opponents.Length <= 0) { return -1; }
			int minForceOpponentIndex = 0;
			int minForce = opponents[0].Force;
			for (int i = 1; i < opponents.Length; ++i)
			{
				if (null == opponents[i]) { break; }
				if (opponents[i].Force < minForce)
				{
					minForceOpponentIndex = i;
					minForce = opponents[minForceOpponentIndex].Force;
				}
			}
			return minForceOpponentIndex;
		}
			
		private void loadOpponent(int index, Action<GameObject> todo)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			OlympusDebug.Assert(null != character);
			ChallengeCharacter[] opponents = character.ChallengeOpponents;
			OlympusDebug.Assert(null != opponents && opponents.Length > index);
			
			ChallengeCharacter opponent = opponents[index];
			string uid = opponent.UID;
			// An opponent counts as defeated if its UID appears in the character's defeated list.
			bool defeated = Array.IndexOf(GameWorld.Instance.CurrentCharacter.DefeatedChallengeOpponentUIDs, opponent.UID) != -1;
			CharacterResource cr = new CharacterResource(opponent.Surface);
			cr.ShowShadow(true);
			if (!defeated)
			{
				// Defeated opponents load only the "Failed" clip, which matches the animation
				// showOpponent picks for them.
				cr.AddAnimationClip("Idle", false);
			}
			cr.AddAnimationClip("Failed", false);
			// The resource is tracked at once, so a reset or Dispose still handles it while
			// loading is pending.
			opponentResources.Add(cr);
			cr.OnComplete += () => 
			{	
				if (null == character.ChallengeOpponents 
				    || null == character.ChallengeOpponents[index] 
				    || !character.ChallengeOpponents[index].UID.Equals(uid))
				{
					Destroy(cr.Resource);
					return;
				}
				cacheLoadedOpponentSurface(opponent.Surface, index);
				if (null != todo) { todo(cr.Resource); }
			};
		}
		
		private bool isOpponentLoaded(int index)
		{
			if (null != loadedOpponents && index >= 0 && index < loadedOpponents.Length)
			{
				GameObject opponent = loadedOpponents[index];
				if (null != opponent)
				{
					return true;
				}
			}
			return false;
		}
		
		private void showOpponents()
		{
			// Empty slots are skipped inside showOpponent.
			if (null != loadedOpponents)
			{
				for (int i = 0; i < loadedOpponents.Length; ++i)
				{
					showOpponent(i);
				}
			}
		}
		
		private void hideOpponents()
		{
			if (null != loadedOpponents)
			{
				for (int i = 0; i < loadedOpponents.Length; ++i)
				{
					GameObject opponent = loadedOpponents[i];
					if (null == opponent) { continue; }
					opponent.SetActive(false);
				}
			}
			// Also clears the opponent info on the panel; this needs the panel to be loaded.
			trialSiteGUIBehaviour.HideOpponents();
		}
		
		private void showOpponent(int index)
		{
			showOpponent(index, true);
		}
		
		/// <summary>
		/// Even when show is false, the animation, shader and panel info are still updated, so the
		/// model looks right when shown later. A clip plays only if it exists and isn't already
		/// playing, so repeated calls don't restart it.
		/// </summary>
		private void showOpponent(int index, bool show)
		{
			if (null == loadedOpponents || index < 0 || index >= loadedOpponents.Length) { return; }
			GameObject opponent = loadedOpponents[index];
			if (null == opponent) { return; }
			opponent.SetActive(show);
			Character character = GameWorld.Instance.CurrentCharacter;
			if (null == character) { return; }
			string[] opponentUIDs = character.ChallengeOpponentUIDs;
			if (null == opponentUIDs || index >= opponentUIDs.Length) { return; }
			string opponentUID = opponentUIDs[index];
			if (string.IsNullOrEmpty(opponentUID)) { return; }
			bool defeated = Array.IndexOf(character.DefeatedChallengeOpponentUIDs, opponentUID) != -1;
			string animationName = defeated ? "Failed" : "Idle";
			Animation anim = opponent.animation;
			if (null != anim && null != anim[animationName] && !anim.IsPlaying(animationName))
			{
				anim.Play(animationName);
			}
			if (defeated)
			{
				setOpponentShader(opponent, defeatedShader);
			}
			displayOpponentInfo(index);
		}
		
		private void displayOpponentInfo(int index)
		{
			if (null != trialSiteGUIBehaviour) 
			{
				trialSiteGUIBehaviour.RedrawOpponent(index); 
			}
		}
		
		private void setOpponentShader(GameObject opponent, Shader shader)
		{
			if (null == opponent) { return; }
			SkinnedMeshRenderer renderer = opponent.GetComponentInChildren<SkinnedMeshRenderer>();
			if (null == renderer) { return; }
			// In Unity, reading .material gives this renderer its own material instance, so the
			// shader change affects only this model. Only the first SkinnedMeshRenderer found is
			// changed.
			renderer.material.shader = shader;
		}
		
		/// <summary>
		/// Copies the marker's local pose, capsule collider and UIButtonMessage onto the model, so
		/// clicking the model works like clicking the marker. The marker must carry both
		/// components.
		/// </summary>
		private void setOpponent(GameObject opponent, int index)
		{
			OlympusDebug.Assert(index >= 0 && index < opponentTransforms.Count);
			ensureOpponentsParent();
			opponent.transform.parent = opponentsParent.transform;
			Transform opponentTransform = opponentTransforms[index];
			opponent.transform.localPosition = opponentTransform.localPosition;
			opponent.transform.localRotation = opponentTransform.localRotation;
			// The inverse of the parent's scale keeps the model's own size steady. For example, a
			// 16:9 screen gives a parent scale of 1.185 and a model scale of 0.844, a product of
			// 1. Positions are still scaled, so wider screens spread the opponents further apart.
			float scale = 1f/opponentsParent.transform.localScale.x;
			opponent.transform.localScale = new Vector3(scale, scale, scale);
			CapsuleCollider origCollider = opponentTransform.gameObject.GetComponent<CapsuleCollider>();
			CapsuleCollider collider = opponent.AddComponent<CapsuleCollider>();
			collider.isTrigger = origCollider.isTrigger;
			collider.center = origCollider.center;
			collider.radius = origCollider.radius;
			collider.height = origCollider.height;
			collider.direction = origCollider.direction;
			UIButtonMessage origMessage = opponentTransform.gameObject.GetComponent<UIButtonMessage>();
			UIButtonMessage message = opponent.AddComponent<UIButtonMessage>();
			message.target = origMessage.target;
			message.functionName = origMessage.functionName;
			message.trigger = origMessage.trigger;
			message.includeChildren = origMessage.includeChildren;
		}
		
		private void ensureOpponentsParent()
		{
			if (null == opponentsParent)
			{
				opponentsParent = new GameObject("OpponentsParent");
				opponentsParent.transform.parent = this.transform;
				opponentsParent.transform.localPosition = Vector3.zero;
				opponentsParent.transform.localRotation = Quaternion.identity;
				// Aspect ratio divided by 1.5: a 3:2 screen gives 1, 1920x1080 gives about 1.185,
				// and 4:3 gives about 0.889.
				float scale = (float)Screen.width/ Screen.height / 1.5f;
				opponentsParent.transform.localScale = new Vector3(scale, scale, scale);
			}	
		}
		
		private void cacheLoadedOpponent(GameObject opponent, int index)
		{
			// Slots are created lazily at the configured size, and a model already in the slot is
			// destroyed before it is replaced.
			if (null == loadedOpponents) { loadedOpponents = new GameObject[maxOpponentNum]; }
			OlympusDebug.Assert(index < loadedOpponents.Length);
			GameObject origOpponent = loadedOpponents[index];
			if (null != origOpponent) { Destroy(origOpponent); }
			loadedOpponents[index] = opponent;
		}
		
		private void cacheLoadedOpponentSurface(uint surface, int index)
		{ 
			if (null == loadedOpponentSurfaces) { loadedOpponentSurfaces = new uint[maxOpponentNum]; }
			OlympusDebug.Assert(index < loadedOpponentSurfaces.Length);
			loadedOpponentSurfaces[index] = surface;
		}
		
		private void handleAddStageToOverlay()
		{
			gui.SetActive(false);
			hideOpponents();
		}
		
		private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
		{
			// The hide and restore handlers for panels react only while this stage is current.
			if (!GameStageManager.Instance.IsAtStage(StageTag.TrialSite)) { return; }
			gui.SetActive(false);
			hideOpponents();
		}
		
		private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
		{
			if (!GameStageManager.Instance.IsAtStage(StageTag.TrialSite)) { return; }
			gui.SetActive(true);
			gui.GetComponent<TrialSiteGUIBehaviour>().Refresh();
			showOpponents();
		}
		
		private void handleOnShouldRefreshChallengeOpponents()
		{
			NotifyCore.DisplayTextNotify("■ 新的一天已到来，挑战对手将在下次进入试炼场时自动刷新 ■");
		}
		
		/// <summary>
		/// Ends the refresh operation and destroys every model. Models are deactivated first
		/// because Unity's Destroy waits until the end of the frame. Surfaces are forgotten too, so
		/// the next change event reloads each slot.
		/// </summary>
		private void handleOnChallengeOpponentsReset()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RefreshChallengeOpponents);
			if (null != loadedOpponents)
			{
				foreach (var opponent in loadedOpponents)
				{
					if (null != opponent) 
					{ 
						opponent.SetActive(false);
						Destroy(opponent); 
					}
				}
				loadedOpponents = null;
			}
			if (null != loadedOpponentSurfaces)
			{
				loadedOpponentSurfaces = null;
			}
			if (null != gui)
			{
				gui.GetComponent<TrialSiteGUIBehaviour>().HideOpponents();
			}
			// Resources are moved to the cached list instead of being released; Dispose releases
			// them.
			cachedOpponentResources.AddRange(opponentResources);
			opponentResources.Clear();
		}
		
		private void handleOnChallengeOpponentChanged(int index)
		{
			if (isOpponentLoaded(index))
			{
				Character cc = GameWorld.Instance.CurrentCharacter;
				OlympusDebug.Assert(null != cc);
				ChallengeCharacter[] opponents = cc.ChallengeOpponents;
				OlympusDebug.Assert(null != opponents && index < opponents.Length);
				ChallengeCharacter opponent = opponents[index];
				OlympusDebug.Assert(null != opponent);
				OlympusDebug.Assert(null != loadedOpponentSurfaces && index < loadedOpponentSurfaces.Length);
				// If the slot's model has the same surface, only its info is redrawn, and the
				// model is reused even when the UID differs.
				if (loadedOpponentSurfaces[index] == opponent.Surface)
				{
					displayOpponentInfo(index);
					return;
				}
			}
			// The callback caches the model and places it if the scene exists. While this stage is
			// current, it shows the model only if no GUI panel is open.
			loadOpponent(index, (GameObject o) => 
			{
				cacheLoadedOpponent(o, index);
				if (null != scene)
				{
					setOpponent(o, index);
				}
				if (GameStageManager.Instance.IsAtStage(StageTag.TrialSite))
				{
					showOpponent(index, !GUIManager.Instance.HasGUI);
				}
			});
		}
		
		private void handleOnClickOpponent(GameObject opponent)
		{
			// The newbie-guide event fires on every click, before any check can reject it.
			NewbieGuideMonitor.Instance.FireClickOpponentEvent();
			if (challengeLocked) { return; }
			Character character = GameWorld.Instance.CurrentCharacter;
			if (null == character || character.ChallengeTimes < 1)
			{
				NotifyCore.DisplayTextNotify("■ 剩余挑战次数不足 ■");
				return;
			}
			if (character.IsInChallengeCooling) { return; }
			OlympusDebug.Assert(null != loadedOpponents);
			// Clicks deliver the model itself, which is found by identity in the slot array.
			int opponentIndex = Array.IndexOf(loadedOpponents, opponent);
			OlympusDebug.Assert(-1 != opponentIndex);
			string[] opponentUIDs = character.ChallengeOpponentUIDs;
			if(null == opponentUIDs || opponentIndex >= opponentUIDs.Length) { return; }
			string opponentUID = opponentUIDs[opponentIndex];
			if (string.IsNullOrEmpty(opponentUID)) { return; }
			if (Array.IndexOf(character.DefeatedChallengeOpponentUIDs, opponentUID) != -1)
			{
				NotifyCore.DisplayTextNotify("■ 已战胜该对手 ■");
				return;
			}
			selectOpponentIndex = opponentIndex;
			OperationCore.Instance.DoOnlineOperation(OperationType.RequestPVPOppoentInfo, RequestPVPOppoentInfo.Build(opponentUID, CombatSource.TrialSite));
			// The lock blocks further clicks until a timer callback clears it, so quick repeat
			// clicks send a single info request.
			challengeLocked = true;
			SolriVio.Base.Timer.SetTimer(1000, (object sender, ElapsedEventArgs e) => {challengeLocked = false;}, false);
		}
		
		private void handleOnChallengeSucceeded(string opponentUID)
		{
		}
		
		private void handleOnPreStartCombat(Action todo)
		{
			if (CombatMonitor.Instance.CombatSource == CombatSource.TrialSite)
			{
				OperationCore.Instance.CompleteOnlineOperation(OperationType.ChallengeStart);
				GUIManager.Instance.CloseGUI(GUIPanel.TrialSiteFormation, true);
			}
			if (null != todo) { todo(); }
		}
		
		private void handleCombatEnded(CombatSource source, CombatResult result)
		{
			if (result == CombatResult.AttackerWin)
			{
				GUIManager.Instance.OpenGUI(GUITab.ForceComparison);
			}
			// The refresh cost is redrawn after every result, not only after wins.
			trialSiteGUIBehaviour.RedrawRefreshCost();
		}
		
		private void handleOnPVPOppoentInfoEnd()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestPVPOppoentInfo);
			Character cc = GameWorld.Instance.CurrentCharacter;
			if (null == cc) { return; }
			// Requests the formation only if none is stored yet; when the reply arrives,
			// handleOnFormationForMissionEnd opens the same panel.
			if (null == cc.FormationForMission)
			{
				OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build());
			}
			else
			{
				GUIManager.Instance.OpenGUI(GUITab.TrialSiteFormation);
			}
		}
		
		private void handleOnFormationForMissionEnd()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);
			GUIManager.Instance.OpenGUI(GUITab.TrialSiteFormation);
		}
		
		private void handleOnChallengeReward(Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			// Only fills the reward panel with data; it does not open the panel.
			CombatRewardPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
			behaviour.SetRewardInfo(propRewards, itemRewards);
		}
		
		private void registerEventHandlers()
		{
			CombatMonitor.Instance.OnPreStartCombat += handleOnPreStartCombat;
			CombatMonitor.Instance.OnCombatEnded += handleCombatEnded;
			GameStageManager.Instance.OnPreAddStageToOverlay += handleAddStageToOverlay;
			GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;
			// Stage-wide events are always attached, but character events are attached only if a
			// character exists at this point. The deregistration method follows the same rule.
			Character cc = GameWorld.Instance.CurrentCharacter;
			if(null == cc) { return; }
			cc.OnChallengeOpponentsReset += handleOnChallengeOpponentsReset;
			cc.OnChallengeOpponentChanged += handleOnChallengeOpponentChanged;
			cc.OnShouldRefreshChallengeOpponents += handleOnShouldRefreshChallengeOpponents;
			cc.OnChallengeSucceeded += handleOnChallengeSucceeded;
			cc.OnPVPOppoentInfoEnd += handleOnPVPOppoentInfoEnd;
			cc.OnChallengeReward += handleOnChallengeReward;
			cc.OnFormationForMissionEnd += handleOnFormationForMissionEnd;
		}
		
		private void deregisterEventHandlers()
		{
			CombatMonitor.Instance.OnPreStartCombat -= handleOnPreStartCombat;
			CombatMonitor.Instance.OnCombatEnded -= handleCombatEnded;
			GameStageManager.Instance.OnPreAddStageToOverlay -= handleAddStageToOverlay;
			GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
			GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;
			Character cc = GameWorld.Instance.CurrentCharacter;
			if(null == cc) { return; }
			cc.OnChallengeOpponentsReset -= handleOnChallengeOpponentsReset;
			cc.OnChallengeOpponentChanged -= handleOnChallengeOpponentChanged;
			cc.OnShouldRefreshChallengeOpponents -= handleOnShouldRefreshChallengeOpponents;
			cc.OnChallengeSucceeded -= handleOnChallengeSucceeded;
			cc.OnPVPOppoentInfoEnd -= handleOnPVPOppoentInfoEnd;
			cc.OnChallengeReward -= handleOnChallengeReward;
			cc.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
		}

		private GameObject scene = null;
		private GameObject gui = null;
		private TrialSiteGUIBehaviour trialSiteGUIBehaviour = null;
		private int maxOpponentNum = 0;
		/// <summary>
		/// The slot chosen by the last accepted click; StartChallenge reads it.
		/// </summary>
		private int selectOpponentIndex = 0;
		/// <summary>
		/// Indexed by opponent slot, like loadedOpponentSurfaces and the character's
		/// ChallengeOpponents; it is null until the first model loads and again after a reset.
		/// </summary>
		private GameObject[] loadedOpponents = null;
		private uint[] loadedOpponentSurfaces = null;
		private GameObject opponentsParent = null;
		private List<Transform> opponentTransforms = null;
		private List<CharacterResource> opponentResources = null;
		private List<CharacterResource> cachedOpponentResources = null;
		private SceneResource sceneResource = null;
		private GUIResource guiResource = null;
		private Shader defeatedShader = null;
		/// <summary>
		/// Set by an accepted click and cleared by its timer or by FinishInit.
		/// </summary>
		private bool challengeLocked = false;
	}
}
