/*
 * Runs a grid-based mission stage. It loads a map scene, its GUI, shared effects and per-step
 * event models asynchronously, reports loading progress, then binds a MissionDungeonMovement to
 * the player character and reacts to its step, cell and event callbacks. StartInit begins loading,
 * InitOK and GetInitProcess are polled for readiness, and FinishInit must follow once everything
 * is loaded: it parents objects, reveals cells and subscribes the handlers that Dispose removes.
 * Each step's event has a status (Unfired, Unopened, Opened, Finished) and a Teleport or Pandora
 * type, both supplied by derived stages, and the load, mark, show and unshow helpers dispatch on
 * these pairs. Teleporter jumps and combat entry are driven by effect animations and timed
 * coroutines that lock and unlock movement.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;
using System.Collections;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Abstract base for grid stages. Derived classes supply mapName, the step-to-event map, the
    /// current and occupied steps, event status and type queries, and the GUI, step-change and
    /// finishing-step hooks.
    /// </summary>
    [ShowCharacter(true)]
    [ShowOtherCharacters(true)]
    [ShowCharacterName(true)]
    public abstract class BaseGridStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage, IOverlayableStage
    {
        #region FIELD
        /// <summary>
        /// Combo name looked up in CharacterAnimations both when its clips are added to the player
        /// resource and when prepareForBattle plays them.
        /// </summary>
        protected const string prepareAttackComboName = "Prepare_Attack";
        /// <summary>
        /// Idle clip alias; it is added to every unopened event model at load and queued after an
        /// opening combo.
        /// </summary>
        protected const string idleAniAlias = "Combat_Idle";
        /// <summary>
        /// Declared for derived stages; nothing in this class reads it.
        /// </summary>
        protected const string dieAniAlias = "Die";
        /// <summary>
        /// Seconds the fired-event progress bar takes to fill from 0 to 1 in
        /// playEventFiredAnimation.
        /// </summary>
        const float openEventDuration = 1f;

        /// <summary>
        /// Owns the loaded map; Dispose releases it, and scene points at its Resource once loading
        /// completes.
        /// </summary>
        SceneResource sceneResource;
        protected GameObject scene;
        /// <summary>
        /// Grid layout of the loaded scene (step-to-cell map, connections, bridges, finishing
        /// step); it is null until the scene's OnComplete has run.
        /// </summary>
        protected GridSceneConfig sceneConfig;
        /// <summary>
        /// Must be set to a non-empty name before StartInit, because loadScene asserts on it.
        /// </summary>
        protected string mapName;

        /// <summary>
        /// Handle for the shared "MainGame" GUI; its Resource becoming non-null is one of the
        /// InitOK conditions.
        /// </summary>
        GUIResource guiResource;
        /// <summary>
        /// Stage-specific GUI root, expected to be assigned by initSpecificGui; it is hidden during
        /// overlays, GUI panels and battle preparation.
        /// </summary>
        protected GameObject specificGui;

        /// <summary>
        /// Created only when some event is a Teleport; while it stays null, InitOK and
        /// GetInitProcess treat the teleporter effect as already loaded.
        /// </summary>
        protected EffectResource teleporterEffectResource;
        /// <summary>
        /// Step to the teleporter effect instance placed on that cell, so showTeleporter creates at
        /// most one per step.
        /// </summary>
        protected Dictionary<int, GameObject> teleporterEffects;
        protected EffectResource jumpEffectResource;
        /// <summary>
        /// Single shared jump effect instance, reparented onto the character for every jump.
        /// </summary>
        protected GameObject jumpEffect;
        /// <summary>
        /// Target step of the jump in progress; -1 means no jump. endJump resets it.
        /// </summary>
        int jumpTargetStep = -1;
        /// <summary>
        /// Callback stored by handleOnPreJump and invoked by endJump once the character has landed.
        /// </summary>
        Action jumpCallback;
        /// <summary>
        /// False during the take-off effect and true during the landing effect; this lets one
        /// animation-end handler tell the two phases apart.
        /// </summary>
        bool jumped = false;

        /// <summary>
        /// Template for the floating marker shown on Unfired events; showCommonEvent clones it per
        /// step and showUnopenedPandora reads its TweenScale reference.
        /// </summary>
        protected MiscResource commonEventResource;

        /// <summary>
        /// Step to model resource for events that are not opened yet. Each entry is added
        /// immediately, while the matching model is added only on load completion, so equal counts
        /// mean all loads have finished.
        /// </summary>
        Dictionary<int, GameObjectResource> unopenedEventResources;
        /// <summary>
        /// Same pairing for opened models. The base loadOpenedEventModel adds nothing, so both
        /// opened dictionaries stay empty unless an override fills them.
        /// </summary>
        protected Dictionary<int, GameObjectResource> openedEventResources;

        /// <summary>
        /// Step to the common event marker clone currently shown; unshowCommonEvent destroys and
        /// removes the entry.
        /// </summary>
        protected Dictionary<int, GameObject> stepToGoCommonEvent;
        /// <summary>
        /// Set when showCommonEvent runs before the template has loaded; only the latest such step
        /// is kept, and -1 means none.
        /// </summary>
        protected int commonEventStep = -1;

        /// <summary>
        /// Loaded unopened models keyed by step. Each one is later parented under an
        /// "UnopenedEventModel" wrapper on its cell, and removal destroys that wrapper.
        /// </summary>
        Dictionary<int, GameObject> unopenedEventModels;
        protected Dictionary<int, GameObject> openedEventModels;
        /// <summary>
        /// Opening combo name per step, recorded at model load so that playEventOpeningAnimation
        /// can look up the same clips it added.
        /// </summary>
        Dictionary<int, string> eventOpeningComboNames;

        /// <summary>
        /// Scene camera object found when an overlay is added; OnOverlayStageRemoved depends on it,
        /// so the two calls must be paired in that order.
        /// </summary>
        GameObject cameraOb;

        /// <summary>
        /// Null until FinishInit finds or adds it; enableMovement and the handlers depend on it.
        /// </summary>
        protected MissionDungeonMovement missionDungeonMovement;

        /// <summary>
        /// Set by the CommonResourceProvider preload callback; InitOK stays false until it is set.
        /// </summary>
        protected bool allCommonResourceLoaded = false;

        #endregion

        #region EVENT

        /// <summary>
        /// Cleared in Dispose. No code in this class raises it.
        /// </summary>
        public event Action OnLoginCharacter;

        #endregion

        #region INTERFACE

        /// <summary>
        /// True only when every asynchronous load started by StartInit has finished: the player
        /// character, scene, GUI, common resources, the optional teleporter, jump and event-marker
        /// resources, and every event model. Model dictionaries are complete when their counts
        /// match their resource dictionaries.
        /// </summary>
        public virtual bool InitOK
        {
            get
            {
                if (CharacterManager.Instance.MyCharacter == null)
                {
                    return false;
                }

                if (scene == null)
                {
                    return false;
                }

                if (guiResource.Resource == null)
                {
                    return false;
                }

                if (!allCommonResourceLoaded)
                {
                    return false;
                }

                // Optional resources count as ready when they were never requested (null handle)
                // or their Resource has arrived.
                if (teleporterEffectResource != null && teleporterEffectResource.Resource == null)
                {
                    return false;
                }

                // For the jump effect, the instance created in the load callback is checked rather
                // than the resource.
                if (jumpEffectResource != null && jumpEffect == null)
                {
                    return false;
                }

                if (commonEventResource != null && commonEventResource.Resource == null)
                {
                    return false;
                }

                // Counts differ while some model OnComplete callback has not fired yet, because
                // resources are added before their models.
                if (unopenedEventResources.Count != unopenedEventModels.Count)
                {
                    return false;
                }

                if (openedEventResources.Count != openedEventModels.Count)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Set when the character reaches the center of the scene's finishingStep cell; it is never
        /// reset here.
        /// </summary>
        public bool ReachToFinishingStep { get; private set; }

        public GameObject Scene
        {
            get { return this.scene; }
        }

        #endregion

        #region FIELD-INTERFACE

        /// <summary>
        /// Maps step to event id (see getEventID). Null by default, which makes loadEventResources
        /// skip event loading entirely.
        /// </summary>
        protected virtual Dictionary<int, int> events
        {
            get { return null; }
        }

        #endregion

        #region MONO

        /// <summary>
        /// Creates every dictionary before StartInit, because the loaders, InitOK and
        /// GetInitProcess all use them.
        /// </summary>
        protected virtual void Awake()
        {
            teleporterEffects = new Dictionary<int, GameObject>();
            unopenedEventResources = new Dictionary<int, GameObjectResource>();
            openedEventResources = new Dictionary<int, GameObjectResource>();
            stepToGoCommonEvent = new Dictionary<int, GameObject>();
            unopenedEventModels = new Dictionary<int, GameObject>();
            openedEventModels = new Dictionary<int, GameObject>();
            eventOpeningComboNames = new Dictionary<int, string>();
        }

        #endregion

        #region IGameStage-IMPLEMENT

        /// <summary>
        /// Starts all asynchronous loads; none of them has completed when this returns. Event
        /// resources are requested first, and the common resource preload only sets a flag when it
        /// is done.
        /// </summary>
        public virtual void StartInit()
        {
            loadEventResources();
            loadPrepareAttackAnimations();
            loadScene();
            loadGUIs();

            CommonResourceProvider.Instance.PreloadCommonResources(delegate()
            {
                this.allCommonResourceLoaded = true;
            });
        }

        /// <summary>
        /// Weighted loading progress from 0 to 1; the weights add up to 1.0. Scene 0.2, common
        /// resources 0.35 scaled by their own progress, each event model dictionary 0.1 by
        /// completed fraction, and 0.05 for each of the rest. For example, 1 of 2 unopened models
        /// loaded adds 0.1 * 1 / 2 = 0.05, computed in float because the multiplication by 0.1f
        /// happens before the division.
        /// </summary>
        public virtual float GetInitProcess()
        {
            float process = 0f;

            if (CharacterManager.Instance.MyCharacter != null)
            {
                process += 0.05f;
            }

            if (scene != null)
            {
                process += 0.2f;
            }

            if (guiResource.Resource != null)
            {
                process += 0.05f;
            }

            if (teleporterEffectResource == null ||
                teleporterEffectResource.Resource != null)
            {
                process += 0.05f;
            }

            if (jumpEffectResource == null ||
                jumpEffect != null)
            {
                process += 0.05f;
            }

            if (commonEventResource == null ||
                commonEventResource.Resource != null)
            {
                process += 0.05f;
            }

            // An empty dictionary adds the full share, because there is nothing to wait for; it
            // also avoids dividing by zero.
            if (unopenedEventResources.Count == 0)
            {
                process += 0.1f;
            }
            else
            {
                process += 0.1f * unopenedEventModels.Count / unopenedEventResources.Count;
            }

            if (openedEventResources.Count == 0)
            {
                process += 0.1f;
            }
            else
            {
                process += 0.1f * openedEventModels.Count / openedEventResources.Count;
            }

            process += 0.35f * CommonResourceProvider.Instance.GetCommonResourceLoadProcess();

            return process;
        }

        /// <summary>
        /// Must run only after InitOK is true: it uses sceneConfig, specificGui, the character and
        /// the loaded models. It hides all cells, marks and attaches event models per step, reveals
        /// the occupied cells and their neighbors, then places the character and subscribes the
        /// handlers.
        /// </summary>
        public virtual void FinishInit()
        {
            // Parents the character root, scene and GUI under this stage so that overlay
            // translation and renderer toggling cover them all.
            CharacterManager.Instance.CharactersRoot.transform.parent = this.transform;
            scene.transform.root.parent = this.transform;
            specificGui.transform.root.parent = this.transform;

            // Cells start hidden; showOccupiedGridsAndAllNeighbors turns on only the visible ones,
            // and further cells appear as neighbors are reached.
            foreach (GameObject cell in sceneConfig.StepToGridCell.Values)
            {
                cell.SetActive(false);
            }
            foreach (int step in sceneConfig.StepToGridCell.Keys)
            {
                markEvent(step);
                attachUnopenedEventObjectToCell(step);
                attachOpenedEventObjectToCell(step);
            }

            specificGui.SetActive(true);
            scene.SetActive(true);

            showOccupiedGridsAndAllNeighbors();

            // Reuses a movement component already in the scene prefab, or adds one.
            missionDungeonMovement = scene.GetComponent<MissionDungeonMovement>();
            if (missionDungeonMovement == null)
            {
                missionDungeonMovement = scene.AddComponent<MissionDungeonMovement>();
            }
            // Movement stays off while the character is placed and the camera snaps, then it is
            // initialized and switched back on.
            enableMovement(false);

            setCharacterPosition(missionDungeonMovement.GetCellTopCenterPosFromStep(currentStep));

            MissionSceneBehaviour sceneBehaviour = scene.GetComponent<MissionSceneBehaviour>();
            sceneBehaviour.CameraFolowImmediately();

            missionDungeonMovement.Init(CharacterManager.Instance.MyCharacter);
            enableMovement(true);

            // Has to follow CameraFolowImmediately, because it clones Camera.main after the camera
            // has snapped into place.
            adjustCameraHierarchy();

            CharacterManager.Instance.MyCharacter.GetComponent<CharacterBehaviour>().enabled = true;

            // Every subscription here is removed in Dispose; a handler added here needs a matching
            // removal there.
            GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
            GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;

            CombatMonitor.Instance.OnPreStartCombat += handlePreStartCombat;
            CombatMonitor.Instance.OnCombatEnded += handleCombatEnded;

            missionDungeonMovement.OnCurrentStepChanged += handleStepChanged;
            missionDungeonMovement.OnTargetStepChanged += handleTargetStepChanged;
            missionDungeonMovement.OnGridCellCenterReached += handleGridCellCenterReached;
            missionDungeonMovement.OnMeetEvent += handleMeetEvent;
        }

        /// <summary>
        /// Unsubscribes what FinishInit subscribed and releases every resource this stage loaded.
        /// It dereferences missionDungeonMovement, so it expects FinishInit to have run.
        /// </summary>
        public virtual void Dispose()
        {
            OnLoginCharacter = null;

            GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
            GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;

            CombatMonitor.Instance.OnPreStartCombat -= handlePreStartCombat;
            CombatMonitor.Instance.OnCombatEnded -= handleCombatEnded;

            missionDungeonMovement.OnCurrentStepChanged -= handleStepChanged;
            missionDungeonMovement.OnTargetStepChanged -= handleTargetStepChanged;
            missionDungeonMovement.OnGridCellCenterReached -= handleGridCellCenterReached;
            missionDungeonMovement.OnMeetEvent -= handleMeetEvent;

            // Only the lookup is cleared; the effect instances stay as children of their cells.
            teleporterEffects.Clear();

            if (teleporterEffectResource != null)
            {
                teleporterEffectResource.Release();
            }

            if (jumpEffectResource != null)
            {
                jumpEffectResource.Release();
            }

            if (jumpEffect != null)
            {
                MonoBehaviour.Destroy(jumpEffect);
            }

            if (commonEventResource != null)
            {
                commonEventResource.Release();
            }

            // Model lookups are cleared before their resources are released; releasing each
            // resource is left to its Release call.
            unopenedEventModels.Clear();
            openedEventModels.Clear();

            foreach (GameObjectResource res in unopenedEventResources.Values)
            {
                if (res != null)
                {
                    res.Release();
                }
            }
            foreach (GameObjectResource res in openedEventResources.Values)
            {
                if (res != null)
                {
                    res.Release();
                }
            }

            eventOpeningComboNames.Clear();

            sceneResource.Release();
            guiResource.Release();

            CombatResourcePool.Instance.ReleasePool();
        }

        #endregion

        #region IOverlay-IMPLEMENT

        /// <summary>
        /// Hides the stage while another stage overlays it: it shifts the whole hierarchy by 10000
        /// on x, disables mesh and skinned renderers, pauses particles, disables the scene camera,
        /// its parent, the listener and audio, and stops movement. OnOverlayStageRemoved undoes
        /// each step.
        /// </summary>
        public virtual void OnOverlayStageAdded(IInGameStage stage)
        {
            specificGui.SetActive(false);

            gameObject.transform.Translate(new Vector3(10000, 0, 0));

            foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
            {
                mr.enabled = false;
            }
            foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                mr.enabled = false;
            }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.Pause();
            }

            // Cached so that the removal call can reactivate the same camera after it has been
            // deactivated and can no longer be found as active.
            cameraOb = scene.GetComponentInChildren<Camera>().gameObject;
            cameraOb.SetActive(false);
            cameraOb.transform.parent.gameObject.SetActive(false);

            AudioListener audioListener = scene.GetComponentInChildren<AudioListener>();
            if (audioListener != null)
            {
                audioListener.enabled = false;
            }

            foreach (AudioSource audioSource in scene.GetComponentsInChildren<AudioSource>())
            {
                audioSource.enabled = false;
            }

            enableMovement(false);
        }

        /// <summary>
        /// Reverses OnOverlayStageAdded, including the opposite 10000 shift. The stage GUI comes
        /// back only when no GUI panel is open, which matches handleOnPreGUIPanelAppear having
        /// hidden it.
        /// </summary>
        public virtual void OnOverlayStageRemoved()
        {
            if (!GUIManager.Instance.HasGUI)
            {
                specificGui.SetActive(true);
            }

            gameObject.transform.Translate(new Vector3(-10000, 0, 0));

            foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
            {
                mr.enabled = true;
            }
            foreach (SkinnedMeshRenderer mr in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                mr.enabled = true;
            }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.Play();
            }

            cameraOb.SetActive(true);
            cameraOb.transform.parent.gameObject.SetActive(true);

            AudioListener audioListener = scene.GetComponentInChildren<AudioListener>();
            if (audioListener != null)
            {
                audioListener.enabled = true;
            }

            foreach (AudioSource audioSource in scene.GetComponentsInChildren<AudioSource>())
            {
                audioSource.enabled = true;
            }

            enableMovement(true);
        }

        #endregion

        #region PUBLIC-CALLBACK

        /// <summary>
        /// Intentionally empty in this class.
        /// </summary>
        public void HandleOnLoginCharacter()
        {
        }

        public void ExitStage(Action todo)
        {
            MissionSceneBehaviour missionSceneBehavior = scene.GetComponent<MissionSceneBehaviour>();
            missionSceneBehavior.HandleOnPreLeaveScene(todo);
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Waits for the player CharacterResource by retrying every 500 ms through Timer, then
        /// subscribes so that the prepare-attack clips are added once that resource completes.
        /// </summary>
        void loadPrepareAttackAnimations()
        {
            CharacterResource cr = CharacterManager.Instance.MyCharacterResource;
            if (cr == null)
            {
                Timer.SetTimer(500, delegate(object s, System.Timers.ElapsedEventArgs e)
                {
                    loadPrepareAttackAnimations();
                }, false);

                return;
            }

            cr.OnComplete += delegate()
            {
                addPrepareAttackAnimations(cr);
            };
        }

        protected void addPrepareAttackAnimations(CharacterResource cr)
        {
            addAnimationCombo(cr, prepareAttackComboName);
        }

        /// <summary>
        /// Adds each clip listed in the named combo to the resource's animation, skipping clips
        /// that are already present. The object is activated for the duration and its previous
        /// active state is restored afterwards. Null resources and missing combos add nothing.
        /// </summary>
        protected void addAnimationCombo(CharacterResource cr, string comboName)
        {
            if (cr == null || cr.Resource == null)
            {
                return;
            }

            bool old = cr.Resource.activeSelf;
            // 初始时激活，以便可以生成animation
            if (!old)
            {
                cr.Resource.SetActive(true);
            }

            CharacterAnimations ca = cr.Resource.GetComponent<CharacterAnimations>();
            ComboAnimations comboAnimations = ca.GetComboAnimations(comboName);

            if (comboAnimations != null)
            {
                foreach (string aniAlias in comboAnimations.animationAliases)
                {
                    // 动画可能已经存在了
                    if (cr.Resource.animation.GetClip(aniAlias) != null)
                    {
                        continue;
                    }

                    cr.AddAnimationClip(aniAlias);
                }
            }

            if (!old)
            {
                cr.Resource.SetActive(false);
            }
        }

        /// <summary>
        /// Derived stages can override this, but mapName must already be set. On completion it
        /// caches the scene, attaches MissionSceneBehaviour, reads GridSceneConfig, then calls the
        /// sceneLoadedCallback hook.
        /// </summary>
        protected virtual void loadScene()
        {
            OlympusDebug.Assert(mapName != null && mapName.Length > 0,
                string.Format("Invalid map name, current stage tag:{0}", GameStageManager.Instance.CurrentTag.ToString()));

            sceneResource = new SceneResource(mapName);
            sceneResource.OnComplete += delegate()
            {
                scene = sceneResource.Resource;
                scene.AddComponent<MissionSceneBehaviour>();

                sceneConfig = scene.GetComponent<GridSceneConfig>();

                sceneLoadedCallback();
            };
        }

        protected virtual void sceneLoadedCallback()
        {
            // ABSTRACT
        }

        /// <summary>
        /// Loads the shared GUI, activates it, then lets the derived class build specificGui before
        /// the guiLoadedCallback hook runs.
        /// </summary>
        private void loadGUIs()
        {
            guiResource = new GUIResource("MainGame");
            guiResource.OnComplete += delegate()
            {
                guiResource.Resource.SetActive(true);
                initSpecificGui();
                guiLoadedCallback();
            };
        }

        protected abstract void initSpecificGui();

        protected virtual void guiLoadedCallback()
        {
            // ABSTRACT
        }

        /// <summary>
        /// Requests the resources each event needs for its current status. Keys of events are
        /// steps: the same key is passed to getEventStatus and used by getEventID. Events whose
        /// status is null are skipped.
        /// </summary>
        void loadEventResources()
        {
            if (events == null)
            {
                return;
            }

            foreach (int object_id in events.Keys)
            {
                MissionEventStatus? status = getEventStatus(object_id);
                if (!status.HasValue)
                {
                    continue;
                }

                switch (status.Value)
                {
                    // Unfired and Unopened events also need the common marker template, because
                    // they are shown with the floating marker or the pop-in tween taken from it.
                    case MissionEventStatus.Unfired:
                        loadCommonEventResource();
                        loadUnfiredEvent(object_id);
                        break;
                    case MissionEventStatus.Unopened:
                        loadCommonEventResource();
                        loadUnopenedEvent(object_id);
                        break;
                    case MissionEventStatus.Opened:
                        loadOpenedEvent(object_id);
                        break;
                    // Finished Teleport events still need the teleporter effect, since
                    // showFinishedEvent shows it.
                    case MissionEventStatus.Finished:
                        loadFinishedEvent(object_id);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the common marker template once. On completion it removes any UIPanel from the
        /// template, hides its progress bar and deactivates it, so each clone starts in that state.
        /// </summary>
        protected void loadCommonEventResource()
        {
            if (commonEventResource != null)
            {
                return;
            }

            commonEventResource = new MiscResource("MissionEvent");
            commonEventResource.OnComplete += delegate()
            {
                UIPanel panel = commonEventResource.Resource.GetComponent<UIPanel>();
                if (panel != null)
                {
                    MonoBehaviour.Destroy(panel);
                }

                GameObjectRef refs = commonEventResource.Resource.GetComponent<GameObjectRef>();

                // The bar stays hidden until playEventFiredAnimation activates it on a clone.
                UISlider slider = refs["Progress Bar"].GetComponent<UISlider>();
                slider.gameObject.SetActive(false);

                commonEventResource.Resource.SetActive(false);
            };
        }

        /// <summary>
        /// Step-level loader for Unfired events: a Teleport needs the shared effects, a Pandora
        /// needs both its models.
        /// </summary>
        void loadUnfiredEvent(int step)
        {
            MissionEventType? type = getEventType(step);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    loadTeleportEffects(step);
                    break;
                case MissionEventType.Pandora:
                    loadUnfiredPandora(step);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The step is not used; both shared effects are requested at most once, however many
        /// teleport steps exist.
        /// </summary>
        protected void loadTeleportEffects(int step)
        {
            if (teleporterEffectResource == null)
            {
                teleporterEffectResource = new EffectResource("Effect_Scene_035_01");
                teleporterEffectResource.OnComplete += delegate()
                {
                    teleporterEffectResource.Resource.SetActive(false);
                };
            }

            if (jumpEffectResource == null)
            {
                jumpEffectResource = new EffectResource("Effect_Mission_Jump");
                jumpEffectResource.OnComplete += delegate()
                {
                    // The instance is created as soon as the resource arrives, which is what
                    // InitOK checks for.
                    jumpEffect = GameObject.Instantiate(jumpEffectResource.Resource) as GameObject;
                };
            }
        }

        void loadUnfiredPandora(int step)
        {
            loadUnopenedEventModel(step);
            loadOpenedEventModel(step);
        }

        /// <summary>
        /// Same dispatch as loadUnfiredEvent, for Unopened events.
        /// </summary>
        void loadUnopenedEvent(int step)
        {
            MissionEventType? type = getEventType(step);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    loadTeleportEffects(step);
                    break;
                case MissionEventType.Pandora:
                    loadUnopenedPandora(step);
                    break;
                default:
                    break;
            }
        }

        void loadUnopenedPandora(int step)
        {
            loadUnopenedEventModel(step);
            loadOpenedEventModel(step);
        }

        /// <summary>
        /// Creates the closed model resource with shadow and idle clip. The resource entry is added
        /// now and the model entry only on completion, which is what the InitOK count check depends
        /// on. A step loaded twice would throw from Dictionary.Add.
        /// </summary>
        void loadUnopenedEventModel(int step)
        {
            // step对应于pandora，所以id也对应到pandora上
            string modelPath = getEventModelBeforeOpen(step);
            CharacterResource modelRes = new CharacterResource(modelPath);
            modelRes.ShowShadow(true);
            modelRes.AddAnimationClip(idleAniAlias);

            unopenedEventResources.Add(step, modelRes);

            modelRes.OnComplete += delegate()
            {
                // Kept inactive until showUnopenedPandora reveals it.
                modelRes.Resource.SetActive(false);

                string comboName = getEventComboAnimWhenOpening(step);

                eventOpeningComboNames.Add(step, comboName);

                // Adds the opening combo's clips at load time so that playEventOpeningAnimation
                // can read their lengths.
                addAnimationCombo(modelRes, comboName);

                unopenedEventModels.Add(step, modelRes.Resource);
            };
        }

        /// <summary>
        /// Opened Pandora events need only the opened model; a Teleport needs the shared effects.
        /// </summary>
        void loadOpenedEvent(int step)
        {
            MissionEventType? type = getEventType(step);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    loadTeleportEffects(step);
                    break;
                case MissionEventType.Pandora:
                    loadOpenedPandora(step);
                    break;
                default:
                    break;
            }
        }

        void loadOpenedPandora(int step)
        {
            loadOpenedEventModel(step);
        }

        /// <summary>
        /// Hook for derived stages to load the opened model of a step; this base version loads
        /// nothing.
        /// </summary>
        protected virtual void loadOpenedEventModel(int step)
        {
            // ABSTRACT
        }

        /// <summary>
        /// Finished Pandora events load nothing, because nothing is shown for them.
        /// </summary>
        void loadFinishedEvent(int step)
        {
            MissionEventType? type = getEventType(step);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    loadTeleportEffects(step);
                    break;
                case MissionEventType.Pandora:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reparents go while keeping its local transform values. It then flips the parent's scale
        /// on any axis where the child's world scale came out negative, and adds a unit capsule
        /// collider. Example: a lossy scale of (-1, 1, 1) turns the parent's (1, 1, 1) into (-1, 1,
        /// 1), which makes the child's x positive again.
        /// </summary>
        protected void attachObjectToCell(GameObject go, Transform parent)
        {
            // 解决因为父对象的缩放引起应用到子对象上的问题
            Vector3 originalLocalPos = go.transform.localPosition;
            Quaternion originalLocalRot = go.transform.localRotation;
            Vector3 originalLocalScale = go.transform.localScale;

            go.transform.parent = parent;
            go.transform.localPosition = originalLocalPos;
            go.transform.localRotation = originalLocalRot;
            go.transform.localScale = originalLocalScale;

            // 如果父对象的y有旋转，可解决上面的问题
            Vector3 originalScaleOfParent = go.transform.parent.localScale;
            Vector3 originalLossyScale = go.transform.lossyScale;
            go.transform.parent.localScale = new Vector3(
                originalLossyScale.x >= 0 ? originalScaleOfParent.x : -originalScaleOfParent.x,
                originalLossyScale.y >= 0 ? originalScaleOfParent.y : -originalScaleOfParent.y,
                originalLossyScale.z >= 0 ? originalScaleOfParent.z : -originalScaleOfParent.z);

            // Upright capsule centered at local y 0.5 with radius 0.5 and height 1, so it spans
            // local y 0 to 1 on the model.
            CapsuleCollider collider = go.AddComponent<CapsuleCollider>();
            collider.center = new Vector3(0, 0.5f, 0);
            collider.radius = 0.5f;
            collider.height = 1f;
            collider.direction = 1; // y-axis

            // 碰撞盒和所在对象要在默认层，相机射线才会打中它们
            CommonUtils.SetLayer(go, "Default");
        }

        /// <summary>
        /// Works only when the model has already loaded. The wrapper has identity transform under
        /// the cell, and unshowUnopenedPandora destroys it later together with the model.
        /// </summary>
        void attachUnopenedEventObjectToCell(int id)
        {
            if (!unopenedEventModels.ContainsKey(id))
            {
                return;
            }

            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(id));
            GameObject cell = sceneConfig.StepToGridCell[id];
            OlympusDebug.Assert(cell != null);

            // 多加一个父对象，用于固定其位置
            Transform parentTransform = new GameObject("UnopenedEventModel").transform;
            parentTransform.parent = cell.transform;
            CommonUtils.SetTransformToIdentity(parentTransform);

            attachObjectToCell(unopenedEventModels[id], parentTransform);
        }

        /// <summary>
        /// Same as the unopened version, for opened models under an "OpenedEventModel" wrapper that
        /// unshowOpenedPandora destroys.
        /// </summary>
        void attachOpenedEventObjectToCell(int id)
        {
            if (!openedEventModels.ContainsKey(id))
            {
                return;
            }

            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(id));
            GameObject cell = sceneConfig.StepToGridCell[id];
            OlympusDebug.Assert(cell != null);

            // 多加一个父对象，用于固定其位置
            Transform parentTransform = new GameObject("OpenedEventModel").transform;
            parentTransform.parent = cell.transform;
            CommonUtils.SetTransformToIdentity(parentTransform);

            attachObjectToCell(openedEventModels[id], parentTransform);
        }

        /// <summary>
        /// Clones the main camera as a child named "RawCamera", strips the original's UICamera and
        /// Camera, and strips SmoothFollow from the clone. The original keeps following the target
        /// and the clone renders as its child. Calling this twice would nest a second clone.
        /// </summary>
        void adjustCameraHierarchy()
        {
            GameObject rawCamera = Camera.main.gameObject;

            // 激活的相机是第2个（第一个是{main-getcharacter:负责触发事件时露出主角}）
            GameObject activeCamera = GameObject.Instantiate(rawCamera) as GameObject;
            activeCamera.transform.parent = rawCamera.transform;
            activeCamera.name = "RawCamera";

            // GUI拾取失败
            MonoBehaviour.Destroy(rawCamera.GetComponent<UICamera>());
            // 相机失效，于是略过游戏展示视角
            MonoBehaviour.Destroy(rawCamera.GetComponent<Camera>());

            // 跟踪对象失效
            MonoBehaviour.Destroy(activeCamera.GetComponent<SmoothFollow>());
        }

        /// <summary>
        /// All occupied cells are shown first, so that showNeighborGrid's active-cell check skips
        /// occupied cells instead of showing them again.
        /// </summary>
        protected virtual void showOccupiedGridsAndAllNeighbors()
        {
            foreach (int step in occupiedSteps)
            {
                showGridCell(step, false);
            }

            foreach (int step in occupiedSteps)
            {
                showNeighborGrid(step, false);
            }
        }

        /// <summary>
        /// Activates the cell if it exists. With animate true, its animation plays from the first
        /// sampled frame; with false, the animation is stopped and auto-play is turned off, so the
        /// cell appears static. Event steps also get their event shown.
        /// </summary>
        protected virtual void showGridCell(int step, bool animate)
        {
            if (!sceneConfig.StepToGridCell.ContainsKey(step))
            {
                return;
            }

            GameObject cell = sceneConfig.StepToGridCell[step];

            cell.SetActive(true);

            // Sample: 跳到开始时的动画帧，以便进行格子连线
            if (cell.animation != null)
            {
                if (animate)
                {
                    cell.animation.Play();
                    cell.animation.Sample();
                }
                else
                {
                    cell.animation.playAutomatically = false;
                    cell.animation.Stop(); // 所有State都会重置
                }
            }

            if (isEventStep(step))
            {
                showEvent(step);
            }
        }

        protected void showCellEnemy(GameObject cell, Action<GameObject> todo)
        {
            if (cell == null)
            {
                return;
            }

            Transform anim = cell.transform.Find("MonsterAnim");
            if (anim == null)
            {
                return;
            }

            // The cell's parent gets a UIPanel if it has none, the same as in showCommonEvent.
            GameObject goPanel = cell.transform.parent.gameObject;
            if (goPanel.GetComponent<UIPanel>() == null)
            {
                goPanel.AddComponent<UIPanel>();
            }

            if (anim.childCount <= 0)
            {
                return;
            }

            Transform combatPosHolder = anim.GetChild(0);
            OlympusDebug.Assert(combatPosHolder != null);

            if (combatPosHolder.childCount <= 0)
            {
                return;
            }

            Transform go = combatPosHolder.GetChild(0);
            OlympusDebug.Assert(go != null);
            go.gameObject.SetActive(true);

            // 调整方向
            Utils.HorzLookat(go, CharacterManager.Instance.MyCharacter.transform);

            if (go.animation != null && go.animation[idleAniAlias] != null)
            {
                go.animation.Play(idleAniAlias);
            }

            if (todo != null)
            {
                todo(go.gameObject);
            }
        }

        /// <summary>
        /// Shows each hidden neighbor of step. When a neighbor is listed in sceneConfig.bridges,
        /// its own neighbors are revealed recursively; the recursion stops because cells that are
        /// already active are skipped. Every neighbor must have an entry in StepToGridCell.
        /// </summary>
        protected void showNeighborGrid(int step, bool animate)
        {
            foreach (int neighbor in sceneConfig.StepToConnections[step])
            {
                GameObject neighborCell = sceneConfig.StepToGridCell[neighbor];
                if (neighborCell.activeSelf)
                {
                    continue;
                }

                showGridCell(neighbor, animate);

                foreach (int eachStep in sceneConfig.bridges)
                {
                    if (eachStep != neighbor)
                    {
                        continue;
                    }

                    showNeighborGrid(eachStep, animate);
                }
            }
        }

        /// <summary>
        /// Shows whatever a step's current status calls for: a marker plus an optional Pandora
        /// preview for Unfired, the closed model for Unopened, and the opened model or teleporter
        /// for Opened and Finished.
        /// </summary>
        protected void showEvent(int step)
        {
            MissionEventStatus? status = getEventStatus(step);
            if (!status.HasValue)
            {
                return;
            }

            switch (status.Value)
            {
                case MissionEventStatus.Unfired:
                    showCommonEvent(step);
                    showUnfiredEvent(step);
                    break;
                case MissionEventStatus.Unopened:
                    showUnopenedEvent(step, null);
                    break;
                case MissionEventStatus.Opened:
                    showOpenedEvent(step);
                    break;
                case MissionEventStatus.Finished:
                    showFinishedEvent(step);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inverse of showEvent for statuses that leave objects behind; Finished leaves nothing to
        /// remove.
        /// </summary>
        protected void unshowEvent(int step)
        {
            if (!isEventStep(step))
            {
                return;
            }

            MissionEventStatus? status = getEventStatus(step);
            if (!status.HasValue)
            {
                return;
            }

            switch (status.Value)
            {
                case MissionEventStatus.Unfired:
                    unshowCommonEvent(step);
                    break;
                case MissionEventStatus.Unopened:
                    unshowUnopenedEvent(step);
                    break;
                case MissionEventStatus.Opened:
                    unshowOpenedEvent(step);
                    break;
                case MissionEventStatus.Finished:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds an empty "EventStepFlag" child to the cell for Unfired and Unopened events, at most
        /// once. showCommonEvent parents its marker clone under this flag.
        /// </summary>
        protected void markEvent(int step)
        {
            if (!shouldMarkEvent(step))
            {
                return;
            }

            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(step));
            GameObject cell = sceneConfig.StepToGridCell[step];
            OlympusDebug.Assert(cell != null);

            Transform goEventFlag = cell.transform.Find("EventStepFlag");
            if (goEventFlag == null)
            {
                goEventFlag = new GameObject("EventStepFlag").transform;
                goEventFlag.parent = cell.transform;
                CommonUtils.SetTransformToIdentity(goEventFlag);
            }
        }

        /// <summary>
        /// Deactivates the flag before destroying it; destruction waits until the end of the frame,
        /// so the flag (and any marker under it) disappears immediately.
        /// </summary>
        void unmarkEvent(int step)
        {
            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(step));
            GameObject cell = sceneConfig.StepToGridCell[step];
            OlympusDebug.Assert(cell != null);

            Transform goEventFlag = cell.transform.Find("EventStepFlag");
            if (goEventFlag != null)
            {
                goEventFlag.gameObject.SetActive(false);
                GameObject.Destroy(goEventFlag.gameObject);
            }
        }

        /// <summary>
        /// Lifted comparisons make a null status false, so only Unfired and Unopened return true.
        /// </summary>
        bool shouldMarkEvent(int step)
        {
            if (!isEventStep(step))
            {
                return false;
            }

            MissionEventStatus? status = getEventStatus(step);

            return (status == MissionEventStatus.Unfired && status.HasValue) ||
                (status == MissionEventStatus.Unopened && status.HasValue);
        }

        /// <summary>
        /// Clones the marker template under the step's EventStepFlag, which markEvent must have
        /// created. If the template is not loaded yet, only the step is remembered in
        /// commonEventStep.
        /// </summary>
        protected void showCommonEvent(int step)
        {
            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(step));
            GameObject cell = sceneConfig.StepToGridCell[step];
            OlympusDebug.Assert(cell != null);

            Transform goEventFlag = cell.transform.Find("EventStepFlag");
            OlympusDebug.Assert(goEventFlag != null);

            GameObject goPanel = cell.transform.parent.gameObject;
            if (goPanel.GetComponent<UIPanel>() == null)
            {
                goPanel.AddComponent<UIPanel>();
            }

            if (commonEventResource == null || commonEventResource.Resource == null)
            {
                commonEventStep = step;

                return;
            }

            GameObject ce = GameObject.Instantiate(commonEventResource.Resource) as GameObject;
            ce.transform.parent = goEventFlag;
            ce.transform.localPosition = commonEventResource.Resource.transform.localPosition;
            ce.transform.rotation = commonEventResource.Resource.transform.localRotation;
            ce.transform.localScale = commonEventResource.Resource.transform.localScale;

            // 调用layout.ChangeLayout方法导致scale丢失，只能手动恢复
            Vector3 originalScaleOfChild = ce.transform.localScale;
            Vector3 originalLossyScaleOfChild = ce.transform.lossyScale;
            // Flips the clone's own scale on any axis whose world scale is not strictly positive.
            // For example, a lossy scale of (1, -2, 1) with local scale (1, 2, 1) becomes local
            // scale (1, -2, 1).
            ce.transform.localScale = new Vector3(
                originalLossyScaleOfChild.x > 0 ? originalScaleOfChild.x : -originalScaleOfChild.x,
                originalLossyScaleOfChild.y > 0 ? originalScaleOfChild.y : -originalScaleOfChild.y,
                originalLossyScaleOfChild.z > 0 ? originalScaleOfChild.z : -originalScaleOfChild.z);

            // Dictionary.Add throws when a marker is already registered for this step, so
            // unshowCommonEvent must run before the same step is shown again.
            stepToGoCommonEvent.Add(step, ce);

            ce.SetActive(true);

            // Set to the "Scene" layer, unlike attachObjectToCell, which uses "Default".
            CommonUtils.SetLayer(ce, "Scene");

            GameObjectRef refs = ce.GetComponent<GameObjectRef>();
            refs["ClickEvent"].SetActive(true);
        }

        protected void unshowCommonEvent(int step)
        {
            if (stepToGoCommonEvent.ContainsKey(step))
            {
                GameObject.Destroy(stepToGoCommonEvent[step]);
                stepToGoCommonEvent.Remove(step);
            }
        }

        /// <summary>
        /// Teleport shows nothing while Unfired; Pandora defers to the overridable preview hook.
        /// </summary>
        void showUnfiredEvent(int step)
        {
            MissionEventType? type = getEventType(step);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    break;
                case MissionEventType.Pandora:
                    showUnfiredPandora(step);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hook for previewing an Unfired Pandora; this base version shows nothing.
        /// </summary>
        protected virtual void showUnfiredPandora(int step)
        {
            // ABSTRACT
        }

        void showUnopenedEvent(int id, Action todo)
        {
            MissionEventType? type = getEventType(id);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    showTeleporter(id);

                    if (todo != null)
                    {
                        todo();
                    }
                    break;
                case MissionEventType.Pandora:
                    showUnopenedPandora(id, todo);
                    break;
                default:
                    break;
            }
        }

        void unshowUnopenedEvent(int id)
        {
            MissionEventType? type = getEventType(id);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    break;
                case MissionEventType.Pandora:
                    unshowUnopenedPandora(id);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gives the closed model the template's scale tween, ending at the model's current scale,
        /// and activates it. Movement comes back when that tween finishes. This needs
        /// commonEventResource loaded, which loadEventResources arranges for Unfired and Unopened
        /// events.
        /// </summary>
        protected virtual void showUnopenedPandora(int step, Action todo)
        {
            if (unopenedEventModels.ContainsKey(step))
            {
                GameObject model = unopenedEventModels[step];

                GameObjectRef refs = commonEventResource.Resource.GetComponent<GameObjectRef>();
                cloneTweenComponent(refs["TweenScale"], model, model.transform.localScale);

                model.SetActive(true);

                UIPlayTweenEx tween = model.GetComponent<UIPlayTweenEx>();
                OlympusDebug.Assert(tween != null);
                EventDelegate.Add(tween.onFinished, delegate()
                {
                    // 之所以不重新显示场景中的Event和解除Lock，是因为显示的Task会有触发Event的对话
                    enableMovement(true);
                });

                // 调整方向
                Utils.HorzLookat(model.transform, CharacterManager.Instance.MyCharacter.transform);

                if (model.animation != null && model.animation[idleAniAlias] != null)
                {
                    model.animation.Play(idleAniAlias);
                }
            }
        }

        /// <summary>
        /// Releases the resource and destroys the wrapper that holds the model, and removes both
        /// entries, so the InitOK count comparison still holds.
        /// </summary>
        void unshowUnopenedPandora(int id)
        {
            if (unopenedEventModels.ContainsKey(id))
            {
                unopenedEventResources[id].Release();
                unopenedEventResources.Remove(id);

                GameObject model = unopenedEventModels[id];
                MonoBehaviour.Destroy(model.transform.parent.gameObject);
                unopenedEventModels.Remove(id);
            }
        }

        /// <summary>
        /// Opened teleports keep their effect; opened Pandoras defer to the hook.
        /// </summary>
        void showOpenedEvent(int id)
        {
            MissionEventType? type = getEventType(id);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    showTeleporter(id);
                    break;
                case MissionEventType.Pandora:
                    showOpenedPandora(id);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hook for showing an opened Pandora; this base version shows nothing.
        /// </summary>
        protected virtual void showOpenedPandora(int step)
        {
            // ABSTRACT
        }

        protected void unshowOpenedEvent(int id)
        {
            MissionEventType? type = getEventType(id);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    break;
                case MissionEventType.Pandora:
                    unshowOpenedPandora(id);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same cleanup as unshowUnopenedPandora, for opened models.
        /// </summary>
        protected virtual void unshowOpenedPandora(int id)
        {
            if (openedEventModels.ContainsKey(id))
            {
                openedEventResources[id].Release();
                openedEventResources.Remove(id);

                GameObject model = openedEventModels[id];
                MonoBehaviour.Destroy(model.transform.parent.gameObject);
                openedEventModels.Remove(id);
            }
        }

        /// <summary>
        /// A finished Pandora shows nothing, while a finished Teleport still shows its effect.
        /// </summary>
        void showFinishedEvent(int id)
        {
            MissionEventType? type = getEventType(id);
            if (!type.HasValue)
            {
                return;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    showTeleporter(id);
                    break;
                case MissionEventType.Pandora:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ensures a "TeleporterStepFlag" child exists on the cell, then creates the step's looping
        /// effect under it once. teleporterEffectResource must have loaded, which
        /// loadTeleportEffects arranges for every Teleport status.
        /// </summary>
        protected void showTeleporter(int step)
        {
            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(step));
            GameObject cell = sceneConfig.StepToGridCell[step];
            OlympusDebug.Assert(cell != null);

            Transform goTeleporterFlag = cell.transform.Find("TeleporterStepFlag");
            if (goTeleporterFlag == null)
            {
                goTeleporterFlag = new GameObject("TeleporterStepFlag").transform;
                goTeleporterFlag.parent = cell.transform;
                CommonUtils.SetTransformToIdentity(goTeleporterFlag);
            }

            if (!teleporterEffects.ContainsKey(step))
            {
                Quaternion origianlRot = teleporterEffectResource.Resource.transform.localRotation;

                GameObject te = GameObject.Instantiate(teleporterEffectResource.Resource) as GameObject;
                te.transform.parent = goTeleporterFlag;
                te.transform.localPosition = Vector3.zero;
                // Keeps the template's local rotation but resets position and scale to the flag's
                // identity.
                te.transform.localRotation = origianlRot;
                te.transform.localScale = Vector3.one;

                te.SetActive(true);

                CommonUtils.SetLayer(te, "Scene");

                te.animation.Play();

                teleporterEffects.Add(step, te);
            }
        }

        /// <summary>
        /// Destroying the flag also destroys the effect under it, and the lookup entry is removed
        /// so that showTeleporter can create a new one.
        /// </summary>
        protected void unshowTeleporter(int step)
        {
            OlympusDebug.Assert(sceneConfig.StepToGridCell.ContainsKey(step));
            GameObject cell = sceneConfig.StepToGridCell[step];
            OlympusDebug.Assert(cell != null);

            Transform goTeleporterFlag = cell.transform.Find("TeleporterStepFlag");
            if (goTeleporterFlag == null)
            {
                return;
            }

            GameObject.Destroy(goTeleporterFlag.gameObject);

            if (teleporterEffects.ContainsKey(step))
            {
                teleporterEffects.Remove(step);
            }
        }

        protected virtual void setCharacterPosition(Vector3 position)
        {
            CharacterBehaviour charBehaviour = CharacterManager.Instance.MyCharacter.GetComponent<CharacterBehaviour>();
            charBehaviour.SetPosition(position);
        }

        protected IEnumerator wait(float waitTime, Action todo)
        {
            yield return new WaitForSeconds(waitTime);
            if (todo != null)
            {
                todo();
            }
        }

        /// <summary>
        /// Does nothing until FinishInit has assigned missionDungeonMovement. Every lock made with
        /// false is paired with a later true somewhere in the flow.
        /// </summary>
        protected void enableMovement(bool enable)
        {
            if (missionDungeonMovement != null)
            {
                missionDungeonMovement.enabled = enable;
            }
        }

        /// <summary>
        /// Overload that keeps the source tween's own target scale.
        /// </summary>
        void cloneTweenComponent(GameObject srcObject, GameObject destObject)
        {
            cloneTweenComponent(srcObject, destObject, srcObject.GetComponent<TweenScale>().to);
        }

        /// <summary>
        /// Copies the source's TweenScale settings onto dest (with `to` replaced by scale) and its
        /// UIPlayTweenEx settings (with dest as the tween target). Either component is added to
        /// dest if missing. The source must have both components.
        /// </summary>
        void cloneTweenComponent(GameObject srcObject, GameObject destObject, Vector3 scale)
        {
            TweenScale srcOne = srcObject.GetComponent<TweenScale>();
            OlympusDebug.Assert(srcOne != null);
            
            TweenScale destOne = destObject.GetComponent<TweenScale>();
            if (destOne == null)
            {
                destOne = destObject.AddComponent<TweenScale>();
            }

            destOne.from = srcOne.from;
            destOne.to = scale;
            destOne.updateTable = srcOne.updateTable;
            destOne.animationCurve = srcOne.animationCurve;
            destOne.style = srcOne.style;
            destOne.duration = srcOne.duration;
            destOne.delay = srcOne.delay;
            destOne.tweenGroup = srcOne.tweenGroup;
            destOne.ignoreTimeScale = srcOne.ignoreTimeScale;

            UIPlayTweenEx srcComponent = srcObject.GetComponent<UIPlayTweenEx>();
            OlympusDebug.Assert(srcComponent != null);

            UIPlayTweenEx destComponent = destObject.GetComponent<UIPlayTweenEx>();
            if (destComponent == null)
            {
                destComponent = destObject.AddComponent<UIPlayTweenEx>();
            }

            destComponent.tweenTarget = destObject;
            destComponent.includeChildren = srcComponent.includeChildren;
            destComponent.tweenGroup = srcComponent.tweenGroup;
            destComponent.trigger = srcComponent.trigger;
            destComponent.playDirection = srcComponent.playDirection;
            destComponent.ifDisabledOnPlay = srcComponent.ifDisabledOnPlay;
            destComponent.resetOnPlay = srcComponent.resetOnPlay;
            destComponent.resetIfDisabled = srcComponent.resetIfDisabled;
            destComponent.disableWhenFinished = srcComponent.disableWhenFinished;
            destComponent.onFinished = srcComponent.onFinished;
        }

        #endregion

        #region FIELD-PROTECTED

        /// <summary>
        /// Step the character stands on; FinishInit uses it to place the character.
        /// </summary>
        protected abstract int currentStep { get; }

        /// <summary>
        /// Steps revealed at FinishInit, together with their neighbors.
        /// </summary>
        protected abstract int[] occupiedSteps { get; }

        #endregion

        #region METHOD-PROTECTED

        protected virtual bool isTeleporter(int step)
        {
            // ABSTRACT
            return false;
        }

        /// <summary>
        /// The base version reports no event steps, so the base class never marks or shows events.
        /// </summary>
        protected virtual bool isEventStep(int step)
        {
            // ABSTRACT
            return false;
        }

        /// <summary>
        /// True for an event step whose status is null or anything other than Finished.
        /// </summary>
        protected virtual bool hasUnfinishedEventAtStep(int step)
        {
            if (!isEventStep(step))
            {
                return false;
            }

            MissionEventStatus? status = getEventStatus(step);
            return status != MissionEventStatus.Finished || !status.HasValue;
        }

        protected virtual void jumpFromTeleporter(int step)
        {
            // ABSTRACT
        }

        /// <summary>
        /// Gives dialog text only for an Unopened Pandora; everything else gets an empty string,
        /// which openPandoraEvent shows as is.
        /// </summary>
        string getEventMessage(int eventStep)
        {
            string msg = string.Empty;
            MissionEventType? type = getEventType(eventStep);
            MissionEventStatus? status = getEventStatus(eventStep);
            if (!type.HasValue)
            {
                return msg;
            }

            switch (type.Value)
            {
                case MissionEventType.Teleport:
                    break;
                case MissionEventType.Pandora:
                    if (status == MissionEventStatus.Unopened && status.HasValue)
                    {
                        msg = getUnopenedDialogForEvent(eventStep);
                    }
                    break;
                default:
                    break;
            }

            return msg;
        }

        /// <summary>
        /// Returns -1 when there is no event map or no entry for the step.
        /// </summary>
        protected int getEventID(int step)
        {
            if (events == null || !events.ContainsKey(step))
            {
                return -1;
            }

            return events[step];
        }

        protected virtual MissionEventStatus? getEventStatus(int step)
        {
            // ABSTRACT
            return null;
        }

        protected virtual MissionEventType? getEventType(int step)
        {
            // ABSTRACT
            return null;
        }

        protected virtual string getEventModelBeforeOpen(int step)
        {
            // ABSTRACT
            return string.Empty;
        }

        protected virtual string getEventComboAnimWhenOpening(int step)
        {
            // ABSTRACT
            return string.Empty;
        }

        protected virtual string getUnopenedDialogForEvent(int step)
        {
            // ABSTRACT
            return string.Empty;
        }

        protected virtual string getGotItemDialogForEvent(int step)
        {
            // ABSTRACT
            return string.Empty;
        }

        protected virtual string getNoItemDialogForEvent(int step)
        {
            // ABSTRACT
            return string.Empty;
        }

        #endregion

        #region HANDLE

        /// <summary>
        /// While a GUI panel is up, the stage GUI is hidden, the scene behaviour is told, and
        /// movement is locked. handleOnGUIPanelDisappear reverses all three.
        /// </summary>
        protected virtual void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            specificGui.SetActive(false);

            MissionSceneBehaviour sceneBehaviour = scene.GetComponent<MissionSceneBehaviour>();
            sceneBehaviour.HandleOnPreGUIPanelAppear();

            enableMovement(false);
        }

        protected virtual void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
            specificGui.SetActive(true);

            MissionSceneBehaviour sceneBehaviour = scene.GetComponent<MissionSceneBehaviour>();
            sceneBehaviour.HandleOnGUIPanelDisappear();

            enableMovement(true);
        }

        protected abstract void handleStepChanged(int step);

        protected virtual void handleTargetStepChanged(int step)
        {
            // ABSTRACT
        }

        /// <summary>
        /// Fires once each time the finishing cell's center is reached; the flag is set before the
        /// hook runs so the hook can read it.
        /// </summary>
        protected virtual void handleGridCellCenterReached(int step)
        {
            if (step == sceneConfig.finishingStep)
            {
                this.ReachToFinishingStep = true;

                onFinishingStep();
            }
        }

        protected abstract void onFinishingStep();

        /// <summary>
        /// Reaching an Unfired event fires it and reaching an Unopened one opens it; other statuses
        /// and null are ignored.
        /// </summary>
        void handleMeetEvent(int eventStep)
        {
            MissionEventStatus? status = getEventStatus(eventStep);
            if (!status.HasValue)
            {
                return;
            }

            switch (status.Value)
            {
                case MissionEventStatus.Unfired:
                    fireEvent(eventStep);
                    break;
                case MissionEventStatus.Unopened:
                    openEvent(eventStep);
                    break;
                default:
                    break;
            }
        }

        protected void handleOnEventFired(int eventStep)
        {
            OlympusDebug.Assert(stepToGoCommonEvent.ContainsKey(eventStep) && stepToGoCommonEvent[eventStep] != null);

            GameObjectRef refs = stepToGoCommonEvent[eventStep].GetComponent<GameObjectRef>();
            refs["Event_Effect"].SetActive(false);

            StartCoroutine(playEventFiredAnimation(eventStep, delegate()
            {
                // 怪物出现
                unshowCommonEvent(eventStep);
                showUnopenedEvent(eventStep, delegate()
                {
                    // 恢复移动找目标能力
                    enableMovement(true);
                });
            }));
        }

        protected void handleOnEventOpened(int eventStep, Action todo)
        {
            MissionEventType? type = getEventType(eventStep);
            if (type == MissionEventType.Teleport && type.HasValue)
            {
                unmarkEvent(eventStep);
                showTeleporter(eventStep);
            }
            else
            {
                StartCoroutine(playEventOpeningAnimation(eventStep, delegate()
                {
                    unshowUnopenedEvent(eventStep);
                    unmarkEvent(eventStep);
                    showOpenedEvent(eventStep);

                    if (todo != null)
                    {
                        todo();
                    }

                    // 切戳继续进行自动移动
                    enableMovement(true);
                }));
            }
        }

        protected virtual void handlePreStartCombat(Action todo)
        {
            if (todo != null)
            {
                todo();
            }
        }

        /// <summary>
        /// Puts the weapon back on after combat before the movement component handles the result.
        /// </summary>
        protected virtual void handleCombatEnded(CombatSource source, CombatResult result)
        {
            CharacterResource cr = CharacterManager.Instance.MyCharacterResource;
            cr.RehangWeapon(true);

            missionDungeonMovement.HandleCombatEnded(source, result);
        }

        /// <summary>
        /// Starts the first jump phase. It stores the target and callback, attaches the jump effect
        /// to the character's Bip01 bone, plays it, hides the character and name, and locks
        /// movement. The effect's last-frame event then continues in
        /// handleJumpEffectAnimEventTriggered.
        /// </summary>
        protected void handleOnPreJump(int targetStep, Action todo)
        {
            GameObject myCharacterOb = CharacterManager.Instance.MyCharacter;

            jumpTargetStep = targetStep;
            jumpCallback = todo;
            
            Transform originalParent = myCharacterOb.transform.Find("Bip01");
            OlympusDebug.Assert(originalParent != null);

            ensureJumpEffect();

            if (jumpEffect.transform.parent != originalParent)
            {
                jumpEffect.transform.parent = originalParent;
                CommonUtils.SetTransformToIdentity(jumpEffect.transform);
            }

            jumpEffect.SetActive(true);
            OlympusDebug.Assert(jumpEffect.animation != null);
            jumpEffect.animation.playAutomatically = false;

            // 若动画存在，必须设置这条语句，否则jump特效会渲染失败
            // 这些语句必须在主角隐藏之前设置
            AnimationListener listener = jumpEffect.gameObject.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = jumpEffect.gameObject.AddComponent<AnimationListener>();
            }
            listener.RegisterAnimationTriggerDelegate(handleJumpEffectAnimEventTriggered);

            jumpEffect.animation.Play();

            CharacterBehaviour charBehaviour = myCharacterOb.GetComponent<CharacterBehaviour>();
            charBehaviour.ShowRenderers(false, jumpEffect);

            CharacterManager.Instance.ShowMyCharacterName(false);

            // 禁止移动和找怪，直到在某一位置点火完成，否则点火动画将会播放不完全
            enableMovement(false);
        }

        /// <summary>
        /// Reacts only to the last-frame event. The first end (jumped false) starts the half-second
        /// move to the target, which replays the effect; the second end lands and finishes the
        /// jump.
        /// </summary>
        void handleJumpEffectAnimEventTriggered(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                jumpEffect.SetActive(false);

                if (!jumped)
                {
                    startJump(jumpTargetStep);
                }
                else
                {
                    endJump(jumpTargetStep, jumpCallback);
                }
            }
        }

        #endregion

        #region coroutine

        IEnumerator playEventFiredAnimation(int eventStep, Action todo)
        {
            OlympusDebug.Assert(stepToGoCommonEvent.ContainsKey(eventStep));
            GameObject go = stepToGoCommonEvent[eventStep];
            OlympusDebug.Assert(go != null);

            GameObjectRef refs = go.GetComponent<GameObjectRef>();

            GameObject goEvent = refs["Event"];
            UIPlayTween uiPlayTween = goEvent.GetComponent<UIPlayTween>();
            if (uiPlayTween != null)
            {
                uiPlayTween.gameObject.SetActive(true);
                uiPlayTween.Play(true);
            }

            UITweener uiTweener = goEvent.GetComponent<UITweener>();
            OlympusDebug.Assert(uiTweener != null);
            yield return new WaitForSeconds(uiTweener.duration);

            UISlider uiSlider = refs["Progress Bar"].GetComponent<UISlider>();
            uiSlider.value = 0;
            uiSlider.gameObject.SetActive(true);
            while (uiSlider.value < 1)
            {
                yield return 0;
                uiSlider.value += Time.deltaTime / openEventDuration;
            }

            if (todo != null)
            {
                todo();
            }
        }

        IEnumerator playEventOpeningAnimation(int eventStep, Action todo)
        {
            OlympusDebug.Assert(unopenedEventModels.ContainsKey(eventStep));
            GameObject model = unopenedEventModels[eventStep];
            OlympusDebug.Assert(model != null);

            float animLen = 0f;

            CharacterAnimations characterAnimations = model.GetComponent<CharacterAnimations>();
            OlympusDebug.Assert(characterAnimations != null);

            OlympusDebug.Assert(eventOpeningComboNames.ContainsKey(eventStep));
            ComboAnimations comboAnimations = characterAnimations.GetComboAnimations(eventOpeningComboNames[eventStep]);
            if (comboAnimations != null)
            {
                model.animation.Stop();

                foreach (string aniAlias in comboAnimations.animationAliases)
                {
                    animLen += model.animation[aniAlias].length;
                    model.animation.PlayQueued(aniAlias);
                }

                model.animation.PlayQueued(idleAniAlias);

                if (model.GetComponent<AnimationListener>() == null)
                {
                    model.AddComponent<AnimationListener>();
                }
            }

            string prepareAudioName = "Common_Enter_Battlefield";
            AudioClip clip = AudiosLoader.GetAudioClip(prepareAudioName);
            AudioPlayer.PlaySound(clip, 1);

            yield return new WaitForSeconds(animLen);

            if (todo != null)
            {
                todo();
            }
        }

        #endregion

        #region EVENT-OPENING

        /// <summary>
        /// Only locks movement; derived stages continue the firing sequence.
        /// </summary>
        protected virtual void fireEvent(int eventStep)
        {
            // 事件出现时锁住移动找目标功能
            enableMovement(false);
        }

        /// <summary>
        /// Dispatches on type; a null type or any other type opens nothing.
        /// </summary>
        protected virtual void openEvent(int eventStep)
        {
            MissionEventType? type = getEventType(eventStep);
            if (type == MissionEventType.Teleport && type.HasValue)
            {
                openTeleportEvent(eventStep);
            }
            else if (type == MissionEventType.Pandora && type.HasValue)
            {
                openPandoraEvent(eventStep);
            }
        }

        /// <summary>
        /// Shows a fixed text notification and nothing else.
        /// </summary>
        protected virtual void openTeleportEvent(int eventStep)
        {
            NotifyCore.DisplayTextNotify("■ 搜寻到一个传送门，哇～瞬移啦 ■");
        }

        /// <summary>
        /// Locks movement and asks through a message box. No clears the movement target and unlocks
        /// movement; Yes hands the step to confirmOpenPandoraEvent, which is then responsible for
        /// unlocking.
        /// </summary>
        protected virtual void openPandoraEvent(int eventStep)
        {
            enableMovement(false);

            MessageBox.Instance.Show(getEventMessage(eventStep), MessageBoxButtons.No, delegate()
            {
                missionDungeonMovement.ClearTarget();
                enableMovement(true);
            }, MessageBoxButtons.Yes, delegate()
            {
                confirmOpenPandoraEvent(eventStep);
            }, delegate()
            {
            }, false);
        }

        protected virtual void confirmOpenPandoraEvent(int eventStep)
        {
            // ABSTRACT
        }

        #endregion

        #region JUMP

        /// <summary>
        /// Recreates the jump instance if it is null, for example after Dispose destroyed it. This
        /// requires jumpEffectResource to be loaded.
        /// </summary>
        void ensureJumpEffect()
        {
            if (jumpEffect == null)
            {
                jumpEffect = GameObject.Instantiate(jumpEffectResource.Resource) as GameObject;
            }
        }

        /// <summary>
        /// Moves the character over 0.5 s to the top center of the target cell. The world position
        /// is converted into the character parent's local space because the tween works in local
        /// coordinates. Afterwards it marks the second phase and replays the effect.
        /// </summary>
        void startJump(int targetStep)
        {
            GameObject myCharacterOb = CharacterManager.Instance.MyCharacter;
            CharacterBehaviour charBehaviour = myCharacterOb.GetComponent<CharacterBehaviour>();

            Vector3 originalPos = missionDungeonMovement.GetCellTopCenterPosFromStep(targetStep);
            Vector3 targetPos = myCharacterOb.transform.parent.InverseTransformPoint(originalPos);

            charBehaviour.TweenPosition(myCharacterOb.transform.localPosition,
                targetPos, 0.5f, delegate()
                {
                    jumped = true;

                    jumpEffect.SetActive(true);
                    OlympusDebug.Assert(jumpEffect.animation != null);
                    jumpEffect.animation.Play();
                });
        }

        /// <summary>
        /// Completes the jump. It restores the character and name, reveals the target cell
        /// statically and its neighbors with animation, moves the movement component to the step,
        /// unlocks movement, runs the callback, and resets the jump state so the next jump starts
        /// in the first phase.
        /// </summary>
        void endJump(int targetStep, Action todo)
        {
            GameObject myCharacterOb = CharacterManager.Instance.MyCharacter;
            CharacterBehaviour charBehaviour = myCharacterOb.GetComponent<CharacterBehaviour>();

            charBehaviour.ShowRenderers(true, jumpEffect);

            CharacterManager.Instance.ShowMyCharacterName(true);

            showGridCell(targetStep, false);
            showNeighborGrid(targetStep, true);

            missionDungeonMovement.JumpToStep(targetStep);
            enableMovement(true);

            if (todo != null)
            {
                todo();
            }

            jumpTargetStep = -1;
            jumpCallback = null;
            jumped = false;
        }

        #endregion

        #region COMBAT

        /// <summary>
        /// Hides the GUI and unhangs the weapon. If the prepare combo exists, it disables
        /// CharacterBehaviour, queues the combo, and after the summed clip length calls
        /// prepareAttackEndedCallback. Without the combo it returns early, before the sound plays
        /// and without re-enabling anything.
        /// </summary>
        protected virtual void prepareForBattle(int monsterStep)
        {
            specificGui.SetActive(false);

            CharacterResource cr = CharacterManager.Instance.MyCharacterResource;
            cr.RehangWeapon(false);

            GameObject myCharacterOb = CharacterManager.Instance.MyCharacter;
            CharacterAnimations characterAnimations = myCharacterOb.GetComponent<CharacterAnimations>();

            ComboAnimations prepareAttackAnimations = characterAnimations.GetComboAnimations(prepareAttackComboName);

            if (prepareAttackAnimations == null)
            {
                return;
            }

            myCharacterOb.GetComponent<CharacterBehaviour>().enabled = false;

            float animLen = 0f;

            foreach (string aniAlias in prepareAttackAnimations.animationAliases)
            {
                myCharacterOb.animation.PlayQueued(aniAlias);
                animLen += myCharacterOb.animation[aniAlias].length;
            }

            if (myCharacterOb.GetComponent<AnimationListener>() == null)
            {
                myCharacterOb.AddComponent<AnimationListener>();
            }

            StartCoroutine(wait(animLen, delegate()
            {
                prepareAttackEndedCallback(monsterStep);
            }));

            string prepareAudioName = "Common_Enter_Battlefield";
            AudioClip clip = AudiosLoader.GetAudioClip(prepareAudioName);
            AudioPlayer.PlaySound(clip, 1);
        }

        /// <summary>
        /// Undoes prepareForBattle's character lock and weapon change; derived stages extend it to
        /// start the fight.
        /// </summary>
        protected virtual void prepareAttackEndedCallback(int step)
        {
            CharacterManager.Instance.MyCharacter.GetComponent<CharacterBehaviour>().enabled = true;
            CharacterManager.Instance.MyCharacterResource.RehangWeapon(true);
        }

        #endregion

        /// <summary>
        /// Parents the formation root under the scene with identity rotation and scale, placed at
        /// the character's local position.
        /// </summary>
        void displayFormationCells(GameObject formationCellsRoot)
        {
            formationCellsRoot.transform.parent = scene.transform;

            GameObject myCharacterOb = CharacterManager.Instance.MyCharacter;

            formationCellsRoot.transform.localPosition = myCharacterOb.transform.localPosition;
            formationCellsRoot.transform.localRotation = Quaternion.identity;
            formationCellsRoot.transform.localScale = Vector3.one;
        }
    }
}
