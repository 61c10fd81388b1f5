namespace SolriVio.Client.Command
{
    /// <summary>
    /// 此命令用于即时响应角色属性的变化
    /// </summary>
    public class ActorUpdated
    {
        /// <summary>
        /// Raised with the UID of the actor whose property changed, the property name and its new
        /// integer value.
        /// </summary>
        public delegate void ActorUpdatedHandler(string sourceUID, string propName, int propValue);

        /// <summary>
        /// 角色属性更新特定属性值
        /// </summary>
        public static event ActorUpdatedHandler OnExecute;

        /// <summary>
        /// 执行更新角色属性
        /// </summary>
        /// <param name="sourceUID"></param>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        public static void Execute(string sourceUID, string propName, int propValue)
        {
            // The null check lets Execute be called before anyone subscribes; with no handlers the
            // update is silently dropped.
            if (OnExecute != null)
            {
                OnExecute(sourceUID, propName, propValue);
            }
        }
    }

    /// <summary>
    /// 此命令用于执行回合制战斗中的治疗动作
    /// </summary>
    public class CombatCure
    {
        /// <summary>
        /// cureInfo maps a string key to a heal amount, and one cast can heal several targets at
        /// once.
        /// </summary>
        public delegate void CombatCureHandler(string sourceUID, int castID, System.Collections.Generic.Dictionary<string, int> cureInfo);

        /// <summary>
        /// 战斗效果 - 治疗
        /// </summary>
        public static event CombatCureHandler OnExecute;

        /// <summary>
        /// 触发回合制效果 - 治疗
        /// </summary>
        /// <param name="sourceUID"></param>
        /// <param name="castID"></param>
        /// <param name="cureInfo"></param>
        public static void Execute(string sourceUID, int castID, System.Collections.Generic.Dictionary<string, int> cureInfo)
        {
            // With no subscribers the cure event is dropped rather than throwing.
            if (OnExecute != null)
            {
                OnExecute(sourceUID, castID, cureInfo);
            }
        }
    }

    /// <summary>
    /// 此命令用于执行回合制战斗中的伤害动作
    /// </summary>
    public class ReceiveDamage
    {
        /// <summary>
        /// damageReason is passed through to handlers unchanged.
        /// </summary>
        public delegate void ReceiveDamageHandler(string sourceUID, int damage, string damageReason);

        /// <summary>
        /// 战斗效果 - 角色掉血
        /// </summary>
        public static event ReceiveDamageHandler OnExecute;

        /// <summary>
        /// 触发战斗效果 - 角色掉血
        /// </summary>
        /// <param name="sourceUID"></param>
        /// <param name="damage"></param>
        /// <param name="damageReason"></param>
        public static void Execute(string sourceUID, int damage, string damageReason)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID, damage, damageReason);
            }
        }
    }

    /// <summary>
    /// 技能信息
    /// </summary>
    public class SkillInfo
    {
        /// <summary>
        /// This updates the current character directly instead of raising an event, so
        /// GameWorld.Instance.CurrentCharacter must be set before it is called.
        /// </summary>
        public static void Execute(int skillId, int lv)
        {
            GameWorld.Instance.CurrentCharacter.RefreshSkill(skillId, lv);
        }
    }
}
