/*
 * Defines the abstract base for a combatant in a round-based battle: it holds stats, skills,
 * statuses and abilities, and drives one action per turn. FireEnterBattlefieldEvent must run
 * first. It binds the actor to its RoundCombat, builds skill objects from config, creates
 * abilities by reflection, runs passive skills and announces the actor to the client. Skills,
 * statuses and abilities hook in through the events declared here: checkers veto actions,
 * refreshers feed stat bonuses that the Refresh methods sum, and damage handlers adjust values
 * passed by ref. TryAction picks a skill, moves into range on a grid, spends rage and casts. The
 * Hp and Rage setters clamp their values and emit death, rage-change and client update messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Base.Config;

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 战斗角色基类
    /// </summary>
    public abstract class CombatActor : IDisposable
    {
        /// <summary>
        /// 战斗
        /// </summary>
        public RoundCombat CombatOb { get; protected set; }

        /// <summary>
        /// 唯一标识符
        /// </summary>
        public string UID { get; protected set; }

        /// <summary>
        /// 等级
        /// </summary>
        public int Level { get; protected set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// 立绘
        /// </summary>
        public uint Surface { get; protected set; }

        /// <summary>
        /// 攻击技能
        /// </summary>
        public int BasicSkill { get; protected set; }

        /// <summary>
        /// 普通技能
        /// </summary>
        public Dictionary<int, int> NormalSkills { get; protected set; }

        /// <summary>
        /// 专属技能
        /// </summary>
        public Dictionary<int, int> UniqueSkills { get; protected set; }

        /// <summary>
        /// 被动技能
        /// </summary>
        public Dictionary<int, int> PassiveSkills { get; protected set; }

        /// <summary>
        /// 专属技能的默认CDRound
        /// </summary>
        public List<int> DefaultUniqueSkill { get; protected set; }

        /// <summary>
        /// 反击技能
        /// </summary>
        public int HitBackSkill { get; protected set; }

        /// <summary>
        /// 冲锋技能
        /// </summary>
        public int RushSkill { get; protected set; }

        /// <summary>
        /// 特性
        /// </summary>
        public string[] Abilities { get; protected set; }

        /// <summary>
        /// 是否死亡
        /// </summary>
        public bool IsDead { get; protected set; }

        /// <summary>
        /// 基础血量
        /// </summary>
        public int BaseHp { get; protected set; }

        /// <summary>
        /// 最大血量
        /// </summary>
        public int MaxHp { get; protected set; }

        /// <summary>
        /// 最大怒气
        /// </summary>
        public int MaxRage { get; protected set; }

        /// <summary>
        /// 阵营
        /// </summary>
        public CampType CampType { get; protected set; }

        /// <summary>
        /// 坐标
        /// </summary>
        public PointF Position { get; protected set; }

        /// <summary>
        /// 基础物攻
        /// </summary>
        public int BaseAttack { get; protected set; }

        /// <summary>
        /// 普通物攻
        /// </summary>
        public int NormalAttack { get; protected set; }

        /// <summary>
        /// 基础物防
        /// </summary>
        public int BaseDefense { get; protected set; }

        /// <summary>
        /// 基础法抗
        /// </summary>
        public int BaseMagicDefense { get; protected set; }

        /// <summary>
        /// 物防
        /// </summary>
        public int Defense { get; protected set; }

        /// <summary>
        /// 法抗
        /// </summary>
        public int MagicDefense { get; protected set; }

        /// <summary>
        /// 基础暴击
        /// </summary>
        public int BaseCriticalHit { get; protected set; }

        /// <summary>
        /// 暴击率
        /// </summary>
        public float CriticalHit { get; protected set; }

        /// <summary>
        /// 基础格挡
        /// </summary>
        public int BaseBlock { get; protected set; }

        /// <summary>
        /// 格挡率
        /// </summary>
        public float Block { get; protected set; }

        /// <summary>
        /// 基础伤极
        /// </summary>
        public int BaseHitBack { get; protected set; }

        /// <summary>
        /// 伤极触发率
        /// </summary>
        public float HitBack { get; protected set; }

        /// <summary>
        /// 基础卸力
        /// </summary>
        public int BaseDodge { get; protected set; }

        /// <summary>
        /// 卸力触发率
        /// </summary>
        public float Dodge { get; protected set; }

        /// <summary>
        /// 暴击加伤
        /// </summary>
        public float CriticalHitDamage { get; protected set; }

        /// <summary>
        /// 最大攻击距离
        /// </summary>
        public float MaxAttackRange { get; protected set; }

        /// <summary>
        /// 最小攻击距离
        /// </summary>
        public float MinAttackRange { get; protected set; }

        /// <summary>
        /// 模型半径
        /// </summary>
        public float ModelRadius { get; protected set; }

        /// <summary>
        /// 闪避动画偏移X
        /// </summary>
        public float DodgeOffsetX { get; protected set; }

        /// <summary>
        /// 闪避动画偏移Y
        /// </summary>
        public float DodgeOffsetY { get; protected set; }

        /// <summary>
        /// 模型或职业
        /// </summary>
        public string ModelOrRole { get; protected set; }

        /// <summary>
        /// 闪避标记
        /// </summary>
        public bool DodgeFlag { get; protected set; }

        /// <summary>
        /// 战斗者类型
        /// </summary>
        public CombatantType CombatantType { get; protected set; }

        /// <summary>
        /// 显示信息回调
        /// </summary>
        public Action DisplayInfo { get; protected set; }

        /// <summary>
        /// 编队号
        /// </summary>
        public int FormationIndex { get; protected set; }

        /// <summary>
        /// 初始坐标
        /// </summary>
        public PointF InitialPos { get; protected set; }

        /// <summary>
        /// 速度
        /// </summary>
        public int Speed { get; protected set; }

        /// <summary>
        /// 技能目标
        /// </summary>
        public CombatActor PrevCastTarget { get; protected set; }

        /// <summary>
        /// 攻击方式
        /// </summary>
        public AttackType AttackType { get; protected set; }

        /// <summary>
        /// 降神等级
        /// </summary>
        public int HallowPowerLv { get; protected set; }

        /// <summary>
        /// 神格
        /// </summary>
        public int StarLevel { get; protected set; }

        /// <summary>
        /// 能否行动检查
        /// </summary>
        public event Func<bool> CanActionCheckers;

        /// <summary>
        /// 能否释放专属技能检查
        /// </summary>
        public event Func<bool> CanCastUniqueSkillCheckers;

        /// <summary>
        /// 攻击加成事件
        /// </summary>
        public event Func<int> ExtraAttackRefreshers;

        /// <summary>
        /// 防御加成事件
        /// </summary>
        public event Func<int> ExtraDefenseRefreshers;

        /// <summary>
        /// 血量加成事件
        /// </summary>
        public event Func<int> ExtraHpRefreshers;

        /// <summary>
        /// 法抗加成事件
        /// </summary>
        public event Func<int> ExtraMagicDefRefreshers;

        /// <summary>
        /// 暴击加成事件
        /// </summary>
        public event Func<int> ExtraCriticalHitRefreshers;

        /// <summary>
        /// 闪避加成事件
        /// </summary>
        public event Func<int> ExtraDodgeRefreshers;

        /// <summary>
        /// 格挡加成事件
        /// </summary>
        public event Func<int> ExtraBlockRefreshers;

        /// <summary>
        /// 伤极加成事件
        /// </summary>
        public event Func<int> ExtraHitBackRefreshers;

        /// <summary>
        /// 伤害修正前调用
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="targetUID"></param>
        public delegate bool FixFinalAppliedDamageHandler(ref int damage, string targetUID);

        /// <summary>
        /// 伤害修正前调用
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="sourceUID"></param>
        public delegate bool FixFinalReceivedDamageHandler(ref int damage, string sourceUID);

        /// <summary>
        /// 伤害修正前调用
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="sourceUID"></param>
        public delegate bool FixReceivedDamageHandler(ref int damage, string sourceUID);

        /// <summary>
        /// 伤害输出前调用
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="targetUID"></param>
        /// <param name="skillID"></param>
        public delegate bool FixAppliedDamageHandler(ref int damage, string targetUID, int skillID);

        /// <summary>
        /// 伤害后清除状态时调用
        /// </summary>
        /// <param name="sourceUID"></param>
        public delegate bool ClearStatusHandler(string sourceUID);

        /// <summary>
        /// 伤害修正后事件
        /// </summary>
        public event FixFinalAppliedDamageHandler FixFinalAppliedDamageHandlers;

        /// <summary>
        /// 伤害修正后事件
        /// </summary>
        public event FixFinalReceivedDamageHandler FixFinalReceivedDamageHandlers;

        /// <summary>
        /// 接受伤害修正事件
        /// </summary>
        public event FixReceivedDamageHandler FixReceivedDamageHandlers;

        /// <summary>
        /// 输出伤害修正事件
        /// </summary>
        public event FixAppliedDamageHandler FixAppliedDamageHandlers;

        /// <summary>
        /// 清除状态事件
        /// </summary>
        public event ClearStatusHandler ClearStatusHandlers;

        /// <summary>
        /// 被攻击事件处理
        /// </summary>
        /// <param name="sourceUID">攻击者</param>
        /// <param name="skillID">技能ID</param>
        /// <param name="receivedDamage">受到的伤害</param>
        /// <param name="isMainTarget">是主目标</param>
        public delegate void ActorAttackedHandler(string sourceUID, int skillID, int receivedDamage, bool isMainTarget);

        /// <summary>
        /// 被攻击事件
        /// </summary>
        public event ActorAttackedHandler ActorAttacked;

        /// <summary>
        /// 行动开始事件
        /// </summary>
        public event Action ActionStarted;

        /// <summary>
        /// 行动结束事件
        /// </summary>
        public event Action<string, bool> ActionEnded;

        /// <summary>
        /// 死亡事件
        /// </summary>
        public event Action<string> ActorDied;

        /// <summary>
        /// 怒气变更事件
        /// </summary>
        public event Action<string> ActorRageChanged;

        /// <summary>
        /// 释放专属技能事件
        /// </summary>
        public event Action<string, int> ActorCastUniqueSkill;

        /// <summary>
        /// 被施加状态事件
        /// </summary>
        public event Action<string, string> ActorApplyStatus;

        /// <summary>
        /// 击杀目标事件
        /// </summary>
        public event Action<string, int> ActorKillTarget;

        /// <summary>
        /// 技能结束事件
        /// </summary>
        public event Action<int> ActorSkillEnded;

        /// <summary>
        /// 准备技能伤害事件
        /// </summary>
        public event Action<int> AcotrSkillDamagePrepared;

        /// <summary>
        /// 当前体力
        /// </summary>
        public int Hp
        {
            get { return hp; }
            // Assigning the current value returns early, so the died event fires only when Hp
            // first drops to 0. Negative values become 0. At 0 a non-Goddess actor is marked dead
            // and FireActorDiedEvent runs, which also clears all statuses. A Goddess is never
            // marked dead here, and any positive Hp sets IsDead to false.
            protected set
            {
                if (hp == value)
                {
                    return;
                }

                hp = Math.Max(0, value);
                if (hp <= 0 && CombatantType != CombatantType.Goddess)
                {
                    IsDead = true;
                    FireActorDiedEvent();
                }
                else
                {
                    IsDead = false;
                }
            }
        }

        /// <summary>
        /// 当前怒气
        /// </summary>
        public int Rage
        {
            get { return rage; }
            // The equality check uses the unclamped value, so a request above MaxRage while
            // already at MaxRage still fires the change event and sends the message. Values are
            // clamped to the range 0 to MaxRage. Example: MaxRage 100, rage 90, value 130 gives
            // 100. The client update is sent only once CombatOb is set.
            protected set
            {
                if (rage == value)
                {
                    return;
                }
                rage = Math.Min(MaxRage, value);
                rage = Math.Max(rage, 0);
                FireActorRageChangedEvent();

                if (CombatOb != null)
                {
                    CombatOb.SendCombatMessageToClient(Message.ActorUpdated.Build(UID, "Rage", Rage));
                }
            }
        }

        /// <summary>
        /// 装备战力
        /// </summary>
        public int EquipmentForce { get; protected set; }

        /// <summary>
        /// 技能战力
        /// </summary>
        public int SkillForce { get; protected set; }

        /// <summary>
        /// 神器战力
        /// </summary>
        public int GoddessForce { get; protected set; }

        /// <summary>
        /// 降神战力
        /// </summary>
        public int HallowPowerForce { get; protected set; }

        /// <summary>
        /// 神力战力
        /// </summary>
        public int DivinityForce { get; protected set; }

        /// <summary>
        /// 荣耀战力
        /// </summary>
        public int HonorForce { get; protected set; }

        /// <summary>
        /// 神格战力
        /// </summary>
        public int StarLevelForce { get; protected set; }

        /// <summary>
        /// 总战力
        /// </summary>
        public int Force { get; protected set; }

        //===== 私 有 属 性 与 函 数 =======//
        private Dictionary<int, CombatSkill> allSkills;                 // 所有技能
        /// <summary>
        /// Keyed by status name, so an actor holds at most one status of each name. ApplyStatus
        /// replaces an existing status of that name, and ClearStatus disposes it and removes it.
        /// </summary>
        private Dictionary<string, CombatStatus> allStatus;             // 所有状态
        /// <summary>
        /// Keyed by the ability name from Abilities. It is filled in FireEnterBattlefieldEvent and
        /// its entries are disposed in Dispose.
        /// </summary>
        private Dictionary<string, CombatAbility> allAbilities;         // 所有特性
        /// <summary>
        /// Keyed by handler.Target.ToString() of each refresher. RefreshDefense clears and rebuilds
        /// it, and RefreshMagicDefense does the same.
        /// </summary>
        private Dictionary<string, int> extraDefense;                   // 各种护盾，如治疗减缓（改法防）
        /// <summary>
        /// Uses the same keying as the defense table: each refresher's target string maps to its
        /// latest returned bonus. The Refresh methods sum these values onto BaseAttack and BaseHp.
        /// </summary>
        private Dictionary<string, int> extraAttack, extraHp;           // 攻击加成，血量加成，用来修正实际攻击和最大血量
        /// <summary>
        /// The crit, dodge, block and hit-back tables hold raw ratings, not rates. Their sums are
        /// added to the base rating before Formulas.CalcAttributeSwitchRate converts the total.
        /// </summary>
        private Dictionary<string, int> extraCriticalHit;               // 暴击加成
        private Dictionary<string, int> extraDodge;                     // 闪避加成
        private Dictionary<string, int> extraBlock;                     // 格挡加成
        private Dictionary<string, int> extraHitBack;                   // 伤极加成
        /// <summary>
        /// Backing fields for Hp and Rage. Write through the properties so that clamping, death
        /// handling and client messages happen.
        /// </summary>
        private int hp;
        private int rage;
        /// <summary>
        /// DoAction() sets this when it casts the unique skill, and handleRoundStarted clears it,
        /// so the unique skill is limited to one cast per round.
        /// </summary>
        private bool isUniqueSkillCast;
        /// <summary>
        /// -1 means not fetched yet. RefreshInputUniqueSkillID asks CombatOb for the ID only in
        /// that state, and ResetInputUniqueSkillID returns the field to it.
        /// </summary>
        private int inputUniqueSkillID = -1;
        /// <summary>
        /// Bag of skill IDs for random picks. When it is empty, GetCastSkillID refills it with
        /// BasicSkill plus the NormalSkills keys and removes each pick. The bag therefore empties
        /// after as many picks as it holds entries, and is then refilled.
        /// </summary>
        private List<int> optionalSkills = new List<int>();

        /// <summary>
        /// Only sets the camp and creates the private tables. NormalSkills, UniqueSkills,
        /// PassiveSkills and Abilities are not assigned here. GetSkillLevel, collectSkillIDs and
        /// FireEnterBattlefieldEvent read them, so they must be set before those run.
        /// </summary>
        public CombatActor(CampType campType)
        {
            CampType = campType;
            allSkills = new Dictionary<int, CombatSkill>();
            allStatus = new Dictionary<string, CombatStatus>();
            allAbilities = new Dictionary<string, CombatAbility>();
            extraDefense = new Dictionary<string, int>();
            extraAttack = new Dictionary<string, int>();
            extraHp = new Dictionary<string, int>();
            extraCriticalHit = new Dictionary<string, int>();
            extraDodge = new Dictionary<string, int>();
            extraBlock = new Dictionary<string, int>();
            extraHitBack = new Dictionary<string, int>();
        }

        /// <summary>
        /// 获取战斗者组的战力
        /// </summary>
        /// <param name="actors"></param>
        /// <returns></returns>
        public static TeamForce GetTeamForce(List<CombatActor> actors)
        {
            // Each TeamForce field is a plain running sum over the actors. A null list returns the
            // freshly constructed TeamForce, and null entries are skipped. Example: two actors
            // with Force 1200 and 800 add 2000 to TotalForce.
            TeamForce force = new TeamForce();
            if (actors == null)
            {
                return force;
            }

            foreach (CombatActor actor in actors)
            {
                if (actor == null)
                {
                    continue;
                }

                force.EquipmentForce += actor.EquipmentForce;
                force.SkillForce += actor.SkillForce;
                force.GoddessForce += actor.GoddessForce;
                force.HallowPowerForce += actor.HallowPowerForce;
                force.DivinityForce += actor.DivinityForce;
                force.HonorForce += actor.HonorForce;
                force.StarLevelForce += actor.StarLevelForce;
                force.TotalForce += actor.Force;
            }

            return force;
        }

        public void Dispose()
        {
            // Detaches the round handlers that FireEnterBattlefieldEvent attached. CombatOb is
            // null if the actor never entered a battle, which is why this step is guarded.
            if (CombatOb != null)
            {
                CombatOb.RoundStarted -= handleRoundStarted;
                CombatOb.RoundEnded -= handleRoundEnded;
            }

            // Disposes the skill, ability and status objects the actor holds; the dictionaries
            // themselves are not cleared.
            foreach (CombatSkill skill in allSkills.Values)
            {
                skill.Dispose();
            }

            foreach (CombatAbility ability in allAbilities.Values)
            {
                ability.Dispose();
            }

            foreach (CombatStatus status in allStatus.Values)
            {
                status.Dispose();
            }
        }

        public int GetSkillLevel(int skillID)
        {
            // Looks up the normal table first, then unique, then passive. An ID present in several
            // tables returns its first match, and an unknown ID returns 0.
            if (NormalSkills.ContainsKey(skillID))
            {
                return NormalSkills[skillID];
            }

            if (UniqueSkills.ContainsKey(skillID))
            {
                return UniqueSkills[skillID];
            }

            if (PassiveSkills.ContainsKey(skillID))
            {
                return PassiveSkills[skillID];
            }

            return 0;
        }

        public void ReceiveDamage(int value)
        {
            // Hp is floored at 0 here and again in the setter, and reaching 0 marks a non-Goddess
            // actor dead. Example: Hp 30 with damage 50 gives 0, not -20.
            Hp = Math.Max(0, Hp - value);
        }

        public void ReceiveCure(int value)
        {
            // The result is capped at MaxHp. Example: Hp 900, MaxHp 1000 and a cure of 300 give
            // 1000.
            Hp = Math.Min(MaxHp, Hp + value);
        }

        public void SubRage(int value)
        {
            // Unlike AddRage, a Seal status does not block losing rage. The setter clamps the
            // result at 0.
            if (value == 0)
            {
                return;
            }
            Rage -= value;
        }

        public void AddRage(int value)
        {
            if (value == 0)
            {
                return;
            }
            // A Seal status blocks every rage gain that goes through here, including the gain from
            // being hit and the AddRage after casting.
            if (CheckStatus("Seal"))
            {
                return;
            }
            Rage += value;
        }

        public void MoveTo(PointF pos)
        {
            // Only stores the position. No collision check, range check or client message happens
            // here.
            Position = pos;
        }

        public CombatSkill GetSkillOb(int skillID)
        {
            // Uses the dictionary indexer, so an ID that FireEnterBattlefieldEvent never built
            // throws KeyNotFoundException.
            return allSkills[skillID];
        }

        public List<string> GetBuffNames(BuffType buffType)
        {
            List<string> list = new List<string>(5);
            foreach (string name in allStatus.Keys)
            {
                CombatStatus status = allStatus[name];
                // BuffType.All matches every status. Any other value lists only the statuses whose
                // BuffType equals it.
                if (buffType == BuffType.All || status.BuffType == buffType)
                {
                    list.Add(name);
                }
            }

            return list;
        }

        public virtual void ApplyStatus(string statusName, Dictionary<string, object> statusInfo)
        {
            // Dead actors take no new statuses.
            if (IsDead)
            {
                return;
            }

            // An existing status with the same name is cleared first, which disposes it and
            // reports duration 0. The new instance then replaces it instead of stacking.
            if (CheckStatus(statusName))
            {
                ClearStatus(statusName);
            }

            string nameSpace = typeof(CombatStatus).Namespace;
            // Status classes are found by naming convention: the name is appended to CombatStatus
            // in the same namespace. statusName must therefore match a concrete subclass suffix;
            // unknown or abstract types are ignored without error.
            string typeName = string.Format("{0}.CombatStatus{1}", nameSpace, statusName);
            Type type = Type.GetType(typeName);
            if (type == null || type.IsAbstract)
            {
                return;
            }

            // Each status class needs a constructor that takes the info dictionary and the owning
            // actor, in that order.
            CombatStatus status = (CombatStatus)Activator.CreateInstance(type, new object[] { statusInfo, this });
            if (status == null)
            {
                return;
            }

            // statusInfo must hold a boxed int under Duration, or the cast throws. Here the value
            // is only forwarded to the client.
            int duration = (int)statusInfo["Duration"];
            allStatus.Add(statusName, status);
            // ApplyImmediately runs after the status is stored, so code it triggers can already
            // see it through CheckStatus.
            status.ApplyImmediately();

            if (ActorApplyStatus != null)
            {
                ActorApplyStatus(UID, statusName);
            }

            CombatOb.SendCombatMessageToClient(Message.CombatStatusInfoUpdated.Build(UID, statusName, duration));
        }

        public virtual bool CanCastUniqueSkill()
        {
            // Checks run in order: alive, then the per-round flag with the action and unique-skill
            // checkers, then the config row and rage cost. Example: rage 80 with a CostRage of 100
            // returns false.
            if (IsDead)
            {
                return false;
            }

            if (!CheckCanCastUniqueSkill())
            {
                return false;
            }

            Config.Skill[] skills = ConfigManager.Instance.GetConfig<Config.Skill[]>();
            Config.Skill skillConfig = skills.Where(c => c.ID == inputUniqueSkillID).FirstOrDefault();
            if (skillConfig == null || rage < skillConfig.CostRage)
            {
                return false;
            }

            return true;
        }

        public void ClearStatus(string statusName)
        {
            // An absent name does nothing, so callers need not check first.
            if (!allStatus.ContainsKey(statusName))
            {
                return;
            }

            CombatStatus status = allStatus[statusName];
            // The status is removed before Dispose, so CheckStatus no longer finds it while
            // Dispose runs. The client then receives the name with duration 0.
            allStatus.Remove(statusName);
            status.Dispose();

            CombatOb.SendCombatMessageToClient(Message.CombatStatusInfoUpdated.Build(UID, statusName, 0));
        }

        public void ClearAllStatus()
        {            
            // Iterates over a copy of the keys, because ClearStatus removes entries and the live
            // dictionary must not change during enumeration.
            foreach(var name in new List<string>(allStatus.Keys))
            {
                ClearStatus(name);
            }
        }

        public bool CheckStatus(string statusName)
        {
            return allStatus.ContainsKey(statusName);
        }

        public bool TryAction()
        {
            // ActionStarted fires even for a dead actor, but a dead actor returns before
            // ActionEnded, so the two events are not always paired.
            FireActionStartEvent();

            if (IsDead)
            {
                return false;
            }

            // Every CanActionCheckers subscriber must pass; with no subscribers the action goes
            // ahead.
            bool actionSuccess = CheckCanAction();
            if (actionSuccess)
            {
                DoAction();
            }

            FireActionEndEvent(UID, actionSuccess);
            return actionSuccess;
        }

        public void ExecuteHitBack(CombatActor target, Action doBeforeAction)
        {
            // A counterattack hits only the given target and never moves. It is skipped when any
            // action checker vetoes or HitBackSkill is 0 or less.
            bool canAction = CheckCanAction();
            if (!canAction)
            {
                return;
            }

            if (HitBackSkill <= 0)
            {
                return;
            }

            DoAction(HitBackSkill, new List<CombatActor>() { target }, false, doBeforeAction);
        }

        public void ExecuteRush(List<CombatActor> targets = null, Action doBeforeAction = null)
        {
            bool canAction = CheckCanAction();
            if (!canAction)
            {
                return;
            }

            if (RushSkill <= 0)
            {
                return;
            }

            // When targets is null, DoAction chooses them through SkillStrategyHelper. needMove is
            // false, so the rush is cast from the current position.
            DoAction(RushSkill, targets, false, doBeforeAction);
        }

        public bool InSkillRange(CombatActor target)
        {
            if (target == this)
            {
                return true;
            }

            // Compares the squared centre distance with squared bounds, which avoids a square
            // root; both model radii are added to the ranges. Example: radii 0.5 and 0.5 with
            // MinAttackRange 0 and MaxAttackRange 2 accept centre distances 1 to 3, that is
            // squared distances 1 to 9.
            float distance = PointF.SqrDistance(Position, target.Position);
            float dstMinDis = target.ModelRadius + ModelRadius + MinAttackRange;
            float dstMaxDis = target.ModelRadius + ModelRadius + MaxAttackRange;
            return distance >= (dstMinDis * dstMinDis) && distance <= (dstMaxDis * dstMaxDis);
        }

        public List<CombatActor> GetAttackableEnemies()
        {
            // Any camp that is not Attacker targets Attacker.
            CampType targetCamp = CampType == CampType.Attacker ? CampType.Defender : CampType.Attacker;
            List<CombatActor> list = CombatOb.GetAliveActors(targetCamp);
            return list;
        }

        public List<CombatActor> GetAliveTeammates(bool includeSelf = false)
        {
            // When includeSelf is false, this actor is removed from the list that GetAliveActors
            // returned.
            List<CombatActor> list = CombatOb.GetAliveActors(CampType);
            if (!includeSelf)
            {
                list.Remove(this);
            }
            return list;
        }

        public string GetChineseCombatantType()
        {
            // Returns a fixed label for Character, Pet, Monster and Goddess. Any other value, such
            // as BossSaTan, yields an empty string.
            string type = string.Empty;
            switch (CombatantType)
            {
                case CombatantType.Character:
                    type = "主角";
                    break;
                case CombatantType.Pet:
                    type = "英雄";
                    break;
                case CombatantType.Monster:
                    type = "怪物";
                    break;
                case CombatantType.Goddess:
                    type = "女神";
                    break;
            }
            return type;
        }

        public void FireEnterBattlefieldEvent(RoundCombat combatOb)
        {
            // CombatOb must be set before RefreshInputUniqueSkillID runs, because that method
            // queries CombatOb for the unique skill choice.
            CombatOb = combatOb;
            combatOb.RoundStarted += handleRoundStarted;
            combatOb.RoundEnded += handleRoundEnded;

            RefreshInputUniqueSkillID();

            Config.SkillEffect[] skillEffectConfigs = ConfigManager.Instance.GetConfig<Config.SkillEffect[]>();
            // collectSkillIDs can list an ID more than once. The ContainsKey check below builds
            // each skill only once, and IDs without a Skill config row are skipped.
            List<int> skillIDList = collectSkillIDs();
            foreach (int skillID in skillIDList)
            {
                if (allSkills.ContainsKey(skillID))
                {
                    continue;
                }

                Config.Skill[] skillConfigs = ConfigManager.Instance.GetConfig<Config.Skill[]>();
                Config.Skill skillConfig = skillConfigs.Where(c => c.ID == skillID).FirstOrDefault();
                if (skillConfig == null)
                {
                    continue;
                }
                // The effect config can be absent, in which case FirstOrDefault gives null; it is
                // passed to the skill as is.
                Config.SkillEffect skillEffectConfig = skillEffectConfigs.Where(c => c.ID == skillID).FirstOrDefault();
                CombatSkill skill;
                // The config's Type decides whether a passive or an active skill object is built,
                // not the table the ID came from.
                if (skillConfig.Type == SkillType.Passive)
                {
                    skill = new CombatSkillPassive(this, skillConfig, skillEffectConfig);
                }
                else
                {
                    skill = new CombatSkillActive(this, skillConfig, skillEffectConfig);
                }
                allSkills.Add(skillID, skill);
            }

            // Ability classes are resolved in the namespace of SkillEffect, named CombatAbility
            // plus the ability name. Names with no matching type are skipped.
            string nameSpace = typeof(SkillEffect).Namespace;
            foreach (string abilityName in this.Abilities)
            {
                string typeName = string.Format("{0}.CombatAbility{1}", nameSpace, abilityName);
                Type type = Type.GetType(typeName);
                if (type == null)
                {
                    continue;
                }
                CombatAbility ability = (CombatAbility)Activator.CreateInstance(type, new object[] { this });
                if (ability == null)
                {
                    continue;
                }
                allAbilities.Add(abilityName, ability);
            }

            // Passive skills execute only after all skills and abilities exist, so their effects
            // can rely on the full set. Active skills wait for DoAction.
            foreach (CombatSkill iskill in allSkills.Values)
            {
                if (iskill.SkillConfig.Type == SkillType.Passive)
                {
                    CombatSkillPassive passiveSkill = iskill as CombatSkillPassive;
                    passiveSkill.Execute();
                }
            }

            // Sent last, so the client receives Hp, MaxHp and Rage as they stand after the
            // passives have applied.
            sendEnterBattlefieldMessage();
        }

        public void FireActionStartEvent()
        {
            if (ActionStarted != null)
            {
                ActionStarted();
            }
        }

        public void FireActionEndEvent(string actorUID, bool actionSuccess)
        {
            if (ActionEnded != null)
            {
                ActionEnded(actorUID, actionSuccess);
            }
        }

        public void FireActorDiedEvent()
        {
            // Listeners run before the statuses are cleared, so they can still inspect them.
            // ClearAllStatus then disposes each status and notifies the client.
            if (ActorDied != null)
            {
                ActorDied(UID);
            }

            ClearAllStatus();
        }

        public void FireActorRageChangedEvent()
        {
            if (ActorRageChanged != null)
            {
                ActorRageChanged(UID);
            }
        }

        public void FireCastUniqueSkillEvent(int skillID)
        {
            if (ActorCastUniqueSkill != null)
            {
                ActorCastUniqueSkill(UID, skillID);
            }
        }

        public void FireActorAttackedEvent(string sourceUID, int skillID, int receivedDamage, bool isMainTarget)
        {
            CombatActor dealer = CombatOb.GetCombatActor(sourceUID);
            // The target gains the skill's AddTargetRage unless the attacker is a Goddess or this
            // actor is BossSaTan. AddRage still drops the gain under Seal.
            if(dealer.CombatantType != CombatantType.Goddess && CombatantType != CombatantType.BossSaTan)
            {
                Config.Skill[] skills = ConfigManager.Instance.GetConfig<Config.Skill[]>();
                Config.Skill skillConfig = skills.Where(c => c.ID == skillID).FirstOrDefault();
                AddRage(skillConfig.AddTargetRage);
            }

            if ( ActorAttacked != null)
            {
                ActorAttacked(sourceUID, skillID, receivedDamage, isMainTarget);
            }

            // Runs after the listeners, removing each status whose IsValid returns false, so
            // statuses invalidated by this hit are dropped at once.
            clearAllInvalidStatus();
        }

        public void FireDodgedEvent()
        {
            // DodgeFlag stays true from a dodge until FireSkillAppliedEndEvent clears it.
            DodgeFlag = true;
        }

        public void FireSkillAppliedEndEvent()
        {
            DodgeFlag = false;
        }

        public void FireSkillEndEvent(int skillID)
        {
            if (ActorSkillEnded != null)
            {
                ActorSkillEnded(skillID);
            }
        }

        public void FireKillTargetEvent(string targetUID, int skillID)
        {
            if (ActorKillTarget != null)
            {
                ActorKillTarget(targetUID, skillID);
            }
        }

        public void FirePrepareSkillDamageEvent(int skillID)
        {
            if (AcotrSkillDamagePrepared != null)
            {
                AcotrSkillDamagePrepared(skillID);
            }
        }

        public void FixReceivedDamage(Dictionary<string, int> damageInfo, string sourceUID)
        {
            // damageInfo maps actor UID to pending damage, and only this actor's entry is
            // adjusted. Nothing happens without an entry or without subscribers.
            if (!damageInfo.ContainsKey(UID))
            {
                return;
            }

            if (FixReceivedDamageHandlers == null)
            {
                return;
            }

            List<FixReceivedDamageHandler> dmgAbsorbList = new List<FixReceivedDamageHandler>();
            List<FixReceivedDamageHandler> dmgMultipleList = new List<FixReceivedDamageHandler>();
            List<FixReceivedDamageHandler> dmgAddedList = new List<FixReceivedDamageHandler>();
            // Handlers are grouped by the object they belong to: abilities, absorb statuses, and
            // other statuses. The absorb test comes before the general CombatStatus test, so an
            // absorb handler lands only in its own group. Handlers on any other target are not
            // called.
            foreach (FixReceivedDamageHandler battleHandler in FixReceivedDamageHandlers.GetInvocationList())
            {
                if (battleHandler.Target is CombatAbility)
                {
                    dmgAbsorbList.Add(battleHandler);
                }
                else if(battleHandler.Target is CombatStatusAbsorb)
                {
                    dmgAddedList.Add(battleHandler);
                }
                else if (battleHandler.Target is CombatStatus)
                {
                    dmgMultipleList.Add(battleHandler);
                }
            }

            // The order is fixed: all other-status handlers run, then abilities until one returns
            // true, then all absorb handlers. oDamage carries every by-ref change forward, but
            // damageInfo is written only when a handler returns true. Example: damage 100, a
            // status sets 50 and returns true, an ability sets 40 and returns true, an absorb sets
            // 0 and returns true, so the entry ends at 0.
            int oDamage = damageInfo[UID];
            foreach (FixReceivedDamageHandler handler in dmgMultipleList)
            {
                if (handler(ref oDamage, sourceUID))
                {
                    damageInfo[UID] = oDamage;
                }
            }

            // The first ability handler that returns true ends this group.
            foreach (FixReceivedDamageHandler handler in dmgAbsorbList)
            {
                if (handler(ref oDamage, sourceUID))
                {
                    damageInfo[UID] = oDamage;
                    break;
                }
            }

            foreach (FixReceivedDamageHandler handler in dmgAddedList)
            {
                if (handler(ref oDamage, sourceUID))
                {
                    damageInfo[UID] = oDamage;
                }
            }
        }

        public void FixAppliedDamage(ref int damage, string targetUID, int skillID)
        {
            if (FixAppliedDamageHandlers == null)
            {
                return;
            }

            // Every subscriber runs in subscription order on the same ref value, and return values
            // are ignored.
            foreach (FixAppliedDamageHandler handler in FixAppliedDamageHandlers.GetInvocationList())
            {
                handler(ref damage, targetUID, skillID);
            }
        }

        public void FixFinalAppliedDamage(ref int damage, string targetUID)
        {
            if (FixFinalAppliedDamageHandlers == null)
            {
                return;
            }

            // Only the first subscriber in the invocation list is called. Later subscribers do not
            // run, and the return value is ignored.
            Delegate[] handlers = FixFinalAppliedDamageHandlers.GetInvocationList();
            (handlers[0] as FixFinalAppliedDamageHandler)(ref damage, targetUID);
        }

        public void FixFinalReceivedDamage(ref int damage, string sourceUID)
        {
            if (FixFinalReceivedDamageHandlers == null)
            {
                return;
            }

            // Runs each subscriber in order, chaining the ref damage from one to the next; return
            // values are ignored.
            foreach (FixFinalReceivedDamageHandler handler in FixFinalReceivedDamageHandlers.GetInvocationList())
            {
                handler(ref damage, sourceUID);
            }
        }

        public void ClearStatusAfterDamage(string sourceUID)
        {
            if (ClearStatusHandlers == null)
            {
                return;
            }

            // Each subscriber receives the attacker UID, and return values are ignored.
            foreach (ClearStatusHandler handler in ClearStatusHandlers.GetInvocationList())
            {
                handler(sourceUID);
            }
        }

        public void RefreshAllProperties()
        {
            // RefreshHp can change Hp and so can kill the actor when MaxHp drops. The other calls
            // only recompute stats.
            RefreshAttack();
            RefreshDefense();
            RefreshMagicDefense();
            RefreshHp();
            RefreshCriticalHit();
            RefreshDodge();
            RefreshBlock();
            RefreshHitBack();
        }

        public void RefreshAttack()
        {
            // The table is rebuilt on every call. It is cleared, and each subscriber's current
            // value is taken again under its target's ToString. Two subscribers whose targets
            // print the same string count once, with the later value.
            extraAttack.Clear();
            if (ExtraAttackRefreshers != null)
            {
                foreach (Func<int> handler in ExtraAttackRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraAttack.ContainsKey(name))
                    {
                        extraAttack[name] = value;
                    }
                    else
                    {
                        extraAttack.Add(name, value);
                    }
                }
            }
            // Attack never drops below 100. Example: BaseAttack 300 with bonuses summing to -250
            // gives 50, which is raised to 100.
            NormalAttack = Math.Max(BaseAttack + extraAttack.Values.Sum(), 100);
        }

        public void RefreshDefense()
        {
            extraDefense.Clear();
            if (ExtraDefenseRefreshers != null)
            {
                foreach (Func<int> handler in ExtraDefenseRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraDefense.ContainsKey(name))
                    {
                        extraDefense[name] = value;
                    }
                    else
                    {
                        extraDefense.Add(name, value);
                    }
                }
            }
            // Defense is floored at 0 and has no upper bound.
            Defense = Math.Max(BaseDefense + extraDefense.Values.Sum(), 0);
        }

        public void RefreshMagicDefense()
        {
            // Clears and refills the same table RefreshDefense uses. Defense itself is not
            // recomputed here and keeps its last value.
            extraDefense.Clear();
            if (ExtraMagicDefRefreshers != null)
            {
                foreach (Func<int> handler in ExtraMagicDefRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraDefense.ContainsKey(name))
                    {
                        extraDefense[name] = value;
                    }
                    else
                    {
                        extraDefense.Add(name, value);
                    }
                }
            }
            // Floored at 0, like Defense.
            MagicDefense = Math.Max(BaseMagicDefense + extraDefense.Values.Sum(), 0);
        }

        public void RefreshHp()
        {
            // Like attack, defense and crit, the Hp, dodge, block and hit-back tables are
            // cleared first. An entry whose refresher has unsubscribed no longer counts in the
            // sum.
            extraHp.Clear();
            if (ExtraHpRefreshers != null)
            {
                foreach (Func<int> handler in ExtraHpRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraHp.ContainsKey(name))
                    {
                        extraHp[name] = value;
                    }
                    else
                    {
                        extraHp.Add(name, value);
                    }
                }
            }

            // Hp moves by the same amount as MaxHp, which keeps the missing health constant.
            // Example: MaxHp 1000 to 1200 with Hp 500 gives 700. MaxHp 1000 to 800 with Hp 150
            // gives -50, which the setter clamps to 0, killing a non-Goddess actor.
            int oMaxHp = MaxHp;
            MaxHp = BaseHp + extraHp.Values.Sum();
            Hp += MaxHp - oMaxHp;
        }

        public void RefreshCriticalHit()
        {
            extraCriticalHit.Clear();
            if (ExtraCriticalHitRefreshers != null)
            {
                foreach (Func<int> handler in ExtraCriticalHitRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraCriticalHit.ContainsKey(name))
                    {
                        extraCriticalHit[name] = value;
                    }
                    else
                    {
                        extraCriticalHit.Add(name, value);
                    }
                }
            }

            // The summed rating and Level go to Formulas.CalcAttributeSwitchRate, which produces
            // CriticalHit as a float rate.
            CriticalHit = Formulas.CalcAttributeSwitchRate(BaseCriticalHit + extraCriticalHit.Values.Sum(), Level);
        }

        public void RefreshDodge()
        {
            extraDodge.Clear();
            if (ExtraDodgeRefreshers != null)
            {
                foreach (Func<int> handler in ExtraDodgeRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraDodge.ContainsKey(name))
                    {
                        extraDodge[name] = value;
                    }
                    else
                    {
                        extraDodge.Add(name, value);
                    }
                }
            }
            // Same rating-to-rate conversion as RefreshCriticalHit, giving the dodge rate.
            Dodge = Formulas.CalcAttributeSwitchRate(BaseDodge + extraDodge.Values.Sum(), Level);
        }

        public void RefreshBlock()
        {
            extraBlock.Clear();
            if (ExtraBlockRefreshers != null)
            {
                foreach (Func<int> handler in ExtraBlockRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraBlock.ContainsKey(name))
                    {
                        extraBlock[name] = value;
                    }
                    else
                    {
                        extraBlock.Add(name, value);
                    }
                }
            }
            // Same conversion, giving the block rate.
            Block = Formulas.CalcAttributeSwitchRate(BaseBlock + extraBlock.Values.Sum(), Level);
        }

        public void RefreshHitBack()
        {
            extraHitBack.Clear();
            if (ExtraHitBackRefreshers != null)
            {
                foreach (Func<int> handler in ExtraHitBackRefreshers.GetInvocationList())
                {
                    int value = handler();
                    string name = handler.Target.ToString();
                    if (extraHitBack.ContainsKey(name))
                    {
                        extraHitBack[name] = value;
                    }
                    else
                    {
                        extraHitBack.Add(name, value);
                    }
                }
            }
            // Same conversion, giving the hit-back trigger rate.
            HitBack = Formulas.CalcAttributeSwitchRate(BaseHitBack + extraHitBack.Values.Sum(), Level);
        }

        public void RefreshInputUniqueSkillID()
        {
            // The ID is fetched from CombatOb only while unset, so repeated calls keep the cached
            // choice; call ResetInputUniqueSkillID first to force a new query. CombatOb must be
            // set.
            if (inputUniqueSkillID == -1)
            {
                inputUniqueSkillID = CombatOb.GetInputUniqueSkillID(UID);
            }
        }

        public void ResetInputUniqueSkillID()
        {
            // DoAction calls this and then RefreshInputUniqueSkillID after each unique cast, so
            // the next choice is read from CombatOb.
            inputUniqueSkillID = -1;
        }

        //============================================================
        #region 辅助函数
        protected virtual List<int> collectSkillIDs()
        {
            List<int> skillIDList = new List<int>(5);
            // BasicSkill is always added, even when it is 0. IDs may repeat across tables;
            // FireEnterBattlefieldEvent skips the duplicates. HitBackSkill and RushSkill are added
            // only when positive, matching the checks in ExecuteHitBack and ExecuteRush.
            skillIDList.Add(BasicSkill);
            skillIDList.AddRange(NormalSkills.Keys);
            skillIDList.AddRange(UniqueSkills.Keys);
            skillIDList.AddRange(PassiveSkills.Keys);
            if (HitBackSkill > 0)
            {
                skillIDList.Add(HitBackSkill);
            }
            if (RushSkill > 0)
            {
                skillIDList.Add(RushSkill);
            }
            return skillIDList;
        }

        protected int getMaxRage()
        {
            // Returns InitialMaxRage from the shared Common config, the same value for every
            // actor.
            Common commonConfig = ConfigManager.Instance.GetConfig<Common>();
            return commonConfig.InitialMaxRage;
        }

        #endregion

        #region 事件处理函数
        protected virtual void handleRoundEnded(int roundIndex)
        {
        }

        protected virtual void handleRoundStarted(int roundIndex)
        {
            // Clearing the flag each round lets the unique skill be cast again;
            // CheckCanCastUniqueSkill reads it.
            isUniqueSkillCast = false;
        }

        protected virtual void sendEnterBattlefieldMessage()
        {
            // Carries the actor's current state, including Hp, Rage and Position. The fifth
            // argument is always false here.
            byte[] msg = Message.EnterBattlefield.Build(UID,
                                                        Name,
                                                        CampType,
                                                        CombatantType,
                                                        false,
                                                        Surface,
                                                        Hp,
                                                        MaxHp,
                                                        Rage,
                                                        MaxRage,
                                                        HallowPowerLv,
                                                        StarLevel,
                                                        FormationIndex,
                                                        Position.X,
                                                        Position.Y);
            CombatOb.SendCombatMessageToClient(msg);
        }
        #endregion

        #region 其他方法
        bool CheckCanAction()
        {
            // Starts as true, so having no checkers means the action is allowed. The first checker
            // that returns false stops the loop, and later checkers are not called.
            bool result = true;
            if (CanActionCheckers != null)
            {
                foreach (Func<bool> chk in CanActionCheckers.GetInvocationList())
                {
                    result = chk();
                    if (!result)
                    {
                        break;
                    }
                }
            }

            return result;
        }


        bool CheckCanCastUniqueSkill()
        {
            // The per-round flag is checked first, then the general action checkers, then the
            // unique-skill checkers, each stopping at the first false.
            if (isUniqueSkillCast)
            {
                return false;
            }

            if (!CheckCanAction())
            {
                return false;
            }

            bool result = true;
            if (CanCastUniqueSkillCheckers != null)
            {
                foreach (Func<bool> chk in CanCastUniqueSkillCheckers.GetInvocationList())
                {
                    result = chk();
                    if (!result)
                    {
                        break;
                    }
                }
            }

            return result;
        }


        protected void DoAction()
        {
            int castSkillID = GetCastSkillID();
            //是否释放专属
            if (castSkillID == inputUniqueSkillID)
            {
                isUniqueSkillCast = true;
            }

            // A negative ID from GetCastSkillID means there is nothing to cast.
            if (castSkillID < 0)
            {
                return;
            }

            DoAction(castSkillID);
        }

        protected void DoAction(int castSkillID, List<CombatActor> castTargets = null, bool needMove = true, Action doBeforeAction = null)
        {
            // Runs one cast. It resolves the targets, works out any move, sends the start message,
            // pays rage, runs doBeforeAction, executes the move, casts, and then gains AddRage. An
            // unknown skill ID, an empty target choice or no reachable attack cell aborts before
            // any rage is spent.
            Config.Skill[] skills = ConfigManager.Instance.GetConfig<Config.Skill[]>();
            Config.Skill skillConfig = skills.Where(c => c.ID == castSkillID).FirstOrDefault();
            if (skillConfig == null)
            {
                return;
            }

            if (castTargets == null)
            {
                // PrevCastTarget is updated only when this method chooses the targets; explicit
                // targets, such as a counterattack's, leave it unchanged.
                castTargets = SkillStrategyHelper.ChooseCastTargets(this, castSkillID);
                if (castTargets.Count == 0)
                {
                    return;
                }
                PrevCastTarget = castTargets[0];
            }

            CombatActionMove moveAction = null;
            if (needMove)
            {
                // Only the first target decides range and movement.
                CombatActor firstTarget = castTargets[0];
                if (!InSkillRange(firstTarget))
                {
                    PointF chosenPos = new PointF();
                    bool found = ChooseNearestAttackPos(firstTarget, ref chosenPos);
                    if (!found)
                    {
                        return;
                    }
                    moveAction = new CombatActionMove(this, chosenPos);
                }
                else
                {
                    // When already in range, a move to the current position is still created, so
                    // the move step runs the same way on both paths.
                    moveAction = new CombatActionMove(this, Position);
                }

                // The action-start message is sent only when needMove is true, so counterattacks
                // and rushes do not send it.
                CombatOb.SendCombatMessageToClient(Message.ActorActionStart.Build(UID, firstTarget.UID, skillConfig.ID));
            }

            // Casting the input unique skill fires ActorCastUniqueSkill and then fetches the next
            // choice from CombatOb.
            if (inputUniqueSkillID == castSkillID)
            {
                FireCastUniqueSkillEvent(castSkillID);
                ResetInputUniqueSkillID();
                RefreshInputUniqueSkillID();
            }

            // Rage is paid before the cast and AddRage is gained after it. Example: at rage 100, a
            // skill with CostRage 100 and AddRage 20 leaves 20, plus any rage gained during the
            // cast.
            SubRage(skillConfig.CostRage);
            if (doBeforeAction != null)
            {
                doBeforeAction();
            }

            if (moveAction != null)
            {
                moveAction.Execute();
            }
            CastSkill(castTargets, skillConfig);
            AddRage(skillConfig.AddRage);
        }

        void CastSkill(List<CombatActor> castTargets, Config.Skill sc)
        {
            // Positions are captured before the cast because the cast may move the actors;
            // ApplySkillOffsets works from these originals.
            PointF oPos = Position;
            PointF dPos = castTargets[0].Position;
            CombatActionCast castAction = new CombatActionCast(this, sc.ID, castTargets);
            bool result = castAction.Execute();
            ApplySkillOffsets(sc.ComboAnimation, castTargets[0], oPos, dPos);
        }

        void ApplySkillOffsets(string skillCombo, CombatActor moveTarget, PointF originSourcePos, PointF originTargetPos)
        {
            Config.SkillOffset[] skillOffsets = ConfigManager.Instance.GetConfig<Config.SkillOffset[]>();
            // Offsets are looked up by ModelOrRole and the skill's ComboAnimation. With no
            // matching row, nobody moves.
            Config.SkillOffset skillOffsetConfig = skillOffsets.Where(c => c.ModelOrRole == ModelOrRole && c.ComboAnimation == skillCombo).FirstOrDefault();
            if (skillOffsetConfig == null)
            {
                return;
            }
            float t,
                  oPosX = 0,
                  oPosY = 0;
            float sourceOffset = skillOffsetConfig.SourceOffset;
            // Offsets smaller than 1e-6 count as zero. The point (S + tT)/(1+t) lies SourceOffset
            // along the line from source S toward target T. Example: S (0,0), T (10,0), offset 2:
            // t = 2/8 = 0.25, X = 2.5/1.25 = 2.
            if (Math.Abs(sourceOffset) > 1e-6f)
            {
                t = sourceOffset / (PointF.Distance(originSourcePos, originTargetPos) - sourceOffset);
                oPosX = (originSourcePos.X + t * originTargetPos.X) / (1 + t);
                oPosY = (originSourcePos.Y + t * originTargetPos.Y) / (1 + t);
                // The raw point goes through CombatOb.FixDstMovePos, together with the start
                // position, before the actor moves.
                PointF fixPos = CombatOb.FixDstMovePos(originSourcePos, new PointF(oPosX, oPosY));
                MoveTo(fixPos);
            }

            // If the target already moved during the cast, its push is skipped.
            if (!moveTarget.Position.Equals(originTargetPos))
            {
                return;
            }

            float targetOffset = skillOffsetConfig.TargetOffset;
            if (Math.Abs(targetOffset) > 1e-6f)
            {
                // This t places the target TargetOffset beyond its original position, on the side
                // away from the source. Example: S (0,0), T (10,0), offset 2: t = -12/2 = -6, X =
                // (0 - 60)/(1 - 6) = 12.
                t = -(PointF.Distance(originSourcePos, originTargetPos) + targetOffset) / targetOffset;
                oPosX = (originSourcePos.X + t * originTargetPos.X) / (1 + t);
                oPosY = (originSourcePos.Y + t * originTargetPos.Y) / (1 + t);
                PointF fixPos = CombatOb.FixDstMovePos(originTargetPos, new PointF(oPosX, oPosY));
                moveTarget.MoveTo(fixPos);
            }
        }

        /// <summary>
        /// -1 跳过
        /// </summary>
        /// <returns></returns>
        int GetCastSkillID()
        {
            // The unique skill takes priority whenever CanCastUniqueSkill allows it. Otherwise a
            // random ID is drawn from the bag without replacement.
            if (CanCastUniqueSkill())
            {
                return inputUniqueSkillID;
            }

            // The bag is refilled only when empty, and the refill always holds at least
            // BasicSkill.
            if (optionalSkills.Count == 0)
            {
                optionalSkills = new List<int>() { BasicSkill };
                optionalSkills.AddRange(NormalSkills.Keys);
            }

            if (optionalSkills.Count > 0)
            {
                System.Random rand = Utils.GetRandom();
                // Next excludes its upper bound, so the index covers exactly the entries in the
                // list.
                int index = rand.Next(0, optionalSkills.Count);
                int skillID = optionalSkills[index];
                optionalSkills.Remove(skillID);
                return skillID;
            }

            return -1;
        }


        void clearAllInvalidStatus()
        {
            // Invalid names are collected first and cleared afterwards, because ClearStatus
            // removes entries from allStatus, which must not change during its enumeration.
            List<string> removeList = new List<string>();
            foreach (string name in allStatus.Keys)
            {
                CombatStatus status = allStatus[name];
                if (!status.IsValid())
                {
                    removeList.Add(name);
                }
            }

            foreach (string name in removeList)
            {
                ClearStatus(name);
            }
        }

        bool ChooseNearestAttackPos(CombatActor target, ref PointF attackPos)
        {
            // Searches square rings of grid cells around the target, out to one cell past the
            // maximum range, for a free cell inside the range band that is nearest to this actor.
            // Example: GridSize 1 and dstMaxDis 2.5 give maxSearchDis 3.5 and maxSize 4, so rings
            // 0 to 4 are searched.
            float dstMinDis = target.ModelRadius + ModelRadius + MinAttackRange;
            float dstMaxDis = target.ModelRadius + ModelRadius + MaxAttackRange;
            float maxSearchDis = dstMaxDis + CombatOb.GridSize;
            int maxSize = (int)Math.Ceiling(maxSearchDis / CombatOb.GridSize);

            // A large starting value for the best squared distance to this actor found so far.
            float min = 100000000.0f;
            bool found = false;
            PointF pickedPos = Position;
            // Every ring is searched, and the loop does not stop at the first valid cell. The
            // winner is the cell nearest this actor, not the one nearest the target.
            for (int ri = 0; ri <= maxSize; ++ri)
            {
                for (int i = -ri; i <= ri; ++i)
                {
                    for (int j = -ri; j <= ri; ++j)
                    {
                        int absI = i < 0 ? -i : i,
                            absJ = j < 0 ? -j : j;
                        // Skips cells strictly inside the ring, so ring ri visits only its border
                        // of 8·ri cells; ring 0 is the target's own cell.
                        if (absI < ri && absJ < ri)
                        {
                            continue;
                        }
                        // Cells are offsets from the target's current position and are not snapped
                        // to a global grid.
                        PointF ij = target.Position + new PointF(CombatOb.GridSize * i, CombatOb.GridSize * j);
                        // Cells outside the battlefield, or overlapping a living actor other than
                        // this one, are rejected before the range test.
                        if (!CombatOb.InBattlefieldRange(ij))
                        {
                            continue;
                        }

                        if (OverlapOtherActors(ij))
                        {
                            continue;
                        }

                        float sqrDis = PointF.SqrDistance(ij, target.Position);
                        // Applies the same distance band that InSkillRange uses, centred on the
                        // target.
                        if (sqrDis < dstMinDis * dstMinDis ||
                           sqrDis > dstMaxDis * dstMaxDis)
                        {
                            continue;
                        }

                        // The strict comparison keeps the first cell found when two cells are
                        // equally near.
                        float dis = PointF.SqrDistance(ij, Position);
                        if (dis < min)
                        {
                            min = dis;
                            pickedPos = ij;
                            found = true;
                        }
                    }
                }
            }

            if (!found)
            {
                return false;
            }
            // attackPos is written only on success; on failure the caller's value is left
            // unchanged.
            attackPos = pickedPos;
            return true;
        }

        bool OverlapOtherActors(PointF dummyPos)
        {
            // Returns true at the first living other actor whose centre lies closer than the two
            // model radii combined.
            bool overlaped = false;
            foreach (CombatActor actor in CombatOb.CombatActors.Values)
            {
                if (actor.IsDead)
                {
                    continue;
                }
                if (actor == this)
                {
                    continue;
                }
                float dis = PointF.SqrDistance(actor.Position, dummyPos);
                // The safe distance is squared in the comparison below. Dead actors and the actor
                // itself never block a cell.
                float minSafeDis = actor.ModelRadius + ModelRadius;
                if (dis < minSafeDis * minSafeDis)
                {
                    overlaped = true;
                    break;
                }
            }
            return overlaped;
        }
        #endregion
    }
}
