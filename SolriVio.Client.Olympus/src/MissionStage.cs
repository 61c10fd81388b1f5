/*
 * Runs one mission on the grid map, reading the current step, the occupied steps and the event
 * table live from the current character and using the mission id captured in Awake as the key for
 * every MissionCore lookup. Loading builds the map from the mission config, registers a monster
 * for each monster step not yet occupied, and loads one reward effect per distinct display type
 * before cloning an effect per rewarded step. Player actions such as moving, jumping, firing and
 * opening events are sent as offline operations, while the character's mission callbacks come back
 * through the eight handlers that FinishInit attaches and Dispose removes. Combat needs a
 * formation: if the character has none, one is requested online, and the pending step is kept in
 * currentCombatStep until the reply handler opens the formation panel.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus {
[ShowCharacterName(true)]
[ShowOtherCharacters]
[ShowCharacter(true)]
public class MissionStage : GridStage {
	protected override int currentStep
	{
		get {
			return GameWorld.Instance.CurrentCharacter.CurrentStep;
		}
	}
	protected override int[] occupiedSteps
	{
		get {
			return GameWorld.Instance.CurrentCharacter.OccupiedSteps;
		}
	}

    /// <summary>
    /// Read from the character on every access, so the grid always sees the character's current
    /// event table rather than a snapshot.
    /// </summary>
    protected override Dictionary<int, int> events
    {
        get
        {
            return GameWorld.Instance.CurrentCharacter.MissionEvents;
        }
    }

	/// <summary>
	/// Mission id read once in Awake; a later change to the character's CurrentMission does not
	/// reach this stage.
	/// </summary>
	private int missionStage;
	
	public MissionStage() {
	}

	protected override void Awake() {
		base.Awake();
		
		// Read after base.Awake, so every later loading step keys its config lookups on this
		// value.
		missionStage = GameWorld.Instance.CurrentCharacter.CurrentMission;
    }
	
	public override void StartInit() {
		base.StartInit();
	}
	
	/// <summary>
	/// Handlers are attached only once init has finished; Dispose detaches the same eight from
	/// whichever character is current at that time.
	/// </summary>
	public override void FinishInit() {
		base.FinishInit();
		
		MissionChallengeGUIBehaviour missionChallengeGui = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge) as MissionChallengeGUIBehaviour;
		missionChallengeGui.DisplayMissionName();
		
		Character character = GameWorld.Instance.CurrentCharacter;
		character.OnMissionStepBonus += handleMissionStepBonus;
		character.OnMissionEventReward += handleMissionEventReward;
		character.OnMissionEventFired += handleOnMissionEventFired;
		character.OnMissionEventOpened += handleOnMissionEventOpened;
		character.OnMissionEventFinished += handleOnMissionEventFinished;
		character.OnPreJumpToMissionStep += handleOnPreJumpToMissionStep;
		character.OnAchieveMissionGoal += handleOnAchieveMissionGoal;
		character.OnFormationForMissionEnd += handleOnFormationForMissionEnd;
	}

	
	public override void Dispose() {
		base.Dispose();
		
		Character character = GameWorld.Instance.CurrentCharacter;
		character.OnMissionStepBonus -= handleMissionStepBonus;
		character.OnMissionEventReward -= handleMissionEventReward;
		character.OnMissionEventFired -= handleOnMissionEventFired;
		character.OnMissionEventOpened -= handleOnMissionEventOpened;
		character.OnMissionEventFinished -= handleOnMissionEventFinished;
		character.OnPreJumpToMissionStep -= handleOnPreJumpToMissionStep;
		character.OnAchieveMissionGoal -= handleOnAchieveMissionGoal;
		character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
	}
	
	/// <summary>
	/// mapName is assigned before the base call so that it is already in place when base loading
	/// runs.
	/// </summary>
	protected override void loadScene() {
		Config.Mission mission = MissionCore.Instance.GetMissionInfoByStage(missionStage);
		mapName = mission.MapName;
		
		base.loadScene();
	}

	protected override void initSpecificGui() {
		specificGui = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge).gameObject;
	}
	
	/// <summary>
	/// The dictionary is created lazily because loadOpenedEventModel may already have created and
	/// filled it.
	/// </summary>
	protected override void loadMonsters() {
		monsterLoadStarted = true;
		
		if (stepToMonsterID == null) {
			stepToMonsterID = new Dictionary<int, int>();
		}
		
		Character character = GameWorld.Instance.CurrentCharacter;
		List<int> monsterSteps = MissionCore.Instance.GetMonsterSteps(missionStage);
		foreach (int step in monsterSteps) {
            // A step the character already occupies has been won, so it gets no monster entry.
            if (character.IsStepOccupied(step))
            {
                continue;
            }
			int monsterID = MissionCore.Instance.GetBossMonsterID(missionStage, step);
			// Dictionary.Add throws on a duplicate key, so no monster step may already be present
			// in the map.
			stepToMonsterID.Add(step, monsterID);
		}
		
		base.loadMonsters();
	}

	/// <summary>
	/// Collects the distinct display types across all remaining step rewards. For example, steps
	/// holding [Money, Exp], [Exp] and [Money] display Money, Exp and Money, which leaves two types
	/// to load.
	/// </summary>
	protected override void loadEffects() {
		List<RewardType> rewardTypesToLoad = new List<RewardType>();
		Character character = GameWorld.Instance.CurrentCharacter;
		foreach (int step in character.RemainingStepRewards.Keys) {
			List<Reward> rewards = character.RemainingStepRewards[step];
			RewardType typeToDisplay = selectRewardTypeToDisplay(rewards);
			if (false == rewardTypesToLoad.Contains(typeToDisplay)) {
				rewardTypesToLoad.Add(typeToDisplay);
			}
		}
		
		// The count is set to the number of distinct types, not the number of rewarded steps.
		rewardEffectResourcesCount = rewardTypesToLoad.Count;
		for (int i = 0; i < rewardTypesToLoad.Count; i++) {
			RewardType rewardType = rewardTypesToLoad[i];
			string rewardEffectName = getRewardEffectName(rewardType);
			EffectResource rewardEffectResource = new EffectResource(rewardEffectName);
			// rewardType is declared inside the loop body, so each callback captures its own
			// value. The resource is stored under its type only once loading completes.
			rewardEffectResource.OnComplete += delegate {
				if (scene != null) {
					rewardEffectResource.Resource.transform.parent = scene.transform;
				}
				rewardEffectResources.Add(rewardType, rewardEffectResource);
			};
		}
		
		base.loadEffects();
	}
	
	/// <summary>
	/// Combat events only register a monster for the step, skipping occupied or already registered
	/// steps. Other events load the boss model as a hidden object when a boss id exists and the
	/// event is not finished.
	/// </summary>
	protected override void loadOpenedEventModel(int step) {
		Character character = GameWorld.Instance.CurrentCharacter;
		if (isCombatRequiredForEvent(step)) {
			if (character.IsStepOccupied(step)) {
				return;
			}
			
			if (stepToMonsterID == null) {
				stepToMonsterID = new Dictionary<int, int>();
			}
			
			if (stepToMonsterID.ContainsKey(step)) {
				return;
			}
			
			int monsterID = MissionCore.Instance.GetBossMonsterID(missionStage, step);
			stepToMonsterID.Add(step, monsterID);
		} else {
			// A null status is not equal to Finished, so an unknown event still goes on to load a
			// model.
			MissionEventStatus? messionEventStatus = character.GetEventStatus(step);
			if (messionEventStatus == MissionEventStatus.Finished) {
				return;
			}
			
			int bossID = MissionCore.Instance.GetBossMonsterID(missionStage, step);
			// A boss id of zero or less means the event has no model to show.
			if (bossID > 0) {
				string model = MonsterCore.Instance.GetMonsterModelByID(bossID);
				CharacterResource characterResource = new CharacterResource(model);
                characterResource.ShowShadow(true);
				characterResource.AddAnimationClip(idleAniAlias, false);
				// The resource is registered at once, and the model is registered only on
				// completion. A second call for the same step throws on the duplicate key.
				openedEventResources.Add(step, characterResource);
				characterResource.OnComplete += delegate {
					// The model starts hidden; showOpenedPandora activates it later.
					characterResource.Resource.SetActive(false);
					openedEventModels.Add(step, characterResource.Resource);
				};
			}
		}
	}
	
	/// <summary>
	/// For each rewarded step, clones the effect for that step's display type plus one hidden line
	/// effect. The indexer throws if a type's load has not completed, so this must run after every
	/// loadEffects callback has fired.
	/// </summary>
	protected override void cloneAndCacheEffects() {
		Character character = GameWorld.Instance.CurrentCharacter;
		Dictionary<int, List<Reward>> rewards = character.RemainingStepRewards;
		foreach (int step in rewards.Keys) {
			List<Reward> rs = rewards[step];
			RewardType type = selectRewardTypeToDisplay(rs);
			GameObject asset = rewardEffectResources[type].Resource;
			GameObject effect = Object.Instantiate(asset) as GameObject;
			rewardEffects.Add (step, effect);

            // Every step uses the first line-effect resource, whatever its reward type.
            asset = rewardLineEffectResources[0].Resource;
            effect = Object.Instantiate(asset) as GameObject;
            effect.SetActive(false);
            rewardLineEffects.Add(step, effect);
		}
	}
	
	
	protected override void showGridCell(int step, bool animate) {
		base.showGridCell(step, animate);

         // An island exit step also shows a teleporter on top of the normal cell.
         if (MissionCore.Instance.IsIslandExitStep(missionStage, step))
             showTeleporter(step);
	}
	
	protected override void showUnfiredPandora(int step) {
		hidePandoraAsMonster(step);
	}
	
	/// <summary>
	/// On a boss step, the meet-boss tween plays first, and its finish handler clears itself so it
	/// cannot run again on a later boss meeting. It then hides the tween before opening the
	/// formation. Other steps go straight to the formation.
	/// </summary>
	private void meetMonster(int combatStep)
    {		
		MissionChallengeGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge) as MissionChallengeGUIBehaviour;
		if (isBossStep(combatStep)) {
			
			EventDelegate.Add(gui.GetPlayTweenMeetBoss().onFinished, delegate() {
				gui.GetPlayTweenMeetBoss().onFinished.Clear();
				gui.GetPlayTweenMeetBoss().gameObject.SetActive(false);
				
				openCombatFormation(combatStep);
			});
						
			gui.PlayMeetBoss();
		} else {
			openCombatFormation(combatStep);
		}
	}
	
	/// <summary>
	/// Without a formation, the step is stored and a request is sent, and
	/// handleOnFormationForMissionEnd finishes the job when the reply arrives. With a formation,
	/// the panel opens at once. Both paths call base.handleMeetMonster, not this class's override,
	/// which would start the encounter again.
	/// </summary>
	private void openCombatFormation(int combatStep) {
		Character currentCharacter = GameWorld.Instance.CurrentCharacter;
		if (currentCharacter == null) {
			return;
		}

		if (currentCharacter.FormationForMission == null) {
			OperationCore.Instance.DoOnlineOperation (OperationType.RequestFormationForMission, RequestFormationForMission.Build());
			currentCombatStep = combatStep;
		} else {
			CombatFormationPanelGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
			gui.PrepareForMission(missionStage, combatStep);
			GUIManager.Instance.OpenGUI(GUITab.CombatFormation, true);
			
			MissionChallengeGUIBehaviour gui2 = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge) as MissionChallengeGUIBehaviour;
			gui2.ClearLabelGoalTips();
			
			NewbieGuideMonitor.Instance.FireMissionMeetMonsterEvent();
			base.handleMeetMonster(combatStep);
		}
	}
	
	/// <summary>
	/// The indexer throws if the step has no grid cell. A cell without a MonsterAnim child is left
	/// unchanged.
	/// </summary>
	private void hidePandoraAsMonster(int step) {
		GameObject gridCell = sceneConfig.StepToGridCell[step];
		Transform monsterTrans = gridCell.transform.Find("MonsterAnim");
		if (monsterTrans != null) {
			monsterTrans.gameObject.SetActive(false);
		}
	}
	
	private void showPandoraAsMonster(int step) {
		GameObject gridCell = sceneConfig.StepToGridCell[step];
		Transform monsterTrans = gridCell.transform.Find("MonsterAnim");
		if (monsterTrans != null) {
			monsterTrans.gameObject.SetActive(true);
		}
	}
	
	protected override void showUnopenedPandora(int step, System.Action todo) {
		base.showUnopenedPandora(step, todo);
		
		hidePandoraAsMonster(step);
	}
	
	/// <summary>
	/// Combat events show the cell's monster animation until the step is occupied. Other events
	/// show the cached model, turn it horizontally toward the player and play the idle clip when
	/// that clip exists.
	/// </summary>
	protected override void showOpenedPandora(int step) {
		if (isCombatRequiredForEvent(step)) {
			if (!GameWorld.Instance.CurrentCharacter.IsStepOccupied(step)) {
				showPandoraAsMonster(step);
			}
		} else {
			if (openedEventModels.ContainsKey(step)) {
				GameObject obj = openedEventModels[step];
				obj.SetActive(true);
                Utils.HorzLookat(obj.transform, CharacterManager.Instance.MyCharacter.transform);
				if (obj.animation != null && obj.animation[idleAniAlias] != null) {
					obj.animation.Play(idleAniAlias);
				}
			}
		}
	}
	
	protected override bool isBossStep(int step) {
		// Compares the step with the mission's single configured boss step.
		return MissionCore.Instance.GetBossStep(missionStage) == step;
	}
	
	protected override bool isTeleporter(int step) {
        // A step counts as a teleporter if it holds a teleport event or is the island exit.
        return GameWorld.Instance.CurrentCharacter.IsEventStep(step, MissionEventType.Teleport)
            || MissionCore.Instance.IsIslandExitStep(missionStage, step);
	}
	
	protected override bool isEventStep(int step) {
		return GameWorld.Instance.CurrentCharacter.IsEventStep(step);
	}
	
	protected override void handleOnPreGUIPanelAppear(GUIPanel guiPanel) {
		// Panel notifications are ignored unless the mission stage is the active one.
		if (!GameStageManager.Instance.IsAtStage(StageTag.Mission)) {
			return;
		}
		
		base.handleOnPreGUIPanelAppear(guiPanel);
	}
	
	protected override void handleOnGUIPanelDisappear(GUIPanel guiPanel) {
		if (!GameStageManager.Instance.IsAtStage(StageTag.Mission)) {
			return;
		}
		
		base.handleOnGUIPanelDisappear(guiPanel);
	}

	protected override void handleStepChanged(int step) {
		// Each step change is recorded as an offline operation instead of being handled here.
		OfflineOperation operation = new OperationMoveMissionStep(step);
		OperationCore.Instance.DoOfflineOperation(operation);
	}
	
	/// <summary>
	/// Movement is turned off for the encounter. If a dialog is showing, the encounter waits for
	/// OnDialogFinished.
	/// </summary>
	protected override void handleMeetMonster(int combatStep) {
		missionDungeonMovement.enabled = false;
		
		StoryTaskCore.Instance.FireMeetMonsterEvent(missionStage, combatStep);
		
		DialogPanelGUIBehaviour dialogPanel = GUIResource.GetGUIBehaviour(GUIPanel.Dialog) as DialogPanelGUIBehaviour;
		if (false == dialogPanel.gameObject.activeSelf) {
			meetMonster(combatStep);
		} else {
			dialogPanel.OnDialogFinished += delegate() {
				meetMonster(combatStep);
			};
		}
	}
		
	protected override void handlePreStartCombat(System.Action todo) {
		base.handlePreStartCombat(todo);
	}
	
	protected override void handleCombatEnded (CombatSource source, CombatResult result)
	{		
		// The force comparison panel opens on any defender win, before the source check.
		if (result == CombatResult.DefenserWin) {
			GUIManager.Instance.OpenGUI(GUITab.ForceComparison, true);
		}
		
		// Only mission combats mark a step as won and reach the base handling.
		if (CombatMonitor.Instance.CombatSource != CombatSource.Mission) {
			return;
		}
		
		if (result == CombatResult.AttackerWin) {
			// The occupied step is the one stored on the movement component, not
			// currentCombatStep.
			GameWorld.Instance.CurrentCharacter.OccupyMissionStep(missionDungeonMovement.CombatStep);
		}
		
		base.handleCombatEnded (source, result);
	}
	
	protected override void onFinishingStep() {
		MissionChallengeGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge) as MissionChallengeGUIBehaviour;
		gui.ClearLabelGoalTips();
		
		// The reward panel opens at the player character's position.
		GUIManager.Instance.OpenGUI(GUITab.MissionReward, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter);
	}
	
	protected override void showStepRewardSweepingSpriteNumber(int step) {
		if (GameStageManager.Instance.CurrentTag != StageTag.Mission) {
			return;
		}
		
		base.showStepRewardSweepingSpriteNumber(step);
	}
	
	protected override void handleGridCellCenterReached(int step)
    {
        // The jump operation is sent before base handling of the reached cell.
        if (isTeleporter(step))
        {
			OfflineOperation operation = new OperationJumpMissionStep(step);
			OperationCore.Instance.DoOfflineOperation(operation);
        }

		base.handleGridCellCenterReached(step);
	}
	
	/// <summary>
	/// Joins the goal descriptions with newlines, so ["a","b"] gives "descA\ndescB". A null
	/// character or an empty list shows nothing. The mission id comes from the character, not from
	/// missionStage.
	/// </summary>
	private void handleOnAchieveMissionGoal(List<string> achieveGoalList) {
		Character character = GameWorld.Instance.CurrentCharacter;
		if (character == null) {
			return;
		}
		
		int mission = character.CurrentMission;
		
		if (achieveGoalList.Count == 0) {
			return;
		}
		
		string tips = string.Empty;
		for (int i = 0; i < achieveGoalList.Count; i++) {
			if (i != 0)
				tips += "\n";
			tips += MissionCore.Instance.GetMissionGoalDesc(mission, achieveGoalList[i], MissionType.Mission);
		}
		
		MissionChallengeGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge) as MissionChallengeGUIBehaviour;
		gui.ShowAchieveGoalTips(tips);
	}
	
	/// <summary>
	/// Holds the combat step between the formation request and its reply.
	/// </summary>
	private int currentCombatStep;
	
	/// <summary>
	/// The shown amount comes from the first reward of the display type. For [Exp 10, Money 50,
	/// Money 5], Money is chosen, IndexOf gives 1 and the amount is 50.
	/// </summary>
	private void handleMissionStepBonus(int step, List<Reward> rewards) {
		List<RewardType> rewardTypes = new List<RewardType>();
		for (int i = 0; i < rewards.Count; i++) {
			rewardTypes.Add(rewards[i].Type);
		}
		
		RewardType typeToDisplay = selectRewardTypeToDisplay(rewardTypes);
		int index = rewardTypes.IndexOf(typeToDisplay);
		int amount = rewards[index].Amount;
		playStepRewardEffectOnTaken(step, typeToDisplay, amount);

		OlympusDebug.Assert (stepToRewards.ContainsKey (step) == false);
		// A step's rewards are stored once; a repeat throws on the duplicate key even if the
		// assert does not stop it.
		stepToRewards.Add (step, rewards);
	}
	

    private void handleMissionEventReward(int step, Dictionary<int, int> itemRewards)
    {
        // Only item rewards are shown, with an empty type-to-amount table.
        if (itemRewards.Count > 0)
        {
            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;

            string dialog = getGotItemDialogForEvent(step);
            commonReward.SetRewardInfo(dialog, new Dictionary<RewardType, int>(), itemRewards);
        }
    }
	
	private void handleOnMissionEventFired(int eventStep) {
		handleOnEventFired(eventStep);
	}
	
	/// <summary>
	/// After opening a non-combat event, it notifies when there is no reward and then removes the
	/// shown model.
	/// </summary>
	private void handleOnMissionEventOpened(int eventStep) {
		handleOnEventOpened(eventStep, delegate() {
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character.IsCombatRequiredForEvent(eventStep) == false) {
				if (character.HasRewardForMissionEvent(eventStep) == false) {
					NotifyCore.DisplayTextNotify(getNoItemDialogForEvent(eventStep));
				}
				
				unshowOpenedEvent(eventStep);
			}
		});
	}
	
	private void handleOnMissionEventFinished(int eventStep) {
		MissionEventType? type = getEventType(eventStep);
		// Teleport events end without revealing anything. A null type falls to the else branch,
		// and only non-combat events reveal the neighbouring cells.
		if (type == MissionEventType.Teleport) {
			return;
		} else {
			if (isCombatRequiredForEvent(eventStep) == false) {
				showNeighborGrid(eventStep, true);
			}
		}
	}
	
	/// <summary>
	/// Completes the pending online request, then does what the direct branch of
	/// openCombatFormation does, using the stored step.
	/// </summary>
	private void handleOnFormationForMissionEnd() {
		OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);
		
		CombatFormationPanelGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
		gui.PrepareForMission(missionStage, currentCombatStep);
		GUIManager.Instance.OpenGUI(GUITab.CombatFormation, true);
		
		MissionChallengeGUIBehaviour gui2 = GUIResource.GetGUIBehaviour(GUIPanel.MissionChallenge) as MissionChallengeGUIBehaviour;
		gui2.ClearLabelGoalTips();
		
		NewbieGuideMonitor.Instance.FireMissionMeetMonsterEvent();
		base.handleMeetMonster(currentCombatStep);
	}
	
	private void handleOnPreJumpToMissionStep(int targetStep, System.Action todo) {
		handleOnPreJump(targetStep, todo);
	}
	
	/// <summary>
	/// The base handling runs first, then the offline operation records the fired event.
	/// </summary>
	protected override void fireEvent(int eventStep) {
		base.fireEvent(eventStep);
		
		OfflineOperation operation = new OperationFireMissionEvent(eventStep);
		OperationCore.Instance.DoOfflineOperation(operation);
	}
	
	/// <summary>
	/// The open operation is sent after base handling, the same way as for a confirmed pandora
	/// event.
	/// </summary>
	protected override void openTeleportEvent(int eventStep) {
		base.openTeleportEvent(eventStep);
		
		OfflineOperation operation = new OperationOpenMissionEvent(eventStep);
		OperationCore.Instance.DoOfflineOperation(operation);
	}
	
	protected override void confirmOpenPandoraEvent(int eventStep) {
		base.confirmOpenPandoraEvent(eventStep);
		
		OfflineOperation operation = new OperationOpenMissionEvent(eventStep);
		OperationCore.Instance.DoOfflineOperation(operation);
	}
	
	/// <summary>
	/// Sends only the jump operation and does not call the base.
	/// </summary>
	protected override void jumpFromTeleporter(int step) {
		OfflineOperation operation = new OperationJumpMissionStep(step);
		OperationCore.Instance.DoOfflineOperation(operation);
	}
	
	protected override MissionEventStatus? getEventStatus(int step) {
		Character character = GameWorld.Instance.CurrentCharacter;
		return character.GetEventStatus(step);
	}
	
	protected override MissionEventType? getEventType(int step) {
		Character character = GameWorld.Instance.CurrentCharacter;
		return character.GetEventType(step);
	}
	
	/// <summary>
	/// The event id comes from getEventID, and these lookups read mission config keyed by that id.
	/// </summary>
	protected override string getEventModelBeforeOpen(int step) {
		int eventID = getEventID(step);
		return MissionCore.Instance.GetEventModelBefore(eventID);
	}
	
	protected override string getEventComboAnimWhenOpening(int step) {
		int eventID = getEventID(step);
		return MissionCore.Instance.GetEventComboAnimBefore(eventID);
	}
	
	protected override string getUnopenedDialogForEvent(int step) {
		int eventID = getEventID(step);
		return MissionCore.Instance.GetUnopenedDialogForEvent(eventID);
	}
	
	protected override string getGotItemDialogForEvent(int step) {
		int eventID = getEventID(step);
		return MissionCore.Instance.GetGotItemDialogForEvent(eventID);
	}
	
	protected override string getNoItemDialogForEvent(int step) {
		int eventID = getEventID(step);
		return MissionCore.Instance.GetNoItemDialogForEvent(eventID);
	}
	
	private bool isCombatRequiredForEvent(int step) {
		return GameWorld.Instance.CurrentCharacter.IsCombatRequiredForEvent(step);
	}
	
	/// <summary>
	/// Money wins whenever present; otherwise the first type is used. [Exp, Item] gives Exp, and
	/// [Item, Money] gives Money. An empty list fails the assert, and the final index would throw.
	/// </summary>
	private RewardType selectRewardTypeToDisplay(List<RewardType> rewardTypes) {
		OlympusDebug.Assert(rewardTypes != null && rewardTypes.Count > 0);
		
		if (rewardTypes.Contains(RewardType.Money)) {
			return RewardType.Money;
		}
		
		return rewardTypes[0];
	}
	
	/// <summary>
	/// Converts rewards to their types in order, so "first type" means the type of the first
	/// reward.
	/// </summary>
	private RewardType selectRewardTypeToDisplay(List<Reward> rewards) {
		OlympusDebug.Assert(rewards != null && rewards.Count > 0);
		
		List<RewardType> rewardTypes = new List<RewardType>();
		for (int i = 0; i < rewards.Count; i++) {
			rewardTypes.Add(rewards[i].Type);
		}
		return selectRewardTypeToDisplay(rewardTypes);
	}
}
}
