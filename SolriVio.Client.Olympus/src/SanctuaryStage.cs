/*
 * Runs the sanctuary stage: it loads a scene and a GUI asynchronously, reports progress as each
 * one completes, and then places up to three opponent character models at marker transforms taken
 * from the scene. Opponent data arrives through events on the current character. Each change
 * stores the opponent, redraws its GUI entry and loads a model, unless that slot already holds a
 * model with the same surface. Model highlighting follows the cooling, round and panel state. A
 * refresh request goes to the server at init, at login and after a sanctuary combat. StartInit
 * must run first, then FinishInit once InitOK is true, and Dispose releases resources and
 * unregisters handlers.
 */
using UnityEngine;
using SolriVio.Base;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Message = SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    [ShowCharacterName]
    [ShowCharacter]
    [ShowOtherCharacters]
    public class SanctuaryStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage, IOverlayableStage
    {
        #region Fields

        private enum CharacterType { Self = 0, Opponent }

        #region Resources & Caches

        // scene & gui
        private GameObject scene;
        /// <summary>
        /// The sanctuary panel's GameObject, set when the GUI resource completes; InitOK needs both
        /// it and scene to be non-null.
        /// </summary>
        private GameObject gui;
        private SanctuaryPanelGUIBehaviour sanctuaryGUIBehaviour;
        private SceneResource sceneResource;
        private GUIResource guiResource;

        // cache
        private List<CharacterResource> opponentResources;
        private List<CharacterResource> cachedOpponentResources;
        // chars on the scene
        private int maxOpponentNum;
        /// <summary>
        /// Per-slot opponent records copied from the current character, allocated lazily with
        /// maxOpponentNum entries and cleared on reset.
        /// </summary>
        private ChallengeCharacter[] opponents;

        private Transform transSelf;
        private Transform transOpponents;
        private GameObject myCharacter;
        /// <summary>
        /// One model per slot, indexed like opponents; destroyLoadedOpponents sets it to null, so
        /// it is reallocated on the next cached load.
        /// </summary>
        private GameObject[] loadedOpponents;
        /// <summary>
        /// Surface of the model loaded in each slot, compared against a new record to skip a reload
        /// when the appearance is unchanged.
        /// </summary>
        private uint[] loadedOpponentSurfaces;
        private int myCharacterLayer;
        /// <summary>
        /// Layer a model had before it was highlighted, shared by all slots and restored when the
        /// highlight is cancelled.
        /// </summary>
        private int opponentLayer;

        /// <summary>
        /// Set when a sanctuary combat ends while a GUI panel is open; handleOnGUIPanelDisappear
        /// then sends the deferred refresh and clears it.
        /// </summary>
        private bool shouldRefreshOpponents;

        /// <summary>
        /// Marker transforms Player1..PlayerN from the scene, where list index i is slot i.
        /// </summary>
        private List<Transform> opponentTransforms;
        /// <summary>
        /// Container for placed models, scaled by screen aspect in ensureOpponentsParent.
        /// </summary>
        private GameObject opponentsParent;

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Cleared in Dispose.
        /// </summary>
        public event Action OnLoginCharacter;

        // Resources
        private void handleOnSanctuaryOpponentsReset()
        {
            // Resources are moved to the cache rather than released, so they stay tracked until
            // Dispose releases them.
            cachedOpponentResources.AddRange(opponentResources);
            opponentResources.Clear();
            destroyLoadedOpponents();
            if (loadedOpponentSurfaces != null)
                loadedOpponentSurfaces = null;
            // Clearing the records makes the change handler allocate a fresh array for the next
            // opponent list.
            opponents = null;

            if (gui != null)
                gui.GetComponent<SanctuaryPanelGUIBehaviour>().HideOpponents();
        }

        /// <summary>
        /// Handles one slot changing: it copies the record, redraws the GUI and loads the model if
        /// needed, then places, shows and highlights the model once loading completes.
        /// </summary>
        private void handleOnSanctuaryOpponentChanged(int index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            if (opponents == null)
                opponents = new ChallengeCharacter[maxOpponentNum];
            OlympusDebug.Assert(index < opponents.Length);
            opponents[index] = character.GetSanctuaryOpponent(index);

            if (GameStageManager.Instance.IsAtStage(StageTag.Sanctuary))
            {
                // The GUI entry is redrawn only while this stage is current; showGuiInfo redraws
                // all entries when the overlay is removed.
                displayOpponentInfo(index);
            }

            // A slot that holds the player's own UID gets its GUI info but no model.
            if (opponents[index].UID.Equals(character.UID))
                return;

            // Same-surface check, e.g. slot 1 has a model of surface 1002 and the new record has
            // 1002, so it returns; with 1005 it reloads, and cacheLoadedOpponent destroys the old
            // model.
            if (isOpponentLoaded(index))
            {
                var _opponent = character.GetSanctuaryOpponent(index);
                OlympusDebug.Assert(_opponent != null);
                OlympusDebug.Assert(loadedOpponentSurfaces != null && index < loadedOpponentSurfaces.Length);
                if (loadedOpponentSurfaces[index] == _opponent.Surface)
                    return;
            }

            // loadOpponent runs this callback only if the slot still holds the same UID when
            // loading finishes.
            loadOpponent(index,
                o =>
                {
                    cacheLoadedOpponent(o, index);
                    // Before the scene exists the model is only cached; FinishInit places cached
                    // models later.
                    if (scene != null)
                    {
                        setOpponent(o, index);
                    }
                    if (GameStageManager.Instance.IsAtStage(StageTag.Sanctuary))
                    {
                        // The model is made visible only when no other GUI panel is open.
                        showOpponent(index, !GUIManager.Instance.HasGUI);
                    }

                    var cool = character.SanctuaryCoolingDuration > TimeSpan.Zero || character.IsInSanctuaryCooling;
                    var panel = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
                    // Highlight when not cooling, when no round has started (round <= 0) and when
                    // the sanctuary panel reports no active sub-panel.
                    highlightActiveModels(!cool && character.SanctuaryCurrentRound <= 0 && !panel.HasPanelActived());
                }
                );
        }

        /// <summary>
        /// Creates the container once; its scale is aspect / 1.5, e.g. 1920x1080 gives 1.778 / 1.5
        /// ≈ 1.185, and a 3:2 screen gives 1.
        /// </summary>
        private void ensureOpponentsParent()
        {
            if (opponentsParent == null)
            {
                opponentsParent = new GameObject("OpponentsParent");
                opponentsParent.transform.parent = transform;
                opponentsParent.transform.localPosition = Vector3.zero;
                opponentsParent.transform.localRotation = Quaternion.identity;
                var scale = 1f * Screen.width / Screen.height / 1.5f;
                opponentsParent.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        /// <summary>
        /// Places a model at the marker for its slot and copies the marker's collider and click
        /// message onto it. The marker itself is deactivated in StartInit, so clicks reach the
        /// model instead.
        /// </summary>
        private void setOpponent(GameObject opponent, int index)
        {
            // Index must be below the marker count, so this needs the scene to have loaded.
            OlympusDebug.Assert(index >= 0 && index < opponentTransforms.Count);
            ensureOpponentsParent();
            opponent.transform.parent = opponentsParent.transform;
            var pos = opponentTransforms[index];
            opponent.transform.localPosition = pos.localPosition;
            opponent.transform.localRotation = pos.localRotation;
            // Inverse of the parent scale keeps model size constant, e.g. parent 1.185 gives child
            // 0.844, and their product is 1.
            var s = 1f / opponentsParent.transform.localScale.x;
            opponent.transform.localScale = new Vector3(s, s, s);

            // Assumes each marker carries a CapsuleCollider and a UIButtonMessage; the copied
            // values make the model clickable the same way.
            var capsuleCollider = pos.gameObject.GetComponent<CapsuleCollider>();
            var newCapsule = opponent.AddComponent<CapsuleCollider>();
            newCapsule.isTrigger = capsuleCollider.isTrigger;
            newCapsule.center = capsuleCollider.center;
            newCapsule.radius = capsuleCollider.radius;
            newCapsule.height = capsuleCollider.height;
            newCapsule.direction = capsuleCollider.direction;

            var msgOpponent = pos.gameObject.GetComponent<UIButtonMessage>();
            var msgNewOpponent = opponent.AddComponent<UIButtonMessage>();
            msgNewOpponent.target = msgOpponent.target;
            msgNewOpponent.functionName = msgOpponent.functionName;
            msgNewOpponent.trigger = msgOpponent.trigger;
            msgNewOpponent.includeChildren = msgOpponent.includeChildren;
        }

        private void handleOnPreClosePanel()
        {
            // Sets loadedOpponents to null, so isOpponentLoaded reports false and the next change
            // reloads every model.
            destroyLoadedOpponents();
        }

        // Combat
        private void handleOnRewardPanelOpended(bool opened) 
        {
            // An open reward panel removes highlights and a closed one restores them, without the
            // cooling checks.
            highlightActiveModels(!opened);
        }

        private void handleOnShowBuyChallengeTimesDialog(bool show)
        {
            highlightActiveModels(!show);
        }

        private void handleOnSanctuaryCoolingEliminated()
        {
            // Still subject to the ranking check in highlightActiveModels.
            highlightActiveModels(true);
        }

        /// <summary>
        /// Re-evaluates the highlight rule used after a model load, but only while this stage is
        /// current.
        /// </summary>
        private void handleOnIsInSanctuaryCoolingChanged()
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Sanctuary))
                return;
            var me = GameWorld.Instance.CurrentCharacter;
            var cool = me.SanctuaryCoolingDuration > TimeSpan.Zero || me.IsInSanctuaryCooling;
            var panel = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
            highlightActiveModels(!cool && me.SanctuaryCurrentRound <= 0 && !panel.HasPanelActived());
        }

        private void handleOnSanctuaryCoolingEnded()
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Sanctuary))
                return;
            var me = GameWorld.Instance.CurrentCharacter;
            var cool = me.SanctuaryCoolingDuration > TimeSpan.Zero || me.IsInSanctuaryCooling;
            var panel = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
            highlightActiveModels(!cool && me.SanctuaryCurrentRound <= 0 && !panel.HasPanelActived());
        }

        private void handleOnSanctuaryReward(Dictionary<RewardType, int> propReward, Dictionary<int, int> itemRewards)
        {
            // Forwards the sanctuary reward amounts to the combat reward panel for display.
            var panel = GUIResource.GetGUIBehaviour(GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
            panel.SetRewardInfo(propReward, itemRewards);
        }

        private void handleOnSelectedOpponentChanged(int oldIndex)
        {
        }

        private void handleOnPreStartCombat(Action todo)
        {
            // For sanctuary combats the formation panel is closed before the continuation runs;
            // the continuation runs for every combat source.
            if (CombatMonitor.Instance.CombatSource == CombatSource.Sanctuary)
            {
                GUIManager.Instance.CloseGUI(GUIPanel.SanctuaryFormation, true, true);
            }

            if (todo != null)
                todo();
        }

        /// <summary>
        /// After a sanctuary combat a ranked character gets a fresh opponent list, sent now if no
        /// panel is open and deferred otherwise.
        /// </summary>
        private void handleCombatEnded(CombatSource source, CombatResult result)
        {
            if (CombatMonitor.Instance.CombatSource != CombatSource.Sanctuary)
                return;

            // Ranking 0 or below means no refresh.
            if (GameWorld.Instance.CurrentCharacter.SanctuaryRanking > 0)
            {
                if (!GUIManager.Instance.HasGUI)
                {
                    // Refresh sanctuary opponents.
                    NetworkCore.Instance.Send(Message.RefreshSanctuaryOpponents.Build(), null);
                }
                else
                {
                    shouldRefreshOpponents = true;
                }
            }
        }

        // scene
        private void handleOnClickOpponent(GameObject opponent)
        {
            var me = GameWorld.Instance.CurrentCharacter;

            // A null character or zero challenge times shows a text notice and stops.
            if (me == null || me.ChallengeTimes < 1)
            {
                NotifyCore.DisplayTextNotify("■ 剩余挑战次数不足 ■");
                return;
            }

            // During challenge cooling the click is ignored silently.
            if (me.IsInChallengeCooling)
            {
                return;
            }

            OlympusDebug.Assert(loadedOpponents != null);
            // Slot index is found by reference in loadedOpponents, so the clicked object must be a
            // cached model.
            var index = Array.IndexOf(loadedOpponents, opponent);
            OlympusDebug.Assert(index != -1);

            var panel = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
            panel.selectOpponent(index);
        }

        // GUI
        private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Sanctuary))
                return;

            // Any other panel appearing hides the sanctuary GUI; handleOnGUIPanelDisappear shows
            // it again.
            gui.SetActive(false);
        }

        private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Sanctuary))
                return;

            MainGameGUIBehaviour.Instance.EnableBackground(false);

            gui.SetActive(true);
            // Refresh runs after reactivation so the panel redraws its current state.
            gui.GetComponent<SanctuaryPanelGUIBehaviour>().Refresh();

            if (shouldRefreshOpponents)
            {
                NetworkCore.Instance.Send(Message.RefreshSanctuaryOpponents.Build(), null);
                shouldRefreshOpponents = false;
            }
        }

        #endregion

        #region Properties

        public bool InitOK { get { return scene != null && gui != null; } }

        public GameObject Scene { get { return scene; } }
        /// <summary>
        /// Position of the scene's Center marker, set when the scene finishes loading.
        /// </summary>
        public Vector3 SceneCenter { get; private set; }

        #endregion

        #region Methods

        private void Awake()
        {
            scene = null;
            gui = null;

            // Slot count that sizes the per-slot arrays and the number of scene markers read.
            maxOpponentNum = 3;
            opponentResources = new List<CharacterResource>();
            cachedOpponentResources = new List<CharacterResource>();

            opponentTransforms = new List<Transform>();
        }

        /// <summary>
        /// Needs scene to be non-null, since it reads a component from it before any null check.
        /// </summary>
        public void Dispose()
        {
            OnLoginCharacter = null;

            var sceneBehaviour = scene.GetComponent<TrialSiteSceneBehaviour>();
            sceneBehaviour.OnClickedOpponent -= handleOnClickOpponent;

            if (sanctuaryGUIBehaviour != null)
            {
                sanctuaryGUIBehaviour.OnSelectedOpponentChanged -= handleOnSelectedOpponentChanged;
                sanctuaryGUIBehaviour.OnPreClosePanel -= handleOnPreClosePanel;
                sanctuaryGUIBehaviour.hasPanelOpened -= handleOnRewardPanelOpended;
                sanctuaryGUIBehaviour.OnShowBuyChallengeTimesDialog -= handleOnShowBuyChallengeTimesDialog;
                sanctuaryGUIBehaviour.Dispose();
            }

            if (sceneResource != null)
                sceneResource.Release();
            if (guiResource != null)
                guiResource.Release();

            // Undoes the background enabled in FinishInit.
            MainGameGUIBehaviour.Instance.DisableBackground(false);

            opponents = null;
            destroyLoadedOpponents();
            loadedOpponentSurfaces = null;

            // Releases both current and cached resources from earlier opponent lists.
            foreach (CharacterResource resource in opponentResources)
                resource.Release();
            opponentResources.Clear();
            foreach (var resource in cachedOpponentResources)
                resource.Release();
            cachedOpponentResources.Clear();

            if (opponentsParent != null)
                Destroy(opponentsParent);

            // Unsubscribes from the character current at this moment, not necessarily the one
            // subscribed to in StartInit.
            deregisterEventHandlers();
        }

        /// <summary>
        /// Begins the scene and GUI loads; callers poll GetInitProcess or InitOK before calling
        /// FinishInit.
        /// </summary>
        public void StartInit()
        {
            myCharacter = CharacterManager.Instance.MyCharacter;
            OlympusDebug.Assert(myCharacter != null);

            shouldRefreshOpponents = false;

            // Handlers are registered before loading, so opponent events that arrive during
            // loading already load and cache models.
            registerEventHandlers();

            sceneResource = new SceneResource("TrialSite01", true);
            sceneResource.OnComplete += delegate
            {
                scene = sceneResource.Resource;

                var sceneBehaviour = scene.AddComponent<TrialSiteSceneBehaviour>();
                sceneBehaviour.OnClickedOpponent += handleOnClickOpponent;

                var sceneRef = scene.GetComponent<GameObjectRef>();

                // Markers are named from Player1, so marker i becomes slot i - 1.
                for (int i = 1; i <= maxOpponentNum; ++i)
                {
                    var opp = sceneRef["Player" + i];
                    OlympusDebug.Assert(opp != null);
                    opponentTransforms.Add(opp.transform);
                    // The marker is hidden; setOpponent puts a loaded model in its place.
                    opp.SetActive(false);
                }
                SceneCenter = sceneRef["Center"].transform.position;
            };

            guiResource = new GUIResource("MainGame");
            guiResource.OnComplete += delegate
            {
                sanctuaryGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
                sanctuaryGUIBehaviour.OnSelectedOpponentChanged += this.handleOnSelectedOpponentChanged;
                sanctuaryGUIBehaviour.OnPreClosePanel += handleOnPreClosePanel;
                sanctuaryGUIBehaviour.hasPanelOpened += this.handleOnRewardPanelOpended;
                sanctuaryGUIBehaviour.OnShowBuyChallengeTimesDialog += handleOnShowBuyChallengeTimesDialog;

                gui = sanctuaryGUIBehaviour.gameObject;
                // The whole MainGame GUI root is activated once the sanctuary panel's handlers are
                // attached.
                guiResource.Resource.SetActive(true);
            };
        }

        /// <summary>
        /// Returns 0, 0.5 or 1, and each resource adds half once loaded.
        /// </summary>
        public float GetInitProcess()
        {
            var crrentProcess = 0f;
            if (scene != null)
                crrentProcess += 0.5f;
            if (gui != null)
                crrentProcess += 0.5f;
            return crrentProcess;
        }

        /// <summary>
        /// Requires InitOK; it moves the character root, scene and GUI roots under this stage and
        /// activates them.
        /// </summary>
        public void FinishInit()
        {
            CharacterManager.Instance.CharactersRoot.transform.parent = transform;

            scene.transform.root.parent = transform;
            gui.transform.root.parent = transform;

            scene.SetActive(true);
            gui.SetActive(true);

            MainGameGUIBehaviour.Instance.EnableBackground(false);

            // Places models that finished loading before the scene existed.
            if (loadedOpponents != null)
            {
                for (int i = 0; i < loadedOpponents.Length; i++)
                {
                    if (loadedOpponents[i] != null)
                        setOpponent(loadedOpponents[i], i);
                }
            }
            
            showGuiInfo();
            sanctuaryGUIBehaviour.Init();
            // Asks the server for the opponent list; its results arrive through the character's
            // opponent events.
            requestOpponents();
        }

        /// <summary>
        /// While another stage overlays this one, the whole stage is hidden, and a login in the
        /// overlay triggers a fresh request.
        /// </summary>
        public void OnOverlayStageAdded(IInGameStage stage)
        {
            stage.OnLoginCharacter += HandleOnLoginCharacter;
            gameObject.SetActive(false);
        }

        public void OnOverlayStageRemoved()
        {
            gameObject.SetActive(true);
            MainGameGUIBehaviour.Instance.EnableBackground(false);

            // The sanctuary GUI returns only if no other panel is open.
            if (!GUIManager.Instance.HasGUI)
            {
                gui.SetActive(true);
                var sanctuaryGUI = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
                sanctuaryGUI.RepositionCombatResult();
            }

            var me = GameWorld.Instance.CurrentCharacter;
            var cool = me.SanctuaryCoolingDuration > TimeSpan.Zero || me.IsInSanctuaryCooling;
            // Same highlight rule as elsewhere, but without the panel check.
            highlightActiveModels(!cool && me.SanctuaryCurrentRound <= 0);

            showGuiInfo();
        }

        public void HandleOnLoginCharacter()
        {
            requestOpponents();
        }

        #region Scene...
        #region Display

        /// <summary>
        /// Sends the refresh message with no callback and logs it.
        /// </summary>
        private void requestOpponents()
        {
            var me = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(me != null);

            NetworkCore.Instance.Send(Message.RefreshSanctuaryOpponents.Build(), null);

            OlympusDebug.Log("Sanctuary", "Refreshing sanctuary opponents msg sent.");
        }

        private void loadOpponent(int index, Action<GameObject> todo)
        {
            var me = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(me != null);

            var oppo = me.GetSanctuaryOpponent(index);
            OlympusDebug.Assert(oppo != null);

            // Surface and UID are captured when the request is made, for the comparison on
            // completion.
            var surface = oppo.Surface;
            var uid = oppo.UID;

            var cr = new CharacterResource(surface, true);
            cr.AddAnimationClip("Idle", false);
            cr.ShowShadow(true);
            // Tracked so the resource is released on Dispose.
            opponentResources.Add(cr);

            cr.OnComplete += delegate
            {
                if (me != null && me.SanctuaryOpponents != null && me.SanctuaryOpponents[index] != null && me.SanctuaryOpponents[index].UID.Equals(uid))
                {
                    // The surface is recorded only for a load that is kept, so the surface check
                    // matches the model actually cached.
                    cacheLoadedOpponentSurface(surface, index);
                    if (todo != null)
                        todo(cr.Resource);
                }
                else
                {
                    Destroy(cr.Resource);
                }
            };
        }

        /// <summary>
        /// True only when the array exists, the index is in range and the slot holds a model.
        /// </summary>
        private bool isOpponentLoaded(int index)
        {
            if (loadedOpponents != null && index >= 0 && index < loadedOpponents.Length &&
                loadedOpponents[index] != null)
                return true;
            return false;
        }

        /// <summary>
        /// Stores the model for a slot and destroys any model already there.
        /// </summary>
        private void cacheLoadedOpponent(GameObject opponent, int index)
        {
            if (loadedOpponents == null)
                loadedOpponents = new GameObject[maxOpponentNum];
            OlympusDebug.Assert(index < loadedOpponents.Length);

            var loaded = loadedOpponents[index];
            if (loaded != null)
            {
                Destroy(loaded);
            }
            loadedOpponents[index] = opponent;
        }

        private void cacheLoadedOpponentSurface(uint surface, int index)
        {
            if (loadedOpponentSurfaces == null)
                loadedOpponentSurfaces = new uint[maxOpponentNum];
            OlympusDebug.Assert(index < loadedOpponentSurfaces.Length);
            loadedOpponentSurfaces[index] = surface;
        }

        /// <summary>
        /// Redraws the GUI entry for every stored record; it does nothing without a current
        /// character or records.
        /// </summary>
        private void showGuiInfo()
        {
            var me = GameWorld.Instance.CurrentCharacter;
            if (me == null)
                return;

            if (opponents != null)
            {
                for (var i = 0; i < opponents.Length; ++i)
                {
                    displayOpponentInfo(i);
                }
            }
        }

        private void showOpponents()
        {
            if (loadedOpponents != null)
            {
                for (int i = 0; i < loadedOpponents.Length; i++)
                {
                    showOpponent(i);
                }
            }
        }

        private void hideOpponents()
        {
            if (loadedOpponents != null)
            {
                for (int i = 0; i < loadedOpponents.Length; i++)
                {
                    var opponent = loadedOpponents[i];
                    if (opponent == null)
                        continue;
                    opponent.SetActive(false);
                }
            }
            // Also hides the panel's opponent entries.
            sanctuaryGUIBehaviour.HideOpponents();
        }

        private void showOpponent(int index)
        {
            showOpponent(index, true);
        }

        /// <summary>
        /// Sets a model's visibility and, for a slot with a real opponent UID, starts its idle
        /// animation and redraws its GUI entry.
        /// </summary>
        private void showOpponent(int index, bool show)
        {
            if (loadedOpponents == null || index < 0 || index >= loadedOpponents.Length)
                return;

            var opponent = loadedOpponents[index];
            if (opponent == null)
                return;

            // Visibility is set before the record checks, so a model is shown or hidden even when
            // its record cannot be read.
            opponent.SetActive(show);

            var me = GameWorld.Instance.CurrentCharacter;
            if (me == null)
                return;

            var opponents = me.SanctuaryOpponents;
            if (opponents == null || index >= opponents.Length)
                return;

            var uid = opponents[index].UID;
            // An empty UID stops before the idle animation and the redraw.
            if (string.IsNullOrEmpty(uid))
                return;

            var idle = "Idle";
            var animation = opponent.animation;
            // Idle starts only if that clip exists and is not already playing, so an animation in
            // progress is not restarted.
            if (animation != null && animation[idle] != null && !animation.IsPlaying(idle))
            {
                animation.Play(idle);
            }
            displayOpponentInfo(index);
        }

        #endregion

        #region Highlight

        /// <summary>
        /// Unranked characters (ranking &lt;= 0) never get highlight changes; otherwise the flag
        /// goes to every slot.
        /// </summary>
        private void highlightActiveModels(bool highlight)
        {
            var me = GameWorld.Instance.CurrentCharacter;
            if (me == null)
                return;

            if (me.SanctuaryRanking <= 0)
                return;

            for (int i = 0; i < maxOpponentNum; ++i)
            {
                highlightOpponentModel(i, highlight);
            }
        }

        private void highlightOpponentModel(GameObject opponent, bool highlight)
        {
            if (opponent == null)
                return;

            if (highlight)
            {
                // A model already on the highlight layer is skipped, so opponentLayer never
                // records the highlight layer itself.
                if (opponent.layer == Utils.HighlightLayer)
                    return;
                opponentLayer = opponent.layer;
                Utils.HighlightWithAdditionalCamera(opponent);
            }
            else
            {
                // Restores the stored layer, which belongs to the most recently highlighted model.
                Utils.CancelHighlight(opponent, opponentLayer);
            }
        }

        private void highlightOpponentModel(int index, bool highlight)
        {
            if (loadedOpponents == null || index < 0 || index >= loadedOpponents.Length)
                return;

            var opponent = loadedOpponents[index];
            highlightOpponentModel(opponent, highlight);
        }

        #endregion

        #region Clicks

        /// <summary>
        /// Needs the GUI to be loaded.
        /// </summary>
        private void displayOpponentInfo(int index)
        {
            OlympusDebug.Assert(gui != null);
            sanctuaryGUIBehaviour.RedrawOpponent(index);
        }

        /// <summary>
        /// Destroys each model and sets the array to null; stored surfaces are kept.
        /// </summary>
        private void destroyLoadedOpponents()
        {
            if (loadedOpponents != null)
            {
                for (int i = 0; i < loadedOpponents.Length; i++)
                {
                    var opponent = loadedOpponents[i];
                    if (opponent != null)
                    {
                        Destroy(opponent);
                    }
                }
                loadedOpponents = null;
            }
        }

        #endregion
        #endregion

        #region Event Registration

        /// <summary>
        /// Manager events are always subscribed, while character events are subscribed only if a
        /// current character exists at this point.
        /// </summary>
        private void registerEventHandlers()
        {
            CombatMonitor.Instance.OnPreStartCombat += handleOnPreStartCombat;
            CombatMonitor.Instance.OnCombatEnded += handleCombatEnded;
            GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
            GUIManager.Instance.OnGUIPanelDisappear += handleOnGUIPanelDisappear;

            var character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            character.OnSanctuaryOpponentsReset += handleOnSanctuaryOpponentsReset;
            character.OnSanctuaryOpponentChanged += handleOnSanctuaryOpponentChanged;
            character.OnSanctuaryCoolingEliminated += handleOnSanctuaryCoolingEliminated;
            character.OnIsInSanctuaryCoolingChanged += handleOnIsInSanctuaryCoolingChanged;
            character.OnSanctuaryCoolingEnded += handleOnSanctuaryCoolingEnded;
            character.OnSanctuaryReward += handleOnSanctuaryReward;
        }

        /// <summary>
        /// Mirrors registerEventHandlers, using whichever character is current when it runs.
        /// </summary>
        private void deregisterEventHandlers()
        {
            CombatMonitor.Instance.OnPreStartCombat -= handleOnPreStartCombat;
            CombatMonitor.Instance.OnCombatEnded -= handleCombatEnded;
            GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
            GUIManager.Instance.OnGUIPanelDisappear -= handleOnGUIPanelDisappear;

            var character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            character.OnSanctuaryOpponentsReset -= handleOnSanctuaryOpponentsReset;
            character.OnSanctuaryOpponentChanged -= handleOnSanctuaryOpponentChanged;
            character.OnSanctuaryCoolingEliminated -= handleOnSanctuaryCoolingEliminated;
            character.OnIsInSanctuaryCoolingChanged -= handleOnIsInSanctuaryCoolingChanged;
            character.OnSanctuaryCoolingEnded -= handleOnSanctuaryCoolingEnded;
            character.OnSanctuaryReward -= handleOnSanctuaryReward;
        }

        #endregion
        #endregion
    }
}
