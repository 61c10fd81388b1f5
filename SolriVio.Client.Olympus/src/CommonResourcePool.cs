/*
 * Loads shared character models, effects, animations, audio clips and camera animations through
 * one global pool, and tracks how far a full preload has progressed. Each Load method reuses or
 * creates a pooled resource keyed by type and name. It clears any needless mark for that name and
 * attaches an OnComplete callback that returns either the cached prefab or an inactive
 * instantiated copy. PreloadCommonResources runs in two phases. First it loads the models of the
 * current character's mission formation. Then, for each model, it loads the animations, effects,
 * audios and camera animations of its combos in parallel, and counters pass completion upward. The
 * two LoadProcess classes hold the flags that GetCommonResourceLoadProcess turns into a fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus {
    /// <summary>
    /// A ResourcePool singleton whose constructor creates its root GameObject already inactive.
    /// </summary>
    public class CommonResourcePool : ResourcePool {
        public CommonResourcePool() {
            resourcePoolRoot = new GameObject("_commonResourcePool");
            resourcePoolRoot.SetActive(false);
        }

        private static CommonResourcePool instance;
        public static CommonResourcePool Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// The static constructor builds the single instance, and its root GameObject, the first
        /// time the type is touched.
        /// </summary>
        static CommonResourcePool() {
            instance = new CommonResourcePool();
        }

        /// <summary>
        /// The override has an empty body, so calling ReleasePool on this pool discards nothing
        /// here.
        /// </summary>
        public override void ReleasePool() {
        }
    }

    // 角色/通用资源加载会有一个比较长的加载过程
    // 以下计算出的值范围在[0,1]
    public class CommonResourceLoadProcess {
        /// <summary>
        /// Set by PreloadCommonResources once every mission-formation model has loaded.
        /// </summary>
        public bool ModelsLoadOK;
        public bool CombosLoadOK;
        /// <summary>
        /// Holds one entry per model. preloadComboResourceForModel adds each entry before that
        /// model's combo loads begin, so it counts toward the average.
        /// </summary>
        public List<ComboResourceLoadProcess> ComboLoadProcessList;

        public CommonResourceLoadProcess() {
            ComboLoadProcessList = new List<ComboResourceLoadProcess>();
        }

        /// <summary>
        /// True only once both phases are done; per-combo entries are not checked, because
        /// CombosLoadOK is set only after all of them finish.
        /// </summary>
        public bool IsFinished {
            get {
                return ModelsLoadOK && CombosLoadOK;
            }
        }

        /// <summary>
        /// Models weigh 0.2 and combos 0.8, with the combo part being the mean of the per-model
        /// fractions. Example: models done and two entries at 1.0 and 0.35 give a mean of 0.675, so
        /// 0.2 + 0.8 × 0.675 = 0.74. Before models finish the result stays 0. An empty combo list
        /// counts as 1, so the value reads 1.0 as soon as models finish and before any combo entry
        /// is added.
        /// </summary>
        public float GetProcess() {
            float process = 0;
            if (ModelsLoadOK) {
                process += 0.2f;
                float comboProcess;
                if (!ModelsLoadOK) {
                    comboProcess = 0;
                } else if (ComboLoadProcessList.Count == 0) {
                    comboProcess = 1;
                } else {
                    comboProcess = ComboLoadProcessList.Select(p => p.GetProcess()).Sum() / ComboLoadProcessList.Count;
                }
                process += 0.8f * comboProcess;
            }
            return process;
        }
    }


    /// <summary>
    /// Completion flags for the four kinds of resources loaded per model; each flag is set once by
    /// preloadComboResourceForModel's callbacks.
    /// </summary>
    public class ComboResourceLoadProcess {
        public bool CharacterAnimationsLoadOK;
        public bool EffectsLoadOK;
        public bool AudiosLoadOK;
        public bool CameraAnimationsLoadOK;

        public ComboResourceLoadProcess() {
        }

        public bool IsFinished {
            get {
                // All four flags are required, including camera animations, which add no weight in
                // GetProcess.
                return CharacterAnimationsLoadOK && EffectsLoadOK && AudiosLoadOK && CameraAnimationsLoadOK;
            }
        }

        /// <summary>
        /// Weights are 0.35 for character animations, 0.35 for effects and 0.30 for audio, summing
        /// to 1. Example: animations and audio done gives 0.65. Camera animations never change the
        /// value.
        /// </summary>
        public float GetProcess() {
            float process = 0;
            if (CharacterAnimationsLoadOK) {
                process += 0.35f;
            }
            if (EffectsLoadOK) {
                process += 0.35f;
            }
            if (AudiosLoadOK) {
                process += 0.30f;
            }
            return process;
        }
    }

    // 提供一些Core中常见的资源，比如所有人都拥有的技能中的资源，比如默认动作、公共的特效/音效
    public class CommonResourceProvider {
        /// <summary>
        /// Replaced on every PreloadCommonResources call and read by GetCommonResourceLoadProcess,
        /// which therefore needs a preload to have been started first.
        /// </summary>
        private CommonResourceLoadProcess commonResourceLoadProcess;

        public CommonResourceProvider() {
            needlessResources = new List<string>();
        }

        /// <summary>
        /// Eagerly created singleton shared by all load calls and preloads.
        /// </summary>
        private static CommonResourceProvider instance = new CommonResourceProvider();
        public static CommonResourceProvider Instance {
            get {
                return instance;
            }
        }

        // 暂时解决资源因为不是使用c#关键函数加载的，而导致c#无法释放的问题
        // 这样途中会让有些资源无效了还在Update
        // Hack: 先继续走完流程
        private List<string> needlessResources;
        /// <summary>
        /// Marking a name stops every pending OnComplete callback registered for it, across all
        /// resource kinds, since the list is keyed by name alone. The mark stays until a later Load
        /// call for the same name clears it. Duplicates are ignored.
        /// </summary>
        public void MarkResourceNeedless(string resName) {
            if (needlessResources.Contains(resName)) {
                return;
            }
            needlessResources.Add(resName);
        }

        // cacheOnly用来设置不要Instantiate加载的资源，被CommonResourcePool缓存。可以用来预加载。
        // cacheOnly会自动返回一个可用的prefab对象，但是不等于eventMng.CharacterModel
#region --- LoadResource Imp ---
        public void LoadCharacterBySurface(uint surface, List<string> initialAniAliases, Action<GameObject> todo, bool cacheOnly = false) {
            // The surface number as a string serves both as the pool key and as the name checked
            // against needlessResources.
            var strSurface = surface.ToString();

            // The lookup is by resource type plus key, so a character and an effect with the same
            // name get separate pool entries.
            var cr = CommonResourcePool.Instance.GetCachedResource(typeof(CharacterResource), strSurface) as CharacterResource;
            if (cr == null) {
                cr = new CharacterResource(surface);
                // The shadow is switched on only when the resource is first created, not for a
                // cached one.
                cr.ShowShadow(true);
                CommonResourcePool.Instance.CacheResource(typeof(CharacterResource), strSurface, cr);
            }
            // The requested clips are added to the resource every time, even if it was already
            // cached.
            if (initialAniAliases != null) {
                foreach (var aniAlias in initialAniAliases) {
                    cr.AddAnimationClip(aniAlias);
                }
            }

            // Loading again cancels an earlier needless mark, so callbacks registered from now on
            // can proceed.
            needlessResources.Remove(strSurface);
            // Each call adds another handler to the same pooled resource, so every caller gets its
            // own callback.
            cr.OnComplete += () => {
                // 已经被标记为无效则不继续了
                if (needlessResources.Contains(strSurface)) {
                    return;
                }

                GameObject model;
                // With cacheOnly the shared prefab itself is passed on, so callers must not change
                // or destroy it.
                if (cacheOnly) {
                    // 仅仅缓存
                    model = cr.Resource;
                } else {
                    // 对模型进行加载
                    model = UnityEngine.Object.Instantiate(cr.Resource) as GameObject;
                    model.name = cr.Name;
                    // Activating and then deactivating the fresh copy lets its components run
                    // their activation callbacks once, and it is still handed over inactive.
                    model.SetActive(true);
                    model.SetActive(false);
                }

                if (todo != null) {
                    todo(model);
                }
            };
        }

        /// <summary>
        /// Follows the same cache-then-callback pattern as LoadCharacterBySurface, keyed by the
        /// effect name.
        /// </summary>
        public void LoadEffect(string effectName, GameObject owner, Action<GameObject> todo, bool cacheOnly = false) {
            var er = CommonResourcePool.Instance.GetCachedResource(typeof(CombatEffectResource), effectName) as CombatEffectResource;
            if (er == null) {
                er = new CombatEffectResource(effectName);
                CommonResourcePool.Instance.CacheResource(typeof(CombatEffectResource), effectName, er);
            }

            needlessResources.Remove(effectName);
            er.OnComplete += () => {
                // 已经被标记为无效则不继续了
                if (needlessResources.Contains(effectName)) {
                    return;
                }

                GameObject effect;
                if (cacheOnly) {
                    effect = er.Resource;
                } else {
                    effect = UnityEngine.Object.Instantiate(er.Resource) as GameObject;
                    effect.name = er.Name;
                    effect.SetActive(true);
                    effect.SetActive(false);
                    // Only instantiated copies are parented; owner is ignored with cacheOnly, and
                    // a null owner leaves the copy at the scene root.
                    if (owner != null) {
                        effect.transform.parent = owner.transform;
                    }
                }
                if (todo != null) {
                    todo(effect);
                }
            };
        }

        /// <summary>
        /// Unlike LoadCameraAnimation, owner is dereferenced without a check, so it must be
        /// non-null. The clip is registered on the owner's legacy Animation component, which is
        /// added if missing.
        /// </summary>
        public void LoadAnimation(string aniName, GameObject owner, Action<AnimationClip> todo) {
            var ar = CommonResourcePool.Instance.GetCachedResource(typeof(AnimationClipResource), aniName) as AnimationClipResource;
            if (ar == null) {
                ar = new AnimationClipResource(aniName);
                CommonResourcePool.Instance.CacheResource(typeof(AnimationClipResource), aniName, ar);
            }

            needlessResources.Remove(aniName);
            ar.OnComplete += () => {
                // 已经被标记为无效则不继续了
                if (needlessResources.Contains(aniName)) {
                    return;
                }

                var ani = owner.animation;
                if (ani == null) {
                    ani = owner.AddComponent<Animation>();
                }

                // Animation Component用alias
                var clipAlias = CommonUtils.GetAnimationAlias(aniName);

                ani.AddClip(ar.Resource, clipAlias);

                if (todo != null) {
                    todo(ar.Resource);
                }
            };
        }

        /// <summary>
        /// Audio clips are only cached and handed to the callback; nothing is attached to an
        /// object.
        /// </summary>
        public void LoadAudioClip(string audioName, Action<AudioClip> todo) {
            var ar = CommonResourcePool.Instance.GetCachedResource(typeof(AudioClipResource), audioName) as AudioClipResource;
            if (ar == null) {
                ar = new AudioClipResource(audioName);
                CommonResourcePool.Instance.CacheResource(typeof(AudioClipResource), audioName, ar);
            }
            needlessResources.Remove(audioName);
            ar.OnComplete += () => {
                // 已经被标记为无效则不继续了
                if (needlessResources.Contains(audioName)) {
                    return;
                }

                if (todo != null) {
                    todo(ar.Resource);
                }
            };
        }

        /// <summary>
        /// Owner is optional here. With null, as in the preload, the clip is only cached. When an
        /// owner is given, the clip is registered under its full name rather than an alias.
        /// </summary>
        public void LoadCameraAnimation(string aniName, GameObject owner, Action<AnimationClip> todo) {
            var ar = CommonResourcePool.Instance.GetCachedResource(typeof(CameraAnimationResource), aniName) as CameraAnimationResource;
            if (ar == null) {
                ar = new CameraAnimationResource(aniName);
                CommonResourcePool.Instance.CacheResource(typeof(CameraAnimationResource), aniName, ar);
            }

            needlessResources.Remove(aniName);
            ar.OnComplete += () => {
                // 已经被标记为无效则不继续了
                if (needlessResources.Contains(aniName)) {
                    return;
                }

                if (owner != null) {
                    var ani = owner.animation;
                    if (ani == null) {
                        ani = owner.AddComponent<Animation>();
                    }
                    ani.AddClip(ar.Resource, aniName);
                }
                
                if (todo != null) {
                    todo(ar.Resource);
                }
            };
        }
#endregion

#region 预加载所有公共资源
        public void PreloadCommonResources(Action todo) {
            commonResourceLoadProcess = new CommonResourceLoadProcess();

            preloadModels(model2ComboNames => {
                // models finished
                commonResourceLoadProcess.ModelsLoadOK = true;
                checkMissionResourceLoadProcess(commonResourceLoadProcess, todo);
                
                /////////////////
                // preload combos
                var combosLoadProcess = new ResourceLoadProcess();
                // The target equals the number of models. Each model reports completion once,
                // after all four of its resource kinds are done.
                combosLoadProcess.NumTobeLoad = model2ComboNames.Count;
                foreach (var kv in model2ComboNames) {
                    preloadComboResourceForModel(kv.Key, kv.Value, () => {
                        combosLoadProcess.NumLoaded += 1;
                        if (combosLoadProcess.IsFinished) {
                            // combos finished
                            commonResourceLoadProcess.CombosLoadOK = true;
                            checkMissionResourceLoadProcess(commonResourceLoadProcess, todo);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Returns a value in [0,1] for a loading bar.
        /// </summary>
        public float GetCommonResourceLoadProcess() {
            return commonResourceLoadProcess.GetProcess();
        }

        /// <summary>
        /// Maps each surface to its combo names in a fixed order: goddess, then character, then
        /// pets. Only pets are checked for an existing surface. If the character shares the
        /// goddess's surface, Dictionary.Add throws ArgumentException. A pet sharing a surface with
        /// an earlier entry is skipped, and that entry's list is kept.
        /// </summary>
        public Dictionary<uint, List<string>> CollectComboNames(Character character, Goddess goddess, Pet[] pets) {
            var surface2ComboNames = new Dictionary<uint, List<string>>();
            if (goddess != null) {
                var comboNames = CollectComboNamesForGoddess(goddess.ID);
                surface2ComboNames.Add(goddess.Surface, comboNames);
            }

            if (character != null) {
                var comboNames = CollectComboNamesForCharacter(character);
                surface2ComboNames.Add(character.Surface, comboNames);
            }

            if (pets != null) {
                foreach (var pet in pets) {
                    // pets和goddess可能会重复，需要取消某个
                    if (surface2ComboNames.ContainsKey(pet.Surface)) {
                        continue;
                    }

                    var comboNames = collectComboNamesForPet(pet);
                    surface2ComboNames.Add(pet.Surface, comboNames);
                }
            }

            return surface2ComboNames;
        }

        // 给自己预览(OnMyPlayerInfoUpdated触发)
        // 这时候还没有初始化character.CharacterObject
        public List<string> CollectComboNamesForCharacter(List<int> skillIds, RoleType role) {
			// The skills are copied into a new list, so the caller's list is not changed. The
			// role's basic, hit-back and rush skills are then appended.
			List<int> extraSkillIds = new List<int>();
			extraSkillIds.AddRange(skillIds);
			int basicSkill = SkillCore.Instance.GetCharacterBasicSkill(role);
			extraSkillIds.Add(basicSkill);
			int hitbackSkill = SkillCore.Instance.GetCharacterHitBackSkill(role);
			extraSkillIds.Add(hitbackSkill);
			int chargeSkill = SkillCore.Instance.GetCharacterRushSkill(role);
			extraSkillIds.Add(chargeSkill);
			
			var aniInfo = new List<string>();
            //add the flowing two by default
            aniInfo.Add("NormalCharge");
            aniInfo.Add("SkillCharge");
            
			foreach (var skillId in extraSkillIds) {
				var comboName = SkillCore.Instance.GetComboNameBySkillID(skillId);
				// Skills without a combo name are skipped, and a repeated combo is kept only once,
				// in first-seen order. Example: skills mapping to "Slash", "", "Slash" yield
				// NormalCharge, SkillCharge, Slash.
				if (comboName == null || comboName.Length == 0) {
					continue;
				}

				if (aniInfo.Contains(comboName)) {
					continue;
				}
				aniInfo.Add(comboName);
			}

			return aniInfo;
		}

        /// <summary>
        /// Only the goddess's unique and aura skills are mapped. An unknown ID returns an empty
        /// list, without the two default combos.
        /// </summary>
        public List<string> CollectComboNamesForGoddess(int goddessID) {
            // 1. custom动作
            var extraSkillIds = new List<int>();
            var config = GoddessCore.Instance.GetGoddessConfig(goddessID);
            if (config == null) {
                return new List<string>();
            }
            extraSkillIds.Add(config.UniqueSkill);
            extraSkillIds.Add(config.AuraSkill);

            // 2. 从skill映射到combo name
            var aniInfo = new List<string>();
            //add the flowing two by default
            aniInfo.Add("NormalCharge");
            aniInfo.Add("SkillCharge");
            foreach (var skillId in extraSkillIds) {
                var comboName = SkillCore.Instance.GetComboNameBySkillID(skillId);
                if (comboName == null || comboName.Length == 0) {
                    continue;
                }

                if (aniInfo.Contains(comboName)) {
                    continue;
                }
                aniInfo.Add(comboName);
            }

            return aniInfo;
        }

        /// <summary>
        /// Collects the basic, normal, unique and hit-back skills of the monster config. An unknown
        /// ID returns an empty list without defaults.
        /// </summary>
        public List<string> CollectComboNamesForMonster(int monsterID) {
            // 1. custom动作
            var extraSkillIds = new List<int>();
            var config = MonsterCore.Instance.GetMonsterByID(monsterID);
            if (config == null) {
                return new List<string>();
            }
            extraSkillIds.Add(config.BasicSkill);
            extraSkillIds.AddRange(config.NormalSkills);
            extraSkillIds.Add(config.UniqueSkill);
            extraSkillIds.Add(config.HitBackSkill);

            // 2. 从skill映射到combo name
            var aniInfo = new List<string>();
            //add the flowing two by default
            aniInfo.Add("NormalCharge");
            aniInfo.Add("SkillCharge");
            foreach (var skillId in extraSkillIds) {
                var comboName = SkillCore.Instance.GetComboNameBySkillID(skillId);
                if (comboName == null || comboName.Length == 0) {
                    continue;
                }

                if (aniInfo.Contains(comboName)) {
                    continue;
                }
                aniInfo.Add(comboName);
            }

            return aniInfo;
        }


        private void preloadModels(Action<Dictionary<GameObject, List<string>>> todo) {
            /////////////////
            // 1. collect combo names
            var character = GameWorld.Instance.CurrentCharacter;
            var surface2ComboNames = CollectComboNames(character, character.GetFormationGoddess(FormationType.Mission), character.GetFormationPets(FormationType.Mission));

            /////////////////
            // 2. load model to know animationCfg
            var process = new ResourceLoadProcess();
            process.NumTobeLoad = surface2ComboNames.Count;
            var model2ComboNames = new Dictionary<GameObject, List<string>>();
            foreach (var surface in surface2ComboNames.Keys) {
                // The surface is passed back through s, so each callback files its own prefab
                // under the right combo list, whatever order loads finish in.
                Action<uint, GameObject> loadOneDone = (s, model) => {
                    model2ComboNames.Add(model, surface2ComboNames[s]);
                    process.NumLoaded += 1;
                    // Fires once, when the last model arrives.
                    if (process.IsFinished && todo != null) {
                        todo(model2ComboNames);
                    }
                };
                loadCharacterResourceImp(surface, loadOneDone);
            }
        }

        /// <summary>
        /// Adapts LoadCharacterBySurface to report which surface each prefab belongs to, always in
        /// cache-only mode and with no initial clips.
        /// </summary>
        private void loadCharacterResourceImp(uint surface, Action<uint, GameObject> todo) {
            LoadCharacterBySurface(surface, null, model => {
                todo(surface, model);
            }, cacheOnly: true);
        }

        private void preloadComboResourceForModel(GameObject model, List<string> comboNames, Action todo) {
            var loadProcess = new ComboResourceLoadProcess();
            commonResourceLoadProcess.ComboLoadProcessList.Add(loadProcess);
            
            /////////////////
            preloadCharacterAnimationsForCombo(model, comboNames, () => {
                loadProcess.CharacterAnimationsLoadOK = true;
                checkComboResourceLoadProcess(loadProcess, todo);
            });

            /////////////////
            preloadEffectsForCombo(model, comboNames, () => {
                loadProcess.EffectsLoadOK = true;
                checkComboResourceLoadProcess(loadProcess, todo);
            });
            
            /////////////////
            preloadAudiosForCombo(model, comboNames, () => {
                loadProcess.AudiosLoadOK = true;
                checkComboResourceLoadProcess(loadProcess, todo);
            });

            /////////////////
            preloadCameraAnimationsForCombo(model, comboNames, () => {
                loadProcess.CameraAnimationsLoadOK = true;
                checkComboResourceLoadProcess(loadProcess, todo);
            });
        }

        private void preloadCharacterAnimationsForCombo(GameObject model, List<string> comboNames, Action todo) {
            // These base combat aliases are requested for every model, whatever combos it has.
            var aniAliases = new List<string> {
                "Combat_Idle",
                "Combat_Idle_1",
                "Combat_Idle_Transition",
                "Combat_Run",
                "Damage",
                "Die",
                "Dodge",
				"Damage_Fly",
				"Damage_Down"
            };

            var animations = model.GetComponent<CharacterAnimations>();
            var attackPointsConfig = model.GetComponent<AttackPointsConfig>();
            // A model without CharacterAnimations has nothing to resolve aliases against, so it
            // reports this kind as done immediately.
            if (animations == null) {
                if (todo != null) {
                    todo();
                }
                return;
            }
            foreach (var comboName in comboNames) {

                /////////////////
                // 获取具体Combo的动画
                var comboAnimations = animations.GetComboAnimations(comboName);
                if (comboAnimations == null) {
                    continue;
                }
                // Each combo alias is added together with its base-bone variant, with duplicates
                // skipped.
                foreach (var aniAlias in comboAnimations.animationAliases) {
                    if (!aniAliases.Contains(aniAlias)) {
                        aniAliases.Add(aniAlias);
                    }

                    var baseBoneAnimAlias = CommonUtils.GetBaseBoneAnimationAlias(aniAlias);
                    if (!aniAliases.Contains(baseBoneAnimAlias)) {
                        aniAliases.Add(baseBoneAnimAlias);
                    }
                }

                /////////////////
                // 获取骨骼动画内容
                if (attackPointsConfig != null) {
                    foreach (var aniAlias in comboAnimations.animationAliases) {
                        var aniName = animations[aniAlias];
                        var attackPoints = attackPointsConfig[aniName];
                        if (attackPoints == null) {
                            continue;
                        }
                        for (int boneId = 0; boneId < attackPoints.Count; boneId++) {
                            var backBoneAnimAlias = CommonUtils.GetBackBoneAnimationName(aniAlias, boneId + 1);
                            if (aniAliases.Contains(backBoneAnimAlias))
                                continue;
                            aniAliases.Add(backBoneAnimAlias);
                        }
                    }
                }
            }

            // 过滤重复
            var aniNames = new List<string>();
            // Aliases are resolved to real clip names. Unmapped aliases are dropped, and distinct
            // aliases that map to the same clip are loaded once.
            foreach (var aniAlias in aniAliases) {
                var aniName = animations[aniAlias];
                if (aniName == null) {
                    continue;
                }
                if (aniNames.Contains(aniName))
                    continue;
                aniNames.Add(aniName);
            }

            // 2. 加载动画
            var loadProcess = new ResourceLoadProcess();
            loadProcess.NumTobeLoad = aniNames.Count;
            // With nothing to load, no LoadAnimation callback would ever fire, so completion is
            // reported directly.
            if (aniNames.Count == 0) {
                if (todo != null) {
                    todo();
                }
            } else {
                foreach (var aniName in aniNames) {
                    // The clips are attached to the cached prefab itself, because the model passed
                    // in here is the cache-only resource.
                    LoadAnimation(aniName, model, clip => {
                        loadProcess.NumLoaded += 1;
                        if (loadProcess.IsFinished && todo != null) {
                            todo();
                        }
                    });
                }
            }
        }

        private void preloadCameraAnimationsForCombo(GameObject model, List<string> comboNames, Action todo) {
            var cameraAnis = new List<string>();
            // Both the camera config and the alias table are required; without either, this kind
            // reports done at once.
            var aniCfg_camera = model.GetComponent<CameraAnimationsConfig>();
            var aniCfg = model.GetComponent<CharacterAnimations>();
            if (aniCfg_camera == null || aniCfg == null) {
                if (todo != null) {
                    todo();
                }
                return;
            }
            foreach (var comboName in comboNames) {

                /////////////////
                // 获取Combo对应的动画
                var comboAnimations = aniCfg.GetComboAnimations(comboName);
                if (comboAnimations == null) {
                    continue;
                }
                foreach (var aniAlias in comboAnimations.animationAliases) {
                    // Camera clips are collected per animation alias of each combo, then
                    // deduplicated below.
                    var comboCameraAnis = aniCfg_camera.GetCameraAnimations(aniAlias);
                    if (comboCameraAnis != null) {
                        cameraAnis.AddRange(comboCameraAnis);
                    }
                }
            }

            // 过滤重复
            var aniNames = new List<string>();
            foreach (var aniName in cameraAnis) {
                if (aniNames.Contains(aniName))
                    continue;
                aniNames.Add(aniName);
            }

            // 2. 加载动画
            var loadProcess = new ResourceLoadProcess();
            loadProcess.NumTobeLoad = aniNames.Count;
            if (aniNames.Count == 0) {
                if (todo != null) {
                    todo();
                }
            } else {
                foreach (var aniName in aniNames) {
                    // A null owner means the clips are only cached, not attached to any object.
                    LoadCameraAnimation(aniName, null, clip => {
                        loadProcess.NumLoaded += 1;
                        if (loadProcess.IsFinished && todo != null) {
                            todo();
                        }
                    });
                }
            }
        }

        private void preloadEffectsForCombo(GameObject model, List<string> comboNames, Action todo) {
            var effectNames = new List<string>();
            // This effect is always preloaded, even when the model has no effect config; it is
            // just not loaded in that case because of the early return.
            effectNames.Add("Effect_Other_005_01");

            var aniCfg_effs = model.GetComponent<AnimationEffectsConfig>();
            var aniCfg = model.GetComponent<CharacterAnimations>();
            if (aniCfg_effs == null || aniCfg == null) {
                if (todo != null) {
                    todo();
                }
                return;
            }
            foreach (var comboName in comboNames) {

                /////////////////
                // 获取Combo对应的动画
                var comboAnimations = aniCfg.GetComboAnimations(comboName);
                if (comboAnimations == null) {
                    continue;
                }
                foreach (var aniAlias in comboAnimations.animationAliases) {
                    // Both normal and scene effects of each alias are gathered.
                    var comboEffs = aniCfg_effs.GetNormalEffects(aniAlias);
                    if (comboEffs != null) {
                        effectNames.AddRange(comboEffs);
                    }

                    comboEffs = aniCfg_effs.GetSceneEffects(aniAlias);
                    if (comboEffs != null) {
                        effectNames.AddRange(comboEffs);
                    }
                }
            }

            // 过滤重复
            var realEffNames = new List<string>();
            foreach (var effName in effectNames) {
                if (realEffNames.Contains(effName))
                    continue;
                realEffNames.Add(effName);
            }

            // 2. 加载特效
            var loadProcess = new ResourceLoadProcess();
            loadProcess.NumTobeLoad = realEffNames.Count;
            if (realEffNames.Count == 0) {
                if (todo != null) {
                    todo();
                }
            } else {
                foreach (var effName in realEffNames) {
                    // Effects are cached as prefabs only; no instances are created during preload.
                    LoadEffect(effName, null, effect => {
                        loadProcess.NumLoaded += 1;
                        if (loadProcess.IsFinished && todo != null) {
                            todo();
                        }
                    }, cacheOnly: true);
                }
            }
        }

        private void preloadAudiosForCombo(GameObject model, List<string> comboNames, Action todo) {
            var audioNames = new List<string>();

            var aniCfg_sounds = model.GetComponent<AnimationSoundsConfig>();
            var aniCfg = model.GetComponent<CharacterAnimations>();
            if (aniCfg_sounds == null || aniCfg == null) {
                if (todo != null) {
                    todo();
                }
                return;
            }

            // 死亡音频比较特殊，有些不在combo动画里
            var deathAudios = aniCfg_sounds.GetSounds("Die");
            if (deathAudios != null) {
                audioNames.AddRange(deathAudios);
            }

            foreach (var comboName in comboNames) {

                /////////////////
                // 获取Combo对应的动画
                var comboAnimations = aniCfg.GetComboAnimations(comboName);
                if (comboAnimations == null) {
                    continue;
                }
                foreach (var aniAlias in comboAnimations.animationAliases) {
                    var comboAudios = aniCfg_sounds.GetSounds(aniAlias);
                    if (comboAudios == null) {
                        continue;
                    }
                    audioNames.AddRange(comboAudios);
                }
            }

            // 过滤重复
            var realAudioNames = new List<string>();
            foreach (var audioName in audioNames) {
                if (realAudioNames.Contains(audioName))
                    continue;
                realAudioNames.Add(audioName);
            }

            // 2. 加载音频
            var loadProcess = new ResourceLoadProcess();
            loadProcess.NumTobeLoad = realAudioNames.Count;
            if (realAudioNames.Count == 0) {
                if (todo != null) {
                    todo();
                }
            } else {
                foreach (var audioName in realAudioNames) {
                    LoadAudioClip(audioName, clip => {
                        loadProcess.NumLoaded += 1;
                        if (loadProcess.IsFinished && todo != null) {
                            todo();
                        }
                    });
                }
            }
        }

        private List<string> CollectComboNamesForCharacter(Character character) {
            // The character's skill IDs are the keys of SkillsInfo; the role supplies the extra
            // basic, hit-back and rush skills.
            List<int> skillIds = new List<int>(character.SkillsInfo.Keys);
            return CollectComboNamesForCharacter(skillIds, character.Role);
        }

		private List<string> collectComboNamesForPet(Pet pet) {
			/////////////////
			// 1. custom动作
			var extraSkillIds = new List<int>(pet.SkillsInfo.Keys);
			var config = MonsterCore.Instance.GetMonsterByID(pet.ID);
			OlympusDebug.Assert(config != null);
			
			int basicSkill = config.BasicSkill;
            extraSkillIds.Add(basicSkill);

            extraSkillIds.Add(config.HitBackSkill);

            var aniInfo = new List<string>();
            //add the flowing two by default
            aniInfo.Add("NormalCharge");
            aniInfo.Add("SkillCharge");
            foreach (var skillId in extraSkillIds) {
                var comboName = SkillCore.Instance.GetComboNameBySkillID(skillId);
                if (comboName == null || comboName.Length == 0) {
                    continue;
                }

                if (aniInfo.Contains(comboName)) {
                    continue;
                }
                aniInfo.Add(comboName);
            }
            return aniInfo;

		}

        private void checkMissionResourceLoadProcess(CommonResourceLoadProcess loadProcess, Action todo) {
            if (!loadProcess.IsFinished) {
                return;
            }
            if (todo != null) {
                todo();
            }
        }

        private void checkComboResourceLoadProcess(ComboResourceLoadProcess loadProcess, Action todo) {
            if (!loadProcess.IsFinished) {
                return;
            }
            if (todo != null) {
                todo();
            }
        }

#endregion
    }
}
