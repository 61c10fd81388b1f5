/*
 * Abstract base for a combo: a linear run of child actions for one actor, plus the effects, clips
 * and sounds they share. PreloadResource looks up the combo's animation aliases in the actor's
 * CharacterAnimations, falling back to "Default". It then lets the subclass build child actions,
 * and starts loading character animations, camera animations, sounds, normal effects and scene
 * effects. Each kind has its own ResourceLoadProcess, and the combo reports preloaded only when
 * all five finish. Update then walks childActions by childActionIndex, starting and updating the
 * current child and moving on when it finishes. Children call UpdateImmediately from their
 * animation callbacks to advance the chain. Past the last child, DidComboFinished runs and the
 * player is updated at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using StringDictionary = System.Collections.Generic.Dictionary<string, object>;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// 一段连续的动画动作描述（组合技.）
	/// 从理念上来说，普通的tween动画动作不应该被ActionCombo所控制，
	///	ActionCombo 只是对它们进行简单组合，合成顺序也是线性的.
	/// </summary>
	public abstract class ActionCombo : ActorAction
	{
		/// <summary>
		/// Combo looked up instead when the actor has no combo under the requested name.
		/// </summary>
		const string defaultComboName = "Default";

		ResourceLoadProcess characterAnimationsLoadProcess;
		ResourceLoadProcess cameraAnimationsLoadProcess;
		ResourceLoadProcess normalEffectsLoadProcess;
		ResourceLoadProcess sceneEffectsLoadProcess;
		ResourceLoadProcess soundsLoadProcess;
		/// <summary>
		/// True while PreloadResource is still setting totals and starting loads. It keeps
		/// CheckResourceLoadProcess from declaring completion when a load callback arrives before
		/// every total is set.
		/// </summary>
		bool loadTotalsPending;

		/// <summary>
		/// Loaded effect templates by name; AttachEffectToActor clones these rather than showing
		/// them. Scene effects are used directly, not cloned.
		/// </summary>
		Dictionary<string, GameObject> normalEffects;
		Dictionary<string, GameObject> sceneEffects;

		protected List<string> comboAniAliases = new List<string>();
		/// <summary>
		/// Position in childActions of the child being run; reaching childActions.Count means every
		/// child is done.
		/// </summary>
		protected int childActionIndex;
		protected Dictionary<string, AudioClip> audioClips;
		protected string comboName;
		protected List<BaseAction> childActions;
		/// <summary>
		/// Every clone made by AttachEffectToActor. They are kept until Dispose so
		/// IsAllEffectsPlayed can check them.
		/// </summary>
		protected List<GameObject> clonedEffects;

		#region abstract methods
		/// <summary>
		/// 该阶段动作做完后的回调行动.
		/// 
		/// 我们认为：一个ActionCombo通常会影响它下面的Action.
		/// 默认情况下，根据“是否对动作有影响”可以将事件分为：行动事件 | 反馈事件
		/// 行动事件：
		///	1.会影响后续战局的事件．如：HP增减．
		/// 2.比较严谨的动作衔接的事件．　如吼叫动作，会强行朝向攻击目标，并体现出来．
		/// </summary>
		protected abstract void DidComboFinished();

		/// <summary>
		/// 创建当前combo下面的所有action
		/// </summary>
		protected abstract void GenerateChildActions();

		/// <summary>
		/// 输出动作所需的资源.
		/// </summary>
		protected abstract Dictionary< string /* actor UID */, List< string > /* animation names */ > GetAnimationsTobeLoaded();
		#endregion

		public ActionCombo(StringDictionary actionData, CombatScenarioPlayer player)
			: base(actionData, player)
		{
			// "comboName" is required, since the indexer throws on a missing key.
			comboName = (string)actionData["comboName"];
			comboAniAliases = new List<string>();
			childActions = new List<BaseAction>();
			clonedEffects = new List<GameObject>();
			normalEffects = new Dictionary<string, GameObject>();
			sceneEffects = new Dictionary<string, GameObject>();
			audioClips = new Dictionary<string, AudioClip>();
			characterAnimationsLoadProcess = new ResourceLoadProcess();
			cameraAnimationsLoadProcess = new ResourceLoadProcess();
			normalEffectsLoadProcess = new ResourceLoadProcess();
			sceneEffectsLoadProcess = new ResourceLoadProcess();
			soundsLoadProcess = new ResourceLoadProcess();
		}

		#region public methods based on BaseAction
		public override void Startup()
		{
			DidActionStartup();
		}

		public override void Update()
		{
			// The state check makes the finish path run only once; later Updates skip it and stop
			// at needUpdate.
			if (CurrentState != ActionState.Finished
			    && this.canFinishCombo())
			{
				DidComboFinished();
				DidActionFinished();
				Player.UpdateImmediately();
				return;
			}

			if(!needUpdate())
			{
				return;
			}

			// The three checks are not else-ifs on purpose. A child that starts and finishes
			// inside its own Startup is started, seen as finished and skipped in one pass.
			BaseAction currentAction = childActions[childActionIndex];

			if(currentAction.CurrentState == ActionState.ResourcePreloaded)
			{
				currentAction.Startup();
			}
			if(currentAction.CurrentState == ActionState.Startup)
			{
				currentAction.Update();
			}
			if(currentAction.CurrentState == ActionState.Finished)
			{
				childActionIndex++;
				// Re-entering Update at once starts the next child, or finishes the combo, without
				// waiting for the next tick. A run of instant children recurses once per child.
				UpdateImmediately();
			}
		}

		public override void PreloadResource()
		{
			// The order matters. Aliases must exist before child actions are built and before the
			// sound, camera and effect configs are read, since all of those use comboAniAliases.
			DidPreloadResourceStart();

			/// 动作内的动画需要提前info
			GenerateComboAniAliases();

			/// 根据动作动画生成子动作.
			GenerateChildActions();

			/// 子动作需要生成需要的特效，动画片段等对象.
			foreach(BaseAction childAction in childActions)
			{
				childAction.PreloadResource();
			}

			loadTotalsPending = true;

			PreloadCharacterAnimations();

			PreloadCameraAnimations();

			PreloadSounds();

			// 分析特效资源，开始下载资源
			PreloadEffects(comboAniAliases);

			loadTotalsPending = false;
			// Needed because completion is checked only here once totals are settled. It covers
			// loads that all came back during the pending window and combos with nothing to load.
			CheckResourceLoadProcess();
		}

		public override void Dispose()
		{
			// Templates, scene effects and clones are all destroyed. Child actions are only
			// dropped from the list, not disposed here.
			foreach(GameObject ob in normalEffects.Values)
			{
				GameObject.Destroy(ob);
			}
			foreach(GameObject ob in sceneEffects.Values)
			{
				GameObject.Destroy(ob);
			}
			foreach(GameObject ob in clonedEffects)
			{
				GameObject.Destroy(ob);
			}
			normalEffects.Clear();
			sceneEffects.Clear();
			childActions.Clear();
			clonedEffects.Clear();
		}

		public override bool CanDispose()
		{
			// Disposal waits for every child to finish and for no active effect to still be
			// playing.
			if (!canFinishCombo())
			{
				return false;
			}
			if (!IsAllEffectsPlayed())
			{
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Public entry point for children, so the combo advances from inside their animation
		/// callbacks.
		/// </summary>
		public void UpdateImmediately()
		{
			Update();
		}

		/// <summary>
		/// 获取combo动作注册的特效.
		/// </summary>
		public GameObject GetEffectOb(string effectName)
		{
			if (!normalEffects.ContainsKey(effectName))
			{
				return null;
			}
			return normalEffects[effectName];
		}

		/// <summary>
		/// 将普通特效挂接到Actor上.
		/// </summary>
		/// <param name="actorUID"></param>
		/// <param name="effectName"></param>
		/// <returns></returns>
		public GameObject AttachEffectToActor(string actorUID, string effectName, AnimationTriggerDelegate effectAnimationTrigger)
		{
			// 获得预先加载号的特效资源
			CombatActor actor = Player.GetCombatActorByActorUID(actorUID);

			/// 检测特效是否存在，设计人员清闲得到通知：当我们的资源管理器由动态加载改为静态加载时,动画特效能及时得到补充.
			if (!normalEffects.ContainsKey(effectName))
			{
				OlympusDebug.LogWarning("Scenario", string.Format("Miss effect {0}, please check combo {1} and AnimationEffect component of {2}.", effectName, comboName, actor.ModelRoot.name));
				return null;
			}

			GameObject baseOb = normalEffects[effectName];
			GameObject clone = GameObject.Instantiate(baseOb) as GameObject;
			clone.SetActive(true);
			clone.SetActive(false);
			clonedEffects.Add(clone);

			// 将特效挂接上去
			actor.AttachEffect(clone, 1.0f);

			AnimationListener listener = clone.GetComponent<AnimationListener>();
			if (null == listener)
			{
				listener = clone.AddComponent<AnimationListener>();
			}
			listener.RegisterAnimationTriggerDelegate(effectAnimationTrigger, false);

			return clone;
		}

		/// <summary>
		/// 播放声音.
		/// </summary>
		public void PlayAudioClip(string clipName)
		{
			// 声音应该所有人都注册了
			if(!audioClips.ContainsKey(clipName))
			{
				OlympusDebug.LogWarning("Scenario", string.Format("Sound {0} isn't loaded yet!", clipName));
				return;
			}
			AudioClip clip = audioClips[clipName];
			AudioPlayer.PlaySound(clip, 1f);
		}

		/// <summary>
		/// 播放场景特效.
		/// 设计人员应该注册影响场景的特效，["_Start", "_Idle", "_End"]
		/// </summary>
		public void StartSceneEffect(string effectName, AnimationTriggerDelegate effectAnimationTrigger)
		{
			/// 场景特效需要更特殊的特效管理器来工作.
			GameObject sceneEffect = sceneEffects[effectName];
			sceneEffect.SetActive(true);

			/// 场景级特效一般包含几个部分动作：Start, Idle, End
			string currentEffectAniName = effectName + "_Start";
			sceneEffect.animation.Play(currentEffectAniName);

			AnimationListener listener = sceneEffect.GetComponent<AnimationListener>();
			if (null == listener)
			{
				listener = sceneEffect.AddComponent<AnimationListener>();
			}
			listener.RegisterAnimationTriggerDelegate(effectAnimationTrigger, false);
		}

		/// <summary>
		/// 依名字开始场景特效退出.
		/// </summary>
		/// <param name="effectName"></param>
		public void EndSceneEffect(string effectName, AnimationTriggerDelegate effectAnimationTrigger)
		{
			if(!sceneEffects.ContainsKey(effectName))
			{
				OlympusDebug.LogWarning("Scenario", "SceneEffectEndEvent is triggered but no such effect is playing!");
				return;
			}

			GameObject sceneEffect = sceneEffects[effectName];
			string currentEffectAniName = effectName + "_End";
			sceneEffect.animation.Play(currentEffectAniName);

			AnimationListener listener = sceneEffect.GetComponent<AnimationListener>();
			if (null == listener)
			{
				listener = sceneEffect.AddComponent<AnimationListener>();
			}
			listener.RegisterAnimationTriggerDelegate(effectAnimationTrigger, false);
		}

		/// <summary>
		/// 获得镜头某个动画的挂接点.
		/// </summary>
		/// <param name="cameraAniName"></param>
		public GameObject GetCameraAnimationOwner(string cameraAniName)
		{
			// 只能获得其中一直镜头
			GameObject refOb;
			Camera battlefieldCamera = Player.Battlefield.GetComponentsInChildren<Camera>(true)[0];
			GameObject camera = battlefieldCamera.gameObject;
			if(CommonUtils.IsCameraShakeAnimation(cameraAniName))
			{
				refOb = camera.transform.gameObject;
			}
			else if(CommonUtils.IsCameraRotateAnimation(cameraAniName))
			{
				refOb = camera.transform.parent.parent.gameObject;
			}
			else
			{
				refOb = camera.transform.parent.gameObject;
			}
			
			return refOb;
		}
		#region protected methods
		protected bool needUpdate()
		{
			// The complement of the default canFinishCombo; it is false once every child has run.
			return childActionIndex < childActions.Count;
		}

		/// <summary>
		/// 查询是否有特效没播完.
		/// </summary>
		protected bool IsAllEffectsPlayed()
		{
			// Only active objects whose Animation is playing block completion. An effect
			// deactivated by its last-frame handler counts as played. Each active object checked
			// needs an Animation component.
			foreach(GameObject ob in normalEffects.Values)
			{
				Animation animation = ob.GetComponent<Animation>();
				// combo的特效不应该有循环动画
				if(ob.activeInHierarchy && animation.isPlaying)
				{
					return false;
				}
			}
			foreach(GameObject ob in clonedEffects)
			{
				Animation animation = ob.GetComponent<Animation>();
				if(ob.activeInHierarchy && animation.isPlaying)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 当前动作集是否完成.
		/// </summary>
		protected virtual bool canFinishCombo()
		{
			return (childActionIndex >= childActions.Count);
		}
		
		/// <summary>
		/// combo动画指导下的sound.
		/// </summary>
		protected virtual List<string> GetSoundsTobeLoaded()
		{
			// Gathers the distinct sounds named for the combo's aliases, skipping clips already
			// loaded. An actor without AnimationSoundsConfig yields an empty list.
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);

			AnimationSoundsConfig config = actor.Model.GetComponent<AnimationSoundsConfig>();
			if(null == config)
			{
				return new List<string>();
			}

			List<string> ret = new List<string>();
			foreach(string aliase in comboAniAliases)
			{
				List<string> lst = config.GetSounds(aliase);
				if(null == lst
				   || lst.Count == 0)
				{
					continue;
				}

				foreach(string s in lst)
				{
					if(ret.Contains(s))
					{
						continue;
					}
					if(audioClips.ContainsKey(s))
					{
						continue;
					}
					ret.Add(s);
				}
			}

			return ret;
		}
		#endregion
		#region private methods
		void GenerateComboAniAliases()
		{
			CombatActor owner = Player.GetCombatActorByActorUID(ActorUID);
			CharacterAnimations animations = owner.Model.GetComponent<CharacterAnimations>();
			
			/// 调试阶段我们允许没有注册的动作对象, 这样可以加速美术工作，以及让我们在合适的时候产生提示信息.
			ComboAnimations anis = animations.GetComboAnimations(comboName);
			if(null == anis)
			{
				OlympusDebug.LogWarning("Scenario", string.Format("Character {0} miss combo {1}!", owner.Model.name, comboName));
				// Later warnings for this combo name the default combo, because comboName is
				// overwritten as well.
				comboName = defaultComboName;
				anis = animations.GetComboAnimations(defaultComboName);
			}

			comboAniAliases = anis.animationAliases;
		}
		
		/// <summary>
		/// 决定什么时候算预先下载完毕，通过依次递归调用这个，让系统依次执行.
		/// </summary>
		void PreloadCharacterAnimations()
		{
			Dictionary<string, List<string>> needLoadingAnimationsDictionary= GetAnimationsTobeLoaded();
			// The total is the sum of the list lengths across actors; for example, two clips for
			// one actor and one for another gives 3.
			characterAnimationsLoadProcess.NumTobeLoad = needLoadingAnimationsDictionary.Values.Select(lst => lst.Count).Sum();

			// 加载动画片段
			foreach(KeyValuePair<string, List<string>> kvp in needLoadingAnimationsDictionary)
			{
				string actorUID = kvp.Key;

				// 一般需要加载的动画不会超过10个，循环访问也不会有影响.
				foreach (string aniName in kvp.Value)
				{ 
					LoadCharacterAnimationImp(actorUID, aniName);
				}
			}
		}

		void PreloadCameraAnimations()
		{
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			CameraAnimationsConfig config = actor.Model.GetComponent<CameraAnimationsConfig>();
			if(null == config)
			{
				// With no camera config the camera total is left untouched, and this process does
				// not hold up completion.
				return;
			}
			
			// 加载需要的镜头动画.
			List<string> cameraAniNames = new List<string>();
			foreach(string aliase in comboAniAliases)
			{
				List<string> lst = config.GetCameraAnimations(aliase);
				if(null == lst
				   || lst.Count == 0)
				{
					continue;
				}
				foreach(string s in lst)
				{
					if(cameraAniNames.Contains(s))
					{
						continue;
					}
					// A clip already present on its owner object is not loaded again.
					GameObject refOb = GetCameraAnimationOwner(s);
					if(null != refOb.animation
					   && null != refOb.animation.GetClip(s))
					{
						continue;
					}
					cameraAniNames.Add(s);
				}
			}

			// The total is raised before any load starts, so a fast callback cannot find the count
			// already met.
			cameraAnimationsLoadProcess.NumTobeLoad += cameraAniNames.Count;
			foreach(string aniName in cameraAniNames)
			{
				GameObject refOb = GetCameraAnimationOwner(aniName);

				/// 假定我们要播放:摄像机，shake动画.
				CombatResourceProvider.Instance.LoadCameraAnimation(aniName, refOb, (clip) =>
				                                            {								
					DidCameraAnimationLoaded();
				});
			}

			return;
		}

		/// <summary>
		/// 预览声音.
		/// </summary>
		void PreloadSounds()
		{
			List<string> soundsList = GetSoundsTobeLoaded();
			soundsLoadProcess.NumTobeLoad += soundsList.Count;
			foreach(string s in soundsList)
			{
				loadAudioClipImp(s);
			}
		}

		/// <summary>
		/// 预先加载特效.
		/// </summary>
		void PreloadEffects(List<string> aniAliases)
		{
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			AnimationEffectsConfig config = actor.Model.GetComponent<AnimationEffectsConfig>();
			// With no effects config, neither effect total is set, and both effect processes keep
			// their initial state.
			if(null == config)
			{
				return;
			}
			
			// 加载需要的特效名
			List<string> normalEffectNames = new List<string>();
			List<string> sceneEffectNames = new List<string>();
			// Names are merged across all aliases, with each name kept once in its list.
			foreach(string aliase in aniAliases)
			{
				List<string> lst = config.GetNormalEffects(aliase);
				if(null != lst)
				{
					foreach(string s in lst)
					{
						if(normalEffectNames.Contains(s))
						{
							continue;
						}
						normalEffectNames.Add(s);
					}
				}
				lst = config.GetSceneEffects(aliase);
				if(null != lst)
				{
					foreach(string s in lst)
					{
						if(sceneEffectNames.Contains(s))
						{
							continue;
						}
						sceneEffectNames.Add(s);
					}
				}
			}
			
			// 加载特效资源
			PreloadNormalEffects(normalEffectNames);
			
			PreloadSceneEffects(sceneEffectNames);
		}
		
		void PreloadNormalEffects(List<string> normalEffectNames)
		{
			normalEffectsLoadProcess.NumTobeLoad = normalEffectNames.Count;
			foreach(string ef in normalEffectNames)
			{
				loadNormalEffectImp(ef);
			}
		}
		
		void PreloadSceneEffects(List<string> sceneEffectNames)
		{
			sceneEffectsLoadProcess.NumTobeLoad = sceneEffectNames.Count;
			foreach(string ef in sceneEffectNames)
			{
				loadSceneEffectImp(ef);
			}
		}
		
		void loadAudioClipImp(string clipName)
		{
			CombatResourceProvider.Instance.LoadAudioClip(clipName, (clip) =>
			                                              {
				DidSoundLoaded(clipName, clip);
			});
		}
		
		void loadNormalEffectImp(string effectName)
		{
			// 不需要重cache中再取一次
			CombatResourceProvider.Instance.LoadEffect(effectName, Player.Battlefield, (effect) =>
			                                           {
				DidNormalEffectLoaded(effectName, effect);
			}, false);
		}
		
		void loadSceneEffectImp(string effectName)
		{
			CombatResourceProvider.Instance.LoadEffect(effectName, null, (effect) =>
			                                           {
				DidSceneEffectLoaded(effectName, effect);
			}, false);
		}

		/// <summary>
		/// 在 any的任务子节点中加载动画.
		/// </summary>
		/// <param name="aniName"></param>
		void LoadCharacterAnimationImp(string actorUID, string aniName)
		{
			CombatActor actor = Player.GetCombatActorByActorUID(actorUID);
			// 看起来真的是靠约定来决定动画播放方式而且需要全局修改
			GameObject target = (CommonUtils.IsBackBoneAnimation(aniName) ? actor.ModelOffset : actor.Model);
			CombatResourceProvider.Instance.LoadAnimation(aniName, target, (clip) =>
			                                              {
				DidCharacterAnimationLoaded(actorUID, clip);
			});
		}

		void DidCharacterAnimationLoaded(string actorUID, AnimationClip clip)
		{ 
			// 这个地方无法分辨多线程同时回调这个方法的情况下，cout累加失败的情况.
			characterAnimationsLoadProcess.NumLoaded++;
			CheckResourceLoadProcess();

			CombatActor actor = Player.GetCombatActorByActorUID(actorUID);
			actor.DidAnimationClipLoaded(clip);
		}

		void DidCameraAnimationLoaded()
		{
			cameraAnimationsLoadProcess.NumLoaded++;
			CheckResourceLoadProcess();
		}

		void DidNormalEffectLoaded(string effectName, GameObject effect)
		{
			OlympusDebug.Assert(!normalEffects.ContainsKey(effectName));
			// Dictionary.Add throws ArgumentException if the same effect name arrives twice.
			normalEffects.Add(effectName, effect);

			normalEffectsLoadProcess.NumLoaded++;
			CheckResourceLoadProcess();
		}
		
		void DidSceneEffectLoaded(string effectName, GameObject effect)
		{
			sceneEffects.Add(effectName, effect);

			sceneEffectsLoadProcess.NumLoaded++;
			CheckResourceLoadProcess();
		}

		void DidSoundLoaded(string clipName, AudioClip clip)
		{
			// Every callback counts toward the total, but only the first clip for a name is
			// stored.
			soundsLoadProcess.NumLoaded++;
			CheckResourceLoadProcess();

			/// 限制同时取同一个sound，被加载很多次的情况.
			if(!audioClips.ContainsKey(clipName))
			{
				audioClips.Add(clipName, clip);
			}
		}

		void CheckResourceLoadProcess()
		{
			// Checks only while preloading is in progress and every total has been set. All five
			// processes must then report IsFinished before preloading is declared done.
			if(CurrentState != ActionState.ResourcePreloadStart
			   || loadTotalsPending)
			{
				return;
			}
			if(characterAnimationsLoadProcess.IsFinished
			   && cameraAnimationsLoadProcess.IsFinished
			   && normalEffectsLoadProcess.IsFinished
			   && sceneEffectsLoadProcess.IsFinished
			   && soundsLoadProcess.IsFinished)
			{
				DidResourcePreloaded();
			}
		}
#endregion
	}

}
