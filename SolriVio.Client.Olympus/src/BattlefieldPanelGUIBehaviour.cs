/*
 * Drives the on-screen battle panel, mirroring a running combat and, in manual combat, turning
 * player input into skill casts. OnEnable decides between manual and auto mode from whether
 * CombatCore has a current ManualRoundCombat, builds one skill root per attacker-side character or
 * pet, and subscribes to CombatScenarioPlayer events. OnDisable uses the same mode to unsubscribe
 * the matching handler set and destroy the roots. Four dictionaries link actors, skill roots,
 * skill items and skill IDs; every redraw reads them. Combat speed and auto-skill choices go to
 * PlayerPrefs and are restored on each enable, subject to level unlocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Client;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Attach to the panel object that carries a GameObjectRef with all named children read in
    /// Awake; a missing name there surfaces as a failure during Awake.
    /// </summary>
    public class BattlefieldPanelGUIBehaviour : GUIBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding the last chosen speed step, read back and clamped in
        /// recoverOptionFromPrefs.
        /// </summary>
        private const string prefsKeyCombatSpeed = "Prefs_Key_Combat_Speed";
        /// <summary>
        /// PlayerPrefs key holding auto-skill as 0 or 1, written with Convert.ToInt32 and read back
        /// with Convert.ToBoolean.
        /// </summary>
        private const string prefsKeyAutoSkill = "Prefs_Key_Auto_Skill";
        /// <summary>
        /// Speed steps run from defaultCombatSpeed to this value; onClickSpeedButton wraps back to
        /// the default after reaching it.
        /// </summary>
        private const int maxCombatSpeed = 2;
        private const int defaultCombatSpeed = 1;

        /// <summary>
        /// Raised from onCombatBeginTweenFinished after the opening banner's alpha tween completes
        /// and the banner is hidden.
        /// </summary>
        public event Action CombatBeginTweenFinished;

        /// <summary>
        /// Horizontal step between non-character skill roots; multiplied by a running counter, so
        /// the first visible pet sits at -140 and the second at -280 from the template position.
        /// </summary>
        private float skillButtonOffsetX = -140.0f;
        /// <summary>
        /// Vertical gap that places a character's second unique-skill button above the first.
        /// </summary>
        private float skillButtonOffsetY = 92.0f;
        private GameObject combatBegin = null;
        private GameObject goSkillTemplate = null;
        /// <summary>
        /// A single goddess widget shown and redrawn in place rather than cloned, so it is never in
        /// actor2SkillRoots.
        /// </summary>
        private GameObject goGoddessTemplate = null;
        private GameObject skillLeft = null;
        private GameObject goCloseButton = null;
        private GameObject goResultButton = null;
        private GameObject goTotalDamage = null;
        private GameObject goTotalExtraDamage = null;
        private GameObject goSpeedControl = null;
        private GameObject goAutoSkillRoot = null;
        private GameObject goBossInfoTemplate = null;
        private GameObject goAttackerInfoTemplate = null;
        private GameObject goDefenderInfoTemplate = null;
        private GameObject goGodTrial = null;

        private UILabel labelRoundNum = null;
        CombatScenarioPlayer scenarioPlayer = null;
        CombatType combatType;
        GameObjectRef goddessTemplateRefs = null;
        AccumulationLabelNum totalDamageNumbers = null;
        AccumulationLabelNum totalExtraDamageNumbers = null;
        AccumulationLabelNum totalGodTrialDamageNumbers = null;
        AccumulationLabelNum totalGodTrialExpNumbers = null;
        /// <summary>
        /// Key is a skill item GameObject (the clicked button's parent), value is the owning actor
        /// UID; kept in step with skillItem2SkillIDs.
        /// </summary>
        Dictionary<GameObject, string> skillItem2Actors = null;
        /// <summary>
        /// Actor UID to the skill items under that actor's root, walked by redrawSkillItems.
        /// </summary>
        Dictionary<string, List<GameObject>> actor2SkillItems = null;
        /// <summary>
        /// Actor UID to its cloned skill root; membership here decides which actors the event
        /// handlers redraw or auto-cast for.
        /// </summary>
        Dictionary<string, GameObject> actor2SkillRoots = null;
        Dictionary<GameObject, int> skillItem2SkillIDs = null;
        /// <summary>
        /// Filled in Awake from the SpeedControl children's numeric name suffixes; one button per
        /// speed is shown at a time.
        /// </summary>
        Dictionary<int, GameObject> speed2Buttons = null;
        /// <summary>
        /// UIDs of actors that started a unique skill in the current round; isActionForbidden
        /// treats them as cooling down until the list is cleared at round end or combat init.
        /// </summary>
        List<string> castActors = null;
        /// <summary>
        /// Current speed step, 1 or 2 after recoverOptionFromPrefs or onClickSpeedButton; reset to
        /// default on disable.
        /// </summary>
        int combatSpeed = defaultCombatSpeed;
        /// <summary>
        /// Hit counter for the current combo; reset in handleComboStart and used to skip showing
        /// the total on the first hit.
        /// </summary>
        int damageCount = 0;
        int totalDamage = 0;
        int totalExtraDamage = 0;
        /// <summary>
        /// Running god-trial damage across the whole combat, not reset per combo; zeroed on each
        /// enable.
        /// </summary>
        int totalGodTrialDamage = 0;
        bool autoSkill = false;

        /// <summary>
        /// Creates the lookup collections and caches children before any OnEnable runs, so the
        /// panel must be enabled only after Awake.
        /// </summary>
        void Awake()
        {
            skillItem2Actors = new Dictionary<GameObject, string>();
            actor2SkillRoots = new Dictionary<string, GameObject>();
            skillItem2SkillIDs = new Dictionary<GameObject, int>();
            actor2SkillItems = new Dictionary<string, List<GameObject>>();
            speed2Buttons = new Dictionary<int, GameObject>();
            castActors = new List<string>();

            GameObjectRef objRef = base.GetComponent<GameObjectRef>();
            combatBegin = objRef["BattleBegin"];
            goSkillTemplate = objRef["SkillTemplate"];
            goGoddessTemplate = objRef["GoddessTemplate"];
            goCloseButton = objRef["CloseButton"];
            goResultButton = objRef["Button_Result"];
            goTotalDamage = objRef["TotalDamage"];
            goTotalExtraDamage = objRef["TotalExtraDamage"];
            goSpeedControl = objRef["SpeedControl"];
            goAutoSkillRoot = objRef["AutoSkill"];
            goBossInfoTemplate = objRef["BossInfoTemplate"];
            goAttackerInfoTemplate = objRef["AttackerInfoTemplate"];
            goDefenderInfoTemplate = objRef["DefenderInfoTemplate"];
            goGodTrial = objRef["GodTrial"];
            labelRoundNum = objRef["Label_RoundNum"].GetComponent<UILabel>();
            totalDamageNumbers = objRef["TotalNumbers"].GetComponent<AccumulationLabelNum>();
            totalExtraDamageNumbers = objRef["TotalExtraNumbers"].GetComponent<AccumulationLabelNum>();
            totalGodTrialDamageNumbers = objRef["GodTrialDamage"].GetComponent<AccumulationLabelNum>();
            totalGodTrialExpNumbers = objRef["GodTrialExp"].GetComponent<AccumulationLabelNum>();
           
            // Templates and damage totals start hidden; clones are activated individually and
            // totals appear only once damage arrives.
            combatBegin.SetActive(false);
            goSkillTemplate.SetActive(false);
            goGoddessTemplate.SetActive(false);
            goTotalDamage.SetActive(false);
            goTotalExtraDamage.SetActive(false);

            goBossInfoTemplate.SetActive(false);
            goAttackerInfoTemplate.SetActive(false);
            goDefenderInfoTemplate.SetActive(false);

            goddessTemplateRefs = goGoddessTemplate.GetComponent<GameObjectRef>();

            // Each speed button's number comes from the digits at the end of its name; children
            // without a positive suffix are skipped. Two buttons with the same suffix would make
            // Dictionary.Add throw.
            foreach (Transform speedButton in goSpeedControl.transform)
            {
                int speed = Base.Utils.GetSuffixNumbers(speedButton.name);
                if (speed <= 0)
                {
                    continue;
                }
                speed2Buttons.Add(speed, speedButton.gameObject);
            }

            TweenAlpha tweenAlpha = combatBegin.GetComponent<TweenAlpha>();
            // Registered once here, not in OnEnable, so re-enabling the panel does not stack
            // duplicate callbacks on the tween.
            EventDelegate.Add(tweenAlpha.onFinished, onCombatBeginTweenFinished);
        }

        /// <summary>
        /// Runs on every show, so state from a previous combat must already have been torn down by
        /// OnDisable.
        /// </summary>
        void OnEnable()
        {
            startTweenCombatBegin();

            // The player component sits on the parent of the tagged scene object; if the tag is
            // absent the Assert fires and the next line dereferences null.
            GameObject obScenarioObj = GameObject.FindGameObjectWithTag("BattlefieldScene");
            OlympusDebug.Assert(obScenarioObj != null);
            scenarioPlayer = obScenarioObj.transform.parent.GetComponent<CombatScenarioPlayer>();
            // A non-null current ManualRoundCombat means the player gives input this combat; null
            // means a fully automatic playback.
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            if (combatOb == null)
            {
                combatType = CombatType.Auto;
            }
            else
            {
                combatType = CombatType.Manual;
            }

            if (combatType == CombatType.Manual)
            {
                initForManualCombat();
            }
            else
            {
                initForAutoCombat();
            }

            // The label starts at round 1; didCombatRoundEnded advances it to the next round
            // number after each round.
            redrawRoundNum(1);
            // The god-trial counters are visible only in manual combat whose source is GodTrial;
            // auto combat has no combat object, so they stay hidden.
            goGodTrial.SetActive(combatOb != null && combatOb.CombatSource == Base.CombatSource.GodTrial);
            totalGodTrialDamage = 0; //初始化下神试伤害
            goSpeedControl.SetActive(true);
            // Must run after combatType is set, because auto-skill is restored and applied only in
            // manual mode.
            recoverOptionFromPrefs();
            // Subscribed here rather than in initForCombat, and removed in OnDisable, so it is
            // attached in both modes.
            scenarioPlayer.ActorUpdateStatusInfo += handleActorUpdateStatusInfo;
        }
        
        void OnDisable()
        {
            // Forces Time.timeScale back to 1 when the panel closes so the rest of the game is not
            // left sped up; the saved preference is not overwritten.
            combatSpeed = defaultCombatSpeed;
            applyCombatSpeed();

            // combatType still holds the value chosen in OnEnable, so the dispose path matches the
            // handlers that were added.
            if (combatType == CombatType.Manual)
            {
                disposeForManualCombat();
            }
            else
            {
                disposeForAutoCombat();
            }

            // Clears any tooltip left open by a held skill button and closes a pending
            // leave-confirmation box.
            UITooltipEx.ShowText(string.Empty, null, null);
            MessageBox.Instance.ShowMessageBox(false);

            scenarioPlayer.ActorUpdateStatusInfo -= handleActorUpdateStatusInfo;
        }

        void Start()
        {

        }

        /// <summary>
        /// Forwards to the manual combat object; in auto combat there is none and the call does
        /// nothing.
        /// </summary>
        public void PauseCombat()
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            if (combatOb == null)
            {
                return;
            }
            combatOb.PauseCombat();
        }

        /// <summary>
        /// Counterpart of PauseCombat, likewise a no-op in auto combat.
        /// </summary>
        public void ContinueCombat()
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            if (combatOb == null)
            {
                return;
            }
            combatOb.ContinueCombat();
        }

        /// <summary>
        /// Manual mode adds ActorActionEnded, which advances the combat one action at a time, and
        /// status handlers that can cancel queued skills.
        /// </summary>
        void initForManualCombat()
        {
            scenarioPlayer.ActorActionEnded += handleActorActionEnded;
            scenarioPlayer.CombatRoundEnded += handleManualCombatRoundEnded;
            scenarioPlayer.ActorApplyStatus += handleManualCombatActorStatusChanged;
            scenarioPlayer.ActorClearStatus += handleManualCombatActorStatusChanged;
            goCloseButton.SetActive(true);
            goAutoSkillRoot.SetActive(true);
            goResultButton.SetActive(false);
            initForCombat();
        }

        /// <summary>
        /// Auto mode hides the close and auto-skill controls; the result button appears later from
        /// handleAutoCombatRoundEnded.
        /// </summary>
        void initForAutoCombat()
        {
            scenarioPlayer.CombatRoundEnded += handleAutoCombatRoundEnded;
            scenarioPlayer.ActorApplyStatus += handleAutoCombatActorStatusChanged;
            scenarioPlayer.ActorClearStatus += handleAutoCombatActorStatusChanged;
            goCloseButton.SetActive(false);
            goAutoSkillRoot.SetActive(false);
            goResultButton.SetActive(false);
            initForCombat();
        }

        /// <summary>
        /// Shared setup for both modes: subscribes the common handlers, resets per-combat counters
        /// and builds one skill root for each attacker-side character or pet.
        /// </summary>
        void initForCombat()
        {
            scenarioPlayer.ActorUpdateRage += handleUpdateRage;
            scenarioPlayer.ActorDied += handleActorDied;
            scenarioPlayer.ComboStart += handleComboStart;
            scenarioPlayer.ActorHPChanged += handleActorHPChanged;
            scenarioPlayer.ActorReceivedExtraDamage += handleActorReceivedExtraDamage;
            scenarioPlayer.CombatEnded += handleCombatEnded;

            // Clears cooldowns left from a previous combat so no actor starts frozen.
            castActors.Clear();
            totalDamageNumbers.OnReachTotalEndNum += handleOnDamageReachTotalEndNum;
            totalExtraDamageNumbers.OnReachTotalEndNum += handleOnExtraDamageReachTotalEndNum;

            // God-trial damage and experience labels are zeroed without animation at combat start.
            totalGodTrialDamageNumbers.SetEndNumber(0, 0, false);
            totalGodTrialExpNumbers.SetEndNumber(0, 0, false);

            List<CombatActor> chars = scenarioPlayer.GetCombatActorsByCampType(CampType.Attacker);
            foreach (CombatActor charItem in chars)
            {
                // Goddesses reuse the single goddess widget and get no entry in actor2SkillRoots,
                // so handlers that check that map skip them.
                if (charItem.CombatantType == CombatantType.Goddess)
                {
                    redrawGoddessSkillRoot(charItem);
                }
                else
                {
                    // Each character or pet gets its own copy of the skill template under the same
                    // parent, first placed at the template's position.
                    GameObject goSkillItems = Instantiate(goSkillTemplate) as GameObject;
                    goSkillItems.SetActive(true);
                    goSkillItems.name = string.Format("SkillRoot_{0}", charItem.Name);
                    goSkillItems.transform.parent = goSkillTemplate.transform.parent;
                    goSkillItems.transform.localScale = Vector3.one;
                    goSkillItems.transform.localPosition = goSkillTemplate.transform.localPosition;
                    // Only characters and pets get skill items; any other combatant type gets a
                    // root with no entry in actor2SkillItems, which the Assert in redrawSkillItems
                    // checks.
                    if (charItem.CombatantType == CombatantType.Character)
                    {
                        initCharacterSkillRoot(charItem.UID, goSkillItems);
                    }
                    else if (charItem.CombatantType == CombatantType.Pet)
                    {
                        initPetSkillRoot(charItem.UID, goSkillItems);
                    }
                    // The root must be registered before redrawSkillRoot, which reads it back from
                    // this map.
                    actor2SkillRoots.Add(charItem.UID, goSkillItems);
                    redrawSkillRoot(charItem.UID);
                }
            }

            // Run after all roots exist so pets are spread out beside the character.
            adjustSkillRootsPosition();
        }

        void disposeForManualCombat()
        {
            scenarioPlayer.ActorActionEnded -= handleActorActionEnded;
            scenarioPlayer.CombatRoundEnded -= handleManualCombatRoundEnded;
            scenarioPlayer.ActorApplyStatus -= handleManualCombatActorStatusChanged;
            scenarioPlayer.ActorClearStatus -= handleManualCombatActorStatusChanged;
            disposeForCombat();
        }

        void disposeForAutoCombat()
        {
            scenarioPlayer.CombatRoundEnded -= handleAutoCombatRoundEnded;
            scenarioPlayer.ActorApplyStatus -= handleAutoCombatActorStatusChanged;
            scenarioPlayer.ActorClearStatus -= handleAutoCombatActorStatusChanged;
            disposeForCombat();
        }

        /// <summary>
        /// Unsubscribes the shared handlers and destroys the cloned roots; clearing the maps
        /// afterwards keeps later redraws from reaching destroyed objects.
        /// </summary>
        void disposeForCombat()
        {
            scenarioPlayer.ActorUpdateRage -= handleUpdateRage;
            scenarioPlayer.ActorDied -= handleActorDied;
            scenarioPlayer.ComboStart -= handleComboStart;
            scenarioPlayer.ActorHPChanged -= handleActorHPChanged;
            scenarioPlayer.ActorReceivedExtraDamage -= handleActorReceivedExtraDamage;
            scenarioPlayer.CombatEnded -= handleCombatEnded;
            totalDamageNumbers.OnReachTotalEndNum -= handleOnDamageReachTotalEndNum;
            totalExtraDamageNumbers.OnReachTotalEndNum -= handleOnExtraDamageReachTotalEndNum;

            foreach (GameObject actorSkillRoot in actor2SkillRoots.Values)
            {
                Destroy(actorSkillRoot);
            }
            
            actor2SkillRoots.Clear();
            actor2SkillItems.Clear();
            skillItem2Actors.Clear();
            skillItem2SkillIDs.Clear();
            // Only hidden, not destroyed, since the goddess widget is part of the panel and reused
            // next combat.
            goGoddessTemplate.SetActive(false);
        }

        /// <summary>
        /// Shows the goddess widget only when the actor's UID resolves to a goddess owned by the
        /// current character; otherwise it keeps its previous visibility.
        /// </summary>
        void redrawGoddessSkillRoot(CombatActor actor)
        {
            Goddess goddess = GameWorld.Instance.CurrentCharacter.GetGoddessByUID(actor.UID);
            if (goddess == null)
            {
                return;
            }

            goGoddessTemplate.SetActive(true);
            goGoddessTemplate.name = string.Format("GoddessRoot_{0}", actor.Name);

            RageDisplayer energyRageDisplayer = goddessTemplateRefs["Energy"].GetComponent<RageDisplayer>();
            UISprite spritePortrait = goddessTemplateRefs["Portrait"].GetComponent<UISprite>();

            // The bar is sized by the cost of the goddess's unique skill, so it appears full once
            // rage reaches that cost.
            int skillCostRage = SkillCore.Instance.GetSkillCostRage(goddess.UniqueSkill);
            //对于女神怒气的逻辑稍微做下调整。置为我方怒气，第二个值不起作用，只起到消耗以及满怒气的作用
            energyRageDisplayer.DisplayForGoddess(skillCostRage, actor.Rage, true);
            spritePortrait.spriteName = Utils.GetCombatActorPortraitName(actor);
        }

        /// <summary>
        /// Builds at most two skill buttons for the main character from the keys of
        /// UniqueSkillsInfo, which the Assert requires to be non-empty.
        /// </summary>
        void initCharacterSkillRoot(string actorUID, GameObject skillRoot)
        {
            actor2SkillItems.Add(actorUID, new List<GameObject>());
            Character theCharacter = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(theCharacter.UniqueSkillsInfo.Count > 0);
            List<int> uniqueSkills = new List<int>(theCharacter.UniqueSkillsInfo.Keys);
            // Button order follows the key order of UniqueSkillsInfo; index 0 stays at the
            // template position and index 1 is lifted by skillButtonOffsetY.
            int[] uniqueSkillIDs = uniqueSkills.ToArray();

            GameObjectRef objRef = skillRoot.GetComponent<GameObjectRef>();
            GameObject skillTemplate = objRef["Skill"];
            // The inner Skill object stays hidden and serves only as the source for clones.
            skillTemplate.SetActive(false);
            Vector3 temptlatePosition = skillTemplate.transform.localPosition;

            for (int i = 0; i < uniqueSkillIDs.Length; ++i) //一攻一辅
            {
                if (i > 1) //现在一攻一辅
                {
                    break;
                }

                int uniqueSkillID = uniqueSkillIDs[i];
                GameObject goSkill = Instantiate(skillTemplate) as GameObject;
                goSkill.SetActive(true);
                goSkill.name = string.Format("Skill_{0}", uniqueSkillID);
                goSkill.transform.parent = skillTemplate.transform.parent;
                goSkill.transform.localScale = skillTemplate.transform.localScale;
                goSkill.transform.localPosition = skillTemplate.transform.localPosition;
 
                if (i == 1)
                {
                    // With the template at (x, y, z), the second button lands at (x, y + 92, z).
                    goSkill.transform.localPosition = new Vector3(temptlatePosition.x, temptlatePosition.y + skillButtonOffsetY, temptlatePosition.z);
                }

                // Each clone is registered in all three skill maps so clicks, redraws and tooltips
                // can resolve actor and skill from the object alone.
                skillItem2SkillIDs.Add(goSkill, uniqueSkillID);
                skillItem2Actors.Add(goSkill, actorUID);
                actor2SkillItems[actorUID].Add(goSkill);
            }
        }

        /// <summary>
        /// Pets have exactly one unique skill, so the root's own Skill object is used as the item
        /// instead of cloning it.
        /// </summary>
        void initPetSkillRoot(string actorUID, GameObject skillRoot)
        {
            actor2SkillItems.Add(actorUID, new List<GameObject>());
            // The pet is looked up on the current character by the actor UID; the Assert expects
            // every attacker-side pet to belong to the player.
            Pet pet = GameWorld.Instance.CurrentCharacter.GetPetByUID(actorUID);
            OlympusDebug.Assert(pet != null);
            int skillID = pet.UniqueSkill;

            GameObjectRef objRef = skillRoot.GetComponent<GameObjectRef>();
            GameObject goSkill = objRef["Skill"];
            goSkill.SetActive(true);
            skillItem2SkillIDs.Add(goSkill, skillID);
            skillItem2Actors.Add(goSkill, actorUID);
            actor2SkillItems[actorUID].Add(goSkill);
        }

        /// <summary>
        /// Characters are skipped and keep the template position. Each remaining visible root moves
        /// left by skillButtonOffsetX times the counter, so after a pet dies the others close the
        /// gap.
        /// </summary>
        void adjustSkillRootsPosition()
        {
            //偏移始终表现为主角在左，宠物在右
            int counter = 1;
            foreach (string actorUID in actor2SkillRoots.Keys)
            {
                GameObject skillRoot = actor2SkillRoots[actorUID];
                // Dead actors' roots are hidden by handleActorDied and must not take a slot.
                if (!skillRoot.activeSelf)
                {
                    continue;
                }

                CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
                if (theActor.CombatantType == CombatantType.Character)
                {
                    continue;
                }

                float offset = skillButtonOffsetX * counter;
                skillRoot.transform.localPosition = goSkillTemplate.transform.localPosition + new Vector3(offset, 0, 0);
                counter++;
            }
        }

        /// <summary>
        /// Both tweens are rewound before playing so the banner animates again on each enable, not
        /// only the first time.
        /// </summary>
        void startTweenCombatBegin()
        {
            combatBegin.SetActive(true);
            TweenAlpha tweenAlpha = combatBegin.GetComponent<TweenAlpha>();
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();

            TweenScale tweenScale = combatBegin.GetComponent<TweenScale>();
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();
        }

        void onCombatBeginTweenFinished()
        {
            combatBegin.SetActive(false);

            if (CombatBeginTweenFinished != null)
            {
                CombatBeginTweenFinished();
            }
        }

        /// <summary>
        /// Refreshes the whole root: rage bar, stars, portrait, fighting-mode icon tinted by hallow
        /// power level, and then each skill button.
        /// </summary>
        void redrawSkillRoot(string actorUID)
        {
            OlympusDebug.Assert(actor2SkillRoots.ContainsKey(actorUID));
            CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
            GameObject actorSkillRoot = actor2SkillRoots[actorUID];
            GameObjectRef refs = actorSkillRoot.GetComponent<GameObjectRef>();

            UISprite spritePortrait = refs["Portrait"].GetComponent<UISprite>();
            UISprite spriteFightingMode = refs["FightingMode"].GetComponent<UISprite>();
            StarDisplayer starLvDisplayer = refs["StarLv"].GetComponent<StarDisplayer>();
            RageDisplayer energyRageDisplayer = refs["Energy"].GetComponent<RageDisplayer>();

            // Unlike the goddess bar, a character or pet bar is scaled to the actor's MaxRage.
            energyRageDisplayer.Display(theActor.MaxRage, theActor.Rage, true);
            starLvDisplayer.SetStarNumber(theActor.StarLevel);
            spritePortrait.spriteName = Utils.GetCombatActorPortraitName(theActor);
            FightingMode currMode = Utils.GetCombatActorFightingMode(theActor);
            string modeSpriteName = Utils.GetFightingModeSpriteName(currMode);
            spriteFightingMode.spriteName = modeSpriteName;
            spriteFightingMode.color = GlobalColorInfo.Instance.GetColorByIndex(Utils.GetColorIndexByHallowPower(theActor.HallowPowerLv));
            redrawSkillItems(actorUID);
        }

        void redrawSkillItems(string actorUID)
        {
            OlympusDebug.Assert(actor2SkillItems.ContainsKey(actorUID));
            List<GameObject> skillItems = actor2SkillItems[actorUID];
            foreach (GameObject goSkillItem in skillItems)
            {
                redrawSkillItem(goSkillItem);
            }
        }

        /// <summary>
        /// Convenience overload for callers that need the state but not the frozen label text.
        /// </summary>
        private SkillItemState getSkillItemState(string actorUID, int skillID)
        {
            string forbidReason = string.Empty;
            return getSkillItemState(actorUID, skillID, ref forbidReason);
        }

        /// <summary>
        /// Checks run in priority order: a forbidding status or cooldown gives Forzen; otherwise
        /// too little rage gives Init; otherwise a skill not yet queued gives WaitCast; a queued
        /// skill gives Casted. Example: rage 80 against cost 100 is Init even if the skill is
        /// queued.
        /// </summary>
        private SkillItemState getSkillItemState(string actorUID, int skillID, ref string forbidReason)
        {
            CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
            // Evaluated first so forbidReason is filled even when a later check would also apply.
            bool enable = !isActionForbidden(theActor, ref forbidReason);
            bool isInput = isSkillInput(actorUID, skillID);
            int skillCostRage = SkillCore.Instance.GetSkillCostRage(skillID);
            
            if (!enable)
            {
                return SkillItemState.Forzen;
            }
            if (theActor.Rage < skillCostRage)
            {
                return SkillItemState.Init;
            }
            if (!isInput)
            {
                return SkillItemState.WaitCast;
            }
            return SkillItemState.Casted;
        }

        /// <summary>
        /// Maps the computed state onto the button: color icon, light and pulse animation only in
        /// WaitCast, burning effect only in Casted, frozen overlay with its reason only in Forzen.
        /// </summary>
        void redrawSkillItem(GameObject skillItem)
        {
            OlympusDebug.Assert(skillItem2SkillIDs.ContainsKey(skillItem));
            OlympusDebug.Assert(skillItem2Actors.ContainsKey(skillItem));
            string actorUID = skillItem2Actors[skillItem];
            int skillID = skillItem2SkillIDs[skillItem];
           
            string forbidReason = string.Empty;
            SkillItemState skillItemState = getSkillItemState(actorUID, skillID, ref forbidReason);

            GameObjectRef skillItemRefrences = skillItem.GetComponent<GameObjectRef>();
            UISprite spriteSkillColor = skillItemRefrences["Skill_Color"].GetComponent<UISprite>();
            UISprite spriteSkillGray = skillItemRefrences["Skill_Gray"].GetComponent<UISprite>();
            UISprite spriteEffect1 = skillItemRefrences["Sprite_Effect1"].GetComponent<UISprite>();
            UISprite spriteEffect2 = skillItemRefrences["Sprite_Effect2"].GetComponent<UISprite>();
            GameObject goForzen = skillItemRefrences["Skill_Frozen"];

            // The same icon feeds all four sprites; the gray one stays active and is covered by
            // the color sprite when the skill is castable.
            string iconName = SkillCore.Instance.GetSkillIconByID(skillID);
            spriteSkillColor.spriteName = iconName;
            spriteSkillGray.spriteName = iconName;
            spriteEffect1.spriteName = iconName;
            spriteEffect2.spriteName = iconName;

            spriteSkillColor.gameObject.SetActive(skillItemState == SkillItemState.WaitCast);

            GameObject goFireEffect = skillItemRefrences["Effect_Burning"];
            OlympusDebug.Assert(goFireEffect != null);
            goFireEffect.SetActive(skillItemState == SkillItemState.Casted);

            GameObject goLightEffect = skillItemRefrences["Energy_Light"];
            OlympusDebug.Assert(goLightEffect != null);
            goLightEffect.SetActive(skillItemState == SkillItemState.WaitCast);

            goForzen.SetActive(skillItemState == SkillItemState.Forzen);
            if (skillItemState == SkillItemState.Forzen)
            {
                // The reason label is the first UILabel under the overlay, inactive ones included,
                // since the overlay may still be inactive in the hierarchy.
                UILabel labelReason = goForzen.GetComponentsInChildren<UILabel>(true)[0];
                labelReason.text = forbidReason;
            }

            GameObject goSkillAnim = skillItemRefrences["Skill_Anim"];
            OlympusDebug.Assert(goSkillAnim != null);
            // The pulse tweens rewind only when the animation is switching on, so repeated redraws
            // in WaitCast do not restart it.
            if (skillItemState == SkillItemState.WaitCast && !goSkillAnim.activeSelf)
            {
                // Start tweener anim
                TweenScale tweenScale_ = spriteEffect1.gameObject.GetComponent<TweenScale>();
                TweenAlpha tweenAlpha_ = spriteEffect1.gameObject.GetComponent<TweenAlpha>();
                TweenScale tweenScale = spriteEffect2.gameObject.GetComponent<TweenScale>();
                TweenAlpha tweenAlpha = spriteEffect2.gameObject.GetComponent<TweenAlpha>();

                tweenScale_.ResetToBeginning();
                tweenAlpha_.ResetToBeginning();
                tweenScale.ResetToBeginning();
                tweenAlpha.ResetToBeginning();
            }
            goSkillAnim.SetActive(skillItemState == SkillItemState.WaitCast);
        }

        /// <summary>
        /// Shows the round as current over maximum, for example "3/30", with the maximum taken from
        /// the CombatMonitor's combat source.
        /// </summary>
        void redrawRoundNum(int roundCounter)
        {
            int maxRound = CombatCore.Instance.GetCombatMaxRound(CombatMonitor.Instance.CombatSource);
            labelRoundNum.text = string.Format("{0}/{1}", roundCounter, maxRound);
        }

        /// <summary>
        /// True only when the manual combat has a positive queued unique-skill ID equal to skillID;
        /// always false in auto combat.
        /// </summary>
        bool isSkillInput(string actorUID, int skillID)
        {
            bool isInput = false;
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            if (combatOb != null)
            {
                int inputSkillID = combatOb.GetInputUniqueSkillID(actorUID);
                isInput = inputSkillID > 0 && inputSkillID == skillID;
            }
            return isInput;
        }

        /// <summary>
        /// Casts the combat's next unique skill for the actor only when that skill is in WaitCast;
        /// too little rage, frozen or already queued all exit without action. Actors without skill
        /// items, such as the goddess, are ignored.
        /// </summary>
        void tryAutoCastSkill(string actorUID)
        {
            if (!actor2SkillItems.ContainsKey(actorUID))
            {
                return;
            }

            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            // Reached only in manual mode: applyAutoSkill and handleUpdateRage both check
            // combatType first.
            OlympusDebug.Assert(combatOb != null);
            int skillID = combatOb.GetNextUniqueSkill(actorUID);
            SkillItemState skillItemState = getSkillItemState(actorUID, skillID);
            if (skillItemState == SkillItemState.Init)
            {
                return;
            }
            if (skillItemState != SkillItemState.WaitCast)
            {
                return;
            }

            castSkillImp(actorUID, skillID);
        }

        /// <summary>
        /// Auto combat refuses clicks with a notice; in manual mode only a WaitCast button casts,
        /// and too little rage shows a notice.
        /// </summary>
        private void OnClickSkillButton(GameObject sender)
        {
            if (combatType == CombatType.Auto)
            {
                NotifyCore.DisplayTextNotify("■ 亲这里只能让他们自动战斗哈 ■");
                return;
            }

            // The button's parent is the skill item that keys the maps, not the actor's skill
            // root.
            GameObject skillRoot = sender.transform.parent.gameObject;
            OlympusDebug.Assert(skillItem2Actors.ContainsKey(skillRoot));
            string actorUID = skillItem2Actors[skillRoot];
            int skillID = skillItem2SkillIDs[skillRoot];
            SkillItemState skillItemState = getSkillItemState(actorUID, skillID);

            if (skillItemState == SkillItemState.Init)
            {
                NotifyCore.DisplayTextNotify("■ 怒气不足，无法释放技能 ■");
                return;
            }
            // Frozen or already queued skills fail silently; only low rage gets a notice.
            if (skillItemState != SkillItemState.WaitCast)
            {
                return;
            }

            castSkillImp(actorUID, skillID);

            // newbie guide, don't remove
            NewbieGuideMonitor.Instance.FireCastUniqueSkillEvent();
        }

        /// <summary>
        /// In manual mode leaving needs confirmation and ends the fight through leaveCombat; in
        /// auto mode the close button skips straight to the result.
        /// </summary>
        void onClickCloseButton()
        {
            if (combatType == CombatType.Manual)
            {
                MessageBox.Instance.Show("■ 离开就输掉战斗啦！确定要离开么 ■", MessageBoxButtons.OK, () => {
                    leaveCombat();
                }, MessageBoxButtons.Cancel, null, true);
            }
            else if (combatType == CombatType.Auto)
            {
                goCloseButton.SetActive(false);
                goResultButton.SetActive(false);
                scenarioPlayer.ViewCombatResultInAdvance();
            }
        }

        /// <summary>
        /// Tells the combat object the player left before stopping scenario playback.
        /// </summary>
        void leaveCombat()
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            OlympusDebug.Assert(combatOb != null);
            combatOb.LeaveCombat();
            scenarioPlayer.StopPlay();
        }

        /// <summary>
        /// Below the configured unlock level the toggle is refused with a notice and the saved
        /// setting is not changed.
        /// </summary>
        void onClickAutoSkillButton()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            Common commonConfig = ConfigCore.Instance.CommonConfig;
            if (mainCharacter.Level < commonConfig.AutoSkillUnlockLevel)
            {
                string notifyText = string.Format("■ 等级提升至Lv. {0}才能开启自动战斗功能呦 ■", commonConfig.AutoSkillUnlockLevel);
                NotifyCore.DisplayTextNotify(notifyText);
                return;
            }

            NewbieGuideMonitor.Instance.FireAutoSkillEvent();
            autoSkill = !autoSkill;
            // Saved as 0 or 1 so recoverOptionFromPrefs can restore it on the next combat.
            PlayerPrefs.SetInt(prefsKeyAutoSkill, Convert.ToInt32(autoSkill));
            applyAutoSkill();
        }

        /// <summary>
        /// Has effect only in manual combat; switching auto-skill on immediately tries to cast for
        /// every actor with a skill root instead of waiting for the next rage change.
        /// </summary>
        void applyAutoSkill()
        {
            if (combatType != CombatType.Manual)
            {
                return;
            }

            Transform tranEnableButton = goAutoSkillRoot.transform.Find("Enable");
            Transform tranDisableButton = goAutoSkillRoot.transform.Find("Disable");
            tranEnableButton.gameObject.SetActive(autoSkill);
            tranDisableButton.gameObject.SetActive(!autoSkill);

            if (autoSkill)
            {
                foreach (string actorUID in actor2SkillRoots.Keys)
                {
                    tryAutoCastSkill(actorUID);
                }
            }
        }

        /// <summary>
        /// Cycles the speed step 1 to 2 and back to 1, saving each choice; below the configured
        /// level the press is refused and nothing changes.
        /// </summary>
        void onClickSpeedButton()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            Common commonConfig = ConfigCore.Instance.CommonConfig;
            if (mainCharacter.Level < commonConfig.CombatSpeedLimitLevel)
            {
                string notifyText = string.Format("■ 等级提升至Lv. {0}才能开启加速功能呦 ■", commonConfig.CombatSpeedLimitLevel);
                NotifyCore.DisplayTextNotify(notifyText);
                return;
            }

            NewbieGuideMonitor.Instance.FireCombatAccelerateEvent();
            if (combatSpeed >= maxCombatSpeed)
            {
                combatSpeed = defaultCombatSpeed;
            }
            else
            {
                ++combatSpeed;
            }

            PlayerPrefs.SetInt(prefsKeyCombatSpeed, combatSpeed);
            applyCombatSpeed();
        }

        /// <summary>
        /// Shows only the button whose number matches the current step, then sets the global Unity
        /// time scale, which speeds every animation and timer, not only combat.
        /// </summary>
        void applyCombatSpeed()
        {
            foreach (KeyValuePair<int, GameObject> buttonSpeed in speed2Buttons)
            {
                buttonSpeed.Value.SetActive(buttonSpeed.Key == combatSpeed);
            }

            //修改战斗所有内容的Unity时间
            if (combatSpeed <= 1)
            {
                Time.timeScale = 1.0f;
            }
            else
            {
                //战斗中的传送门动画，长度为2*s，目前测试是1.35s达到目标值.不管怎样，加速在2倍以内
                Time.timeScale = 1.5f;
            }
        }

        /// <summary>
        /// Registers a unique-skill cast once all guards pass: nothing already queued, no
        /// forbidding status or cooldown, enough rage. After ActorCastUniqueSkill the redraw shows
        /// the button as Casted.
        /// </summary>
        void castSkillImp(string actorUID, int skillID)
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            OlympusDebug.Assert(combatOb != null);
            bool hasInput = combatOb.GetInputUniqueSkillID(actorUID) > 0;
            // Only one unique skill can be queued per actor; a second click or auto-cast is
            // dropped.
            if (hasInput)
            {
                return;
            }

            CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
            if (isActionForbidden(theActor))
            {
                return;
            }

            int costRage = SkillCore.Instance.GetSkillCostRage(skillID);
            if (theActor.Rage < costRage)
            {
                return;
            }

            OlympusDebug.Assert(combatOb != null);
            OlympusDebug.Assert(skillID > 0);
            combatOb.ActorCastUniqueSkill(actorUID, skillID);
            theActor.ReadyCastSkill();
            redrawSkillRoot(actorUID);
        }

        /// <summary>
        /// On press, builds a tooltip from the skill ID, the owner's skill level, the attack type
        /// from the actor's fighting mode, and the actor's attack value.
        /// </summary>
        void onPressSkillButton(GameObject sender)
        {
            GameObject skillRoot = sender.transform.parent.gameObject;
            OlympusDebug.Assert(skillItem2SkillIDs.ContainsKey(skillRoot));
            int skillID = skillItem2SkillIDs[skillRoot];
            string actorUID = skillItem2Actors[skillRoot];
            CombatActor combatActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
            FightingMode actorFM = Utils.GetCombatActorFightingMode(combatActor);
            int attacker = Utils.GetCombatActorAttack(combatActor);
            int skillLevel = getSkillLevel(actorUID, skillID);
            string description = Utils.GenerateSkillTooltipDesc(skillID, skillLevel, Formulas.CalcAttackTypeByFightingMode(actorFM), attacker);
            UITooltipEx.ShowText(description, sender, null);
        }

        /// <summary>
        /// Releasing the button clears the tooltip opened by onPressSkillButton.
        /// </summary>
        void onReleaseSkillButton(GameObject sender)
        {
            UITooltipEx.ShowText(string.Empty, null, null);
        }
        /////////////以下为接受信息
        void handleUpdateRage(string actorUID)
        {
            CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);

            //女神独立出去了
            if (theActor.CombatantType == CombatantType.Goddess)
            {
                redrawGoddessSkillRoot(theActor);
                return;
            }

            // Defender-side and goddess actors have no root here and are skipped before the
            // redraw.
            if (!actor2SkillRoots.ContainsKey(actorUID))
            {
                return;
            }
            redrawSkillRoot(actorUID);

            if (combatType == CombatType.Manual && autoSkill)
            {
                tryAutoCastSkill(actorUID);
            }
            NewbieGuideMonitor.Instance.FireActorRageChangedEvent();
        }

        /// <summary>
        /// Hides the dead actor's root and repacks the rest; the root stays in the map, so
        /// round-end redraws still reach it.
        /// </summary>
        void handleActorDied(string actorUID)
        {
            if (!actor2SkillRoots.ContainsKey(actorUID))
            {
                return;
            }
            GameObject actorSkillRoot = actor2SkillRoots[actorUID];
            actorSkillRoot.SetActive(false);
            adjustSkillRootsPosition();
        }

        /// <summary>
        /// Manual combat advances one action each time the scenario player finishes showing the
        /// previous one; without this handler the fight would not move on.
        /// </summary>
        void handleActorActionEnded()
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            if (combatOb == null)
            {
                return;
            }
            combatOb.ExecuteNextAction();
        }

        /// <summary>
        /// A new combo restarts the per-combo counters used by the damage totals, for every actor
        /// including defenders.
        /// </summary>
        void handleComboStart(string actorUID, string skillName, Base.SkillType skillType)
        {
            damageCount = 0;
            totalDamage = 0;
            totalExtraDamage = 0;

            if (!actor2SkillRoots.ContainsKey(actorUID))
            {
                return;
            }
            CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
            //归位技不记入cd，因为此时手动战斗该角色action为空，加入后无法跳出回合，会卡在回合内。
            if (skillType == Base.SkillType.Unique)
            {
                // Marks the actor as having cast this round so isActionForbidden reports a
                // one-round cooldown and the button shows frozen.
                castActors.Add(theActor.UID);
                redrawSkillRoot(actorUID);
                theActor.PlayCastSkill();
            }
        }

        /// <summary>
        /// Status info updates can change frozen text or duration, so the root is redrawn.
        /// </summary>
        void handleActorUpdateStatusInfo(string actorUID, string statusName, int duration)
        {
            if (!actor2SkillRoots.ContainsKey(actorUID))
            {
                return;
            }
            redrawSkillRoot(actorUID);
        }

        /// <summary>
        /// When a new or cleared status leaves the actor unable to act, any skill it had queued is
        /// undone so it cannot fire while frozen.
        /// </summary>
        void handleManualCombatActorStatusChanged(string actorUID, string statusName)
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            OlympusDebug.Assert(combatOb != null);
            if (!actor2SkillRoots.ContainsKey(actorUID))
            {
                return;
            }
            CombatActor theActor = scenarioPlayer.GetCombatActorByActorUID(actorUID);
            if (isActionForbidden(theActor))
            {
                combatOb.UndoInputSkill(actorUID);
            }
            redrawSkillRoot(actorUID);
        }

        /// <summary>
        /// Auto mode has no queued input to undo, so only the redraw remains.
        /// </summary>
        void handleAutoCombatActorStatusChanged(string actorUID, string statusName)
        {
            if (!actor2SkillRoots.ContainsKey(actorUID))
            {
                return;
            }
            redrawSkillRoot(actorUID);
        }

        void handleManualCombatRoundEnded(int roundCounter)
        {
            didCombatRoundEnded(roundCounter);
        }
        
        /// <summary>
        /// The result button appears once the finished round count reaches the configured
        /// LeaveCombatRoundCounter, for example after round 3 when that value is 3.
        /// </summary>
        void handleAutoCombatRoundEnded(int roundCounter)
        {
            didCombatRoundEnded(roundCounter);
            Common commonConfig = ConfigCore.Instance.CommonConfig;
            if (roundCounter >= commonConfig.LeaveCombatRoundCounter)
            {
                goResultButton.SetActive(true);
            }
        }

        /// <summary>
        /// Clearing castActors first lifts the one-round cooldown before buttons are redrawn for
        /// the next round.
        /// </summary>
        void didCombatRoundEnded(int roundCounter)
        {
            castActors.Clear();
            //重绘怒气值与按钮状态
            foreach (string actorUID in actor2SkillRoots.Keys)
            {
                redrawSkillRoot(actorUID);
            }

            // The label shows the upcoming round, so ending round 1 displays 2 out of the maximum.
            int nextRoundCounter = roundCounter + 1;
            redrawRoundNum(nextRoundCounter);
        }

        /// <summary>
        /// Only damage dealt by attacker-side actors counts; heals, damage with a null source and
        /// damage from defenders are ignored.
        /// </summary>
        void handleActorHPChanged(string actorUID, string sourceUID, int changeValue, bool isAddHp, string damageReason)
        {
            if (sourceUID == null)
            {
                return;
            }

            CombatActor sourceActor = scenarioPlayer.GetCombatActorByActorUID(sourceUID);
            if (sourceActor.CampType == CampType.Attacker)
            {
                if (changeValue < 0)
                {
                    ++damageCount;
                    // Example: hits of -100 then -50 give totalDamage 100 on the first hit, only
                    // resetting the label, and 150 on the second, when the total first appears.
                    totalDamage += Math.Abs(changeValue);
                    //第一段伤害的时候先重置，不然数字转换时会从0－现值，感觉不流畅
                    if (damageCount <= 1)
                    {
                        totalDamageNumbers.ResetNum();
                    }
                    else
                    {
                        goTotalDamage.SetActive(true);
                        totalDamageNumbers.SetEndNumber(totalDamage, sourceActor.TotalComboDamage);
                    }

                    //神试伤害
                    ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
                    // God-trial totals run across all combos, and the experience label is derived
                    // from the whole running damage.
                    if (combatOb != null && combatOb.CombatSource == CombatSource.GodTrial)
                    {
                        totalGodTrialDamage += Math.Abs(changeValue);
                        totalGodTrialDamageNumbers.SetEndNumber(totalGodTrialDamage, sourceActor.TotalComboDamage);
                        totalGodTrialExpNumbers.SetEndNumber(Formulas.CalcGodTrialRewardExp(totalGodTrialDamage), sourceActor.TotalComboDamage);
                    }

                }
            }
        }

        /// <summary>
        /// Extra damage from attacker-side sources is summed per combo and shown at once; a zero
        /// value is ignored.
        /// </summary>
        void handleActorReceivedExtraDamage(string sourceUID, int extraDamageValue)
        {
            CombatActor sourceActor = scenarioPlayer.GetCombatActorByActorUID(sourceUID);
            if (sourceActor.CampType == CampType.Attacker && extraDamageValue != 0)
            {
                totalExtraDamage += extraDamageValue;
                goTotalExtraDamage.SetActive(true);
                totalExtraDamageNumbers.SetEndNumber(totalExtraDamage, sourceActor.TotalComboExtraDamage);
            }
        }

        /// <summary>
        /// Hides the damage totals and speed control when combat ends; OnEnable shows the speed
        /// control again next time.
        /// </summary>
        void handleCombatEnded(Base.CombatResult result)
        {
            goTotalDamage.SetActive(false);
            goTotalExtraDamage.SetActive(false);
            goSpeedControl.SetActive(false);
        }

        bool isActionForbidden(CombatActor actor)
        {
            string forbidReason = string.Empty;
            return isActionForbidden(actor, ref forbidReason);
        }

        /// <summary>
        /// The first status that forbids action sets the reason to its alias plus remaining rounds;
        /// otherwise an actor that cast this round gets a one-round cooldown reason. Returns false
        /// only when neither applies.
        /// </summary>
        bool isActionForbidden(CombatActor actor, ref string forbidReason)
        {
            foreach (string statusName in actor.StatusInfos.Keys)
            {
                if (StatusCore.Instance.IsStatusForbidAction(statusName))
                {
                    forbidReason = StatusCore.Instance.GetStatusAlias(statusName);
                    if (StatusCore.Instance.IsStatusForbidAction(statusName))
                    {
                        int duration = actor.StatusInfos.ContainsKey(statusName) ? actor.StatusInfos[statusName].duration : 0;
                        forbidReason += string.Format("\n{0}回合", duration);
                    }
                    return true;
                }
            }

            if (castActors.Contains(actor.UID))
            {
                forbidReason = "冷却\n1回合";
                return true;
            }

            return false;
        }
        /// <summary>
        /// Hides the total once its label reports reaching the end number, so the figure disappears
        /// after finishing its count.
        /// </summary>
        void handleOnDamageReachTotalEndNum()
        {
            goTotalDamage.SetActive(false);
        }

        void handleOnExtraDamageReachTotalEndNum()
        {
            goTotalExtraDamage.SetActive(false);
        }

        /// <summary>
        /// Restores speed and auto-skill per combat. A missing speed key reads as 0 and clamps up
        /// to 1; a stored 5 clamps down to 2. Below each unlock level the option is forced off
        /// without touching the saved value.
        /// </summary>
        void recoverOptionFromPrefs()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            Common commonConfig = ConfigCore.Instance.CommonConfig;
            if (mainCharacter.Level < commonConfig.CombatSpeedLimitLevel)
            {
                combatSpeed = defaultCombatSpeed;
            }
            else
            {
                combatSpeed = Math.Min(maxCombatSpeed, Math.Max(defaultCombatSpeed, PlayerPrefs.GetInt(prefsKeyCombatSpeed)));
            }
            applyCombatSpeed();

            if (combatType == CombatType.Manual)
            {
                if (mainCharacter.Level < commonConfig.AutoSkillUnlockLevel)
                {
                    autoSkill = false;
                }
                else
                {
                    autoSkill = Convert.ToBoolean(PlayerPrefs.GetInt(prefsKeyAutoSkill));
                }
                applyAutoSkill();
            }
        }

        /// <summary>
        /// Levels come from the main character when the UID matches it, otherwise from a pet of
        /// that character; an unknown owner or skill gives level 0.
        /// </summary>
        private int getSkillLevel(string actorUID, int skillID)
        {
            Character theCharacter = GameWorld.Instance.CurrentCharacter; 
            Dictionary<int, int> skillInfo = null;
            if (actorUID.Equals(theCharacter.UID))
            {
                skillInfo = theCharacter.UniqueSkillsInfo;
            }
            else
            {
                Pet thePet = theCharacter.GetPetByUID(actorUID);
                if (thePet != null)
                {
                    skillInfo = thePet.UniqueSkillsInfo;
                }
            }
            if (skillInfo == null || !skillInfo.ContainsKey(skillID))
            {
                return 0;
            }
            return skillInfo[skillID];
        }
    }
}
