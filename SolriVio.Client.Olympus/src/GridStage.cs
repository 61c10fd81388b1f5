/*
 * Runs a grid mission stage in which monsters and reward effects sit on numbered steps, each step
 * having a grid cell. During init it loads one monster model per entry of stepToMonsterID once the
 * scene is ready, and it loads the reward-line effect. Progress is reported with fixed weights.
 * FinishInit then hangs monsters and per-step effects under their cells. At runtime, meeting a
 * monster leads to battle preparation, and a won combat plays the death clip and later frees the
 * monster and reveals its reward. Taking a reward chains three steps through animation last-frame
 * events: the reward clip plays, a line effect flies to the player, and then both are destroyed
 * and the step's rewards are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus {
    [ShowCharacter(true)]
    [ShowOtherCharacters]
    [ShowCharacterName(true)]
    public abstract class GridStage : BaseGridStage
    {
        #region GUI

        /// <summary>
        /// Set in guiLoadedCallback. It is hidden while an overlay stage, a GUI panel or battle
        /// preparation is active.
        /// </summary>
        private GameObject mainButtonGui;
        /// <summary>
        /// Set and shown in guiLoadedCallback. It is hidden only while an overlay stage is present.
        /// </summary>
        private GameObject sweepingSpriteNumberGui;
        #endregion

        #region Monster

        /// <summary>
        /// While false, GetInitProcess counts monster loading as zero progress, whatever has
        /// loaded.
        /// </summary>
        protected bool monsterLoadStarted = false;
        /// <summary>
        /// Entries are added only when a monster's CharacterResource completes, and removed once
        /// that monster dies in handleCombatEnded.
        /// </summary>
        protected Dictionary<int, GameObject> monsters;         // step -> go
        /// <summary>
        /// Monsters revealed through showCellMonster. Only these are toggled by showMonsters.
        /// </summary>
        private List<GameObject> animatedMonsters;
        /// <summary>
        /// Filled at once in loadMonsters, before any load completes, so its Count is the number of
        /// monsters expected; InitOK waits until monsters.Count matches it.
        /// </summary>
        protected Dictionary<int, CharacterResource> monsterResources;
        /// <summary>
        /// Not allocated in Awake, so it must be assigned before sceneLoadedCallback runs
        /// loadMonsters.
        /// </summary>
        protected Dictionary<int, int> stepToMonsterID;
        #endregion

        #region Reward Effect

        /// <summary>
        /// Expected number of reward effect resources. InitOK and GetInitProcess compare
        /// rewardEffectResources.Count against it.
        /// </summary>
        protected int rewardEffectResourcesCount = 0;
        /// <summary>
        /// Set to 1 by loadEffects, which queues exactly one line effect resource.
        /// </summary>
        protected int rewardLineEffectResourcesCount = 0;
        /// <summary>
        /// Reward effects started by showStepRewardEffect. An entry is removed when its step's
        /// effects are destroyed.
        /// </summary>
        private List<GameObject> animatedRewardEffects;
        /// <summary>
        /// Holds one effect per step that still has an untaken reward. The effect sits under a
        /// "RewardEffect" holder in its cell.
        /// </summary>
        protected Dictionary<int, GameObject> rewardEffects;                // step -> go
        protected Dictionary<RewardType, EffectResource> rewardEffectResources;

        /// <summary>
        /// Line effects are shown when a reward effect ends. Each flies to the player and, on its
        /// last frame, triggers the reward display.
        /// </summary>
        protected Dictionary<int, GameObject> rewardLineEffects;            // step -> go
        /// <summary>
        /// Entries are appended by loadEffects' OnComplete, so Count grows only as loads finish.
        /// </summary>
        protected List<EffectResource> rewardLineEffectResources;

        /// <summary>
        /// Read by showStepRewardSweepingSpriteNumber, and the entry is removed right after that
        /// display.
        /// </summary>
        protected Dictionary<int, List<Reward>> stepToRewards;              // step -> List<Reward>
        /// <summary>
        /// Local offset of the "RewardEffect" holder inside a cell; rewardExplodeEffectPos is the
        /// offset for the "RewardLineEffect" holder.
        /// </summary>
        private Vector3 rewardEffectPos = new Vector3(0, 0, 0.7f);
        private Vector3 rewardExplodeEffectPos = new Vector3(0, 0, 1.5f);
        #endregion

        protected abstract bool isBossStep(int step);
        protected abstract void cloneAndCacheEffects();

        #region Implement BaseGridStage

        /// <summary>
        /// Base init must be done, every queued monster must have completed, and both effect lists
        /// must have reached their expected counts.
        /// </summary>
        public override bool InitOK
        {
            get
            {
                return base.InitOK && monsters.Count == monsterResources.Count && rewardEffectResources.Count == this.rewardEffectResourcesCount && rewardLineEffectResources.Count == this.rewardLineEffectResourcesCount;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.monsters = new Dictionary<int, GameObject>();
            this.animatedMonsters = new List<GameObject>();
            this.rewardEffects = new Dictionary<int, GameObject>();
            this.animatedRewardEffects = new List<GameObject>();
            this.rewardLineEffects = new Dictionary<int, GameObject>();
            this.monsterResources = new Dictionary<int, CharacterResource>();
            this.rewardEffectResources = new Dictionary<RewardType, EffectResource>();
            this.rewardLineEffectResources = new List<EffectResource>();
            this.stepToRewards = new Dictionary<int, List<Reward>>();
        }

        public override void StartInit()
        {
            base.StartInit();
            loadEffects();
        }

        /// <summary>
        /// Weights are 50% base, 40% monsters, and 5% for each effect group. Example: base 1.0, 3
        /// of 4 monsters, 0 of 2 reward effects and 1 of 1 line effect give 0.5 + 0.3 + 0 + 0.05 =
        /// 0.85.
        /// </summary>
        public override float GetInitProcess()
        {
            float init = 0;
            init += 0.5f * base.GetInitProcess();
            
            if (!this.monsterLoadStarted)
            {
                init += 0F;
            }
            else
            {
                // Having no monsters to load counts as the full 0.4.
                if (this.monsterResources.Count == 0)
                {
                    init += 0.4f;
                }
                else
                {
                    // The float 0.4f is multiplied first, so the count ratio is not truncated by
                    // integer division.
                    init += 0.4f * this.monsters.Count / this.monsterResources.Count;
                }
            }
            init += 0.05f * this.rewardEffectResources.Count / this.rewardEffectResourcesCount;
            init += 0.05f * this.rewardLineEffectResources.Count / this.rewardLineEffectResourcesCount;
            return init;
        }

        public override void FinishInit()
        {
            // Runs before the per-cell loop, which reads monsters, rewardEffects and
            // rewardLineEffects.
            cloneAndCacheEffects();

            foreach(KeyValuePair<int, GameObject> pair in sceneConfig.StepToGridCell)
            {
                int step = pair.Key;
                GameObject cell = pair.Value;

                attachMonsterToCell(step, cell);
                attachEffectsToCell(step, cell);

                // When a step has both a monster and a reward, the reward stays hidden until the
                // monster dies and handleCombatEnded calls showStepRewardEffect.
                if(monsters.ContainsKey(step) && rewardEffects.ContainsKey(step))
                {
                    GameObject effect = rewardEffects[step];
                    effect.SetActive(false);
                }
            }

            // Uses the existing singleton if there is one, otherwise fetches the panel from
            // GUIResource, so the sweeping number GUI ends up active either way.
            if (SweepingSpriteNumberGUIBehaviour.Instance != null)
            {
                SweepingSpriteNumberGUIBehaviour.Instance.gameObject.SetActive(true);          // 由具体Stage确定是否显示该GUI
            }
            else
            {
                SweepingSpriteNumberGUIBehaviour frame = GUIResource.GetGUIBehaviour(GUIPanel.SweepingSpriteNumber) as SweepingSpriteNumberGUIBehaviour;
                frame.gameObject.SetActive(true);
            }

            base.FinishInit();

            mainButtonGui.SetActive(true);
            MainButtonGUIBehaviour behaviour = mainButtonGui.GetComponent<MainButtonGUIBehaviour>();
            behaviour.ChangeMode(MainButtonMode.Mission);

            // Subscribed only after everything is attached, because handleMeetMonster reads
            // monsters. Dispose removes this handler.
            missionDungeonMovement.OnMeetMonster += handleMeetMonster;
        }

        public override void Dispose()
        {
            // The handler is removed before resources are released, so no monster meeting arrives
            // during teardown.
            missionDungeonMovement.OnMeetMonster -= handleMeetMonster;
            base.Dispose();

            // Monsters already defeated were released and removed from this dictionary in
            // handleCombatEnded, so only the remaining monsters are released here.
            foreach(CharacterResource res in monsterResources.Values)
            {
                res.Release();
            }

            foreach(EffectResource res in rewardEffectResources.Values)
            {
                res.Release();
            }

            foreach(EffectResource res in rewardLineEffectResources)
            {
                res.Release();
            }
            stepToRewards.Clear();
        }

        /// <summary>
        /// Both HUD pieces are hidden for as long as an overlay stage is shown.
        /// </summary>
        public override void OnOverlayStageAdded(IInGameStage stage)
        {
            base.OnOverlayStageAdded(stage);

            mainButtonGui.SetActive(false);
            sweepingSpriteNumberGui.SetActive(false);
        }

        public override void OnOverlayStageRemoved()
        {
            base.OnOverlayStageRemoved();

            // The main button comes back only if no other GUI is open, while the sweeping number
            // GUI always comes back.
            if (!GUIManager.Instance.HasGUI)
            {
                mainButtonGui.SetActive(true);
            }

            sweepingSpriteNumberGui.SetActive(true);
        }
        #endregion

        #region implement from base class

        /// <summary>
        /// Monsters start loading only after the scene exists. Effects that loaded earlier are
        /// moved under the scene here.
        /// </summary>
        protected override void sceneLoadedCallback()
        {
            loadMonsters();
            placeEffectToScene();
        }

        /// <summary>
        /// Each step gets its own CharacterResource, with a shadow and a boss or enemy name tag.
        /// When the resource completes, its GameObject is recorded in monsters, a boss is scaled,
        /// and the prepare-attack and death clips are added. The step and cr variables are declared
        /// inside the loop, so each callback captures its own step.
        /// </summary>
        protected virtual void loadMonsters()
        {
            foreach (KeyValuePair<int, int> pair in stepToMonsterID)
            {
                int step = pair.Key;
                int monsterID = pair.Value;
                bool isBoss = isBossStep(step);
                string monsterModel = MonsterCore.Instance.GetMonsterModelByID(monsterID);
                string monsterName = MonsterCore.Instance.GetMonsterNameByID(monsterID); 

                CharacterResource cr = new CharacterResource(monsterModel);
                cr.ShowShadow(true);
                cr.ShowDisplayName(monsterName, isBoss ? CharacterNameType.Boss : CharacterNameType.Enemy);
                cr.AddAnimationClip(idleAniAlias);
                cr.OnComplete += () =>
                {
                    monsters.Add(step, cr.Resource);

                    if (isBossStep(step))
                    {
                        // The current scale is multiplied, so a scale of 1 with a BossModelScale
                        // of 1.5 becomes 1.5.
                        cr.Resource.transform.localScale *= ConfigCore.Instance.CommonConfig.BossModelScale;
                    }

                    addPrepareAttackAnimations(cr);
                    cr.AddAnimationClip(dieAniAlias);              // 死亡
                };
                monsterResources.Add(step, cr);
            }
        }

        /// <summary>
        /// Moves already loaded effect roots under the scene. Resources that have not completed yet
        /// still have a null Resource and are skipped; for the line effect, loadEffects' OnComplete
        /// parents it itself if the scene exists by then. Only the first line effect resource is
        /// handled.
        /// </summary>
        private void placeEffectToScene()
        {
            OlympusDebug.Assert(rewardEffectResources != null);
            foreach (RewardType type in rewardEffectResources.Keys)
            {
                EffectResource resource = rewardEffectResources[type];
                OlympusDebug.Assert(resource != null);
                if (resource.Resource != null)
                {
                    OlympusDebug.Assert(scene != null);
                    resource.Resource.transform.parent = scene.transform;
                }
            }

            OlympusDebug.Assert(rewardLineEffectResources != null);
            if (rewardLineEffectResources.Count > 0)
            {
                EffectResource resource = rewardLineEffectResources[0];
                OlympusDebug.Assert(resource != null);
                if (resource.Resource != null)
                {
                    OlympusDebug.Assert(scene != null);
                    resource.Resource.transform.parent = scene.transform;
                }
            }
        }

        protected override void guiLoadedCallback()
        {
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            mainButtonGui = mainButtonGUIBehaviour.gameObject;

            sweepingSpriteNumberGui = GUIResource.GetGUIBehaviour(GUIPanel.SweepingSpriteNumber).gameObject;
            sweepingSpriteNumberGui.SetActive(true);
        }

        /// <summary>
        /// Queues the single line effect and sets the expected count to 1. Only OnComplete adds the
        /// resource to the list, which is what lets InitOK and GetInitProcess see it as loaded.
        /// </summary>
        protected virtual void loadEffects()
        {
            rewardLineEffectResourcesCount = 1;
            {
                string resName = "Effect_Scene_007_01";
                EffectResource resource = new EffectResource(resName);
                resource.OnComplete += () =>
                    {
                        if (scene != null)
                        {
                            resource.Resource.transform.parent = scene.transform;
                        }

                        rewardLineEffectResources.Add(resource);
                    };
            }
        }

        /// <summary>
        /// Plays the clip named after the effect's default clip plus "_01", so a default clip
        /// "Reward" plays "Reward_01". An AnimationListener is added only if missing, and
        /// raiseAnimationTriggerCallback carries the chain on when that clip ends.
        /// </summary>
        protected void playStepRewardEffectOnTaken(int step, RewardType rewardType, int rewardValue)
        {
            OlympusDebug.Assert(rewardEffects.ContainsKey(step) && rewardEffects[step] != null);
            OlympusDebug.Log("Mission", "You got reward at step {0}: +{1} {2}", step, rewardValue, rewardType.ToString());
            GameObject effect = rewardEffects[step];
            Animation anim = effect.animation;
            OlympusDebug.Assert(anim != null && anim.clip != null);
            string trigger = anim.clip.name + "_01";
            OlympusDebug.Assert(anim[trigger] != null);
            anim.Play(trigger);

            global::AnimationListener listener = effect.GetComponent<global::AnimationListener>();
            if (listener == null)
            {
                listener = effect.AddComponent<global::AnimationListener>();
            }
            listener.RegisterAnimationTriggerDelegate(raiseAnimationTriggerCallback, false);
        }

        /// <summary>
        /// BlueSoul, Item and any reward type not listed share the same effect.
        /// </summary>
        protected string getRewardEffectName(RewardType type)
        {
            string name = string.Empty;
            switch (type)
            {
                case RewardType.Exp:
                    name = "Effect_Other_012_03"; break;
                case RewardType.Money:
                    name = "Effect_Other_012_01"; break;
                case RewardType.StrengthOfFaith:
                    name = "Effect_Other_012_04"; break;
                case RewardType.BlueSoul:
                case RewardType.Item:
                default:
                    name = "Effect_Other_012_02"; break;
            }
            return name;
        }

        /// <summary>
        /// The cell must have a "MonsterAnim" child, or the step is skipped with a warning. On
        /// steps without a monster that child is destroyed. Otherwise the monster goes under a new
        /// "MonsterModel" object with an identity local transform. handleCombatEnded later finds
        /// "MonsterAnim" by name.
        /// </summary>
        private void attachMonsterToCell(int step, GameObject cell)
        {
            Transform t = cell.transform.Find("MonsterAnim");
            if (t == null)
            {
                Debug.LogWarning(string.Format("Cell {0} miss child MonsterAnim", cell.name));
                return;
            }

            if (!monsters.ContainsKey(step))
            {
                GameObject.Destroy(t.gameObject);
                return;
            }

            GameObject monster = monsters[step];
            GameObject pMonsterRoot = new GameObject("MonsterModel");
            Transform monsterRoot = pMonsterRoot.transform;
            monsterRoot.parent = t;
            CommonUtils.SetTransformToIdentity(monsterRoot);

            attachObjectToCell(monster, monsterRoot);
        }

        /// <summary>
        /// Each effect goes under a new holder at a fixed local offset. showStepRewardEffect takes
        /// child 0 of "RewardEffect", so the effect must stay the holder's first child. The reward
        /// effect is turned on here, and FinishInit turns it off again on steps that have a
        /// monster. The line effect keeps whatever active state it had.
        /// </summary>
        private void attachEffectsToCell(int step, GameObject cell)
        {
            // reward effect
            if(rewardEffects.ContainsKey(step))
            {
                GameObject pRewardAnimation = new GameObject("RewardEffect");
                GameObject effect = rewardEffects[step];

                pRewardAnimation.transform.parent = cell.transform;
                pRewardAnimation.transform.localPosition = rewardEffectPos;
                pRewardAnimation.transform.localRotation = Quaternion.identity;
                pRewardAnimation.transform.localScale = Vector3.one;
                initEffectTransform(pRewardAnimation, effect);
                CommonUtils.SetLayer(effect, "Default");
                effect.SetActive(true);
            }

            // reward line effect
            if (rewardLineEffects.ContainsKey(step))
            {
                GameObject pRewardLineAnimation = new GameObject("RewardLineEffect");
                GameObject effect = rewardLineEffects[step];

                pRewardLineAnimation.transform.parent = cell.transform;
                pRewardLineAnimation.transform.localPosition = rewardExplodeEffectPos;
                pRewardLineAnimation.transform.localRotation = Quaternion.identity;
                pRewardLineAnimation.transform.localScale = Vector3.one;
                initEffectTransform(pRewardLineAnimation, effect);
                CommonUtils.SetLayer(effect, "Default");
            }
        }

        /// <summary>
        /// Setting Transform.parent keeps the world transform by default, so the effect's local
        /// position and scale are saved and reapplied to keep its prefab offsets under the new
        /// holder.
        /// </summary>
        private void initEffectTransform(GameObject parent, GameObject effect)
        {
            Vector3 pos = effect.transform.localPosition;
            Quaternion rotation = effect.transform.localRotation;
            Vector3 scale = effect.transform.localScale;
            effect.transform.parent = parent.transform;
            effect.transform.localPosition = pos;
            effect.transform.rotation = rotation;
            effect.transform.localScale = scale;
        }

        /// <summary>
        /// Steps without a grid cell are ignored. A cell's reward effect is revealed only when no
        /// monster is left on that step.
        /// </summary>
        protected override void showGridCell(int step, bool animate)
        {
            if (!sceneConfig.StepToGridCell.ContainsKey(step))
            {
                return;
            }

            base.showGridCell(step, animate);

            GameObject cell = sceneConfig.StepToGridCell[step];
            showCellMonster(cell);

            if (!this.monsters.ContainsKey(step))
            {
                showStepRewardEffect(cell);
            }
        }

        /// <summary>
        /// The callback records each revealed monster so that showMonsters can hide and reshow it
        /// later.
        /// </summary>
        private void showCellMonster(GameObject cell)
        {
            showCellEnemy(cell, (goMonster)=>
                {
                    animatedMonsters.Add(goMonster);
                });
        }

        /// <summary>
        /// Activates the first child of the "RewardEffect" holder and plays its default clip, if it
        /// has one. The effect is added to animatedRewardEffects even when no clip plays.
        /// </summary>
        private void showStepRewardEffect(GameObject cell)
        {
            if (cell == null) return;

            Transform rewardAnimation = cell.transform.Find("RewardEffect");
            if (rewardAnimation != null)
            {
                Transform effect = rewardAnimation.GetChild(0);
                effect.gameObject.SetActive(true);
                Animation anim = effect.animation;
                if (anim != null && anim.clip != null)
                {
                    anim.playAutomatically = true;
                    anim.Play();                    // 循环播放
                }
                animatedRewardEffects.Add(effect.gameObject);
            }
        }

        /// <summary>
        /// Acts only on the last-frame event. It finds the step by matching the event's GameObject
        /// against rewardEffects, with -1 meaning no match, then hides the reward, plays the line
        /// effect and sends it flying to the player's "EffectPoint_01". The explode callback is
        /// registered to finish the chain.
        /// </summary>
        private void raiseAnimationTriggerCallback(global::AnimationEventBase e)
        {
            if (!global::AnimationEventHelper.TriggerLastFrameEvent(e)) return;

            int step = -1;
            foreach(KeyValuePair<int, GameObject> pair in rewardEffects)
            {
                if(pair.Value == e.gameObject)
                {
                    step = pair.Key;
                    break;
                }
            }

            if(step == -1) return;

            OlympusDebug.Assert(rewardEffects.ContainsKey(step) && rewardEffects[step] != null);
            GameObject rewardEffect = rewardEffects[step];
            rewardEffect.SetActive(false);

            OlympusDebug.Assert(rewardLineEffects.ContainsKey(step) && rewardLineEffects[step] != null);
            GameObject lineEffect = rewardLineEffects[step];
            lineEffect.SetActive(true);
            lineEffect.animation.Play();

            global::AnimationListener listener = lineEffect.GetComponent<global::AnimationListener>();
            if (listener == null)
            {
                listener = lineEffect.AddComponent<global::AnimationListener>();
            }
            listener.RegisterAnimationTriggerDelegate(explodeAnimationTriggerCallback, false);

            FlyToTarget ft = lineEffect.AddComponent<FlyToTarget>();
            Transform trans = CommonUtils.FindTransform(CharacterManager.Instance.MyCharacter.transform, "EffectPoint_01");
            ft.FlyTo(trans);
        }

        /// <summary>
        /// On the line effect's last frame it destroys both holders, which also destroys the
        /// effects inside them. Dictionary entries are removed before Destroy. The rewards are
        /// shown before the stepToRewards entry is removed, because
        /// showStepRewardSweepingSpriteNumber reads it.
        /// </summary>
        private void explodeAnimationTriggerCallback(global::AnimationEventBase e)
        {
            if (!global::AnimationEventHelper.TriggerLastFrameEvent(e)) return;

            int step = -1;
            foreach(KeyValuePair<int, GameObject> pair in rewardLineEffects)
            {
                if(pair.Value == e.gameObject)
                {
                    step = pair.Key;
                    break;
                }
            }

            if(step == -1) return;


            OlympusDebug.Assert(rewardEffects.ContainsKey(step) && rewardEffects[step] != null);
            GameObject pRewardEffect = rewardEffects[step].transform.parent.gameObject;
            animatedRewardEffects.Remove(rewardEffects[step]);
            rewardEffects.Remove(step);
            GameObject.Destroy(pRewardEffect);

            OlympusDebug.Assert(rewardLineEffects.ContainsKey(step) && rewardLineEffects[step] != null);
            GameObject pLineEffect = rewardLineEffects[step].transform.parent.gameObject;
            rewardLineEffects.Remove(step);
            GameObject.Destroy(pLineEffect);

            OlympusDebug.Assert(stepToRewards.ContainsKey(step));
            showStepRewardSweepingSpriteNumber(step);               // 抛出奖励动画展示
            stepToRewards.Remove(step);
        }

        /// <summary>
        /// Turns each of the step's rewards into a SweepingSpriteInfo. Every Money entry raises
        /// TriggerMoneyChanged once, so two Money rewards raise it twice.
        /// </summary>
        protected virtual void showStepRewardSweepingSpriteNumber(int step)
        {
            List<SweepingSpriteInfo> rewards = new List<SweepingSpriteInfo>();
            foreach (Reward reward in stepToRewards[step])
            {
                SweepingSpriteInfo info = new SweepingSpriteInfo(reward.Type, reward.Amount);
                rewards.Add(info);

                if (reward.Type == RewardType.Money)
                {
                    Character c = GameWorld.Instance.CurrentCharacter;
                    c.TriggerMoneyChanged();
                }
            }

            SweepingSpriteNumberGUIBehaviour.Instance.Redraw(rewards);
        }

        /// <summary>
        /// The main button hides for every panel. Monsters stay visible for CombatFormation, Dialog
        /// and CharacterLevelUp, and are hidden for any other panel.
        /// </summary>
        protected override void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            base.handleOnPreGUIPanelAppear(guiPanel);
            mainButtonGui.SetActive(false);
            if (guiPanel != GUIPanel.CombatFormation && guiPanel != GUIPanel.Dialog && guiPanel != GUIPanel.CharacterLevelUp)
            {
                showMonsters(false);
            }
        }

        /// <summary>
        /// Mirrors handleOnPreGUIPanelAppear, using the same three panels that leave monsters
        /// untouched.
        /// </summary>
        protected override void handleOnGUIPanelDisappear(GUIPanel guiPanel)
        {
            base.handleOnGUIPanelDisappear(guiPanel);
            mainButtonGui.SetActive(true);
            if (guiPanel != GUIPanel.CombatFormation && guiPanel != GUIPanel.Dialog && guiPanel != GUIPanel.CharacterLevelUp)
            {
                showMonsters(true);
            }
        }

        /// <summary>
        /// Neighbours are revealed only on steps without a monster, and then only if the step has
        /// no unfinished event or is a teleporter. The newbie guide event fires on every step
        /// change.
        /// </summary>
        protected override void handleTargetStepChanged(int step)
        {
            base.handleTargetStepChanged(step);
            
            if (!monsters.ContainsKey(step))
            {
                if (!hasUnfinishedEventAtStep(step) || isTeleporter(step))
                    showNeighborGrid(step, true);
            }

            NewbieGuideMonitor.Instance.FireMissionMoveEvent();
        }

        protected virtual void handleMeetMonster(int monsterStep)
        {
            prepareForBattle(monsterStep);
        }

        /// <summary>
        /// The combat step and its monster are read before base.handleCombatEnded runs. On
        /// AttackerWin, movement is stopped and the death clip plays. The cell's "MonsterAnim" is
        /// renamed "MonsterDeath" so that name no longer matches. Cleanup waits for the clip's
        /// length, for example 1.2 s, then releases and removes the monster, reveals the neighbours
        /// and the reward, and restores movement. Any other result returns the monster to idle.
        /// </summary>
        protected override void handleCombatEnded(CombatSource source, CombatResult result)
        {
            int step = missionDungeonMovement.CombatStep;
            GameObject monster = monsters[step];
            base.handleCombatEnded(source, result);

            if(result == CombatResult.AttackerWin)
            {
                monster.animation.Play(dieAniAlias);
                enableMovement(false);

                string cname = "MonsterDeath";
                GameObject targetCell = sceneConfig.StepToGridCell[step];
                Transform monsterAnim = targetCell.transform.Find("MonsterAnim");

                monsterAnim.name = cname;
                this.missionDungeonMovement.SetIsForceStoped(true);
                StartCoroutine(wait(monster.animation[dieAniAlias].length, () =>
                {
                    animatedMonsters.Remove(monsters[step]);
                    monsterResources[step].Release();
                    monsterResources.Remove(step);
                    monsters.Remove(step);

                    monsterAnim.gameObject.SetActive(false);
                    GameObject.Destroy(monsterAnim.gameObject);

                    showNeighborGrid(step, true);
                    showStepRewardEffect(targetCell);
                    enableMovement(true);
                    this.missionDungeonMovement.SetIsForceStoped(false);
                }));
            }
            else
            {
                monster.animation.Play(idleAniAlias);
            }
        }

        /// <summary>
        /// If the player has no prepare-attack combo, the method returns before touching the
        /// monster or the facing. Otherwise the monster's combo clips are queued in order, followed
        /// by idle. The two characters are then turned to face each other on the horizontal plane.
        /// </summary>
        protected override void prepareForBattle(int monsterStep)
        {
            base.prepareForBattle(monsterStep);
            mainButtonGui.SetActive(false);

            GameObject player = CharacterManager.Instance.MyCharacter;
            CharacterAnimations pc = player.GetComponent<CharacterAnimations>();
            ComboAnimations pa = pc.GetComboAnimations(prepareAttackComboName);
            if (pa == null)
            {
                return;
            }

            GameObject monster = monsters[monsterStep];
            OlympusDebug.Assert(monster != null);
            CharacterAnimations em = monster.GetComponent<CharacterAnimations>();
            ComboAnimations me = em.GetComboAnimations(prepareAttackComboName);

            if (me != null)
            {
                // 阻止之前的播放
                monster.animation.Stop();
                foreach (string ani in me.animationAliases)
                {
                    monster.animation.PlayQueued(ani);
                }
                monster.animation.PlayQueued(idleAniAlias);

                if (monster.GetComponent<global::AnimationListener>() == null)
                {
                    monster.AddComponent<global::AnimationListener>();
                }
            }

            // 怪物和人物面对面朝向
            Utils.HorzLookat(CharacterManager.Instance.MyCharacter.transform, monster.transform);
            Utils.HorzLookat(monster.transform, CharacterManager.Instance.MyCharacter.transform);
        }

        protected override void prepareAttackEndedCallback(int monsterStep)
        {
            base.prepareAttackEndedCallback(monsterStep);

            GameObject monster = monsters[monsterStep];
            monster.animation.Play(idleAniAlias);
        }

        /// <summary>
        /// Entries for destroyed monsters compare equal to null in Unity and are skipped. When
        /// shown, monsters restart their idle clip.
        /// </summary>
        private void showMonsters(bool show)
        {
            foreach (GameObject agent in animatedMonsters)
            {
                if (agent == null) continue;

                agent.SetActive(show);
                if (show)
                {
                    agent.animation.Play(idleAniAlias);
                }
            }
        }
        #endregion
    }
}
