/*
 * Drives the Titan grid stage. It reads the current character's Titan step, occupancy and event
 * data, and places one loaded opponent model on the cell where it is needed. Movement, combat
 * results, events and resets become Titan offline operations or network requests. Loading runs in
 * order: loadScene sets the map, sceneLoadedCallback starts loadOpponent, and FinishInit trims
 * each cell's MonsterAnim child before subscribing to the character and movement events that
 * Dispose removes again. opponentResource holds the live opponent model; after a win, draw or
 * reset it moves to discardedOpponentResources, and Dispose releases all of them.
 */
using UnityEngine;
using System;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Titan variant of BaseGridStage; the base overrides below map its step, occupancy and event
    /// queries onto the current character's Titan data.
    /// </summary>
    [ShowCharacterName(true)]
    [ShowCharacter(true)]
    [ShowOtherCharacters]
    public class TitanStage : BaseGridStage
    {
        /// <summary>
        /// Model of the current Titan opponent; null until loadOpponent finds an opponent, and
        /// again after a win, a draw or a progress reset.
        /// </summary>
        private CharacterResource opponentResource;
        /// <summary>
        /// Opponent resources taken out of use after a win, draw or reset; kept so Dispose can
        /// release them, since a beaten model still plays its death animation after being
        /// discarded.
        /// </summary>
        private List<CharacterResource> discardedOpponentResources;
        /// <summary>
        /// Enemy objects reported by showCellEnemy; they are hidden and shown together as GUI
        /// panels appear and disappear, and resetScene empties the list.
        /// </summary>
        private List<GameObject> animatedOpponents;
        private TitanGUIBehaviour titanGUIBehaviour;
        /// <summary>
        /// Set by loadOpponent; until then GetInitProcess holds back its last 10 percent.
        /// </summary>
        protected bool opponentLoadStarted;
        /// <summary>
        /// Step whose cell asked for the opponent before its model was loaded, or -1 for none. Only
        /// one step is held, so a later request overwrites an earlier one.
        /// </summary>
        private int opponentStep;

        public TitanStage() : base()
        {
            opponentStep = -1;
        }

        public override bool InitOK
        {
            get
            {
                // Init counts as done once the base is done and the opponent model, if one was
                // requested, has loaded; having no opponent at all also counts as done.
                return base.InitOK &&
                       (opponentResource == null ||
                       opponentResource.Resource != null);
            }
        }

        protected override int currentStep
        {
            get { return GameWorld.Instance.CurrentCharacter.CurrentTitanStep; }
        }

        protected override int[] occupiedSteps
        {
            get { return GameWorld.Instance.CurrentCharacter.OccupiedTitanSteps; }
        }

        /// <summary>
        /// Steps that hold an opponent, fetched from TitanCore on each read.
        /// </summary>
        private List<int> opponentSteps
        {
            get { return TitanCore.Instance.GetOpponentSteps(); }
        }

        protected override Dictionary<int, int> events
        {
            get { return GameWorld.Instance.CurrentCharacter.TitanEvents; }
        }

        protected override void Awake()
        {
            base.Awake();
            discardedOpponentResources = new List<CharacterResource>();
            animatedOpponents = new List<GameObject>();
        }

        public override float GetInitProcess()
        {
            // The base counts for 90 percent and the opponent for 10 percent. Example: with the
            // base at 0.5, the load started and the model ready, the result is 0.45 + 0.1 = 0.55;
            // before loadOpponent runs it stays at 0.45.
            float process = 0f;
            process += base.GetInitProcess() * 0.9f;

            if (opponentLoadStarted == false)
                return process;
            else if (opponentResource == null ||
                     opponentResource.Resource != null)
            {
                process += 0.1f;
                return process;
            }
            else
                return process;
        }

        public override void FinishInit()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            // also destory unused step unit
            foreach (KeyValuePair<int, GameObject> cellInfo in sceneConfig.StepToGridCell)
            {
                // A cell without an opponent loses its MonsterAnim child for good. A cell whose
                // opponent step is already occupied keeps the child but hidden, so only undefeated
                // opponents show. A cell missing the child is logged and skipped.
                int step = cellInfo.Key;
                GameObject gridCell = cellInfo.Value;
                Transform monsterAnim = gridCell.transform.Find("MonsterAnim");
                
                if (monsterAnim == null)
                {
                    Debug.LogWarning(string.Format("Cell {0} miss child MonsterAnim", gridCell.name));
                    continue;
                }

                if (opponentSteps.Contains(step) == false)
                {
                    // Deactivated first because Destroy only takes effect at the end of the frame,
                    // so the child would otherwise stay visible until then.
                    monsterAnim.gameObject.SetActive(false);
                    GameObject.Destroy(monsterAnim.gameObject);
                }
                else
                {
		            if (Array.IndexOf(occupiedSteps, step) == -1)
		            {
		                monsterAnim.gameObject.SetActive(true);
		            }
		            else
		            {
		                monsterAnim.gameObject.SetActive(false);
		            }
                }
            }

            base.FinishInit();

            // Every handler added here is removed in Dispose, so any new subscription needs a
            // matching removal there.
            character.OnTitanEventFired += handleOnTitanEventFired;
            character.OnTitanEventOpened += handleOnTitanEventOpened;
            character.OnPreJumpToTitanStep += handleOnPreJumpToTitanStep;
            character.OnTitanOpponentRefreshed += handleOnTitanOpponentRefreshed;
            character.OnRequestTitanOpponentFailed += handleOnRequestTitanOpponentFailed;
            character.OnTitanProgressReset += handleOnTitanProgressReset;
            character.OnTitanStepBonus += handleOnTitanStepBonus;
            missionDungeonMovement.OnMeetMonster += handleMeetOpponent;
            titanGUIBehaviour.Init();
        }

        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnTitanEventFired -= handleOnTitanEventFired;
            character.OnTitanEventOpened -= handleOnTitanEventOpened;
            character.OnPreJumpToTitanStep -= handleOnPreJumpToTitanStep;
            character.OnTitanOpponentRefreshed -= handleOnTitanOpponentRefreshed;
            character.OnRequestTitanOpponentFailed -= handleOnRequestTitanOpponentFailed;
            character.OnTitanProgressReset -= handleOnTitanProgressReset;
            character.OnTitanStepBonus -= handleOnTitanStepBonus;
            missionDungeonMovement.OnMeetMonster -= handleMeetOpponent;
            titanGUIBehaviour.Dispose();

            // Releases the current model and every discarded one; null entries in the discarded
            // list are skipped.
            if (opponentResource != null)
            {
                opponentResource.Release();
            }

            foreach (CharacterResource resource in discardedOpponentResources)
            {
                if (resource != null)
                    resource.Release();
            }
        }

        protected override void loadScene()
        {
            mapName = "Titan01";
            base.loadScene();
        }

        protected override void sceneLoadedCallback()
        {
            // The opponent load starts only once the scene has loaded, which is also when
            // opponentLoadStarted becomes true for GetInitProcess.
            loadOpponent();
        }

        protected override void initSpecificGui()
        {
            // FinishInit and Dispose call Init and Dispose on this same behaviour.
            titanGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Titan) as TitanGUIBehaviour;
            specificGui = titanGUIBehaviour.gameObject;
        }

        protected void loadOpponent()
        {
            // Marked as started even when there is no opponent, so init progress can still reach
            // full.
            opponentLoadStarted = true;
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.TitanOpponent == null)
                return;

            // create character resource object
            uint surface = character.TitanOpponent.Surface;
            string model = CharacterResource.GetCharacterModelName(surface);
            string weapon = CharacterResource.GetWeaponName(surface);
            // Both the model name and the weapon name come from the opponent's surface value.
            CharacterResource resource = new CharacterResource(model, weapon, true);
            resource.AddAnimationClip(idleAniAlias, false);
            resource.AddAnimationClip(dieAniAlias, false);
            resource.ShowShadow(true);
            resource.ShowDisplayName(character.TitanOpponent.Name, CharacterNameType.Enemy, string.Empty, 1, false);
            // The reference is replaced at once, so an earlier load still in flight no longer
            // matches opponentResource.
            opponentResource = resource;

            // On the first completion the prepare-attack animations are added. The inner handler
            // is registered only after that first completion has run. When it fires, it checks
            // that the resource is still current and then shows the pending cell again, which can
            // now attach the loaded model.
            resource.OnComplete += delegate()
            {
                addPrepareAttackAnimations(resource);

                resource.OnComplete += delegate()
                {
                    // A newer load or a reset has replaced this resource, so its pending cell is
                    // left alone.
                    if (resource != opponentResource)
                        return;
                    
                    if (opponentStep != -1)
                    {
                        showGridCell(opponentStep, false);
                        opponentStep = -1;
                    }
                };
            };
        }

        /// <summary>
        /// Puts the opponent model under a MonsterModel child of the cell's MonsterAnim, creating
        /// that child at identity transform when absent. Cells whose MonsterAnim was destroyed or
        /// is hidden, meaning no opponent or an occupied step, are skipped.
        /// </summary>
        private void attachOpponentToCell(int step)
        {
            GameObject gridCell = sceneConfig.StepToGridCell[step];  
            Transform monsterAnim = gridCell.transform.Find("MonsterAnim");

            if (monsterAnim == null || monsterAnim.gameObject.activeSelf == false)
                return;

            Transform actor = monsterAnim.Find("MonsterModel");    
            if (actor == null)
            {
                actor = new GameObject("MonsterModel").transform; 
                actor.parent = monsterAnim;
                CommonUtils.SetTransformToIdentity(actor);
            }

            // If the model is not ready yet, the step is remembered so loadOpponent's callback can
            // show this cell again later. When the character has no opponent data at all, a
            // request is sent first.
            if (opponentResource != null &&
                opponentResource.Resource != null)
            {
                attachObjectToCell(opponentResource.Resource, actor);
            }
            else
            {
                opponentStep = step;

                // send request if my opponent is empty
                if (GameWorld.Instance.CurrentCharacter.TitanOpponent == null)
                {
                    NetworkCore.Instance.Send(RequestTitanOpponent.Build(), null);
                }
            }
        }

        protected override void showGridCell(int step, bool animate)
        {
            // The base shows the cell first, then the opponent is attached, and then each enemy
            // object reported by showCellEnemy is tracked for showOpponents.
            base.showGridCell(step, animate);
            attachOpponentToCell(step);

            GameObject gridCell = sceneConfig.StepToGridCell[step];
            showCellEnemy(gridCell, delegate(GameObject goOpponent)
            {
                animatedOpponents.Add(goOpponent);
            });
        }

        private void showOpponents(bool show)
        {
            // Null entries such as destroyed objects are skipped; each opponent that is shown
            // again restarts its idle animation.
            foreach (GameObject opponent in animatedOpponents)
            {
                if (opponent == null)
                    continue;

                opponent.SetActive(show);
                if (show)
                {
                    opponent.animation.Play(idleAniAlias);
                }
            }
        }

        protected override void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            // Panel events are ignored outside the Titan stage. Opponents stay visible for the
            // formation, dialog and level-up panels; any other panel hides them, and they show
            // again when that panel closes.
            if (GameStageManager.Instance.IsAtStage(StageTag.Titan) == false)
                return;

            base.handleOnPreGUIPanelAppear(guiPanel);

            if (guiPanel != GUIPanel.TitanFormation &&
                guiPanel != GUIPanel.Dialog &&
                guiPanel != GUIPanel.CharacterLevelUp)
            {
                showOpponents(false);
            }
        }

        protected override void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
            if (GameStageManager.Instance.IsAtStage(StageTag.Titan) == false)
                return;

            base.handleOnGUIPanelDisappear(guiPanel);

            if (guiPanel != GUIPanel.TitanFormation &&
                guiPanel != GUIPanel.Dialog &&
                guiPanel != GUIPanel.CharacterLevelUp)
            {
                showOpponents(true);
            }
        }

        protected override void handleStepChanged(int step)
        {
            // Every step the character moves to is recorded as an offline operation.
            OfflineOperation operation = new OperationMoveTitanStep(step);
            OperationCore.Instance.DoOfflineOperation(operation);
        }

        protected override void handleTargetStepChanged(int step)
        {
            // Targeting the pending opponent cell or the common event step cancels the move target
            // instead of walking there.
            if (opponentStep == step)
            {
                missionDungeonMovement.ClearTarget();
                return;
            }

            if (commonEventStep == step)
            {
                missionDungeonMovement.ClearTarget();
                return;
            }

            base.handleTargetStepChanged(step);

            // After a normal target, the neighbouring cells are revealed unless an undefeated
            // opponent stands on the target.
            if (hasUndefeatedOpponentAtStep(step) == false)
                showNeighborGrid(step, true);
        }

        protected override void handleGridCellCenterReached(int step)
        {
            // Reaching the centre of a teleporter cell records a jump to that step before the base
            // handling runs.
            if (isTeleporter(step))
            {
                OfflineOperation operation = new OperationJumpTitanStep(step);
                OperationCore.Instance.DoOfflineOperation(operation);
            }

            base.handleGridCellCenterReached(step);
        }
		
        protected void handleMeetOpponent(int combatStep)
        {
            // Movement stops at once. The formation panel opens and battle preparation runs either
            // now or, if a dialog is showing, when that dialog finishes.
            missionDungeonMovement.enabled = false;

            Action todo = delegate()
            {
                TitanFormationPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TitanFormation) as TitanFormationPanelGUIBehaviour;
                guiBehaviour.Prepare(combatStep);
                GUIManager.Instance.OpenGUI(GUITab.TitanFormation, true);
                prepareForBattle(combatStep);
            };

            DialogPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Dialog) as DialogPanelGUIBehaviour;
            if (behaviour.gameObject.activeSelf == false)
            {
                todo();
            }
            else
            {
                behaviour.OnDialogFinished += delegate()
                {
                    todo();
                };
            }
        }

        protected override void handleCombatEnded(CombatSource source, CombatResult result)
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            // The check uses CombatMonitor's source, not the source parameter.
            if (CombatMonitor.Instance.CombatSource != CombatSource.Titan)
                return;

            // A defender win opens the force comparison panel; a win or a draw marks the combat
            // step as occupied.
            if (result == CombatResult.DefenserWin)
                GUIManager.Instance.OpenGUI(GUITab.ForceComparison, true);

            if (result == CombatResult.AttackerWin ||
                result == CombatResult.DrawGame)
            {
                character.OccupyTitanStep(missionDungeonMovement.CombatStep);
            }

            // Step and opponent object are read before the base call; the delayed callback below
            // uses these copies, because opponentResource is cleared right after.
            int step = missionDungeonMovement.CombatStep;
            GameObject opponent = opponentResource.Resource;

            base.handleCombatEnded(source, result);

            if (result == CombatResult.AttackerWin ||
                result == CombatResult.DrawGame)
            {
                // The resource is kept for Dispose. The die animation plays with movement
                // disabled. After the clip's length, the object is hidden and moved under the grid
                // cell, the cell's MonsterAnim is hidden and the neighbours are revealed.
                discardedOpponentResources.Add(opponentResource);
                opponentResource = null;
                opponent.animation.Play(dieAniAlias);
                enableMovement(false);
                StartCoroutine(wait(opponent.animation[dieAniAlias].length, delegate()
                {
                    animatedOpponents.Remove(opponent);
                    opponent.SetActive(false);

                    GameObject gridCell = sceneConfig.StepToGridCell[step];
                    Transform monsterAnim = gridCell.transform.Find("MonsterAnim");

                    monsterAnim.gameObject.SetActive(false);
                    opponent.transform.parent = gridCell.transform;

                    showNeighborGrid(step, true);
                    enableMovement(true);
                }));
            }
            else
            {
                // A lost combat returns the opponent to idle.
                opponent.animation.Play(idleAniAlias);
            }
        }

        protected override void onFinishingStep()
        {
            // Reached the final step. The box offers a reset, and OK sends the reset request only
            // when the reset count is below its maximum. Example: 2 resets used with a maximum of
            // 2 shows a notice and sends nothing.
            MessageBox.Instance.Show("■ 已经通关啦，重置一下进度吧 ■", MessageBoxButtons.Cancel, null,
                MessageBoxButtons.OK, delegate()
                {
                    Character character = GameWorld.Instance.CurrentCharacter;
                    if (character.TitanResetTimes >= character.MaxTitanResetTimes)
                    {
                        NotifyCore.DisplayTextNotify("■ 今日重置次数已用完 ■");
                        return;
                    }

                    NetworkCore.Instance.Send(ResetTitanProgress.Build(), null);
                }, false);
        }
		
        private void handleOnTitanEventFired(int eventStep)
        {
            handleOnEventFired(eventStep);
        }

        private void handleOnTitanEventOpened(int eventStep)
        {
            // Once the opened event's handling finishes, the event display on its cell is removed.
            handleOnEventOpened(eventStep, delegate()
            {
                unshowOpenedEvent(eventStep);
            });
        }

        private void handleOnPreJumpToTitanStep(int targetStep, Action todo)
        {
            handleOnPreJump(targetStep, todo);
        }

        private void handleOnTitanOpponentRefreshed()
        {
            // A refreshed opponent from the server starts a fresh load, which replaces
            // opponentResource.
            loadOpponent();
        }

        private void handleOnRequestTitanOpponentFailed()
        {
            // Failures that arrive while a reset is in progress show nothing; otherwise OK retries
            // the request.
            if (titanGUIBehaviour.IsResetting)
                return;

            MessageBox.Instance.Show("■ 未成功匹配到对手，再试一次吧 ■", MessageBoxButtons.Cancel, null,
                MessageBoxButtons.OK, delegate()
                {
                    NetworkCore.Instance.Send(RequestTitanOpponent.Build(), null);
                }, false);
        }
		
        private void handleOnTitanStepBonus(int step, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // Both reward dictionaries go straight to the common reward panel.
            CommonRewardPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            guiBehaviour.SetRewardInfo("■ 获得奖励 ■", propRewards, itemRewards);
        }

        private void handleOnTitanProgressReset()
        {
            // Clears the resetting flag on the Titan GUI, so later opponent request failures show
            // their retry box again.
            titanGUIBehaviour.IsResetting = false;

            // The old opponent is kept for Dispose. The character then jumps to the first Titan
            // step, and the scene is rebuilt once the jump proceeds.
            if (opponentResource != null)
            {
                discardedOpponentResources.Add(opponentResource);
                opponentResource = null;
            }

            handleOnPreJump(TitanCore.Instance.GetFirstStep(), delegate()
            {
                resetScene();
            });
        }

        private void resetScene()
        {
            if (animatedOpponents != null)
            {
                // Each tracked opponent is hidden and moved three parents up its transform
                // hierarchy, and then the list is emptied.
                foreach (GameObject opponent in animatedOpponents)
                {
                    opponent.SetActive(false);
                    opponent.transform.parent = opponent.transform.parent.parent.parent;
                }
                animatedOpponents.Clear();
            }
            
            // Loads the common event resource if it is absent; once that completes, any pending
            // common event step is shown and cleared.
            if (commonEventResource == null)
            {
                loadCommonEventResource();
                commonEventResource.OnComplete += delegate()
                {
                    if (commonEventStep != -1)
                    {
                        showEvent(commonEventStep);
                        commonEventStep = -1;
                    }
                };
            }
            
            // Every cell is hidden, its event and teleporter display is removed and its event is
            // marked again. MonsterAnim shows only on undefeated opponent steps, and cells that
            // lost the child in FinishInit are skipped. Occupied cells and their neighbours are
            // then shown again.
            foreach (KeyValuePair<int, GameObject> pair in sceneConfig.StepToGridCell)
            {
                int step = pair.Key;
                GameObject gridCell = pair.Value;
                Transform monsterAnim = gridCell.transform.Find("MonsterAnim");
                if (monsterAnim != null)
                    monsterAnim.gameObject.SetActive(hasUndefeatedOpponentAtStep(step));

                gridCell.SetActive(false);
                unshowEvent(step);
                unshowTeleporter(step);
                markEvent(step);
            }

            showOccupiedGridsAndAllNeighbors();
        }

        protected override void prepareForBattle(int combatStep)
        {
            base.prepareForBattle(combatStep);

            // Beyond the base, nothing happens when the own character lacks the prepare-attack
            // combo. Otherwise the opponent queues its own combo, if it has one, followed by idle,
            // and the two characters turn to face each other horizontally.
            GameObject character = CharacterManager.Instance.MyCharacter;
            CharacterAnimations characterAnim = character.GetComponent<CharacterAnimations>();
            ComboAnimations myCombo = characterAnim.GetComboAnimations(prepareAttackComboName);
            if (myCombo == null)
                return;

            GameObject opponent = opponentResource.Resource;
            OlympusDebug.Assert(opponent != null);
            CharacterAnimations opponentAnim = opponent.GetComponent<CharacterAnimations>();

            ComboAnimations opponentCombo = opponentAnim.GetComboAnimations(prepareAttackComboName);
            if (opponentCombo != null)
            {
                opponent.animation.Stop();
                foreach (string animationAlias in opponentCombo.animationAliases)
                {
                    opponent.animation.PlayQueued(animationAlias);
                }
                opponent.animation.PlayQueued(idleAniAlias);

                // play by ComboAnimations without AnimationListener
                // so we add one if target model doesn't have
                if (opponent.GetComponent<AnimationListener>() == null)
                {
                    opponent.AddComponent<AnimationListener>();
                }
            }

            Utils.HorzLookat(CharacterManager.Instance.MyCharacter.transform, opponent.transform);
            Utils.HorzLookat(opponent.transform, CharacterManager.Instance.MyCharacter.transform);
        }

        protected override void fireEvent(int eventStep)
        {
            // Keeps the base behaviour and then records the matching Titan offline operation; the
            // two open overrides below do the same.
            base.fireEvent(eventStep);

            OfflineOperation operation = new OperationFireTitanEvent(eventStep);
            OperationCore.Instance.DoOfflineOperation(operation);
        }

        protected override void openTeleportEvent(int eventStep)
        {
            base.openTeleportEvent(eventStep);

            // Teleport and Pandora openings record the same open operation.
            OfflineOperation operation = new OperationOpenTitanEvent(eventStep);
            OperationCore.Instance.DoOfflineOperation(operation);
        }

        protected override void confirmOpenPandoraEvent(int eventStep)
        {
            base.confirmOpenPandoraEvent(eventStep);

            OfflineOperation operation = new OperationOpenTitanEvent(eventStep);
            OperationCore.Instance.DoOfflineOperation(operation);
        }

        protected override void jumpFromTeleporter(int step)
        {
            // Unlike the other overrides, this one does not call the base; it only records the
            // jump.
            OfflineOperation operation = new OperationJumpTitanStep(step);
            OperationCore.Instance.DoOfflineOperation(operation);
        }

        protected override bool isTeleporter(int step)
        {
            return GameWorld.Instance.CurrentCharacter.IsTitanEventStep(step, MissionEventType.Teleport);
        }

        protected override bool isEventStep(int step)
        {
            return GameWorld.Instance.CurrentCharacter.IsTitanEventStep(step);
        }
        
        private bool hasUndefeatedOpponentAtStep(int step)
        {
            // True when the step holds an opponent and is not yet occupied; a win or draw occupies
            // the step.
            return opponentSteps.Contains(step) &&
                Array.IndexOf(occupiedSteps, step) == -1;
        }
    
        protected override MissionEventStatus? getEventStatus(int step)
        {
            return GameWorld.Instance.CurrentCharacter.GetTitanEventStatus(step);
        }

        protected override MissionEventType? getEventType(int step)
        {
            return GameWorld.Instance.CurrentCharacter.GetTitanEventType(step);
        }

        protected override string getEventModelBeforeOpen(int step)
        {
            // Both event lookups go from the step to its event id and then to TitanCore's data for
            // that id.
            int eventID = getEventID(step);
            return TitanCore.Instance.GetEventModelBefore(eventID);
        }

        protected override string getEventComboAnimWhenOpening(int step)
        {
            int eventID = getEventID(step);
            return TitanCore.Instance.GetEventComboAnimBefore(eventID);
        }
    }
}
