/*
 * Runs the slave stage: it loads a scene and the main game GUI at the same time, reports progress
 * in halves, and once both are loaded it places them under this object and hooks handlers onto the
 * slave panel, GUI manager, combat monitor and current character. Candidate or rob slaves are
 * loaded one slot at a time as character models. Each model is placed at a numbered placeholder in
 * the scene, under a parent scaled to the screen, and cached with its surface id so an unchanged
 * slot is not reloaded. The panel's action type picks whether a capture or a rob is started, and
 * the chosen slave's UID and cage index go out as an online operation. While another stage is laid
 * over this one the stage deactivates itself and re-requests its list when that stage's character
 * logs in; Dispose undoes init in the reverse direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Message;
using SolriVio.Base;
using SolriVio.RoundCombat;
using SolriVio.Client;
using SlaveAttribute = SolriVio.Base.SlaveAttribute;

namespace SolriVio.Client.Olympus
{
    [ShowCharacter]
    [ShowCharacterName]
    [ShowOtherCharacters]
    public class SlaveStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage, IOverlayableStage
    {
        #region Game Object
        /// <summary>
        /// Root of the loaded scene; Awake sets it to null, and it stays null until the scene
        /// resource's completion callback in StartInit assigns it.
        /// </summary>
        public GameObject Scene
        {
            get { return _scene; }
        }

        /// <summary>
        /// World position of the scene graph's "Center" object, set in the scene completion
        /// callback; until then it holds the default zero vector.
        /// </summary>
        public Vector3 SceneCenter
        {
            get;
            private set;
        }

        /// <summary>
        /// Other stages subscribe to this through OnOverlayStageAdded when this stage is laid over
        /// them; Dispose drops every subscriber at once by assigning null.
        /// </summary>
        public event Action OnLoginCharacter;
        #endregion

        #region Public
        #region IGameStage
        /// <summary>
        /// True only after both completion callbacks from StartInit have run; GetInitProcess counts
        /// the same two checks as 0.5 each.
        /// </summary>
        public bool InitOK
        {
            get { return (_scene != null) && (_gui != null); }
        }
        #endregion

        #region IInGameStage Methods
        /// <summary>
        /// Called when another stage is laid over this one. Because FinishInit parents both the
        /// scene and the GUI roots under this object, deactivating it hides both together.
        /// </summary>
        public void OnOverlayStageAdded(IInGameStage stage)
        {
            // register init ending listener
            stage.OnLoginCharacter += HandleOnLoginCharacter;

            // disable scene
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Reactivates the stage. The slave panel is re-enabled only when GUIManager reports no
        /// other GUI open, so a panel still on screen keeps it hidden; in the candidate window the
        /// models are reshown, which restarts their Idle animation, and info is redrawn for each
        /// slot that has a model.
        /// </summary>
        public void OnOverlayStageRemoved()
        {
            // enable scene
            gameObject.SetActive(true);

            // enable gui
            if (!GUIManager.Instance.HasGUI)
            {
                _gui.SetActive(true);
            }

            if (_slavePanelGUIBehaviour.CurrentWindow == SlavePanelGUIBehaviour.WindowType.CandidateOrRobSlave)
            {
                // candidate slaves
                showCandidateSlaveModels(true);
                displayCandidateSlaveInfos();
            }
        }
        #endregion

        /// <summary>
        /// Sends a fresh request for whichever list the current window shows; any other window
        /// sends nothing.
        /// </summary>
        public void HandleOnLoginCharacter()
        {
            if (_slavePanelGUIBehaviour.CurrentWindow == SlavePanelGUIBehaviour.WindowType.Slave)
            {
                // update slaves
                byte[] msg = SolriVio.Message.RequestSlaves.Build();
                NetworkCore.Instance.Send(msg);
            }
            else if (_slavePanelGUIBehaviour.CurrentWindow == SlavePanelGUIBehaviour.WindowType.CandidateOrRobSlave)
            {
                // update candidate slaves
                byte[] msg = SolriVio.Message.RequestCandidateSlaves.Build();
                NetworkCore.Instance.Send(msg);
            }
        }

        /// <summary>
        /// Starts a capture or rob of the slave selected in the candidate panel into the selected
        /// cage. Both branches register OperationType.StartCaptureSlave; they differ in the list
        /// read, the message built and the trailing flag (false for capture, true for rob).
        /// handleOnPreStartCombat completes this operation once a slave-sourced combat begins.
        /// </summary>
        public void StartCombat()
        {
            if (_slavePanelGUIBehaviour.ActionType == SlaveActionType.Capture)
            {
                // get candidate slave
                SlaveAttribute slave = GameWorld.Instance.CurrentCharacter.GetCandidateSlave(_slavePanelGUIBehaviour.CandidateSlavePanel.SelectedSlaveIndex);
                // slave.UID is read on the next step, so an empty slot at the selected index must
                // not reach it.
                OlympusDebug.Assert(slave != null);

                // set operation
                OperationCore.Instance.DoOnlineOperation(OperationType.StartCaptureSlave, SolriVio.Message.StartCaptureSlave.Build(slave.UID, _slavePanelGUIBehaviour.SelectedCageIndex, false));
            }
            else
            {
                // get rob slave
                SlaveAttribute slave = GameWorld.Instance.CurrentCharacter.GetRobSlave(_slavePanelGUIBehaviour.CandidateSlavePanel.SelectedSlaveIndex);
                OlympusDebug.Assert(slave != null);

                // set operation
                OperationCore.Instance.DoOnlineOperation(OperationType.StartCaptureSlave, SolriVio.Message.StartRobSlave.Build(slave.UID, _slavePanelGUIBehaviour.SelectedCageIndex, true));
            }
        }
        #endregion

        #region Unity Methods
        /// <summary>
        /// Creates the three lists here so Dispose and the load callbacks can use them without null
        /// checks; the per-slot arrays stay null until a model or surface is first cached.
        /// </summary>
        void Awake()
        {
            // init
            _scene = null;
            _gui = null;
            candidateSlaveResources = new List<CharacterResource>();
            cachedCandidateSlaveResources = new List<CharacterResource>();
            candidateSlaveTransforms = new List<Transform>();
        }

        /// <summary>
        /// Order matters: hide needs _gui and _scene, and deregisterEventHandlers reads
        /// _slavePanelGUIBehaviour and its candidate panel, so the panel is disposed last. _scene
        /// is dereferenced directly, so this expects StartInit's scene load to have completed.
        /// </summary>
        public void Dispose()
        {
            // hide
            hide();

            // sweep events
            OnLoginCharacter = null;

            SlaveSceneBehaviour slaveScene = _scene.GetComponent<SlaveSceneBehaviour>();
            slaveScene.OnClickedCandidateSlave -= handleOnClickCandidateSlave;

            // release resources
            if (_sceneResource != null)
            {
                _sceneResource.Release();
            }
            if (_guiResource != null)
            {
                _guiResource.Release();
            }

            // destroy
            loadedCandidateSlaves = null;
            loadedCandidateSlaveSurfaces = null;

            // Both the live resources and those moved aside by handleOnCandidateSlavesReset are
            // released here, which is the only place the moved ones are released.
            foreach (CharacterResource cr in candidateSlaveResources)
            {
                cr.Release();
            }
            candidateSlaveResources.Clear();

            foreach (CharacterResource cr in cachedCandidateSlaveResources)
            {
                cr.Release();
            }
            cachedCandidateSlaveResources.Clear();

            if (candidateSlavesParent != null)
            {
                Destroy(candidateSlavesParent);
            }

            // deregister event handlers
            deregisterEventHandlers();

            // dispose slave panel gui
            if (_slavePanelGUIBehaviour != null)
            {
                _slavePanelGUIBehaviour.Dispose();
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Starts two independent asynchronous loads whose completion order does not matter;
        /// callers poll GetInitProcess or InitOK and then call FinishInit.
        /// </summary>
        public void StartInit()
        {
            // load scene
            _sceneResource = new SceneResource("Slave01", true);
            // Adds SlaveSceneBehaviour for model clicks and collects placeholders "Player1" to
            // "PlayerN", where N is CandidateSlaveNum; placeholder i lands at list index i - 1,
            // matching the slot index, e.g. N = 3 gives Player1, Player2 and Player3 at 0, 1 and
            // 2. Placeholders are deactivated; setCandidateSlaveModel later copies their collider
            // and button onto the models.
            _sceneResource.OnComplete += delegate()
            {
                _scene = _sceneResource.Resource;
                SlaveSceneBehaviour slaveScene = _scene.AddComponent<SlaveSceneBehaviour>();
                slaveScene.OnClickedCandidateSlave += handleOnClickCandidateSlave;

                GameObjectRef graph = _scene.GetComponent<GameObjectRef>();
                for (int i = 1; i <= SlaveCore.Instance.SlaveConfig.CandidateSlaveNum; i++)
                {
                    GameObject characterTransform = graph[string.Format("Player{0}", i)];
                    OlympusDebug.Assert(characterTransform != null);
                    candidateSlaveTransforms.Add(characterTransform.transform);
                    characterTransform.SetActive(false);
                }

                this.SceneCenter = graph["Center"].transform.position;
            };

            // load gui
            _guiResource = new GUIResource("MainGame");
            // _gui is the slave panel's own object, not the MainGame root; the root itself is
            // activated here so the panel can show once enabled.
            _guiResource.OnComplete += delegate()
            {
                _slavePanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
                _gui = _slavePanelGUIBehaviour.gameObject;
                _guiResource.Resource.SetActive(true);
            };
        }
        /// <summary>
        /// Returns 0, 0.5 or 1.0 depending on how many of the two loads have completed.
        /// </summary>
        public float GetInitProcess()
        {
            float process = 0.0f;

            if (_scene != null)
            {
                process += 0.5f;
            }
            if (_gui != null)
            {
                process += 0.5f;
            }

            return process;
        }
        /// <summary>
        /// Requires InitOK. It re-parents the top root of each hierarchy, not just the objects, so
        /// that deactivating this stage hides everything loaded. The panel is initialised before
        /// handlers are hooked, and registerEventHandlers needs a current character.
        /// </summary>
        public void FinishInit()
        {
            // attach to stage
            _scene.transform.root.parent = this.transform;
            _gui.transform.root.parent = this.transform;

            // enable
            _gui.SetActive(true);
            _scene.SetActive(true);
            _slavePanelGUIBehaviour.Init();

            // register event handlers
            registerEventHandlers();
        }
        #endregion

        #region Members
        // single game object
        private GameObject _scene;
        private GameObject _gui;

        // gui
        private SlavePanelGUIBehaviour _slavePanelGUIBehaviour;

        // resources
        private SceneResource _sceneResource;
        private GUIResource _guiResource;

        // candidate slave resources
        private List<CharacterResource> candidateSlaveResources;
        /// <summary>
        /// Filled by handleOnCandidateSlavesReset and emptied only by Dispose.
        /// </summary>
        private List<CharacterResource> cachedCandidateSlaveResources; // destroyed resource cache

        GameObject myCharacter;

        // loaded candidate slaves
        private GameObject[] loadedCandidateSlaves;
        /// <summary>
        /// Surface id per slot, recorded only when a load completes and the slot's UID still
        /// matches. loadAndShowCandidateSlave compares it with the current slave's surface to
        /// decide whether to reload.
        /// </summary>
        private uint[] loadedCandidateSlaveSurfaces;

        // loaded slaves root
        GameObject candidateSlavesParent;

        // candidate slaves' transforms
        List<Transform> candidateSlaveTransforms;

        #endregion

        #region Candidate Slave
        #region Protected Methods
        /// <summary>
        /// When the slot already holds a model and the cached surface equals the current slave's
        /// surface, only the info is redrawn. For example, if slot 1 holds surface 7 and a
        /// different slave with surface 7 arrives there, the model is kept. Otherwise a new model
        /// is loaded, cached in place of the old one and positioned; it is shown only if the stage
        /// is still Slave and the candidate window is current.
        /// </summary>
        private void loadAndShowCandidateSlave(int index)
        {
            if (isCandidateSlaveLoaded(index))
            {
                // detect whether candidate slave has changed
                Character character = GameWorld.Instance.CurrentCharacter;
                OlympusDebug.Assert(character != null);

                SlaveAttribute slave = (_slavePanelGUIBehaviour.ActionType == SlaveActionType.Capture) ? character.GetCandidateSlave(index) : character.GetRobSlave(index);
                OlympusDebug.Assert(slave != null);

                OlympusDebug.Assert(loadedCandidateSlaveSurfaces != null && index < loadedCandidateSlaveSurfaces.Length);
                if (loadedCandidateSlaveSurfaces[index] == slave.Surface)
                {
                    displayCandidateSlaveInfo(index);
                    return;
                }
            }

            // load slave, show slave model
            loadSlave(index, delegate(GameObject cSlave)
            {
                // cache
                cacheLoadedCandidateSlave(cSlave, index);

                OlympusDebug.Assert(_scene != null);
                setCandidateSlaveModel(cSlave, index);

                if (GameStageManager.Instance.IsAtStage(StageTag.Slave)
                    && _slavePanelGUIBehaviour.CurrentWindow == SlavePanelGUIBehaviour.WindowType.CandidateOrRobSlave)
                {
                    showCandidateSlaveModel(cSlave, true);
                    displayCandidateSlaveInfo(index);
                }
            });
        }
        /// <summary>
        /// Surface and UID are captured at request time. The resource joins candidateSlaveResources
        /// immediately, so a reset or Dispose can release it even while it is still pending.
        /// </summary>
        private void loadSlave(int index, Action<GameObject> todo)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            SlaveAttribute slave = (_slavePanelGUIBehaviour.ActionType == SlaveActionType.Capture) ? character.GetCandidateSlave(index) : character.GetRobSlave(index);
            OlympusDebug.Assert(slave != null);

            uint surface = slave.Surface;
            string uid = slave.UID;
            // The model name depends only on the surface, so slaves with equal surfaces share a
            // model.
            string modelName = CharacterResource.GetCharacterModelName(surface);
            CharacterResource sr = new CharacterResource(modelName, null, false);
            sr.AddAnimationClip("Idle");
            candidateSlaveResources.Add(sr);
            // ActionType is read again on completion, so switching between capture and rob while
            // loading compares against the other list.
            sr.OnComplete += delegate()
            {
                // detect whether candidate slave has changed
                SlaveAttribute s = (_slavePanelGUIBehaviour.ActionType == SlaveActionType.Capture) ? character.GetCandidateSlave(index) : character.GetRobSlave(index);
                if (s == null || !s.UID.Equals(uid))
                {
                    Destroy(sr.Resource);
                    return;
                }

                // cache loaded resource' attributes
                cacheLoadedCandidateSlaveSurface(surface, index);

                if (todo != null)
                {
                    todo(sr.Resource);
                }
            };
        }

        // loaded candidate slave manipulation
        private bool isCandidateSlaveLoaded(int index)
        {
            // Out-of-range indexes, a missing array and an empty slot all count as not loaded.
            if (loadedCandidateSlaves != null && index >= 0 && index < loadedCandidateSlaves.Length && loadedCandidateSlaves[index] != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Allocates the array on first use with one slot per placeholder, and destroys any model
        /// already in the slot so a reload replaces it rather than leaving it in the scene.
        /// </summary>
        private void cacheLoadedCandidateSlave(GameObject slave, int index)
        {
            if (loadedCandidateSlaves == null)
            {
                loadedCandidateSlaves = new GameObject[SlaveCore.Instance.SlaveConfig.CandidateSlaveNum];
            }
            OlympusDebug.Assert(index < loadedCandidateSlaves.Length);
            destroyLoadedCandidateSlave(index);
            loadedCandidateSlaves[index] = slave;
        }
        /// <summary>
        /// Allocated on its own first use and left untouched by destroyLoadedCandidateSlaves; only
        /// a reset nulls it.
        /// </summary>
        private void cacheLoadedCandidateSlaveSurface(uint surface, int index)
        {
            if (loadedCandidateSlaveSurfaces == null)
            {
                loadedCandidateSlaveSurfaces = new uint[SlaveCore.Instance.SlaveConfig.CandidateSlaveNum];
            }
            OlympusDebug.Assert(index < loadedCandidateSlaveSurfaces.Length);
            loadedCandidateSlaveSurfaces[index] = surface;
        }
        /// <summary>
        /// The model takes the placeholder's local position and rotation but sits under
        /// candidateSlavesParent, so those values are read in that parent's space. Copying the
        /// placeholder's CapsuleCollider and UIButtonMessage makes a click on the model send the
        /// same message; both components must exist on the placeholder.
        /// </summary>
        private void setCandidateSlaveModel(GameObject candidateSlaveModel, int index)
        {
            OlympusDebug.Assert(index >= 0 && index < candidateSlaveTransforms.Count);

            ensureCandidateSlaveModelsParent();
            candidateSlaveModel.transform.parent = candidateSlavesParent.transform;

            Transform characterTransform = candidateSlaveTransforms[index];
            candidateSlaveModel.transform.localPosition = characterTransform.localPosition;
            candidateSlaveModel.transform.localRotation = characterTransform.localRotation;

            // change scale to counteract candidateSlavesParent's scale
            float invertedScale = 1.0f / candidateSlavesParent.transform.localScale.x;
            candidateSlaveModel.transform.localScale = new Vector3(invertedScale, invertedScale, invertedScale);

            // copy click event
            CapsuleCollider cc = characterTransform.gameObject.GetComponent<CapsuleCollider>();
            CapsuleCollider dest = candidateSlaveModel.AddComponent<CapsuleCollider>();
            dest.isTrigger = cc.isTrigger;
            dest.center = cc.center;
            dest.radius = cc.radius;
            dest.height = cc.height;
            dest.direction = cc.direction;

            UIButtonMessage uiBtnMsg = characterTransform.gameObject.GetComponent<UIButtonMessage>();
            UIButtonMessage destuiBtnMsg = candidateSlaveModel.AddComponent<UIButtonMessage>();
            destuiBtnMsg.target = uiBtnMsg.target;
            destuiBtnMsg.functionName = uiBtnMsg.functionName;
            destuiBtnMsg.trigger = uiBtnMsg.trigger;
            destuiBtnMsg.includeChildren = uiBtnMsg.includeChildren;
        }
        private void ensureCandidateSlaveModelsParent()
        {
            if (candidateSlavesParent == null)
            {
                // Created once and parented to this stage, so it hides and is destroyed along with
                // the stage.
                candidateSlavesParent = new GameObject("OpponentsParent");
                candidateSlavesParent.transform.parent = this.transform;
                candidateSlavesParent.transform.localPosition = Vector3.zero;
                candidateSlavesParent.transform.localRotation = Quaternion.identity;

                // The float cast comes first, so the division is not an integer one: 1920x1080
                // gives 1.777 / 1.5 ≈ 1.185, and a 3:2 screen gives exactly 1.
                float widthScale = (float)Screen.width / Screen.height / (1.5f);
                candidateSlavesParent.transform.localScale = new Vector3(widthScale, widthScale, widthScale);
            }
        }
        /// <summary>
        /// A null model is ignored, and showing a model also restarts its Idle animation.
        /// </summary>
        private void showCandidateSlaveModel(GameObject candidateSlaveModel, bool show)
        {
            if (candidateSlaveModel == null)
            {
                return;
            }
            if (show)
            {
                candidateSlaveModel.SetActive(true);

                CommonUtils.PlayAnim(candidateSlaveModel, "Idle");
            }
            else
            {
                candidateSlaveModel.SetActive(false);
            }
        }
        private void showCandidateSlaveModels(bool show)
        {
            if (loadedCandidateSlaves != null)
            {
                for (int i = 0; i < loadedCandidateSlaves.Length; i++)
                {
                    showCandidateSlaveModel(loadedCandidateSlaves[i], show);
                }
            }
        }
        /// <summary>
        /// Redraws info only for slots that hold a model; nothing happens without a panel or before
        /// any model is cached.
        /// </summary>
        private void displayCandidateSlaveInfos()
        {
            if (_slavePanelGUIBehaviour != null && _slavePanelGUIBehaviour.CandidateSlavePanel != null)
            {
                if (loadedCandidateSlaves != null)
                {
                    for (int i = 0; i < loadedCandidateSlaves.Length; i++)
                    {
                        if (loadedCandidateSlaves[i] == null)
                        {
                            continue;
                        }
                        _slavePanelGUIBehaviour.CandidateSlavePanel.RedrawCandidateSlaveInfo(i);
                    }
                }
            }
        }
        private void displayCandidateSlaveInfo(int index)
        {
            if (_slavePanelGUIBehaviour != null && _slavePanelGUIBehaviour.CandidateSlavePanel != null)
            {
                _slavePanelGUIBehaviour.CandidateSlavePanel.RedrawCandidateSlaveInfo(index);
            }
        }
        /// <summary>
        /// Nulling the array makes isCandidateSlaveLoaded false for every slot, so the surfaces
        /// still held are not consulted and the next load allocates a fresh array.
        /// </summary>
        private void destroyLoadedCandidateSlaves()
        {
            if (loadedCandidateSlaves != null)
            {
                for (int i = 0; i < loadedCandidateSlaves.Length; i++)
                {
                    destroyLoadedCandidateSlave(i);
                }

                loadedCandidateSlaves = null;
            }
        }
        /// <summary>
        /// Each model is hidden before it is destroyed, and its slot is cleared so Array.IndexOf in
        /// handleOnClickCandidateSlave no longer finds it.
        /// </summary>
        private void destroyLoadedCandidateSlave(int index)
        {
            if (loadedCandidateSlaves == null || index < 0 || index >= loadedCandidateSlaves.Length || loadedCandidateSlaves[index] == null)
            {
                return;
            }
            showCandidateSlaveModel(loadedCandidateSlaves[index], false);
            Destroy(loadedCandidateSlaves[index]);
            loadedCandidateSlaves[index] = null;
        }
        #endregion

        #endregion

        #region Event Handlers
        /// <summary>
        /// Reacts only while Slave is the current stage. Any panel appearing hides the slave panel;
        /// the guard formation panel also hides the common elements and the cage panel, and it
        /// receives the selected cage index.
        /// </summary>
        private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Slave)) return;

            // disable slave panel gui
            _gui.SetActive(false);

            if (guiPanel == GUIPanel.SlaveGuardFormation)
            {
                // disable common panel elements
                _slavePanelGUIBehaviour.ShowCommonElements(false);

                // disable cage panel
                _slavePanelGUIBehaviour.ShowCagePanel(false);

                // prepare guard formation with cage index
                SlaveGuardFormationPanelGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.SlaveGuardFormation) as SlaveGuardFormationPanelGUIBehaviour;
                gui.Prepare(_slavePanelGUIBehaviour.SelectedCageIndex);
            }
        }
        /// <summary>
        /// Reverses handleOnPreGUIPanelAppear; the refresh runs for every panel that disappears,
        /// and the guard formation case also redraws the cage's slave models.
        /// </summary>
        private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Slave)) return;

            // enable slave panel gui
            _gui.SetActive(true);

            // refresh slave panel gui
            _gui.GetComponent<SlavePanelGUIBehaviour>().Refresh();

            if (guiPanel == GUIPanel.SlaveGuardFormation)
            {
                // enable common panel elements
                _slavePanelGUIBehaviour.ShowCommonElements(true);

                // enable cage panel
                _slavePanelGUIBehaviour.ShowCagePanel(true);

                // refresh cage panel
                _slavePanelGUIBehaviour.ShowSlaveModels();
            }
        }
        /// <summary>
        /// Capture goes back to the slave window inside this stage, while rob leaves the stage for
        /// CityTown.
        /// </summary>
        private void handleOnBackFromCandidateSlavePanel()
        {
            // hide candidate slave models
            showCandidateSlaveModels(false);

            if (_slavePanelGUIBehaviour.ActionType == SlaveActionType.Capture)
            {
                // return to slave window
                _slavePanelGUIBehaviour.SwitchToWindow(SlavePanelGUIBehaviour.WindowType.Slave);
            }
            else
            {
                // return to main game
                GameStageManager.Instance.ChangeStage(StageTag.CityTown);
            }
        }
        /// <summary>
        /// The slave comes from the candidate or rob list depending on ActionType, but the message
        /// built is always StartRobSlave with the flag true, whatever the action type.
        /// </summary>
        private void handleOnConfirmRob()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int index = _slavePanelGUIBehaviour.CandidateSlavePanel.SelectedSlaveIndex;
            // A capture's candidate that another holds is robbed after the confirmation.
            SlaveAttribute slave = (_slavePanelGUIBehaviour.ActionType == SlaveActionType.Capture) ? character.GetCandidateSlave(index) : character.GetRobSlave(index);
            OlympusDebug.Assert(slave != null);

            // set operation
            OperationCore.Instance.DoOnlineOperation(OperationType.StartCaptureSlave, SolriVio.Message.StartRobSlave.Build(slave.UID, _slavePanelGUIBehaviour.SelectedCageIndex, true));
        }
        /// <summary>
        /// Loaded models are shown before the window switch so they appear together with the
        /// candidate window.
        /// </summary>
        private void handelOnPreStartCapture()
        {
            showCandidateSlaveModels(true);
            _slavePanelGUIBehaviour.SwitchToWindow(SlavePanelGUIBehaviour.WindowType.CandidateOrRobSlave);
        }
        /// <summary>
        /// Subscribed to both the candidate and the rob reset. Resources are moved aside rather
        /// than released, models are destroyed and surfaces are dropped, so every slot loads fresh
        /// on its next change.
        /// </summary>
        private void handleOnCandidateSlavesReset()
        {
            // move candidate slave resources to cache
            cachedCandidateSlaveResources.AddRange(candidateSlaveResources);
            candidateSlaveResources.Clear();

            // destroy loaded candidate slaves
            destroyLoadedCandidateSlaves();
            if (loadedCandidateSlaveSurfaces != null)
            {
                loadedCandidateSlaveSurfaces = null;
            }

            // hide candidate slave infos
            OlympusDebug.Assert(_slavePanelGUIBehaviour.CandidateSlavePanel != null);
            _slavePanelGUIBehaviour.CandidateSlavePanel.HideCandidateSlaveInfos();
        }
        /// <summary>
        /// Both change events go to the same loader; ActionType decides which list it reads.
        /// </summary>
        private void handleOnCandidateSlaveChanged(int index)
        {
            loadAndShowCandidateSlave(index);
        }
        private void handleOnRobSlaveChanged(int index)
        {
            loadAndShowCandidateSlave(index);
        }
        /// <summary>
        /// The clicked model is matched by reference against the slot array, and its position there
        /// gives the index selected in the panel.
        /// </summary>
        private void handleOnClickCandidateSlave(GameObject cSlaveModel)
        {
            OlympusDebug.Assert(loadedCandidateSlaves != null);
            int slaveIndex = Array.IndexOf(loadedCandidateSlaves, cSlaveModel);
            OlympusDebug.Assert(slaveIndex != -1);

            _slavePanelGUIBehaviour.CandidateSlavePanel.SelectSlave(slaveIndex);
        }
        /// <summary>
        /// Clears every model and all info after a successful capture; the surface array is left as
        /// it is.
        /// </summary>
        private void handleOnCaptureSlaveSucceeded(int slaveIndex)
        {
            destroyLoadedCandidateSlaves();
            _slavePanelGUIBehaviour.CandidateSlavePanel.HideCandidateSlaveInfos();
        }
        private void handleOnCaptureSlaveFailed()
        {
        }
        /// <summary>
        /// Same clean-up as a successful capture.
        /// </summary>
        private void handleOnRobSlaveSucceeded(int slaveIndex)
        {
            destroyLoadedCandidateSlaves();
            _slavePanelGUIBehaviour.CandidateSlavePanel.HideCandidateSlaveInfos();
        }
        private void handleOnRobSlaveFailed()
        {
        }
        private void handleOnPreStartCombat(Action todo)
        {
            if (CombatMonitor.Instance.CombatSource == CombatSource.Slave)
            {
                // close slave formation gui
                OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
                GUIManager.Instance.CloseGUI(GUIPanel.SlaveFormation);
            }

            if (todo != null)
            {
                todo();
            }
        }
        /// <summary>
        /// The force comparison GUI opens on any attacker win, whatever the source; the slave
        /// models are revealed only for a slave-sourced combat that the defender wins.
        /// </summary>
        private void handleCombatEnded(CombatSource source, CombatResult result)
        {
            if (result == CombatResult.AttackerWin)
            {
                // open force comparison gui
                GUIManager.Instance.OpenGUI(GUITab.ForceComparison);
            }

            if (CombatMonitor.Instance.CombatSource != CombatSource.Slave)
            {
                return;
            }

            if (result == CombatResult.DefenserWin)
            {
                // reveal slave models
                _slavePanelGUIBehaviour.ShowSlaveModels();
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Both objects must already be loaded.
        /// </summary>
        private void hide()
        {
            // disable
            _gui.SetActive(false);
            _scene.SetActive(false);
        }
        /// <summary>
        /// The character events are hooked on the character that is current when FinishInit runs.
        /// </summary>
        private void registerEventHandlers()
        {
            // register event handlers
            _slavePanelGUIBehaviour.OnPreStartCapture += handelOnPreStartCapture;
            _slavePanelGUIBehaviour.CandidateSlavePanel.OnBackFromCandidateSlavePanel += handleOnBackFromCandidateSlavePanel;
            _slavePanelGUIBehaviour.CandidateSlavePanel.OnConfirmRob += handleOnConfirmRob;
            GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
            GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;
            CombatMonitor.Instance.OnPreStartCombat += handleOnPreStartCombat;
            CombatMonitor.Instance.OnCombatEnded += handleCombatEnded;

            Character ch = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(ch != null);
            ch.OnCandidateSlavesReset += handleOnCandidateSlavesReset;
            ch.OnRobSlavesReset += handleOnCandidateSlavesReset;
            ch.OnCandidateSlaveChanged += handleOnCandidateSlaveChanged;
            ch.OnCaptureSlaveSucceeded += handleOnCaptureSlaveSucceeded;
            ch.OnCaptureSlaveFailed += handleOnCaptureSlaveFailed;
            ch.OnRobSlaveSucceeded += handleOnRobSlaveSucceeded;
            ch.OnRobSlaveFailed += handleOnRobSlaveFailed;
            ch.OnRobSlaveChanged += handleOnRobSlaveChanged;
        }
        /// <summary>
        /// Mirrors registerEventHandlers. The character events are removed from whichever character
        /// is current now, so removal reaches the same events only if that character has not
        /// changed since registration.
        /// </summary>
        private void deregisterEventHandlers()
        {
            // deregister event handlers
            _slavePanelGUIBehaviour.OnPreStartCapture -= handelOnPreStartCapture;
            _slavePanelGUIBehaviour.CandidateSlavePanel.OnBackFromCandidateSlavePanel -= handleOnBackFromCandidateSlavePanel;
            _slavePanelGUIBehaviour.CandidateSlavePanel.OnConfirmRob -= handleOnConfirmRob;
            GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
            GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;
            CombatMonitor.Instance.OnPreStartCombat -= handleOnPreStartCombat;
            CombatMonitor.Instance.OnCombatEnded -= handleCombatEnded;

            Character ch = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(ch != null);
            ch.OnCandidateSlavesReset -= handleOnCandidateSlavesReset;
            ch.OnRobSlavesReset -= handleOnCandidateSlavesReset;
            ch.OnCandidateSlaveChanged -= handleOnCandidateSlaveChanged;
            ch.OnCaptureSlaveSucceeded -= handleOnCaptureSlaveSucceeded;
            ch.OnCaptureSlaveFailed -= handleOnCaptureSlaveFailed;
            ch.OnRobSlaveSucceeded -= handleOnRobSlaveSucceeded;
            ch.OnRobSlaveFailed -= handleOnRobSlaveFailed;
            ch.OnRobSlaveChanged -= handleOnRobSlaveChanged;
        }
        #endregion
    }
}
