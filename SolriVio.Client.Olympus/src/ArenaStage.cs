/*
 * Runs the arena screen: it loads a scene and the main-game GUI in parallel, reports their
 * progress, then shows the player's own model beside either a guard or a row of opponent models.
 * StartInit subscribes to combat, GUI-panel and character events and then sends a network request
 * for the guard (ranking zero or below) or for opponents. The replies arrive as character events,
 * and each one loads a character model asynchronously, stores it by slot, and places it once the
 * scene exists. The show and highlight calls then act on these stored models, following panel,
 * combat and cooling events. StartInit must run before FinishInit, which needs InitOK, and Dispose
 * releases every resource and removes the handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    [ShowOtherCharacters]
    [ShowCharacter]
    [ShowCharacterName]
    public class ArenaStage : MonoBehaviour, IDisposable, IGameStage, IInGameStage, IOverlayableStage
    {
        private enum CharacterType
        {
            Self,
            Guard,
            Opponent
        }

        public GameObject Scene
        {
            get { return scene; }
        }

        /// <summary>
        /// Read from the scene's "Center" reference in the scene-load callback, so it stays the
        /// default vector until the scene has loaded.
        /// </summary>
        public Vector3 SceneCenter { get; private set; }

        /// <summary>
        /// FinishInit reads both objects, so it should only run once this is true, which happens
        /// after both asynchronous loads have completed.
        /// </summary>
        public bool InitOK
        {
            get { return scene != null && gui != null; }
        }

        /// <summary>
        /// Dispose clears all subscribers by assigning null.
        /// </summary>
        public event Action OnLoginCharacter;

        private GameObject scene;
        private GameObject gui;

        private ArenaGUIBehaviour arenaGUIBehaviour;
        private SceneResource sceneResource;
        private GUIResource guiResource;
        private CharacterResource guardResource;
        /// <summary>
        /// Resources for the current opponent set. On an opponent reset they move to
        /// cachedOpponentResources instead of being released, and Dispose releases both lists.
        /// </summary>
        private List<CharacterResource> opponentResources;
        private List<CharacterResource> cachedOpponentResources;

        /// <summary>
        /// Read from the arena config in Awake and used as the length of opponents, loadedOpponents
        /// and loadedOpponentSurfaces when each is created lazily.
        /// </summary>
        private int maxOpponentNum;

        private Guard guard;
        /// <summary>
        /// Opponent data indexed by slot. It is filled in handleOnArenaOpponentChanged and set to
        /// null on an opponent reset.
        /// </summary>
        private ChallengeCharacter[] opponents;

        private Transform transPlayers;
        private Transform transSelf;
        private Transform transOpponents;

        private GameObject myCharacter;
        private GameObject loadedGuard;
        /// <summary>
        /// Parallel arrays indexed by opponent slot. The surface array records which surface id
        /// produced the model now in a slot, so a repeated change event with the same surface does
        /// not reload the model.
        /// </summary>
        private GameObject[] loadedOpponents;
        private uint[] loadedOpponentSurfaces;

        /// <summary>
        /// Layers saved just before a model is moved into the highlight layer, and restored when
        /// the highlight is cancelled. A single opponentLayer holds the layer of the most recently
        /// highlighted opponent.
        /// </summary>
        private int myCharacterLayer;
        private int opponentLayer;

        /// <summary>
        /// Set when a combat ends while a GUI panel covers the stage. handleOnGUIPanelDisappear
        /// then sends the refresh request and clears the flag.
        /// </summary>
        private bool shouldRefreshOpponents;

        /// <summary>
        /// Resets scene and gui so InitOK starts false. The resource lists are created here because
        /// Dispose loops over them without a null check.
        /// </summary>
        private void Awake()
        {
            scene = null;
            gui = null;

            maxOpponentNum = ArenaCore.Instance.ArenaConfig.OpponentNum;
            opponentResources = new List<CharacterResource>();
            cachedOpponentResources = new List<CharacterResource>();
        }

        /// <summary>
        /// Removes the GUI handlers before disposing the GUI behaviour. Loaded models are
        /// destroyed, which also hides them and clears their highlight, before their character
        /// resources are released.
        /// </summary>
        public void Dispose()
        {
            OnLoginCharacter = null;

            if (arenaGUIBehaviour != null)
            {
                arenaGUIBehaviour.OnSelectedOpponentChanged -= handleOnSelectedOpponentChanged;
                arenaGUIBehaviour.OnPreClosePanel -= handleOnPreClosePanel;
                arenaGUIBehaviour.hasPanelOpened -= handleOnRewardPanelOpended;
                arenaGUIBehaviour.OnShowBuyChallengeTimesDialog -= handleOnShowBuyChallengeTimesDialog;

                arenaGUIBehaviour.Dispose();
            }

            if (sceneResource != null)
                sceneResource.Release();

            if (guiResource != null)
                guiResource.Release();

            MainGameGUIBehaviour.Instance.DisableBackground();

            guard = null;
            opponents = null;

            destroyLoadedGuard();
            destroyLoadedOpponents();
            loadedOpponentSurfaces = null;

            if (guardResource != null)
                guardResource.Release();

            foreach (var res in opponentResources)
                res.Release();
            opponentResources.Clear();

            foreach (var res in cachedOpponentResources)
                res.Release();
            cachedOpponentResources.Clear();

            // Character event handlers are removed only if a current character still exists at
            // this point.
            deregisterEventHandlers();
        }

        /// <summary>
        /// Requires CharacterManager.MyCharacter to be set already. Handlers are registered before
        /// the request is sent, so the reply's character events reach them. Opponent models may
        /// finish loading before the scene does; those are placed by placeLoadedCharacters in the
        /// scene callback, and models loaded later are placed in their own load callbacks.
        /// </summary>
        public void StartInit()
        {
            myCharacter = CharacterManager.Instance.MyCharacter;
            OlympusDebug.Assert(myCharacter != null);

            shouldRefreshOpponents = false;

            registerEventHandlers();
            requestOpponents();

            sceneResource = new SceneResource("Arena01", true);
            // Looks up the named child transforms, then scales Players before placing any model,
            // because placeCharacter divides by transPlayers' scale.
            sceneResource.OnComplete += () =>
            {
                scene = sceneResource.Resource;

                var references = scene.GetComponent<GameObjectRef>();
                transPlayers = references["Players"].transform;
                transSelf = references["Self"].transform;
                transOpponents = references["Opponents"].transform;

                setPlayersParent();
                placeLoadedCharacters();

                SceneCenter = references["Center"].transform.position;
            };

            guiResource = new GUIResource("MainGame");
            // Subscribes to the arena panel's events before assigning gui, which is the last field
            // InitOK waits on.
            guiResource.OnComplete += () =>
            {
                arenaGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Arena) as ArenaGUIBehaviour;

                arenaGUIBehaviour.OnSelectedOpponentChanged += handleOnSelectedOpponentChanged;
                arenaGUIBehaviour.OnPreClosePanel += handleOnPreClosePanel;
                arenaGUIBehaviour.hasPanelOpened += handleOnRewardPanelOpended;
                arenaGUIBehaviour.OnShowBuyChallengeTimesDialog += handleOnShowBuyChallengeTimesDialog;

                gui = arenaGUIBehaviour.gameObject;

                guiResource.Resource.SetActive(true);
            };
        }

        /// <summary>
        /// Gives each load half of the total, so the result is 0, 0.5 or 1. For example, a loaded
        /// scene with the GUI still pending gives 0.5.
        /// </summary>
        public float GetInitProcess()
        {
            var process = 0f;

            if (scene != null)
                process += 0.5f;

            if (gui != null)
                process += 0.5f;

            return process;
        }

        /// <summary>
        /// Parents the character root, the scene root and the GUI root under this stage, so
        /// deactivating the stage in OnOverlayStageAdded hides them together. highlightAllModels
        /// first highlights every loaded model. highlightActiveModels then sets only the player,
        /// guard or selected opponent according to cooling, so unselected opponents stay
        /// highlighted.
        /// </summary>
        public void FinishInit()
        {
            CharacterManager.Instance.CharactersRoot.transform.parent = transform;
            scene.transform.root.parent = transform;
            gui.transform.root.parent = transform;

            scene.SetActive(true);
            gui.SetActive(true);

            MainGameGUIBehaviour.Instance.EnableBackground();
            showGuiInfo();
            highlightAllModels();
            showActiveModels();

            arenaGUIBehaviour.Init();

            var character = GameWorld.Instance.CurrentCharacter;
            // Cooling counts as active when time remains or the flag is set. The same test is
            // repeated in each handler that reacts to cooling.
            var inCooling = character.ArenaCoolingDuration > TimeSpan.Zero || character.IsInArenaCooling;

            highlightActiveModels(!inCooling);
        }

        /// <summary>
        /// A character login in the overlay stage makes this stage request its opponents again. The
        /// whole stage object is deactivated while the overlay is shown.
        /// </summary>
        public void OnOverlayStageAdded(IInGameStage stage)
        {
            stage.OnLoginCharacter += HandleOnLoginCharacter;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// The arena GUI and models are shown again only when no GUI panel is open. Highlighting
        /// and GUI info are refreshed in either case.
        /// </summary>
        public void OnOverlayStageRemoved()
        {
            gameObject.SetActive(true);

            MainGameGUIBehaviour.Instance.EnableBackground();

            if (GUIManager.Instance.HasGUI == false)
            {
                gui.SetActive(true);
                showActiveModels();
            }

            var character = GameWorld.Instance.CurrentCharacter;
            var inCooling = character.ArenaCoolingDuration > TimeSpan.Zero || character.IsInArenaCooling;

            highlightActiveModels(!inCooling);
            showGuiInfo();
        }

        public void HandleOnLoginCharacter()
        {
            requestOpponents();
        }

        /// <summary>
        /// The choice of request depends on ranking. The answer comes back through
        /// OnArenaGuardChanged or the opponent events, not through a return value.
        /// </summary>
        private void requestOpponents()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            // 如果是门槛玩家，则向服务器请求门槛守护者信息
            if (character.Ranking <= 0)
            {
                NetworkCore.Instance.Send(RequestArenaGuard.Build());
                OlympusDebug.Log("Arena", "Requesting arena guard msg sent.");
            }
            else
            {
                NetworkCore.Instance.Send(RefreshArenaOpponents.Build());
                OlympusDebug.Log("Arena", "Refreshing arena opponents msg sent.");
            }
        }

        private void loadGuard(Action<GameObject> todo)
        {
            OlympusDebug.Assert(guard != null);

            var modelName = MonsterCore.Instance.GetMonsterModelByID(guard.ID);
            var res = new CharacterResource(modelName);
            guardResource = res;

            res.AddAnimationClip("Combat_Idle");
            res.ShowShadow(true);
            res.OnComplete += () =>
            {
                if (todo != null)
                    todo(res.Resource);
            };
        }

        /// <summary>
        /// Captures the opponent's surface and UID at request time. When loading completes, the
        /// model is kept only if the slot still holds the same UID; otherwise it is destroyed. For
        /// example, if slot 1 is requested for opponent A but is reassigned to B before the load
        /// finishes, A's model is destroyed while B's own load goes ahead. The surface is recorded
        /// only for accepted loads.
        /// </summary>
        private void loadOpponent(int index, Action<GameObject> todo)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            var opponent = character.GetArenaOpponent(index);
            OlympusDebug.Assert(opponent != null);

            var surface = opponent.Surface;
            var uid = opponent.UID;
            var res = new CharacterResource(surface, true);

            res.AddAnimationClip("Idle");
            res.ShowShadow(true);
            // Tracked so that a reset or Dispose can release it even if the load is later
            // rejected.
            opponentResources.Add(res);
            res.OnComplete += () =>
            {
                if (character != null &&
                    character.ArenaOpponents != null &&
                    character.ArenaOpponents[index] != null &&
                    character.ArenaOpponents[index].UID.Equals(uid))
                {
                    cacheLoadedOpponentSurface(surface, index);

                    if (todo != null)
                        todo(res.Resource);
                }
                else
                {
                    Destroy(res.Resource);
                }
            };
        }

        private bool isGuardLoaded()
        {
            return loadedGuard != null;
        }

        /// <summary>
        /// Returns false for a missing array, an index out of range, or an empty slot.
        /// </summary>
        private bool isOpponentLoaded(int index)
        {
            if (loadedOpponents != null &&
                 index >= 0 &&
                 index < loadedOpponents.Length &&
                 loadedOpponents[index] != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only one guard model is kept. handleOnArenaGuardChanged checks isGuardLoaded before
        /// loading a new one.
        /// </summary>
        private void cacheLoadedGuard(GameObject go)
        {
            OlympusDebug.Assert(loadedGuard == null);
            loadedGuard = go;
        }

        /// <summary>
        /// Creates the slot array on first use. A model already in the slot is destroyed, so each
        /// slot holds at most one model.
        /// </summary>
        private void cacheLoadedOpponent(GameObject opponent, int index)
        {
            if (loadedOpponents == null)
                loadedOpponents = new GameObject[maxOpponentNum];

            OlympusDebug.Assert(index < loadedOpponents.Length);
            var oldOpp = loadedOpponents[index];
            if (oldOpp != null)
                Destroy(oldOpp);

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
        /// Called once, when the scene finishes loading, to place models that loaded before
        /// transPlayers, transSelf and transOpponents existed.
        /// </summary>
        private void placeLoadedCharacters()
        {
            if (myCharacter != null)
            {
                placeCharacter(myCharacter, false);
            }

            if (loadedGuard != null)
            {
                placeCharacter(loadedGuard, true);
            }

            if (loadedOpponents != null)
            {
                for (var i = 0; i < loadedOpponents.Length; ++i)
                {
                    if (loadedOpponents[i] != null)
                        placeCharacter(loadedOpponents[i], true);
                }
            }
        }

        /// <summary>
        /// Requires the scene transforms, so callers check scene first. The player's model is moved
        /// through its parent object, while opponents and the guard are reparented directly. The
        /// scale is the inverse of the Players scale factor; for example, a factor of about 1.185
        /// gives a scale of about 0.844.
        /// </summary>
        private void placeCharacter(GameObject theChar, bool isOpponent)
        {
            if (theChar == null)
                return;

            var scale = 1 / transPlayers.localScale.x;

            var charT = theChar.transform;
            if (!isOpponent)
            {
                charT.parent.parent = transSelf;
                charT.parent.localPosition = Vector3.zero;
                charT.parent.localRotation = Quaternion.identity;
                charT.parent.localScale = new Vector3(scale, scale, scale);
            }
            else
            {
                charT.parent = transOpponents;
                charT.localScale = new Vector3(scale, scale, scale);
            }

            charT.localPosition = Vector3.zero;
            charT.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// The factor is the aspect ratio divided by 1.5, using a float cast to avoid integer
        /// division. For example, 1920x1080 gives 1.778 / 1.5 ≈ 1.185, and a 3:2 screen gives 1.
        /// </summary>
        private void setPlayersParent()
        {
            OlympusDebug.Assert(transPlayers != null);

            var n = (float)Screen.width / Screen.height / 1.5f;
            transPlayers.localScale = new Vector3(n, n, n);
        }

        private void displayGuardInfo()
        {
            OlympusDebug.Assert(gui != null);

            var guiBehav = gui.GetComponent<ArenaGUIBehaviour>();
            guiBehav.RedrawGuard();
        }

        /// <summary>
        /// Redraws the guard for ranking zero or below. Otherwise it redraws every opponent slot,
        /// but only once the opponents array exists.
        /// </summary>
        private void showGuiInfo()
        {
            var character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
                return;

            if (character.Ranking <= 0)
            {
                if (guard != null)
                    displayGuardInfo();
            }
            else
            {
                if (opponents != null)
                {
                    for (var i = 0; i < opponents.Length; ++i)
                    {
                        displayOpponentInfo(i);
                    }
                }
            }
        }

        /// <summary>
        /// With show false, the player, guard and every loaded opponent are hidden. With show true,
        /// only the player, the guard or the selected opponent is shown, and every other loaded
        /// opponent is hidden. If there is no current character, only the player's model is
        /// affected.
        /// </summary>
        private void showActiveModels(bool show = true)
        {
            showMyCharacterModel(show);

            var character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
                return;

            if (character.Ranking <= 0)
            {
                showGuardModel(show);
            }
            else
            {
                if (loadedOpponents == null)
                    return;

                OlympusDebug.Assert(arenaGUIBehaviour != null);

                for (var i = 0; i < loadedOpponents.Length; ++i)
                {
                    var opponent = loadedOpponents[i];
                    if (opponent == null)
                        continue;

                    showOpponentModel(i, show && (arenaGUIBehaviour.SelectedOpponentIndex == i));
                }
            }
        }

        private void showMyCharacterModel(bool show)
        {
            if (myCharacter == null)
                return;

            if (show)
            {
                showModel(myCharacter, "Idle");
            }
            else
            {
                myCharacter.SetActive(false);
            }
        }

        private void showGuardModel(bool show)
        {
            if (loadedGuard == null)
                return;

            if (show)
            {
                showModel(loadedGuard, "Combat_Idle");
            }
            else
            {
                loadedGuard.SetActive(false);
            }
        }

        private void showOpponentModel(int index, bool show)
        {
            if (loadedOpponents == null ||
                index < 0 ||
                index >= loadedOpponents.Length)
            {
                return;
            }

            var opponent = loadedOpponents[index];
            if (opponent == null)
                return;

            if (show)
            {
                showModel(opponent, "Idle");
            }
            else
            {
                opponent.SetActive(false);
            }
        }

        /// <summary>
        /// Activates the object, then plays the given clip on it.
        /// </summary>
        private void showModel(GameObject go, string animName)
        {
            if (go == null)
                return;

            go.SetActive(true);
            CommonUtils.PlayAnim(go, animName);
        }

        // pre: 该画面显示
        private void highlightActiveModels(bool highlight = true)
        {
            highlightMyCharacterModel(highlight);

            var character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
                return;

            if (character.Ranking <= 0)
            {
                highlightGuardModel(highlight);
            }
            else
            {
                if (arenaGUIBehaviour != null)
                    highlightOpponentModel(arenaGUIBehaviour.SelectedOpponentIndex, highlight);
            }
        }

        /// <summary>
        /// Unlike highlightActiveModels, this covers every loaded opponent, not just the selected
        /// one.
        /// </summary>
        private void highlightAllModels(bool highlight = true)
        {
            highlightMyCharacterModel(highlight);

            var character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
                return;

            if (character.Ranking <= 0)
            {
                highlightGuardModel(highlight);
            }
            else
            {
                if (loadedOpponents == null)
                    return;

                for (var i = 0; i < loadedOpponents.Length; ++i)
                {
                    var opponent = loadedOpponents[i];
                    if (opponent == null)
                        continue;

                    highlightOpponentModel(opponent, highlight);
                }
            }
        }

        /// <summary>
        /// The early return when already highlighted keeps the saved layer from being overwritten
        /// with the highlight layer. This makes repeated highlight calls harmless, and cancelling
        /// then restores the saved layer.
        /// </summary>
        private void highlightMyCharacterModel(bool highlight)
        {
            if (myCharacter == null)
                return;

            if (highlight)
            {
                if (myCharacter.layer == Utils.HighlightLayer)
                    return;

                myCharacterLayer = myCharacter.layer;
                Utils.HighlightWithAdditionalCamera(myCharacter);
            }
            else
            {
                Utils.CancelHighlight(myCharacter, myCharacterLayer);
            }
        }

        /// <summary>
        /// Unlike the player and opponents, no original layer is saved for the guard. Cancelling
        /// uses the overload that takes no layer.
        /// </summary>
        private void highlightGuardModel(bool highlight)
        {
            if (loadedGuard == null)
                return;

            if (highlight)
            {
                if (loadedGuard.layer == Utils.HighlightLayer)
                    return;

                Utils.HighlightWithAdditionalCamera(loadedGuard);
            }
            else
            {
                Utils.CancelHighlight(loadedGuard);
            }
        }

        private void highlightOpponentModel(GameObject opponent, bool highlight)
        {
            if (opponent == null)
                return;

            if (highlight)
            {
                if (opponent.layer == Utils.HighlightLayer)
                    return;

                opponentLayer = opponent.layer;
                Utils.HighlightWithAdditionalCamera(opponent);
            }
            else
            {
                Utils.CancelHighlight(opponent, opponentLayer);
            }
        }

        /// <summary>
        /// The bounds check means an out-of-range SelectedOpponentIndex is ignored instead of
        /// throwing.
        /// </summary>
        private void highlightOpponentModel(int index, bool highlight)
        {
            if (loadedOpponents == null ||
                index < 0 ||
                index >= loadedOpponents.Length)
            {
                return;
            }

            var opponent = loadedOpponents[index];
            highlightOpponentModel(opponent, highlight);
        }

        private void displayOpponentInfo(int index)
        {
            OlympusDebug.Assert(gui != null);

            arenaGUIBehaviour.RedrawOpponent(index);
        }

        /// <summary>
        /// Clears the highlight and hides the model before destroying it. Setting the field to null
        /// makes isGuardLoaded false, so the next guard change loads a fresh model. guardResource
        /// is released only in Dispose.
        /// </summary>
        private void destroyLoadedGuard()
        {
            if (loadedGuard != null)
            {
                highlightGuardModel(false);
                showGuardModel(false);

                Destroy(loadedGuard);
                loadedGuard = null;
            }
        }

        /// <summary>
        /// Also sets the array to null. loadedOpponentSurfaces is left as it is, but
        /// isOpponentLoaded now returns false, so the surface comparison is skipped and the next
        /// change reloads the slot.
        /// </summary>
        private void destroyLoadedOpponents()
        {
            if (loadedOpponents != null)
            {
                for (var i = 0; i < loadedOpponents.Length; ++i)
                {
                    var opponent = loadedOpponents[i];
                    if (opponent == null)
                        continue;

                    highlightOpponentModel(opponent, false);
                    showOpponentModel(i, false);
                    Destroy(opponent);
                }

                loadedOpponents = null;
            }
        }

        /// <summary>
        /// Reacts only while the arena is the current stage, hiding the arena GUI and all active
        /// models before another panel covers them.
        /// </summary>
        private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Arena))
                return;

            gui.SetActive(false);

            showActiveModels(false);
        }

        /// <summary>
        /// Reverses handleOnPreGUIPanelAppear and reapplies highlighting according to cooling. It
        /// then sends any opponent refresh that was deferred while the panel was open.
        /// </summary>
        private void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Arena))
                return;

            MainGameGUIBehaviour.Instance.EnableBackground();
            gui.SetActive(true);
            gui.GetComponent<ArenaGUIBehaviour>().Refresh();
            showActiveModels();

            var character = GameWorld.Instance.CurrentCharacter;
            var inCooling = character.ArenaCoolingDuration > TimeSpan.Zero || character.IsInArenaCooling;

            highlightActiveModels(!inCooling);

            if (shouldRefreshOpponents)
            {
                NetworkCore.Instance.Send(RefreshArenaOpponents.Build());
                shouldRefreshOpponents = false;
            }
        }

        /// <summary>
        /// The guard model is loaded only once. Later guard changes update only the data and GUI,
        /// and keep the existing model. If the scene is not loaded yet, placeLoadedCharacters
        /// places the model later.
        /// </summary>
        private void handleOnArenaGuardChanged()
        {
            guard = GameWorld.Instance.CurrentCharacter.ArenaGuard;

            if (GameStageManager.Instance.IsAtStage(StageTag.Arena))
                displayGuardInfo();

            if (isGuardLoaded())
                return;

            loadGuard(go =>
                    {
                        cacheLoadedGuard(go);

                        if (scene != null)
                            placeCharacter(go, true);

                        if (GameStageManager.Instance.IsAtStage(StageTag.Arena))
                        {
                            OlympusDebug.Assert(gui != null);

                            // GUI可能被弹出面板阻挡，由handleOnGUIPanelDisappear负责显示
                            highlightGuardModel(true);
                            // highlightGuardModel is called before showGuardModel, so the guard is
                            // highlighted even while it stays hidden behind an open panel.
                            showGuardModel(!GUIManager.Instance.HasGUI);
                        }
                    });
        }

        /// <summary>
        /// Moves resources to the cached list instead of releasing them, and Dispose releases both
        /// lists. It then destroys the models, clears the surface and opponent data, and hides the
        /// opponent entries in the GUI.
        /// </summary>
        private void handleOnArenaOpponentsReset()
        {
            cachedOpponentResources.AddRange(opponentResources);
            opponentResources.Clear();

            destroyLoadedOpponents();
            loadedOpponentSurfaces = null;

            opponents = null;

            if (gui != null)
                gui.GetComponent<ArenaGUIBehaviour>().HideOpponents();
        }

        /// <summary>
        /// Creates the slot array on first use and redraws the slot's GUI entry. A slot holding the
        /// player's own UID gets no model, and a loaded slot with an unchanged surface is not
        /// reloaded. Otherwise a new model is loaded and replaces the old one on completion.
        /// </summary>
        private void handleOnArenaOpponentChanged(Int32 index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            if (opponents == null)
            {
                opponents = new ChallengeCharacter[maxOpponentNum];
            }

            OlympusDebug.Assert(index < opponents.Length);
            opponents[index] = character.GetArenaOpponent(index);

            if (GameStageManager.Instance.IsAtStage(StageTag.Arena))
                displayOpponentInfo(index);

            if (opponents[index].UID.Equals(character.UID))
                return;

            if (isOpponentLoaded(index))
            {
                var opponent = character.GetArenaOpponent(index);
                OlympusDebug.Assert(opponent != null);

                OlympusDebug.Assert(loadedOpponentSurfaces != null && index < loadedOpponentSurfaces.Length);

                // 如果模型和缓存中的相同，则认为是相同的（面板显示屏蔽的问题）
                if (loadedOpponentSurfaces[index] == opponent.Surface)
                {
                    return;
                }
            }

            loadOpponent(index, o =>
                    {
                        cacheLoadedOpponent(o, index);

                        if (scene != null)
                            placeCharacter(o, true);

                        if (GameStageManager.Instance.IsAtStage(StageTag.Arena))
                        {
                            // The selected opponent is highlighted only when not cooling, and
                            // every other opponent is always highlighted. For example, selected
                            // and cooling gives (!true) || (!true) = false. The model is shown
                            // only if it is selected and no panel is open.
                            var inCooling = character.ArenaCoolingDuration > TimeSpan.Zero || character.IsInArenaCooling;

                            var shouldHighlight = arenaGUIBehaviour.SelectedOpponentIndex == index;

                            // GUI可能被弹出面板阻挡，由handleOnGUIPanelDisappear负责显示
                            highlightOpponentModel(o, (!shouldHighlight) || (!inCooling));
                            showOpponentModel(index, shouldHighlight && !GUIManager.Instance.HasGUI);
                        }
                    });
        }

        /// <summary>
        /// Hides the player's model and destroys the guard and opponent models. Their resources
        /// stay held until a reset or Dispose.
        /// </summary>
        private void handleOnPreClosePanel()
        {
            highlightMyCharacterModel(false);
            showMyCharacterModel(false);

            destroyLoadedGuard();
            destroyLoadedOpponents();
        }

        /// <summary>
        /// Highlighting is turned off while the reward panel or the buy-times dialog is open, and
        /// turned back on when it closes.
        /// </summary>
        private void handleOnRewardPanelOpended(bool opened)
        {
            highlightActiveModels(!opened);
        }

        private void handleOnShowBuyChallengeTimesDialog(bool show)
        {
            highlightActiveModels(!show);
        }

        /// <summary>
        /// Unlike the other cooling handlers, this one restores highlighting without checking the
        /// current stage.
        /// </summary>
        private void handleOnArenaCoolingEliminated()
        {
            highlightActiveModels();
        }

        private void handleOnIsInArenaCoolingChanged()
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Arena))
                return;

            var character = GameWorld.Instance.CurrentCharacter;
            var inCooling = character.ArenaCoolingDuration > TimeSpan.Zero || character.IsInArenaCooling;

            highlightActiveModels(!inCooling);
        }

        private void handleOnArenaCoolingEnded()
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Arena))
                return;

            var character = GameWorld.Instance.CurrentCharacter;
            var inCooling = character.ArenaCoolingDuration > TimeSpan.Zero || character.IsInArenaCooling;

            highlightActiveModels(!inCooling);
        }

        /// <summary>
        /// Passes both reward tables to the combat reward panel, which is found through the static
        /// GUI lookup.
        /// </summary>
        private void handleOnArenaReward(Dictionary<RewardType, Int32> propReward, Dictionary<Int32, Int32> itemRewards)
        {
            var combatRewardPanelBehav = GUIResource.GetGUIBehaviour(GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
            combatRewardPanelBehav.SetRewardInfo(propReward, itemRewards);
        }

        /// <summary>
        /// Hides the previously selected opponent and shows the new one. Highlighting is not
        /// changed here.
        /// </summary>
        private void handleOnSelectedOpponentChanged(int oldIndex)
        {
            showOpponentModel(oldIndex, false);

            OlympusDebug.Assert(arenaGUIBehaviour != null);
            var currentIndex = arenaGUIBehaviour.SelectedOpponentIndex;
            showOpponentModel(currentIndex, true);
        }

        private void handleOnPreStartCombat(Action todo)
        {
            if (CombatMonitor.Instance.CombatSource == CombatSource.Arena)
            {
                OperationCore.Instance.CompleteOnlineOperation(OperationType.ArenaChallengeStart);
                // 隐藏阵型面板
                GUIManager.Instance.CloseGUI(GUIPanel.ArenaFormation);
                showActiveModels(false);
            }

            if (todo != null)
                todo();
        }

        /// <summary>
        /// Ignores combats from other sources. A defender win opens the force-comparison tab, and
        /// any other result adds a winning-streak notice. With a positive ranking the guard model
        /// is destroyed, and the refresh is sent at once or deferred to handleOnGUIPanelDisappear
        /// if a panel is open.
        /// </summary>
        private void handleCombatEnded(CombatSource source, CombatResult result)
        {
            if (CombatMonitor.Instance.CombatSource != CombatSource.Arena)
                return;

            if (result == CombatResult.DefenserWin)
            {
                GUIManager.Instance.OpenGUI(GUITab.ForceComparison);
            }
            else
            {
                NoticeCore.Instance.AddArenaWinningStreakNotice();
            }

            // 挑战结束，请求刷新对手信息
            if (GameWorld.Instance.CurrentCharacter.Ranking > 0)
            {
                destroyLoadedGuard();

                /* 存在面板阻挡Stage界面时，收到刷新对手的请求怎么办？
                 * 
                 * 本来是当面板消失的时候由handleOnGUIPanelDisappear()负责刷新。
                 * 但是后来发现，某个Stage的面板可能会被另一个Stage弹出的面板阻挡，
                 * 从而导致handleOnGUIPanelDisappear()得不到通知。
                 * 
                 * 如果该Stage界面还在，则发送经过修改，使handleOnGUIPanelDisappear()
                 * 能够得到通知；如果Stage界面不在，该Stage界面的下次出现也会得到通知，
                 * 未得到通知的情况不需要发送
                 * 
                 * 是否需要存在面板阻挡Stage界面的情况？
                 * 
                 * 在这里就需要，前面说了，由于某Stage的面板可能被另外一个Stage弹出的面板阻挡，
                 * 使得handleOnGUIPanelDisappear()不会被执行，从而导致本Stage界面不会被刷新
                 */
                if (!GUIManager.Instance.HasGUI)
                {
                    NetworkCore.Instance.Send(RefreshArenaOpponents.Build());
                }
                else
                {
                    shouldRefreshOpponents = true;
                }
            }
        }

        /// <summary>
        /// Combat and GUI-panel events are always subscribed. Character events are subscribed only
        /// if a current character exists at this point.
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

            character.OnArenaGuardChanged += handleOnArenaGuardChanged;
            character.OnArenaOpponentsReset += handleOnArenaOpponentsReset;
            character.OnArenaOpponentChanged += handleOnArenaOpponentChanged;
            character.OnArenaCoolingEliminated += handleOnArenaCoolingEliminated;
            character.OnIsInArenaCoolingChanged += handleOnIsInArenaCoolingChanged;
            character.OnArenaCoolingEnded += handleOnArenaCoolingEnded;
            character.OnArenaReward += handleOnArenaReward;
        }

        /// <summary>
        /// Mirrors registerEventHandlers. It removes handlers from whichever character is current
        /// when it runs.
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

            character.OnArenaGuardChanged -= handleOnArenaGuardChanged;
            character.OnArenaOpponentsReset -= handleOnArenaOpponentsReset;
            character.OnArenaOpponentChanged -= handleOnArenaOpponentChanged;
            character.OnArenaCoolingEliminated -= handleOnArenaCoolingEliminated;
            character.OnIsInArenaCoolingChanged -= handleOnIsInArenaCoolingChanged;
            character.OnArenaCoolingEnded -= handleOnArenaCoolingEnded;
            character.OnArenaReward -= handleOnArenaReward;
        }
    }
}
