/*
 * Loads and caches combat assets (character models, effects, battlefield scenes, animation clips,
 * camera clips, audio) and preloads everything one combat needs before it starts. Each Load method
 * looks up the combat pool, then the common pool, and otherwise creates the resource and caches it
 * in the combat pool; a callback is attached to the resource's OnComplete. Preloading runs in two
 * phases: monster or Titan models first, then, per model, the animations, effects, audio and
 * camera clips its combos use. Completion is tracked with nested counters and flags in the shared
 * combatResourceLoadProcess field, which also feeds GetCombatResourceLoadProcess.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// Client-side provider that registers itself as the base CombatResourceProvider singleton and
	/// adds combat-specific preloading on top of the single-asset loaders.
	/// </summary>
	public class CombatResourceProviderClient : CombatResourceProvider
	{
		/// <summary>
		/// Progress tracker for the current monster-group or Titan preload; null until the first
		/// such preload begins, and replaced by each new one.
		/// </summary>
		private MissionResourceLoadProcess combatResourceLoadProcess = null;
		
		public CombatResourceProviderClient ()
		{
		}
		
		/// <summary>
		/// Casts the base singleton, so it only works while the base instance is the object created
		/// by the static constructor below.
		/// </summary>
		public static CombatResourceProviderClient Instance
		{
			get { return (CombatResourceProviderClient)CombatResourceProvider.Instance; }
		}
		
		/// <summary>
		/// Runs the first time this class is used, e.g. on reading
		/// CombatResourceProviderClient.Instance, and puts a new client provider into the base
		/// class's instance field.
		/// </summary>
		static CombatResourceProviderClient ()
		{
			CombatResourceProvider.instance = new CombatResourceProviderClient ();
		}
		
		public override void Init ()
		{
			base.Init ();
		}
		
		#region interface
		public override void LoadCharacterBySurface (uint surface, Action<GameObject> todo, bool cacheOnly = false)
		{
			
			// The numeric surface id in string form is the cache key, so surface 42 is stored
			// under "42".
			string key = surface.ToString ();
			var cr = CombatResourcePool.Instance.GetCachedResource (typeof(CharacterResource), key) as CharacterResource;
			if (cr == null) {
				// A hit in the common pool is used as is and is not copied into the combat pool.
				cr = CommonResourcePool.Instance.GetCachedResource (typeof(CharacterResource), key) as CharacterResource;
				if (cr == null) {
					cr = new CharacterResource (surface, false);
					// Shadow display is switched on only for newly created resources, not for ones
					// found in either pool.
					cr.ShowShadow (true);
					CombatResourcePool.Instance.CacheResource (typeof(CharacterResource), key, cr);
				}
			}
			// A new handler is added on every call, so loading the same surface twice attaches two
			// handlers to the one shared resource.
			cr.OnComplete += () => {
				GameObject resource;
				if (cacheOnly) {
					// With cacheOnly the callback gets the pooled object itself rather than a
					// copy, so changes to it affect every later user of this resource.
					resource = cr.Resource;
				} else {
					resource = UnityEngine.Object.Instantiate (cr.Resource) as GameObject;
					resource.name = cr.Name;

					// Turning the copy on and then off lets Unity run its activation callbacks
					// once, and leaves the instance inactive until the caller enables it.
					resource.SetActive (true);
					resource.SetActive (false);
				}
				if (todo != null) {
					todo (resource);
				}
			};
		}
	
		public override void LoadEffect (string effectName, GameObject owner, Action<GameObject> todo, bool cacheOnly = false)
		{
			// Uses the same two-pool lookup as character loading, keyed by the effect name.
			var er = CombatResourcePool.Instance.GetCachedResource (typeof(CombatEffectResource), effectName) as CombatEffectResource;
			if (er == null) {
				er = CommonResourcePool.Instance.GetCachedResource (typeof(CombatEffectResource), effectName) as CombatEffectResource;
				if (er == null) {
					er = new CombatEffectResource (effectName);
					CombatResourcePool.Instance.CacheResource (typeof(CombatEffectResource), effectName, er);
				}
			}
			er.OnComplete += () => {
				GameObject resource;
				if (cacheOnly) {
					resource = er.Resource;
				} else {
					resource = UnityEngine.Object.Instantiate (er.Resource) as GameObject;
					resource.name = er.Name;
					resource.SetActive (true);
					resource.SetActive (false);
					
					// Only instantiated copies are parented; a cached-only result is never
					// attached to owner.
					if (owner != null) {
						resource.transform.parent = owner.transform;
					}
				}
				if (todo != null) {
					todo (resource);
				}
			};
		}
		
		public override void LoadBattlefieldScene (string mapType, Action<GameObject> todo, bool cacheOnly = false)
		{
			var br = CombatResourcePool.Instance.GetCachedResource (typeof(BattlefieldResource), mapType) as BattlefieldResource;
			if (br == null) {
				br = CommonResourcePool.Instance.GetCachedResource (typeof(BattlefieldResource), mapType) as BattlefieldResource;
				if (br == null) {
					br = new BattlefieldResource (mapType, false);
					CombatResourcePool.Instance.CacheResource (typeof(BattlefieldResource), mapType, br);
				}
			}
			br.OnComplete += () => {
				GameObject resource;
				if (cacheOnly) {
					resource = br.Resource;
				} else {
					// Lightmap data is applied only when a scene copy is instantiated; the
					// cacheOnly preload path skips it.
					br.ApplyLightmapData ();
	
					resource = UnityEngine.Object.Instantiate (br.Resource) as GameObject;
					// For map type "Forest" the instance is named "Battlefield(Forest)".
					resource.name = string.Format ("Battlefield({0})", mapType);
					// Unlike characters and effects, the scene copy is only switched off and is
					// never activated first.
					resource.SetActive (false);
				}
				if (todo != null) {
					todo (resource);
				}
			};
		}
		
		public override void LoadAnimation (string aniName, GameObject owner, Action<AnimationClip> todo)
		{
			var ar = CombatResourcePool.Instance.GetCachedResource (typeof(AnimationClipResource), aniName) as AnimationClipResource;
			if (ar == null) {
				ar = CommonResourcePool.Instance.GetCachedResource (typeof(AnimationClipResource), aniName) as AnimationClipResource;
				if (ar == null) {
					ar = new AnimationClipResource (aniName);
					CombatResourcePool.Instance.CacheResource (typeof(AnimationClipResource), aniName, ar);
				}
			}
			ar.OnComplete += () => {
				var ani = owner.animation;
				if (ani == null) {
					ani = owner.AddComponent<Animation> ();
				}
				if (todo != null) {
					todo (ar.Resource);
				}
			};
		}
		
		public override void LoadAudioClip (string audioName, Action<AudioClip> todo)
		{
			var ar = CombatResourcePool.Instance.GetCachedResource (typeof(AudioClipResource), audioName) as AudioClipResource;
			if (ar == null) {
				ar = CommonResourcePool.Instance.GetCachedResource (typeof(AudioClipResource), audioName) as AudioClipResource;
				if (ar == null) {
					ar = new AudioClipResource (audioName);
					CombatResourcePool.Instance.CacheResource (typeof(AudioClipResource), audioName, ar);
				}
			}
			ar.OnComplete += () => {
				if (todo != null) {
					todo (ar.Resource);
				}
			};
		}
		
		public override void LoadCameraAnimation (string aniName, GameObject owner, Action<AnimationClip> todo)
		{
			var ar = CombatResourcePool.Instance.GetCachedResource (typeof(CameraAnimationResource), aniName) as CameraAnimationResource;
			if (ar == null) {
				ar = CommonResourcePool.Instance.GetCachedResource (typeof(CameraAnimationResource), aniName) as CameraAnimationResource;
				if (ar == null) {
					ar = new CameraAnimationResource (aniName);
					CombatResourcePool.Instance.CacheResource (typeof(CameraAnimationResource), aniName, ar);
				}
			}
			ar.OnComplete += () => {
				// Clips are attached under aniName only when an owner is given; the preload path
				// passes null, so it only pools the clip.
				if (owner != null) {
					var ani = owner.animation;
					if (ani == null) {
						ani = owner.AddComponent<Animation> ();
					}
					ani.AddClip (ar.Resource, aniName);
				}
				if (todo != null) {
					todo (ar.Resource);
				}
			};
		}
	
		public override Shader GetShader (string shaderName)
		{
			// Delegates shader lookup to ShadersLoader; no pooling is involved.
			return ShadersLoader.GetShader (shaderName);
		}
		
		public void PreloadResourceForMission (int missionStage, Action todo)
		{
			// Preloads only the battlefield scene for the stage, as a cached prefab, and does not
			// use the combat progress tracker.
			preloadBattlefieldSceneForMission (missionStage, () => {
					if (todo != null) {
						todo ();
					}
				}
			);
		}
		
		public void PreloadResourceForManualCombat (CombatSource combatSource, Action todo)
		{
			switch (combatSource) 
			{
			case CombatSource.Mission:
				{
					// Mission combat takes the stage from the current character and the step from
					// the dungeon movement state.
					var missionStage = GameWorld.Instance.CurrentCharacter.CurrentMission;
					preloadResourceForMissionCombat (missionStage, MissionDungeonMovement.Instance.CombatStep, () => {
							if (todo != null) {
								todo ();
							}
						}
					);
				}

				break;
			case CombatSource.Expedition:
				{
					preloadResourceForExpeditionCombat (MissionDungeonMovement.Instance.CombatStep, () => {
							if (todo != null) {
								todo ();
							}
						}
					);
				}

				break;
			case CombatSource.EliteMission:
				{
					preloadResourceForEliteMissionCombat (EliteMissionCore.Instance.CombatStage, () => {
							if (todo != null) {
								todo ();
							}
						}
					);
				}

				break;
			case CombatSource.Dragon:
				{
					preloadResourceForDragonCombat (() => {
							if (todo != null) {
								todo ();
							}
						}
					);
				}

				break;
			case CombatSource.GodTrial:
				{
					preloadResourceForGodTrialCombat (() => {
							if (todo != null) {
								todo ();
							}
						}
					);
				}

				break;
			case CombatSource.Titan:
				{
					preloadResourceForTitanCombat (todo);
				}

				break;
			default:
				{
					if (todo != null) {
						todo ();
					}
				}

				break;
			}
		}

		public float GetCombatResourceLoadProcess()
		{
			// Reports 1.0 (complete) while no monster-group or Titan preload has ever started.
			if (combatResourceLoadProcess == null)
				return 1.0f;
			
			return combatResourceLoadProcess.GetProcess ();
		}
		
		
		public void preloadResourceForMissionCombat(int missionStage, int step, Action todo)
		{
			// The monster group is chosen by stage and step together.
			int monsterGroup = MissionCore.Instance.GetMonsterGroup (missionStage, step);
			
			preloadCombatResourceForMonsterGroup (monsterGroup, todo);
		}
		
		public void preloadResourceForTitanCombat(Action todo)
		{
			preloadCombatResourceForTitanModels(todo);
		}
		
		public void preloadResourceForEliteMissionCombat(int stage, Action todo)
		{
			int monsterGroup = EliteMissionCore.Instance.GetMonsterGroup(stage);
			
			preloadCombatResourceForMonsterGroup (monsterGroup, todo);
		}
		
		public void preloadResourceForExpeditionCombat(int step, Action todo)
		{
			int monsterGroup = ExpeditionCore.Instance.GetMonsterGroup(step);
			
			preloadCombatResourceForMonsterGroup(monsterGroup, todo);
		}
		
		public void preloadResourceForDragonCombat (Action todo)
		{
			int monsterGroup = GameWorld.Instance.CurrentCharacter.DragonMonsterGroup;
			
			preloadCombatResourceForMonsterGroup (monsterGroup, todo);
		}
		
		public void preloadResourceForGodTrialCombat (Action todo)
		{
			int monsterGroup = GodTrialCore.Instance.GetCurrentMonsterGroup ();
			
			preloadCombatResourceForMonsterGroup (monsterGroup, todo);
		}
		
		private void preloadBattlefieldSceneForMission(int missionStage, Action todo)
		{
			var missionMap = MissionCore.Instance.GetMissionMapName(missionStage);
			var mapType = Utils.GetMapType(missionMap);
			LoadBattlefieldScene(mapType, 
			                     (scene) => {
									if (todo != null) {
										todo ();
									}
				                 }, true
				                 );
		}
		
		private void preloadCombatResourceForMonsterGroup (int groupID, Action todo)
		{
			// A fresh tracker replaces the shared field; combo callbacks read the field when they
			// run, so it must stay this object until the preload completes.
			combatResourceLoadProcess = new MissionResourceLoadProcess ();
			
			//预加载怪物模型
			preloadModelsForMonsterGroup (groupID, (model2ComboNames) => {
					combatResourceLoadProcess.ModelsLoadOK = true;
					checkMissionResourceLoadProcess (combatResourceLoadProcess, todo);
					preloadCombos (model2ComboNames, todo);
				}
			);
		}
		
		private void preloadModelsForMonsterGroup(int groupID, Action<Dictionary<GameObject, List<string>>> todo)
		{
			//怪物combo
			var surface2ComboNames = new Dictionary<uint, List<string>>();
			var monstersInfo = MonsterCore.Instance.GetMonsterIDsByGroupID(groupID);
			foreach (var id in monstersInfo)
			{
				var monIndex = MonsterCore.Instance.GetMonsterIndex(id);
				var surface = SurfaceHelper.BuildMonsterSurface(monIndex);
				if (surface < 0) {
					continue;
				}
				// Monsters that share a surface reuse the first one's combo list: if monsters A
				// and B both use surface 7, only A's combos are preloaded for that model.
				if(surface2ComboNames.ContainsKey(surface))
				{
					continue;
				}
				
				List<string> comboNames = collectComboNamesForMonster(id);
				surface2ComboNames.Add(surface, comboNames);
			}
			
			ResourceLoadProcess process = new ResourceLoadProcess();
			process.NumTobeLoad = surface2ComboNames.Count;
			
			var model2ComboNames = new Dictionary<GameObject, List<string>>();
			// An empty group finishes at once and passes an empty model map, which lets
			// preloadCombos mark combos done right away.
			if(process.IsFinished)
			{
				if (todo != null) {
					todo(model2ComboNames);
				}
				return;
			}
			foreach (var surface in surface2ComboNames.Keys)
			{
				// Each model load reports its surface back so the loaded model can be paired with
				// that surface's combo names.
				this.loadCharacterResourceImp(surface, (s, model) => {
					model2ComboNames.Add(model, surface2ComboNames[s]);
					
					process.NumLoaded++;
					if(process.IsFinished)
					{
						if (todo != null) {
							todo(model2ComboNames);
						}
					}
				});
			}
		}
		
		private void preloadCombatResourceForTitanModels (Action todo)
		{
			combatResourceLoadProcess = new MissionResourceLoadProcess ();
			
			//预加载神化模型
			preloadTitanModels ((model2ComboNames) => {
					// Same flow as the monster-group preload, but the models come from the
					// player's Titan formation and the Titan opponent.
					combatResourceLoadProcess.ModelsLoadOK = true;
					checkMissionResourceLoadProcess (combatResourceLoadProcess, todo);
					preloadCombos (model2ComboNames, todo);
				}
			);
		}
		
		private void preloadTitanModels (Action<Dictionary<GameObject, List<string>>> todo)
		{
			var currentChar = GameWorld.Instance.CurrentCharacter;
			var goddess = currentChar.GetFormationGoddess(FormationType.Titan);
			var pets = currentChar.GetFormationPets(FormationType.Titan);
	
			//玩家
			var surface2ComboNames = CommonResourceProvider.Instance.CollectComboNames (currentChar, goddess, pets);
	
			//对手
			var surface2ComboNams2 = this.collectComboNamesForTitanOpponent();
			//合并
	       	foreach (var opp in surface2ComboNams2)
			{
				// Opponent entries whose surface is already present are skipped and their combos
				// are not merged in.
				if(surface2ComboNames.ContainsKey(opp.Key))
				{
					continue;
				}
				surface2ComboNames.Add(opp.Key, opp.Value);
			}
			//加载
			ResourceLoadProcess process = new ResourceLoadProcess();
			process.NumTobeLoad = surface2ComboNames.Count;
			
			var model2ComboNames = new Dictionary<GameObject, List<string>>();
			foreach (var surface in surface2ComboNames.Keys)
			{
				this.loadCharacterResourceImp(surface, (srf, model) => {
					model2ComboNames.Add(model, surface2ComboNames[srf]);
					
					process.NumLoaded++;
					if(process.IsFinished)
					{
						if (todo != null) {
							todo(model2ComboNames);
						}
					}
				});
			}
		}
		
		private Dictionary<uint, List<string>> collectComboNamesForTitanOpponent ()
		{
			var surface2ComboNames = new Dictionary<uint, List<string>>();
			
			var currentChar = GameWorld.Instance.CurrentCharacter;
			var titan = currentChar.TitanOpponent;
			// With no Titan opponent the result is empty and only the player's side is loaded.
			if (titan == null) {
				return surface2ComboNames;
			}
			
			//goddess
			var goddess = titan.Goddess;
			if (goddess != null) {
				var comboNames = CommonResourceProvider.Instance.CollectComboNamesForGoddess (goddess.ID);
				// The goddess entry is added first, before any duplicate check is made.
				surface2ComboNames.Add (goddess.Surface, comboNames);
			}
			
			//hero
			if (titan.TitanConsume != null && titan.TitanConsume.Alive) {
				// Hero combos come from the skill ids in SkillsInfo together with the role.
				var comboNames = CommonResourceProvider.Instance.CollectComboNamesForCharacter (new List<int>(titan.SkillsInfo.Keys), titan.Role);
				surface2ComboNames.Add (titan.Surface, comboNames);
			}
			
			//pets
			if (titan.Pets != null) {
				foreach (var pet in titan.Pets) {
					if (pet == null)
						continue;
					
					// A pet whose surface is already present is skipped, even if it would add
					// other combos.
					if (surface2ComboNames.ContainsKey (pet.Surface))
						continue;
					
					if (pet.TitanConsume != null && pet.TitanConsume.Alive) {
						var comboNames = CommonResourceProvider.Instance.CollectComboNamesForMonster (pet.ID);
						surface2ComboNames.Add (pet.Surface, comboNames);
					}
				}
			}
			
			return surface2ComboNames;
		}
		
		private void loadCharacterResourceImp(uint surface, Action<uint, GameObject> todo)
		{
			// Always loads with cacheOnly true, so preloaded models are the pooled prefabs, not
			// instantiated copies.
			LoadCharacterBySurface(surface
			                       , (model) => {
										todo(surface, model);
				                 		}, true
				                      );
		}
		
		private void preloadCombos (Dictionary<GameObject, List<string>> model2ComboNames
		                          , Action todo)
		{
			ResourceLoadProcess combosLoadProcess = new ResourceLoadProcess ();
			// A null map counts as zero models and ends up on the finished branch.
			combosLoadProcess.NumTobeLoad = (model2ComboNames != null) ? model2ComboNames.Count : 0;
			if (combosLoadProcess.IsFinished) {
				// With no models the combo phase is marked done at once and the overall completion
				// check runs.
				combatResourceLoadProcess.CombosLoadOK = true;
				checkMissionResourceLoadProcess (combatResourceLoadProcess, todo);
				return;
			}

			foreach (var model in model2ComboNames)
			{
				// Each model's combo resources are counted as one unit; the combo phase completes
				// when every model's four sub-loads have finished.
				preloadComboResourceForModel(model.Key, model.Value, ()=> {
					combosLoadProcess.NumLoaded++;
					if(combosLoadProcess.IsFinished)
					{
						combatResourceLoadProcess.CombosLoadOK = true;
						checkMissionResourceLoadProcess(combatResourceLoadProcess, todo);
					}
				});
			}
		}
		
		private void preloadComboResourceForModel (GameObject model, List<string> comboNames, Action todo)
		{
			ComboResourceLoadProcess loadProcess = new ComboResourceLoadProcess ();
			// The per-model tracker is registered in the shared tracker's list before any sub-load
			// starts.
			combatResourceLoadProcess.ComboLoadProcessList.Add (loadProcess);
			
			preloadCharacterAnimationsForCombo (model, comboNames, () => {
					loadProcess.CharacterAnimationsLoadOK = true;
					checkComboResourceLoadProcess (loadProcess, todo);
				});
			
			preloadEffectsForCombo (model, comboNames, () => {
					loadProcess.EffectsLoadOK = true;
					checkComboResourceLoadProcess (loadProcess, todo);
				});
			
			preloadAudiosForCombo (model, comboNames, () => {
					loadProcess.AudiosLoadOK = true;
					checkComboResourceLoadProcess (loadProcess, todo);
				});
			
			preloadCameraAnimationsForCombo (model, comboNames, () => {
					loadProcess.CameraAnimationsLoadOK = true;
					checkComboResourceLoadProcess (loadProcess, todo);
				});

		}
		
		private void preloadCharacterAnimationsForCombo (GameObject model, List<string> comboNames, Action todo)
		{
			//基础动画
			var baseCharacterAnimations = new List<string>(){ 
				"Combat_Idle",
				"Combat_Idle_1",
				"Combat_Idle_Transition",
				"Combat_Run",
				"Damage",
				"Die",
				"Dodge",
				"Damage_Fly",
				"Damage_Down"};
			
			//只需加载每个combo用的动画
			var charAni = model.GetComponent<CharacterAnimations> ();
			// Attack-point data is optional; without it only aliases and their base-bone names are
			// collected.
			var attackPoints = model.GetComponent<AttackPointsConfig>();
			// Without a CharacterAnimations component no clip names can be resolved, so this part
			// is reported done with nothing loaded.
			if (charAni == null) {
				if (todo != null) {
					todo ();
				}
				return;
			}
			// Each alias a combo uses is added, along with its base-bone alias, and duplicates are
			// skipped.
			foreach (var combo in comboNames) {
				var comboAniName = charAni.GetComboAnimations (combo);
				if (comboAniName == null)
					continue;
				
				foreach (var aniAlias in comboAniName.animationAliases) {
					if (!baseCharacterAnimations.Contains (aniAlias)) {
						baseCharacterAnimations.Add (aniAlias);
					}
					string boneName = CommonUtils.GetBaseBoneAnimationAlias(aniAlias);
					if(!baseCharacterAnimations.Contains(boneName))
					{
						baseCharacterAnimations.Add(boneName);
					}
				}
				
				//AttackPoint
				if(attackPoints != null)
				{
					foreach(var aa in comboAniName.animationAliases)
					{
						// Attack points are looked up by the clip name that the alias maps to, not
						// by the alias itself.
						var an = charAni[aa];
						List<int> attackPointList = attackPoints[an];
						if(attackPointList == null)
							continue;
						for(int i = 0; i < attackPointList.Count; ++i)
						{
							// Back-bone names are numbered from 1: an alias with three attack
							// points adds the names for indices 1, 2 and 3.
							var bba = CommonUtils.GetBackBoneAnimationName(aa, i + 1);
							if (baseCharacterAnimations.Contains (bba)) {
								continue;
							}
							baseCharacterAnimations.Add (bba);
						}
					}
				}
			}
			
			var aniNameList = new List<string>();
			foreach (var aniName in baseCharacterAnimations) {
				// Aliases are mapped to clip names; aliases with no clip are dropped, and two
				// aliases that map to one clip load it once.
				var an = charAni[aniName];
				if (an == null)
					continue;
				
				if (aniNameList.Contains (an)) {
					continue;
				}
				
				aniNameList.Add (an);
			}
			
			ResourceLoadProcess loadProcess = new ResourceLoadProcess ();
			loadProcess.NumTobeLoad = aniNameList.Count;
			
			if (aniNameList.Count == 0) {
				if (todo != null) {
					todo ();
				}
			} else {
				foreach (var aniName in aniNameList) {
					// Passing the model means an Animation component may be added to the pooled
					// prefab itself.
					this.LoadAnimation (aniName, model, (clip) => {
							loadProcess.NumLoaded++;
							
							if (loadProcess.IsFinished) {
								if (todo != null) {
									todo ();
								}
							}
					});
				}
			}
		}
		
		private void preloadCameraAnimationsForCombo (GameObject model, List<string> comboNames, Action todo)
		{
			List<string> cameraAnimations = new List<string>();
			
			//只需加载每个combo用的动画
			var camAnimsCfg = model.GetComponent<CameraAnimationsConfig>();
			var charAnim = model.GetComponent<CharacterAnimations> ();
			// Camera clips need both the camera config and the alias list; if either component is
			// missing this part counts as done.
			if (camAnimsCfg == null || charAnim == null) {
				if (todo != null) {
					todo ();
				}
				return;
			}
			
			foreach (var combo in comboNames) {
				var comboAnims = charAnim.GetComboAnimations (combo);
				if (comboAnims == null) {
					continue;
				}
				
				foreach (var aniName in comboAnims.animationAliases) {
					var tmpCamAnims = camAnimsCfg.GetCameraAnimations(aniName);
					if(tmpCamAnims != null)
					{
						cameraAnimations.AddRange(tmpCamAnims);
					}
				}
			}
			
			// Duplicate camera clip names from different aliases or combos are loaded once.
			var aniNameList = new List<string>();
			foreach (var aniName in cameraAnimations) {
				if (aniNameList.Contains (aniName)) {
					continue;
				}
				
				aniNameList.Add (aniName);
			}
			
			ResourceLoadProcess loadProcess = new ResourceLoadProcess ();
			loadProcess.NumTobeLoad = aniNameList.Count;
			
			if (aniNameList.Count == 0) {
				if (todo != null) {
					todo ();
				}
			} else {
				foreach (var aniName in aniNameList) {
					this.LoadCameraAnimation (aniName, null, (clip) => {
							loadProcess.NumLoaded++;
							
							if (loadProcess.IsFinished) {
								if (todo != null) {
									todo ();
								}
							}
					});
				}
			}
		}
		
		private void preloadEffectsForCombo (GameObject model, List<string> comboNames, Action todo)
		{
			//可能使用的特效
			List<string> effectNames = new List<string> () { "Effect_Other_005_01", };
			
			//只需加载每个combo用的动画
			var charAni = model.GetComponent<AnimationEffectsConfig> ();
			var charAnim = model.GetComponent<CharacterAnimations> ();
			// The variable charAni here holds the effects config, and charAnim holds the animation
			// alias list.
			if (charAni == null || charAnim == null) {
				if (todo != null) {
					todo ();
				}
				return;
			}
			foreach (var combo in comboNames) {
				var comboAnims = charAnim.GetComboAnimations (combo);
				if (comboAnims == null) {
					continue;
				}
				
				foreach (var aniName in comboAnims.animationAliases) {
					var tmpNormalEffects = charAni.GetNormalEffects(aniName);
					if(tmpNormalEffects != null)
					{
						effectNames.AddRange(tmpNormalEffects);
					}
					// Both normal and scene effects of each alias are pooled.
					var tmpSceneffects = charAni.GetSceneEffects(aniName);
					if(tmpSceneffects != null)
					{
						effectNames.AddRange(tmpSceneffects);
					}
				}
			}
			
			var effectList = new List<string>();
			foreach (var et in effectNames) {
				if (effectList.Contains (et)) {
					continue;
				}
				
				effectList.Add (et);
			}
			
			ResourceLoadProcess loadProcess = new ResourceLoadProcess ();
			loadProcess.NumTobeLoad = effectList.Count;
			
			if (effectList.Count == 0) {
				if (todo != null) {
					todo ();
				}
			} else {
				foreach (var effect in effectList) {
					// cacheOnly is true, so effects are only pooled, with no instances and no
					// owner.
					this.LoadEffect (effect, null, (effectObj) => {
							loadProcess.NumLoaded++;
							
							if (loadProcess.IsFinished) {
								if (todo != null) {
									todo ();
								}
							}
					}, true);
				}
			}
		}
		
		private void preloadAudiosForCombo (GameObject model, List<string> comboNames, Action todo)
		{
			List<string> audioNames = new List<string> ();
			
			//只需加载每个combo用的动画
			var charAni = model.GetComponent<AnimationSoundsConfig> ();
			var charAnim = model.GetComponent<CharacterAnimations> ();
			if (charAni == null || charAnim == null) {
				if (todo != null) {
					todo ();
				}
				return;
			}

			//死亡声音
			var tmpSounds = charAni.GetSounds("Die");
			if(tmpSounds != null)
			{
				audioNames.AddRange (tmpSounds);
			}
			
			foreach (var combo in comboNames) {
				var comboAnims = charAnim.GetComboAnimations (combo);
				if (comboAnims == null) {
					continue;
				}
				
				foreach (var aniName in comboAnims.animationAliases) {
					tmpSounds = charAni.GetSounds (aniName);
					if (tmpSounds == null) {
						continue;
					}

					audioNames.AddRange (tmpSounds);
				}
			}
			
			var audioList = new List<string> ();
			foreach (var aud in audioNames) {
				if (audioList.Contains (aud)) {
					continue;
				}
				
				audioList.Add (aud);
			}
			
			ResourceLoadProcess loadProcess = new ResourceLoadProcess ();
			loadProcess.NumTobeLoad = audioList.Count;
			
			if (audioList.Count == 0) {
				if (todo != null) {
					todo ();
				}
			} else {
				foreach (var audio in audioList) {
					this.LoadAudioClip (audio, (aud) => {
							loadProcess.NumLoaded++;
							
							if (loadProcess.IsFinished) {
								if (todo != null) {
									todo ();
								}
							}
					});
				}
			}
		}
		
		private List<string> collectComboNamesForMonster (int monsterID)
		{
			//怪物用的技能
			var monsterSkillIDs = new List<int>();
			
			// An unknown monster id yields an empty list, without even the two charge combos.
			var monster = MonsterCore.Instance.GetMonsterByID(monsterID);
			if (monster == null) {
				return new List<string>();
			}
			// Skills are gathered in a fixed order: basic, every normal skill, unique, then
			// hit-back.
			monsterSkillIDs.Add (monster.BasicSkill);
			monsterSkillIDs.AddRange (monster.NormalSkills);
			monsterSkillIDs.Add (monster.UniqueSkill);
			monsterSkillIDs.Add (monster.HitBackSkill);

			List<string> comboNames = new List<string>();
			// Both charge combos are always included for a known monster.
			comboNames.Add("NormalCharge");
			comboNames.Add("SkillCharge");
			foreach(var skillID in monsterSkillIDs)
			{
				var comboName = SkillCore.Instance.GetComboNameBySkillID(skillID);
				// Skills with no combo name, null or empty, add nothing.
				if (comboName == null || comboName.Length == 0) {
					continue;
				}
				if(comboNames.Contains(comboName))
				{
					continue;
				}
				
				comboNames.Add(comboName);
			}
			
			return comboNames;
		}
		
		private void checkMissionResourceLoadProcess (MissionResourceLoadProcess loadProcess, Action todo)
		{
			if (!loadProcess.IsFinished) {
				return;
			}
			
			if (todo != null) {
				todo ();
			}
		}
		
		/// <summary>
		/// Gates the per-model callback until all four of that model's sub-loads have set their
		/// flags.
		/// </summary>
		private void checkComboResourceLoadProcess (ComboResourceLoadProcess loadProcess, Action todo)
		{
			if (!loadProcess.IsFinished) {
				return;
			}
			
			if (todo != null) {
				todo ();
			}
		}
		#endregion
	}
}
