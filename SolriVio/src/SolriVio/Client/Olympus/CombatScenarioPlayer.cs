/*
 * Plays a converted combat scenario frame by frame and raises events about what happens in it.
 * Awake registers the player with CombatScenarioConverter.Instance. The converted actions are
 * appended to a queue whose head is the action now playing; they are preloaded a few combo actions
 * ahead, then started and updated, and finally parked until they can be disposed. The expected
 * order of calls is: set Battlefield, call StartInit (whose coroutine fills and preloads the queue
 * until ReadyToPlay), call StartPlay, then call CustomUpdate once per frame from the owner. Actors
 * added through ActorEnterBattlefield are exposed through the lookup methods, and the Fire methods
 * raise the public events.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Config;
using Vector3 = UnityEngine.Vector3;

namespace SolriVio.Client.Olympus
{
    public class CombatScenarioPlayer : MonoBehaviour
    {
        public delegate void ActorEnteredHandler(string actorUID);
        // actor uid, sourceUID, change value, false damage true cure
        public delegate void ActorHPChangedHandler(string actorUID, string sourceUID, int changeValue, bool isAddHp, string damageReason);
        public delegate void ActorReceivedExtraDamageHandle(string sourceUID, int extraDamageValue);
        public delegate void ActorApplyStatusHandler(string actorUID, string statusName);
        public delegate void ActorClearStatusHandler(string actorUID, string statusName);
        public delegate void ActorUpdateStatusInfoHandler(string actorUID, string statusName, int duration);
        public delegate void ActorComboStartHandler(string actorUID, string skillName, SkillType skillType);

        public event Action<CombatResult> CombatEnded;
        public event Action<string> ActorEntered;
        public event ActorHPChangedHandler ActorHPChanged;
        public event ActorReceivedExtraDamageHandle ActorReceivedExtraDamage;
        public event Action<string> ActorUpdateRage;
        public event Action<string, int> ActorRageChanged;
        public event Action<string, int> ActorAppliedAura;
        public event Action<string> ActorDied;
        public event Action<string> ActorHitBack;
        public event Action<string> ActorDodge;
        public event Action<string> ActorBlock;
        public event Action<string> ActorMagicImmune;
        public event Action<string> ActorPhysicalImmune;
        public event Action<string> ActorAbsorbDamage;
        public event ActorComboStartHandler ComboStart;
        public event Action ComboEnded;
        public event Action ActorActionEnded;
        public event ActorApplyStatusHandler ActorApplyStatus;
        public event ActorClearStatusHandler ActorClearStatus;
        public event ActorUpdateStatusInfoHandler ActorUpdateStatusInfo;
        public event Action<int> CombatRoundEnded;
        public event Action<string, string> CombatTip;
        public event Action<string,bool> HpbarDisplay;
		
        /// <summary>
        /// Caps how many ActionCombo actions are preloaded ahead of playback. Preloading, the init
        /// progress and the play gate all use this bound.
        /// </summary>
        private const int maxComboActionsPreloadNum = 4;

        private GameObject battlefield;
        /// <summary>
        /// Created by the Battlefield setter and moved by updateLandmarks to the left and right
        /// edges of the fighters; they serve as the two targets of the combat camera.
        /// </summary>
        private GameObject landmarkLeft;
        private GameObject landmarkRight;
        /// <summary>
        /// Ranges 0 to 1 and is only refreshed while the state is Init.
        /// </summary>
        private float initProcess;
        /// <summary>
        /// StartPlay switches this to InPlaying and ViewCombatResultInAdvance switches it to
        /// Finished. CustomUpdate does queue work only in InPlaying, and RefreshInitProcess only
        /// works in Init.
        /// </summary>
        private ScenarioPlayState playerState;
        /// <summary>
        /// This is the playback queue: index 0 is the action being played, and later items wait for
        /// preloading or for their turn. New actions are only ever appended.
        /// </summary>
        private List<BaseAction> actionsTobePlayed = new List<BaseAction>();
        /// <summary>
        /// Finished actions are kept here and updated until CanDispose returns true, then disposed
        /// and dropped.
        /// </summary>
        private List<BaseAction> actionsTobeDisposed = new List<BaseAction>();
        /// <summary>
        /// Keyed by actor UID; a repeated UID makes ActorEnterBattlefield throw.
        /// </summary>
        private Dictionary<string, CombatActor> combatActors = new Dictionary<string, CombatActor>();
        private List<CombatActor> attackers = new List<CombatActor>();
        private List<CombatActor> defenders = new List<CombatActor>();
        /// <summary>
        /// World units per plane unit, used by the two position conversions. Awake replaces it with
        /// ClientCommon.StandardSize when that config exists.
        /// </summary>
        private float standardSize = 0.7f;
        private Vector3 battlefieldCenter = Vector3.zero;

        public Vector3 BattlefieldCenter { get { return battlefieldCenter; } set { battlefieldCenter = value; } }

        public GameObject Battlefield { 
            get { return battlefield; } 
            // Each assignment creates two new landmark objects under the battlefield and aims the
            // first CombatCamera found at them, counting inactive ones. The battlefield must
            // contain such a camera, or indexing [0] throws.
            set
            { 
                battlefield = value;
                landmarkLeft = new GameObject("LandmarkLeft");
                landmarkLeft.transform.parent = battlefield.transform;
                landmarkRight = new GameObject("LandmarkRight");
                landmarkRight.transform.parent = battlefield.transform;
                var camera = battlefield.GetComponentsInChildren<CombatCamera>(true)[0];
				camera.target = landmarkLeft.transform;
				camera.target2 = landmarkRight.transform;
            } 
        }

        /// <summary>
        /// Becomes true in RefreshInitProcess when the init progress reaches 1; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool ReadyToPlay { get; private set; }

        void Awake()
        {
            // Registration comes before the config read, so the converter knows this player even
            // when ClientCommon is missing and the early return skips the rest.
            CombatScenarioConverter.Instance.RegisterCombatScenarioPlayer(this);
            var clientCommon = ConfigManager.Instance.GetConfig<ClientCommon>();
            if(clientCommon == null)
                return;
            this.standardSize = clientCommon.StandardSize;
        }

        void OnDestroy()
        {
            Reset();
        }

        /// <summary>
        /// Landmarks follow the actors in every state. Queue work happens only after StartPlay:
        /// take new actions, start at most one preload, then play the head action when the gate
        /// allows.
        /// </summary>
        public void CustomUpdate()
        {
            updateLandmarks();
            if (playerState != ScenarioPlayState.InPlaying)
                return;
            ProcessPeekScenario();
            ProcessPreloadResources();
            if (canProcessPlayScenario())
                ProcessPlayScenario();
        }

        public void StartInit()
        {
            // Guarded by ReadyToPlay, so a call made after initialisation has finished does
            // nothing.
            if (!ReadyToPlay)
                StartCoroutine(CheckInitOK());
        }

        public float GetInitProcess() { return initProcess; }
        public void StartPlay() { playerState = ScenarioPlayState.InPlaying; }

        public void Reset()
        {
            // Both queues are merged into a fresh list so that every unplayed or undisposed action
            // is disposed before the lists are cleared.
            var notPlayedActions = new List<BaseAction>(actionsTobePlayed);
            notPlayedActions.AddRange(actionsTobeDisposed);
            foreach (var action in notPlayedActions)
            {
                 action.Dispose();
            }
            actionsTobePlayed.Clear();
            actionsTobeDisposed.Clear();
            combatActors.Clear();
        }

        public void StopPlay()
        {
            // bad code to stop animation manually
            foreach (var actor in combatActors.Values)
            {
                // Disabling every Animation, inactive children included, stops the models in their
                // current pose before the actions are disposed. Each actor must already have a
                // ModelRoot.
                var anis = actor.ModelRoot.GetComponentsInChildren<Animation>(true);
                foreach (var ani in anis)
                    ani.enabled = false;
            }
            Reset();
        }

        public bool IsPlaying() { return playerState == ScenarioPlayState.InPlaying; }

        public bool IsCombatResultGenerated() { 
            // Returns true only when the last queued action is an ActionCombatEnd, meaning the
            // combat end action has already been queued.
            var lastAction = actionsTobePlayed.LastOrDefault();
            return lastAction is ActionCombatEnd;
        }

        public void UpdateImmediately()
        {
            CustomUpdate();
        }

        public BaseAction GetNextAction()
        {
            // Index 0 is the action now playing, so the next one is at index 1. Returns null when
            // fewer than two actions are queued.
            if (actionsTobePlayed.Count < 2)
                return null;

            return actionsTobePlayed[1];
        }

        public void ViewCombatResultInAdvance()
        {
            var lastAction = actionsTobePlayed.LastOrDefault();
            if (!(lastAction is ActionCombatEnd))
                return;

            // The result is read before StopPlay, whose Reset disposes and clears the queue that
            // holds this action. Listeners then receive CombatEnded as if playback had finished.
            var result = (lastAction as ActionCombatEnd).Result;
            StopPlay();
            playerState = ScenarioPlayState.Finished;
            DidCombatEnd(result);
        }

        /// <summary>
        /// Raises CombatEnded with the given result; ViewCombatResultInAdvance also uses it.
        /// </summary>
        public void DidCombatEnd(CombatResult result)
        {
            if (CombatEnded != null)
                CombatEnded(result);
        }

        public CombatActor GetCombatActorByActorUID(string actorUID)
        {
            if (combatActors.ContainsKey(actorUID))
                return combatActors[actorUID];

            return null;
        }

        public List<CombatActor> GetCombatActorsByCampType(CampType campType)
        {
            // Any camp other than Attacker yields the defenders. The live list is returned, so
            // changes a caller makes to it affect this player.
            if (campType == CampType.Attacker)
                return attackers;
            else
                return defenders;
        }

        public List<CombatActor> GetCombatActors(CampType campType, CombatantType combatantType)
        {
            var camps = GetCombatActorsByCampType(campType);
            // A new list is built on each call, so filtering leaves the camp list untouched.
            var newList = new List<CombatActor>();
            foreach (var item in camps)
            {
                if (item.CombatantType == combatantType)
                    newList.Add(item);
            }
            return newList;
        }

        public void ActorEnterBattlefield(string actorUID, Dictionary<string, object> actorInfo)
        {
            // The UID is registered before the camp check, so a duplicate UID throws before either
            // camp list changes. actorInfo["camp"] must hold a boxed int, because unboxing any
            // other numeric type throws InvalidCastException. ActorEntered is not raised here;
            // FireActorEnterBattlefieldEvent does that separately.
            var actor = new CombatActor(actorUID, actorInfo, this);
            combatActors.Add(actorUID, actor);
            if((int)actorInfo["camp"] == (int) CampType.Attacker) {
                attackers.Add(actor);
            }else{
                defenders.Add(actor);
            }
        }

        public void FireActorEnterBattlefieldEvent(string actorUID)
        {
            // Every Fire method has this shape: raise the event if anyone has subscribed, and log
            // only the stack trace of a handler's exception under "Scenario", so a failing
            // listener does not propagate to the caller. A throwing handler still stops the
            // handlers after it in the invocation list.
            try
            {
                if (ActorEntered != null)
                    ActorEntered(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

		public void FireHpBarDisplay(string actorUID , bool isVisible)
		{
            try
            {
                if (HpbarDisplay != null)
                    HpbarDisplay(actorUID,isVisible);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
		}
        public void FireActorHPChangedEvent(string actorUID, string sourceUID, int changeValue, bool isAddHp, string damageReason)
        {
            try
            {
                if (ActorHPChanged != null)
                    ActorHPChanged(actorUID, sourceUID, changeValue, isAddHp, damageReason);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorReceivedExtraDamageEvent(string sourceUID, int extraDamageValue)
        {
            try
            {
                if (ActorReceivedExtraDamage != null)
                    ActorReceivedExtraDamage(sourceUID, extraDamageValue);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireApplyAuraEvent(string actorUID, int auraType)
        {
            try
            {
                if (ActorAppliedAura != null)
                    ActorAppliedAura(actorUID, auraType);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorUpdateStatusInfoEvent(string actorUID, string statusName, int duration)
        {
            try
            {
                if (ActorUpdateStatusInfo != null)
                    ActorUpdateStatusInfo(actorUID, statusName, duration);
            }
            catch (Exception ex)
            {
                // This handler also logs the status arguments, so the log shows which status
                // update failed.
                OlympusDebug.LogError("Scenario", string.Format("duration:{0} statusname:{1} name:{2}", duration, statusName, actorUID) + ex.StackTrace);
            }
        }

        public void FireActorApplyStatusEvent(string actorUID, string statusName)
        {
            try
            {
                if (ActorApplyStatus != null)
                    ActorApplyStatus(actorUID, statusName);
                
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorClearStatusEvent(string actorUID, string statusName)
        {
            try
            {
                if (ActorClearStatus != null)
                    ActorClearStatus(actorUID, statusName);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorUpdateRageEvent(string actorUID)
        {
            try
            {
                if (ActorUpdateRage != null)
                    ActorUpdateRage(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorRageChangedEvent(string actorUID, int rageValue)
        {
            try
            {
                if (ActorRageChanged != null)
                    ActorRageChanged(actorUID, rageValue);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorDiedEvent(string actorUID)
        {
            try
            {
                if (ActorDied != null)
                    ActorDied(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorHitBackEvent(string actorUID)
        {
            try
            {
                if (ActorHitBack != null)
                    ActorHitBack(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorDodgeEvent(string actorUID)
        {
            try
            {
                if (ActorDodge != null)
                    ActorDodge(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorBlockEvent(string actorUID)
        {
            try
            {
                if (ActorBlock != null)
                    ActorBlock(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorMagicImmuneEvent(string actorUID)
        {
            try
            {
                if (ActorMagicImmune != null)
                    ActorMagicImmune(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorPhysicalImmuneEvent(string actorUID)
        {
            try
            {
                if (ActorPhysicalImmune != null)
                    ActorPhysicalImmune(actorUID);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorAbsorbDamageEvent(string actorUID)
        {
            try {

                if (ActorAbsorbDamage != null)
                    ActorAbsorbDamage(actorUID);
            }catch(Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireComboStartEvent(string actorUID, string skillName, SkillType skillType)
        {
            try
            {
                if (ComboStart != null)
                    ComboStart(actorUID, skillName, skillType);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireComboEndedEvent()
        {
            try
            {
                if (ComboEnded != null)
                    ComboEnded();
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireActorActionEndEvent()
        {
            try
            {
                if (ActorActionEnded != null)
                    ActorActionEnded();
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireCombatRoundEnded(int round)
        {
            try
            {
                if (CombatRoundEnded != null)
                    CombatRoundEnded(round);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public void FireCombatTipEvent(string actorUID, string tip)
        {
            try
            {
                if (CombatTip != null)
                    CombatTip(actorUID, tip);
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("Scenario", ex.StackTrace);
            }
        }

        public Vector3 TranslateToWorldPosition(float[] planePos)
        {
            // Maps plane coordinates [0] and [1] to world x and z at height 0, scaled by
            // standardSize and offset by battlefieldCenter. With size 0.7 and a zero center, (2,
            // -1) becomes (1.4, 0, -0.7). The array needs at least two items.
            Vector3 pos = new Vector3(planePos[0] * standardSize, 0, planePos[1] * standardSize);
            pos += battlefieldCenter;
            return pos;
        }

        public float[] TranslateToPlanePosition(Vector3 worldPos)
        {
            // The inverse of TranslateToWorldPosition, which drops the world height. With the same
            // size and center, (1.4, 5, -0.7) gives back (2, -1).
            Vector3 pos = worldPos - battlefieldCenter;
            return new float[] { pos.x / standardSize, pos.z / standardSize };
        }

        private IEnumerator CheckInitOK()
        {
            // Runs once per frame until ready. It does the queue work of CustomUpdate without
            // playing anything, and updates the progress that GetInitProcess reports.
            while (!ReadyToPlay)
            {
                ProcessPeekScenario();
                ProcessPreloadResources();
                RefreshInitProcess();

                yield return null;
            }
        }

        private void ProcessPeekScenario()
        {
            // Appends whatever the converter returns on each call, so the queue keeps growing
            // while playback runs.
            var convertedActions = CombatScenarioConverter.Instance.PeekConvertedCombatScenario();
            actionsTobePlayed.AddRange(convertedActions);
        }

        private void ProcessPreloadResources()
        {
            if(actionsTobePlayed.Count <= 0)
                return;
            // Walks the queue from its head and starts at most one preload per call. Preloaded
            // combo actions are counted and passed over; once four have been counted the walk
            // stops. An action still preloading also stops the walk, so preloads run one at a time
            // in queue order. For [combo preloaded, other preloaded, combo Init], the first is
            // counted, the second is passed over, and the third gets PreloadResource.
            int comboCount = 0;
            foreach (BaseAction action in actionsTobePlayed)
            {
                if (action.CurrentState == ActionState.ResourcePreloaded && action is ActionCombo)
                { 
                    comboCount++;
                    continue;
                }
                if(comboCount >= maxComboActionsPreloadNum)
                    break;
                if (action.CurrentState == ActionState.ResourcePreloadStart)
                    break;
                if (action.CurrentState == ActionState.Init)
                {
                    action.PreloadResource();
                    break;
                }
            }
        }

        private void ProcessPlayScenario()
        {
            if (actionsTobePlayed.Count <= 0)
                return;

            // Only the head action plays. When it is still in Init or being preloaded nothing
            // starts, but the parked actions below are still serviced.
            var action = actionsTobePlayed[0];
            if (action.CurrentState == ActionState.ResourcePreloaded)
            {
                // Startup and the first Update happen in the same call, because the state is
                // checked again right after.
                action.Startup();
            }
            if (action.CurrentState == ActionState.Startup)
            {
                action.Update();
            }
            bool actionFinished = false;
            if (action.CurrentState == ActionState.Finished)
            {
                // A finished head moves to the parked list, so the next action becomes index 0.
                actionsTobePlayed.Remove(action);
                actionsTobeDisposed.Add(action);
                actionFinished = true;
            }
            var actionToBeRemoved = new List<BaseAction>();
            // Parked actions keep receiving Update until CanDispose allows disposal. Removal
            // happens in a second loop because a List cannot be changed during its own foreach.
            foreach (BaseAction item in actionsTobeDisposed)
            {
                if (!item.CanDispose())
                {
                    item.Update();
                    continue;
                }
                item.Dispose();
                actionToBeRemoved.Add(item);
            }
            foreach (var item in actionToBeRemoved)
            {
                actionsTobeDisposed.Remove(item);
            }
            actionToBeRemoved.Clear();
            // Running the whole update again lets the next action start in the same frame. A chain
            // of actions that finish at once recurses once per action.
            if (actionFinished)
                this.UpdateImmediately();
        }

        private void RefreshInitProcess()
        {
            if (playerState != ScenarioPlayState.Init)
                return;
            // Progress is the last preloaded index divided by the index of the Nth combo action,
            // where N is the number of queued combos capped at four. For [X, C1, Y, C2, Z, C3], N
            // is 3 and maxIndex stops at 5, the index of C3, so preloading C3 gives 5 / 5 = 1 and
            // sets ReadyToPlay.
            if (actionsTobePlayed.Count == 0)
            {
                initProcess = 0;
                return;
            }

            var comboActionCount = actionsTobePlayed.Where((a) => { return a is ActionCombo; }).Count();
            var comboActionNum = Math.Min(comboActionCount, maxComboActionsPreloadNum);

            int preloadedIndex = actionsTobePlayed.FindLastIndex((action) => { return action.CurrentState == ActionState.ResourcePreloaded; });

            int maxIndex = 0;
            int comboCount = 0;
            foreach (var action in actionsTobePlayed)
            {
                if (action is ActionCombo)
                    comboCount++;
                if (comboCount >= comboActionNum)
                    break;
                maxIndex++;
            }

            initProcess = Math.Min(1, (float) preloadedIndex / maxIndex);

            // Compared with a tolerance because initProcess is a float quotient.
            if (Math.Abs(1 - initProcess) <= 0.000001f)
                ReadyToPlay = true;
        }

        private bool canProcessPlayScenario()
        {
            // A head action that has already started is always allowed to update, whatever the
            // preloading state.
            if (actionsTobePlayed.Count > 0
                && actionsTobePlayed[0].CurrentState == ActionState.Startup)
                return true;

            // Otherwise playback waits until the preloaded combos are at least as many as the
            // combos still waiting, capped at four. With 2 preloaded and 6 waiting, min(6, 4) = 4,
            // so it waits; with 4 preloaded it passes; with none waiting it passes at once.
            int preloadedNum = 0;
            int maxNum = 0;
            foreach (var action in actionsTobePlayed)
            {
                if (!(action is ActionCombo))
                    continue;
                if (action.CurrentState == ActionState.ResourcePreloaded)
                { 
                    preloadedNum++;
                }else if (action.CurrentState == ActionState.Init 
                    || action.CurrentState == ActionState.ResourcePreloadStart)
                { 
                    maxNum++;
                }
            }
            maxNum = Math.Min(maxNum, maxComboActionsPreloadNum);
            return preloadedNum >= maxNum;
        }

        private void updateLandmarks()
        {
            // check is prepared
            foreach (var actor in combatActors.Values)
            {
                // Leaves the landmarks untouched until every actor, summons included, has a
                // ModelRoot.
                if (actor.ModelRoot == null)
                    return;
            }

            // The ±1000 seeds act as sentinels, so positions are expected to lie within that
            // range.
            float right = -1000;
            float left = 1000;
            float up = -1000;
            float down = 1000;
            CombatActor leftactor = null;
            CombatActor rightactor = null;
            CombatActor upactor = null;
            CombatActor downactor = null;
            foreach (var actor in combatActors.Values)
            {
                // Summons, and dead actors whose model has been hidden, do not widen the framing.
                if (actor.CombatantType == CombatantType.Summon)
                {
                    continue;
                }
                if (actor.ModelRoot == null)
                    continue;
                if (actor.IsDead && !actor.ModelRoot.activeSelf)
                    continue;
                if (actor.Position.x < left)
                {
                    leftactor = actor;
                    left = actor.Position.x;
                }
                if (actor.Position.x > right)
                {
                    rightactor = actor;
                    right = actor.Position.x;
                }
                if (actor.Position.z < down)
                {
                    downactor = actor;
                    down = actor.Position.z;
                }
                if (actor.Position.z > up)
                {
                    upactor = actor;
                    up = actor.Position.z;
                }
            }

            // The left and right landmarks sit at the x extremes, at the middle of the z span.
            // Actors at x -2 and 3 with z from 1 to 5 give (-2, 0, 3) and (3, 0, 3). Battlefield
            // must have been set first so that the landmarks exist.
            if (leftactor != null && downactor != null && upactor != null)
                landmarkLeft.transform.position = new Vector3(left, 0, (down + up) / 2);
            if (rightactor != null && downactor != null && upactor != null)
                landmarkRight.transform.position = new Vector3(right, 0, (down + up) / 2);
        }
    }
}
