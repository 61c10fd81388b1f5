/*
 * Runs an expedition map on top of GridStage, with the map, the current step and the occupied
 * steps all read from the current character. The expedition and leader monsters are chosen when
 * loading, and occupied steps are skipped. A strength-of-faith reward effect and a hidden line
 * effect are cached for every step after the last rewarded one. Reaching a monster opens the
 * combat formation panel, either at once or after the formation is fetched from the server; in
 * that case currentCombatStep carries the step until handleOnFormationForMissionEnd resumes.
 * Character events subscribed in FinishInit are removed in Dispose, and winning a fight occupies
 * the step.
 */
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	[ShowCharacter(true)]
	[ShowCharacterName(true)]
	[ShowOtherCharacters]
	public class ExpeditionStage : GridStage
	{
		#region Properties
		/// <summary>
		/// Expedition index taken from the character's MaxExpedition in Awake; loadMonsters uses it
		/// to look up leader monsters.
		/// </summary>
		private int currentExpedition;
		private GameObject expeditionNpc;
		/// <summary>
		/// Step of the pending fight, saved only when the formation has to be requested from the
		/// server and read back when that request completes.
		/// </summary>
		private int currentCombatStep;

		protected override int currentStep
		{
			get { return GameWorld.Instance.CurrentCharacter.CurrentExpeditionStep; }
		}

		protected override int[] occupiedSteps
		{
			get { return GameWorld.Instance.CurrentCharacter.OccupiedExpeditionSteps; }
		}
		#endregion

		#region System functions
		protected override void Awake()
		{
			base.Awake();

			currentExpedition = GameWorld.Instance.CurrentCharacter.MaxExpedition;
		}
		#endregion

		#region MonoBehaviour functions
		public override void StartInit()
		{
			base.StartInit();
		}

		public override void FinishInit()
		{
			base.FinishInit();

			GameObjectRef sceneGameObjectRef = scene.GetComponent<GameObjectRef>();
			GameObject expeditionNPCGameObject = sceneGameObjectRef["Expedition_NPC"];

			ExpeditionPanelGUIBehaviour expeditionPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Expedition) as ExpeditionPanelGUIBehaviour;
			expeditionPanelGUIBehaviour.InitFollowCenter(expeditionNPCGameObject);

			Character character = GameWorld.Instance.CurrentCharacter;
			// Each handler added here is removed in Dispose; adding one without the other leaves
			// the character holding a reference to this stage.
			character.OnExpeditionStepBonus += handleExpeditionStepBonus;
			character.OnExpeditionBonus += handleExpeditionBonus;
			character.OnExpeditionUpdated += handleExpeditionUpdated;
			character.OnExchangeInfoUpdated += handleExchangeInfoUpdated;
            character.OnExchangeStrengOfFaithSucceed += handleExchangeStrengthenOfFaithSucceed;
			character.OnFormationForMissionEnd += handleOnFormationForMissionEnd;

			// Asks for strength-of-faith exchange info; the subscriptions above are in place
			// first, so an update raised in response redraws the exchange button.
			NetworkCore.Instance.Send(RequestExchangeInfo.Build(ExchangeType.StrengthOfFaith), null);
		}

		public override void Dispose()
		{
			base.Dispose();

			Character character = GameWorld.Instance.CurrentCharacter;
			character.OnExpeditionStepBonus -= handleExpeditionStepBonus;
			character.OnExpeditionBonus -= handleExpeditionBonus;
			character.OnExpeditionUpdated -= handleExpeditionUpdated;
			character.OnExchangeInfoUpdated -= handleExchangeInfoUpdated;
            character.OnExchangeStrengOfFaithSucceed -= handleExchangeStrengthenOfFaithSucceed;
			character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
		}

		protected override void loadScene()
		{
			// mapName is assigned before the base call so the base loads this expedition's map.
			mapName = GameWorld.Instance.CurrentCharacter.CurrentExpeditionMap;
            
			base.loadScene();
		}

		protected override void initSpecificGui()
		{
			specificGui = GUIResource.GetGUIBehaviour(GUIPanel.Expedition).gameObject;
		}
		#endregion

		#region Monsters
		protected override void loadMonsters()
		{
			monsterLoadStarted = true;
            //给出需要加载的怪物和其步数
			stepToMonsterID = new System.Collections.Generic.Dictionary<int, int>();
			// Steps already occupied are excluded below. For example, with leaders {3:101, 7:205}
			// and occupied [1,2,3], only 7→205 is kept.
			int[] occupiedSteps = GameWorld.Instance.CurrentCharacter.OccupiedExpeditionSteps;
			System.Collections.Generic.Dictionary<int, int> leaderMonsters = ExpeditionCore.Instance.GetLeaderMonsters(currentExpedition,mapName);//只加载首领怪
			foreach (var pair in leaderMonsters)
            {
				int spotIndex = pair.Key;
				int monsterID = pair.Value;
                //已经过过的怪物不在进行加载
				if (System.Array.IndexOf(occupiedSteps, spotIndex) != -1)
                {
					continue;
				}
				// Keys come from a dictionary, so this Add never meets a duplicate step.
				stepToMonsterID.Add(spotIndex, monsterID);
			}
            
			base.loadMonsters();
		}
		#endregion

		#region Effects
		protected override void loadEffects()
		{
			// One resource is expected: the strength-of-faith effect, stored in
			// rewardEffectResources under its type when its load completes.
			rewardEffectResourcesCount = 1;

			RewardType type = RewardType.StrengthOfFaith;
			string name = getRewardEffectName(type);
			EffectResource effectResource = new EffectResource(name);
			effectResource.OnComplete += () =>
			{
				// If the scene is not loaded yet, the effect stays unparented but is still
				// registered.
				if (scene != null) {
					effectResource.Resource.transform.parent = scene.transform;
				}
				rewardEffectResources.Add(type, effectResource);
			};

			base.loadEffects();
		}

		protected override void cloneAndCacheEffects()
		{
			Character character = GameWorld.Instance.CurrentCharacter;

			// -1 means no step has been rewarded yet, so effects start at step 1; otherwise they
			// start after the last rewarded step. With MaxRewardedExpeditionStep 4 and 10 grid
			// cells, steps 5 to 9 get effects. Step 0 never gets one.
			int firstStep = ((character.MaxRewardedExpeditionStep == -1) ? 1 : character.MaxRewardedExpeditionStep + 1);
            for (int step = firstStep; step < sceneConfig.StepToGridCell.Count; step++)
            {
                int tmpStep = step;
                RewardType type = RewardType.StrengthOfFaith;
				// Needs the strength-of-faith resource from loadEffects to have loaded, or the
				// indexer throws.
				GameObject prefab = rewardEffectResources[type].Resource;
				GameObject go = Object.Instantiate(prefab) as GameObject;
				rewardEffects.Add(tmpStep, go);
                prefab = rewardLineEffectResources[0].Resource;
				go = Object.Instantiate(prefab) as GameObject;
				// Line effects are created hidden, while reward effects are left as instantiated.
				go.SetActive(false);
				rewardLineEffects.Add(tmpStep, go);
			}
		}

		protected override bool isBossStep(int step)
		{
			// A step counts as a boss step only when it is the final step of the current map.
			return ExpeditionCore.Instance.IsFinalStep(mapName,step);
		}
		#endregion

		#region GUI handler
        protected override void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
			// GUI panel events also arrive while other stages are active, so they are forwarded
			// only while Expedition is the current stage.
			if (!GameStageManager.Instance.IsAtStage(StageTag.Expedition))
			{
				return;
			}
			base.handleOnPreGUIPanelAppear(guiPanel);
		}

		protected override void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
			if (!GameStageManager.Instance.IsAtStage(StageTag.Expedition))
			{
				return;
			}
			base.handleOnGUIPanelDisappear(guiPanel);
		}
		#endregion

		#region Game Logic
		protected override void handleStepChanged (int step)
		{
			// Step moves are recorded as offline operations, with no server round trip here.
			OfflineOperation operoation = new OperationMoveExpeditionStep(step);
			OperationCore.Instance.DoOfflineOperation(operoation);
		}
		
		protected override void handleMeetMonster (int combatStep)
		{
			// Movement stops while the encounter is handled.
			missionDungeonMovement.enabled = false;

			ExpeditionPanelGUIBehaviour expeditionPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Expedition) as ExpeditionPanelGUIBehaviour;
			
			if (isBossStep(combatStep))
			{
				// For a boss, the formation opens only after the meet-boss tween finishes. The
				// callback clears onFinished so it runs once, then hides the tween.
				EventDelegate.Add(expeditionPanelGUIBehaviour.GetPlayTweenMeetBoss().onFinished,
				                  delegate(){

                    expeditionPanelGUIBehaviour.GetPlayTweenMeetBoss().onFinished.Clear();
					expeditionPanelGUIBehaviour.GetPlayTweenMeetBoss().gameObject.SetActive(false);
					openCombatFormation(combatStep);
                });
				
				expeditionPanelGUIBehaviour.PlayMeetBoss();
				
			} 
            else
            {
				openCombatFormation(combatStep);
			}
		}
		//战斗开始前回调
		protected override void handlePreStartCombat(System.Action todo)
		{
            if(CombatMonitor.Instance.CombatSource == CombatSource.Expedition)
            {
                
            }
			base.handlePreStartCombat(todo);
		}

		protected override void handleCombatEnded(CombatSource source, CombatResult result)
		{
            //播放战斗统计面板
			if(result == CombatResult.DefenserWin)
                GUIManager.Instance.OpenGUI(GUITab.ForceComparison);
                      
			if (CombatMonitor.Instance.CombatSource != CombatSource.Expedition)
			{
				return;
			}
			if (result == CombatResult.AttackerWin)
			{
				// Occupying the step keeps its monster out of loadMonsters on the next load.
				GameWorld.Instance.CurrentCharacter.OccupyExpeditionStep(missionDungeonMovement.CombatStep);
			}
			base.handleCombatEnded(source, result);
		}

		/// <summary>
		/// The base finishing-step behaviour is suppressed for expeditions.
		/// </summary>
		protected override void onFinishingStep()
		{
			// Do nothing
		}

		protected override void showStepRewardSweepingSpriteNumber(int step)
		{
			// Sweeping numbers are shown only while the expedition stage is current.
			if (GameStageManager.Instance.CurrentTag != StageTag.Expedition)
			{
				return;
			}
			base.showStepRewardSweepingSpriteNumber(step);
		}

		private void handleExpeditionStepBonus(int strengthOfFaith, int step)
		{
			OlympusDebug.Assert(step > 0);

			playStepRewardEffectOnTaken(step, RewardType.StrengthOfFaith, strengthOfFaith);
			// Each step's reward is recorded once; a second bonus for the same step would also
			// make the Add throw.
			OlympusDebug.Assert(!stepToRewards.ContainsKey(step));
			List<Reward> rewards = new List<Reward>();
			rewards.Add(new Reward(RewardType.StrengthOfFaith, strengthOfFaith));
			stepToRewards.Add(step, rewards);
		}

		private void handleExpeditionBonus(int strengthOfFaith)
		{
			OlympusDebug.Log("Expedition", "You got strengthOfFaith reward for the expedition: +{0}", strengthOfFaith);

			// Closes the pending RequestExpeditionBonus online operation before showing the
			// amount.
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestExpeditionBonus);

			showSweepingSpriteNumber(strengthOfFaith);
		}

		private void handleExpeditionUpdated()
		{
			redrawExchangeButton();
		}

		private void handleExchangeInfoUpdated()
		{
			redrawExchangeButton();
		}

        private void handleExchangeStrengthenOfFaithSucceed(int strengthOfFaith)
        {
            OlympusDebug.Log("Expedition", "You exchange strengthOfFaith for the expedition: +{0}", strengthOfFaith);

            OperationCore.Instance.CompleteOnlineOperation(OperationType.Exchange);

            showSweepingSpriteNumber(strengthOfFaith);
        }

        private void handleOnFormationForMissionEnd()
        {
			// Reply to the request sent by openCombatFormation. It repeats that method's else
			// branch, using the step saved in currentCombatStep.
			OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);

			CombatFormationPanelGUIBehaviour combatFormationPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
			combatFormationPanelGUIBehaviour.PrepareForExpedition(currentCombatStep);
            GUIManager.Instance.OpenGUI(GUITab.CombatFormation);

			NewbieGuideMonitor.Instance.FireExpeditionMeetMonsterEvent();
            
			base.handleMeetMonster(currentCombatStep);
        }
		#endregion

		#region GUI Methods
		private void showSweepingSpriteNumber(int strengthOfFaith)
		{
			List<SweepingSpriteInfo> spriteInfoes = new List<SweepingSpriteInfo>();
			SweepingSpriteInfo stepRewardInfo = new SweepingSpriteInfo(RewardType.StrengthOfFaith, strengthOfFaith);
			spriteInfoes.Add(stepRewardInfo);
			SweepingSpriteNumberGUIBehaviour.Instance.Redraw(spriteInfoes);
		}

		private void redrawExchangeButton()
        {
			ExpeditionPanelGUIBehaviour expeditionPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Expedition) as ExpeditionPanelGUIBehaviour;
			expeditionPanelGUIBehaviour.redraw();
        }
		#endregion

		#region Misc
		private void openCombatFormation(int combatStep)
		{
			Character character = GameWorld.Instance.CurrentCharacter;

			if (character == null)
			{
				return;
			}
			// With no formation cached, it is requested from the server and the step is saved.
			// Control resumes in handleOnFormationForMissionEnd.
			if (character.FormationForMission == null)
			{
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build());
                currentCombatStep = combatStep;
			}
			else
			{
				CombatFormationPanelGUIBehaviour combatFormationPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
				combatFormationPanelGUIBehaviour.PrepareForExpedition(combatStep);
                GUIManager.Instance.OpenGUI(GUITab.CombatFormation);
				
				NewbieGuideMonitor.Instance.FireExpeditionMeetMonsterEvent();
				
				// The base meet-monster handling runs only after the formation panel is opened.
				base.handleMeetMonster(combatStep);
			}
		}
		#endregion
	}
}
