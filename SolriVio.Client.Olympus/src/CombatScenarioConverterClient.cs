/*
 * Turns server combat messages into an ordered list of BaseAction objects. Init registers one
 * shared command hook per combat message type. While CombatMonitor reports combat, the hook queues
 * each message's type and parameters. Init also subscribes a converter method to each same-named
 * OnExecute event. PeekConvertedCombatScenario replays the queued messages through
 * CommandCore.ExecuteCommand. It then copies out and clears convertedActions, the list that every
 * converter appends to. Attack, cure and cast converters put a comboStart action before their own
 * action, and attack also adds a comboEnd after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.RoundCombat.Config;


namespace SolriVio.Client.Olympus
{
    public class CombatScenarioConverterClient : CombatScenarioConverter
    {
        /// <summary>
        /// Actions built by the converters, in the order they were appended;
        /// PeekConvertedCombatScenario drains it.
        /// </summary>
        private List<BaseAction> convertedActions;
        /// <summary>
        /// Messages captured during combat and waiting for replay, in arrival order.
        /// </summary>
        private List<CombatMessage> cachedMessages;

        public CombatScenarioConverterClient()
        {
            convertedActions = new List<BaseAction>();
            cachedMessages = new List<CombatMessage>();
        }

        /// <summary>
        /// Installs a client instance as the shared base-class singleton, so that
        /// CombatScenarioConverter.Instance refers to this subclass.
        /// </summary>
        static CombatScenarioConverterClient()
        {
            CombatScenarioConverter.instance = new CombatScenarioConverterClient();
        }

        public static new CombatScenarioConverterClient Instance
        {
            get
            {
                // The cast succeeds because reading this property triggers the static constructor
                // above, which stores a CombatScenarioConverterClient in the base field.
                return (CombatScenarioConverterClient)CombatScenarioConverter.Instance;
            }
        }

        public override void Init()
        {
            // Base initialisation runs before any hooks or events are wired up here.
            base.Init();

            //缓存进场景的战斗消息
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.EnterBattlefield), HandleCombatMessage);
            // Every hook shares HandleCombatMessage, so messages of all types go into one queue in
            // the order they arrive.
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatMove), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatAttack), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatCure), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatApplyAura), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatCast), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatEnd), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.ActorActionStart), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatHitBack), HandleCombatMessage);   
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatDodge), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatBlock), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatCriticalHit), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatMagicImmune), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatPhysicalImmune), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatAbsorbDamage), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.ActorUpdated), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.ActorRageChanged), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.ReceiveDamage), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.ReceiveCure), HandleCombatMessage);   
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.ActorActionEnd), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.RoundEnd), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatDeadRushTip), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatDamageRushTip), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatStatusRushTip), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatBuffRushTip), HandleCombatMessage);
            CommandCore.Instance.RegisterCommandHook(typeof(SolriVio.Message.CombatStatusInfoUpdated), HandleCombatMessage);

            //转换战斗消息
            EnterBattlefield.OnExecute += HandleEnterBattlefield;
            // These subscriptions use +=, so each further Init call adds one more converter per
            // event, and each replayed message would then append its actions again.
            CombatMove.OnExecute += HandleCombatMove;
            CombatCure.OnExecute += HandleCombatCure;
            CombatApplyAura.OnExecute += HandleCombatAura;
            CombatCast.OnExecute += HandleCombatCast;
            CombatAttack.OnExecute += HandleCombatAttack;
            CombatEnd.OnExecute += HandleCombatEnd;
            CombatHitBack.OnExecute += HandleCombatHitBack;
            CombatDodge.OnExecute += HandleCombatDodge;
            CombatBlock.OnExecute += HandleCombatBlock;
            CombatCriticalHit.OnExecute += HandleCombatCriticalHit;
            CombatMagicImmune.OnExecute += HandleCombatMagicImmune;
            CombatAbsorbDamage.OnExecute += HandleCombatAbsorbDamage;
            CombatPhysicalImmune.OnExecute += HandleCombatPhysicalImmune;
            ActorUpdated.OnExecute += HandleActorUpdated;
            ActorRageChanged.OnExecute += HandleActorRageChanged;
            ReceiveDamage.OnExecute += HandleReceiveDamage;
            ReceiveCure.OnExecute += HandleReceiveCure;
            ActorActionStart.OnExecute += HandleActorActionStart;
            ActorActionEnd.OnExecute += HandleActorActionEnd;
            RoundEnd.OnExecute += HandleCombatRoundEnd;
            CombatDeadRushTip.OnExecute += HandleCombatDeadRushTip;
            CombatStatusRushTip.OnExecute += HandleCombatStatusRushTip;
            CombatBuffRushTip.OnExecute += HandleCombatBuffRushTip;
            CombatDamageRushTip.OnExecute += HandleCombatDamageRushTip;
            CombatStatusInfoUpdated.OnExecute += HandleCombatStatusInfoUpdated;
        }

        public override List<BaseAction> PeekConvertedCombatScenario()
        {
            //将战斗消息逐一转换
            foreach (CombatMessage tempMessage in cachedMessages)
            {
                // Messages are replayed in arrival order, so the actions come out in the same
                // order as the server messages.
                CommandCore.Instance.ExecuteCommand(tempMessage.type, tempMessage.para);
            }

            // The queue is cleared only after the loop ends; clearing it inside the foreach would
            // invalidate the enumerator.
            cachedMessages.Clear();


            // The actions are copied out before clearing, so the caller's list keeps them. For
            // example, 5 pending actions give a returned list of 5 and leave the internal list at
            // 0. With nothing pending, the result is an empty list, not null.
            List<BaseAction> tempList = new List<BaseAction>();

            tempList.AddRange(convertedActions);

            convertedActions.Clear();

            return tempList;
        }

        #region 缓存战斗信息

        private void HandleCombatMessage(Type messageType, object[] para)
        {
            //检查是否处在战斗过程中
            if (!CombatMonitor.Instance.IsInCombat)
            {
                return;
            }

            //缓存战斗消息
            CombatMessage tempMessage = new CombatMessage();
            tempMessage.type = messageType;
            // para is stored as the same array reference, not a copy.
            tempMessage.para = para;

            cachedMessages.Add(tempMessage);
        }

        #endregion

        #region 转换战斗信息

        /// <summary>
        /// The single place where actions are appended, so the order of calls here is the order of
        /// the returned list.
        /// </summary>
        private void AppendAction(BaseAction action)
        {
            convertedActions.Add(action);
        }

        /// <summary>
        /// Builds the data for a combatant entering the field. The int camp and combatant values
        /// are cast to enums without a range check, so an unknown number stays as that numeric enum
        /// value.
        /// </summary>
        private void HandleEnterBattlefield(string sourceUID, string name, int camp, int combatantType, bool isBoss, uint surface, int hp, int maxHp, int rage, int maxRage, int hallowPowerLv, int starLevel, int formation, float[] position)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "enter";
            annoData["source"] = sourceUID;
            annoData["name"] = name;
            annoData["surface"] = surface;
            annoData["camp"] = (CampType)camp;
            annoData["combatant"] = (CombatantType)combatantType;
            // Bosses are scaled by BossModelScale from the common config; all other combatants use
            // 1.
            annoData["modelScale"] = isBoss ? ConfigCore.Instance.CommonConfig.BossModelScale : 1f;
            annoData["hp"] = hp;
            annoData["maxHp"] = maxHp;
            annoData["rage"] = rage;
            annoData["maxRage"] = maxRage;
            annoData["hallowPowerLv"] = hallowPowerLv;
            annoData["starLevel"] = starLevel;
            annoData["position"] = position;
            annoData["isBoss"] = isBoss;
            annoData["formation"] = formation;

            ActionEnter action = new ActionEnter(annoData, null, player);
            AppendAction(action);
        }

        /// <summary>
        /// Packs x and y into a two-element float array under the same "position" key that the
        /// enter action uses.
        /// </summary>
        private void HandleCombatMove(string SourceUID, float x, float y)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "move";
            annoData["source"] = SourceUID;
            annoData["position"] = new float[] { x, y };

            ActionMove action = new ActionMove(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatAttack(string sourceUID, int castID, Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo)
        {
            // Takes the first skill config whose ID matches, by a linear scan each time.
            Skill skillConfig = CombatCore.Instance.SkillsConfig.Where(c => c.ID == castID).FirstOrDefault();

            if (skillConfig == null)
            {
                // With an unknown skill ID, nothing is appended for this message, not even the
                // combo start or end.
                return;
            }

            // This message appends three actions in order: comboStart, comboAttack and comboEnd.
            AppendComboStartAction(sourceUID, castID);

            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "comboAttack";
            annoData["source"] = sourceUID;
            annoData["comboName"] = skillConfig.ComboAnimation;
            annoData["damageInfo"] = damageInfo;
            annoData["extraDamageInfo"] = extraDamageInfo;

            ActionComboAttack action = new ActionComboAttack(annoData, player);
            AppendAction(action);

            // The combo-end targets are the keys of damageInfo; for example, damage to "a" and "b"
            // gives skillTargets ["a", "b"].
            AppendComboEndAction(sourceUID, damageInfo.Keys.ToArray());
        }

        /// <summary>
        /// Appends comboStart and comboCure only; unlike HandleCombatAttack, no comboEnd follows.
        /// </summary>
        private void HandleCombatCure(string sourceUID, int castID, Dictionary<string, int> cureInfo)
        {
            Skill skillConfig = CombatCore.Instance.SkillsConfig.Where(c => c.ID == castID).FirstOrDefault();

            if (skillConfig == null)
            {
                return;
            }

            AppendComboStartAction(sourceUID, castID);

            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "comboCure";
            annoData["source"] = sourceUID;
            annoData["comboName"] = skillConfig.ComboAnimation;
            annoData["cureInfo"] = cureInfo;

            ActionComboCure action = new ActionComboCure(annoData, player);
            AppendAction(action);

        }

        /// <summary>
        /// Appends comboStart then comboCast, with the target list passed through as given.
        /// </summary>
        private void HandleCombatCast(string sourceUID, int castID, List<string> targetUIDs)
        {
            Skill skillConfig = CombatCore.Instance.SkillsConfig.Where(c => c.ID == castID).FirstOrDefault();

            if (skillConfig == null)
            {
                return;
            }

            AppendComboStartAction(sourceUID, castID);

            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "comboCast";
            annoData["source"] = sourceUID;
            annoData["comboName"] = skillConfig.ComboAnimation;
            annoData["targetUIDs"] = targetUIDs;

            ActionComboCast action = new ActionComboCast(annoData, player);
            AppendAction(action);
        }


        /// <summary>
        /// Builds an ActionComboCast with the action key "comboCast" and an extra auraType entry.
        /// No comboStart comes before it here.
        /// </summary>
        private void HandleCombatAura(string sourceUID, int castID, int auraType,List<string> targetUIDs)
        {

            Skill skillConfig = CombatCore.Instance.SkillsConfig.Where(c => c.ID == castID).FirstOrDefault();

            if (skillConfig == null)
            {
                return;
            }

            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "comboCast";
            annoData["source"] = sourceUID;
            annoData["comboName"] = skillConfig.ComboAnimation;
            annoData["targetUIDs"] = targetUIDs;
            annoData["auraType"] = auraType;

            ActionComboCast action = new ActionComboCast(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatEnd(int result)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "combat_end";
            // The int result is cast to CombatResult without a range check.
            annoData["result"] = (CombatResult)result;

            ActionCombatEnd action = new ActionCombatEnd(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatRoundEnd(int roundCounter)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "roundEnd";
            annoData["roundCounter"] = roundCounter;

            ActionCombatRoundEnd action = new ActionCombatRoundEnd(annoData, player);
            AppendAction(action);
        }

        /// <summary>
        /// The actorActionStart action is appended before the comboCharge action for the same
        /// actor, target and skill.
        /// </summary>
        private void HandleActorActionStart(string sourceUID, string targetUID, int skillID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "actorActionStart";
            annoData["source"] = sourceUID;
            annoData["target"] = targetUID;

            ActionActorActionStart action = new ActionActorActionStart(annoData, player);
            AppendAction(action);

            AppendComboCharge(sourceUID, targetUID, skillID);
        }

        /// <summary>
        /// The ability handlers from here to HandleCombatCriticalHit all build an
        /// ActionTriggerAbility with the same keys. They differ only in the "ability" string, and
        /// dodge also adds a position.
        /// </summary>
        private void HandleCombatHitBack(string sourceUID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "hitBack";

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatDodge(string sourceUID, float[] dodgePosition)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "dodge";
            // The dodge position array is passed through by reference.
            annoData["position"] = dodgePosition;

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatMagicImmune(string sourceUID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "magicImmune";

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatPhysicalImmune(string sourceUID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "physicalImmune";

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }


        private void HandleCombatAbsorbDamage(string sourceUID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "absorbDamage";

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatBlock(string sourceUID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "block";

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatCriticalHit(string sourceUID)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "triggerAbility";
            annoData["source"] = sourceUID;
            annoData["ability"] = "criticalHit";

            ActionTriggerAbility action = new ActionTriggerAbility(annoData, player);
            AppendAction(action);
        }

        /// <summary>
        /// Records one property change as a name and int value pair for the actor.
        /// </summary>
        private void HandleActorUpdated(string sourceUID, string propName, int propValue)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "actorUpdated";
            annoData["source"] = sourceUID;
            annoData["propName"] = propName;
            annoData["propValue"] = propValue;

            ActionActorUpdated action = new ActionActorUpdated(annoData, player);
            AppendAction(action);
        }

        private void HandleActorRageChanged(string sourceUID, int rageValue)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "actorRageChanged";
            annoData["source"] = sourceUID;
            annoData["rageValue"] = rageValue;

            ActionActorRageChanged action = new ActionActorRageChanged(annoData, player);
            AppendAction(action);
        }

        private void HandleReceiveDamage(string sourceUID, int damage, string damageReason)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "receiveDamage";
            annoData["source"] = sourceUID;
            annoData["damage"] = damage;
            annoData["damageReason"] = damageReason;
            // Stores the ActionType of the last appended action, or an empty string if nothing is
            // pending. Because the list is cleared on each peek, this only looks within the
            // current batch. For example, right after an attack message it is the comboEnd action.
            annoData["lastAction"] = (convertedActions != null && convertedActions.Count > 0) ? convertedActions[convertedActions.Count - 1].ActionType : string.Empty;

            ActionReceiveDamage action = new ActionReceiveDamage(annoData, player);
            AppendAction(action);
        }

        private void HandleReceiveCure(string sourceUID, int cureValue)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "recieveCure";
            annoData["source"] = sourceUID;
            annoData["cureValue"] = cureValue;
            // Uses the same last-action lookup as HandleReceiveDamage.
            annoData["lastAction"] = (convertedActions != null && convertedActions.Count > 0) ? convertedActions[convertedActions.Count - 1].ActionType : string.Empty;

            ActionReceiveCure action = new ActionReceiveCure(annoData, player);
            AppendAction(action);
        }

        /// <summary>
        /// Passes a status name and its duration for the actor.
        /// </summary>
        private void HandleCombatStatusInfoUpdated(string sourceUID, string statusName, int duration)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "updateStatusInfo";
            annoData["source"] = sourceUID;
            annoData["statusName"] = statusName;
            annoData["duration"] = duration;

            BaseAction action = new ActionUpdateStatusInfo(annoData, player);
            AppendAction(action);
        }

        /// <summary>
        /// Carries no source, only the action name.
        /// </summary>
        private void HandleActorActionEnd()
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "actorActionEnd";

            ActionActorActionEnd action = new ActionActorActionEnd(annoData, player);
            AppendAction(action);
        }

        private void HandleCombatDeadRushTip(string sourceUID)
        {
            // Fixed tip text with no per-message data; the rush-tip handlers pass their text to
            // AppendCombatTipAction.
            string tip = "死亡追击";

            AppendCombatTipAction(sourceUID, tip);
        }

        private void HandleCombatDamageRushTip(string sourceUID)
        {
            string tip = "攻击追击";

            AppendCombatTipAction(sourceUID, tip);
        }

        private void HandleCombatStatusRushTip(string sourceUID, string statusName)
        {
            // The status alias from StatusCore is put before the fixed suffix; for example, an
            // alias "X" becomes "X追击".
            string tip = StatusCore.Instance.GetStatusAlias(statusName);
            tip = string.Format("{0}追击", tip);

            AppendCombatTipAction(sourceUID, tip);
        }

        private void HandleCombatBuffRushTip(string sourceUID, int buffType)
        {
            string tip = "状态";
            tip = string.Format("{0}追击", tip);

            AppendCombatTipAction(sourceUID, tip);
        }

        /// <summary>
        /// Shared by all four rush-tip handlers, so they all produce an ActionCombatTip with the
        /// same three keys.
        /// </summary>
        private void AppendCombatTipAction(string sourceUID, string tip)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData["action"] = "combatTip";
            annoData["source"] = sourceUID;
            annoData["tip"] = tip;

            ActionCombatTip action = new ActionCombatTip(annoData, player);
            AppendAction(action);
        }

        /// <summary>
        /// Looks up the skill type and name through SkillCore by ID, separately from the
        /// SkillsConfig lookup its callers have already done.
        /// </summary>
        private void AppendComboStartAction(string sourceUID, int skillID)
        {
            SkillType skillType = SkillCore.Instance.GetSkillTypeByID(skillID);
            string skillName = SkillCore.Instance.GetSkillNameByID(skillID);

            Dictionary<string, object> annoData = new Dictionary<string, object>();
            // Add throws on a duplicate key; the four keys here are distinct.
            annoData.Add("action", "comboStart");
            annoData.Add("source", sourceUID);
            annoData.Add("skillName", skillName);
            annoData.Add("skillType", skillType);

            BaseAction action = new ActionComboStart(annoData, player);
            AppendAction(action);
        }

        /// <summary>
        /// The targets array becomes skillTargets without being copied.
        /// </summary>
        private void AppendComboEndAction(string sourceUID, string[] targetUIDS)
        {
            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData.Add("action", "comboEnd");
            annoData.Add("source", sourceUID);
            annoData.Add("skillTargets", targetUIDS);

            BaseAction action = new ActionComboEnd(annoData, player);
            AppendAction(action);
        }

        private void AppendComboCharge(string sourceUID, string targetUID, int skillID)
        {
            SkillType skillType = SkillCore.Instance.GetSkillTypeByID(skillID);

            Dictionary<string, object> annoData = new Dictionary<string, object>();
            annoData.Add("action", "comboCharge");
            annoData.Add("source", sourceUID);
            annoData.Add("target", targetUID);
            // The combo name is always empty for a charge.
            annoData.Add("comboName", string.Empty);
            // True only when SkillCore reports SkillType.Unique for this skill ID.
            annoData.Add("isUniqueSkill", skillType == SkillType.Unique);

            ActionComboCharge action = new ActionComboCharge(annoData, player);
            AppendAction(action);
        }

        #endregion
    }
}
