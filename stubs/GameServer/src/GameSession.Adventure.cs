// Part of the plain stand-in for the game's server: the answers for galaxy, honor, explore,
// expedition, dragon, titan, elite missions and clean-up (sweep), computed from the request, the
// character's state below and the client's config tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.GameServer
{
    public partial class CharacterState
    {
        public int Potential;
        public int GalaxyLevel;
        public int[] GalaxyBonus = new int[5];
        public int Honor;
        public bool CanTakeHonorReward = true;
        public int ExploreTimes = -1;
        public int ExploreExp;
        public DateTime ExploreRecoverStart = DateTime.Now;
        public int MaxExpedition;
        public int MaxRewardedExpedition = -1;
        public int CurrentExpedition = -1;
        public string CurrentExpeditionMap = string.Empty;
        public int CurrentExpeditionStep = -1;
        public int MaxRewardedExpeditionStep = -1;
        public List<int> OccupiedExpeditionSteps = new List<int>();
        public int DragonUsedTimes = -1;
        public int DragonTotalGem;
        public int DragonType;
        public int DragonMonsterGroup = -1;
        public DateTime DragonCoolingEnd = DateTime.MinValue;
        public int GodTrialTimes;
        public int GodTrialTopDamage;
        public int CurrentTitanStep = -1;
        public List<int> OccupiedTitanSteps = new List<int>();
        public int TitanResetTimes;
        /// <summary>The UID of the opponent met on the titan map (null: none), the HP and rage left of both sides' fighters, the reward of the last beaten opponent until its step is reached.</summary>
        public string TitanOpponent;
        public Dictionary<string, Base.TitanConsumeInfo> TitanConsumes = new Dictionary<string, Base.TitanConsumeInfo>();
        public Dictionary<RewardType, int> TitanRewards = new Dictionary<RewardType, int>();
        public List<int> TitanRewardTakenSteps = new List<int>();
        public int Feat;
        public int MaxEliteMission;
        public int[] EliteGoalsCompleteInfo = new int[0];
        public Dictionary<int, int> EliteChallengeRecords = new Dictionary<int, int>();
        public Dictionary<int, int> EliteResetTimes = new Dictionary<int, int>();
    }

    public partial class GameSession
    {
        private void info(params object[] fields)
        {
            Send(SolriVio.Message.CharacterInfo.Build(fields));
            trace("CharacterInfo", string.Join(" ", fields));
        }

        #region Galaxy, honor

        /// <summary>
        /// ActivateGalaxyNode(nodeLevel): the next node of GalaxyNodes, paid with Potential
        /// (Formulas.CalcPotentialCostForGalaxyLevel); its bonus joins the stat of its BonusType
        /// (PropBonusType: Attack, Defense, Hp, Speed, MagicDef). The result comes back only as fields.
        /// Every Common.GalaxyUpgradeInterval-th node also raises the character's star (GalaxyPanel's
        /// rise-star button); nothing is activated once the star level is at its maximum.
        /// </summary>
        private void onActivateGalaxyNode(object[] args)
        {
            if (Character == null) return;
            int level = (int)args[0], interval = world.Configs.Value("Common", "GalaxyUpgradeInterval", 1);
            JsonElement? node = world.Configs.Rows("GalaxyNodes").Where(r => GameConfigs.Int(r, "Level", -1) == level).Cast<JsonElement?>().FirstOrDefault();
            int cost = Formulas.CalcPotentialCostForGalaxyLevel(level, interval);
            if (level != Character.GalaxyLevel + 1 || !node.HasValue || Character.Potential < cost
                || Character.StarLevel >= common("MaxCharacterStarLevel", 5)) return;
            Character.Potential -= cost;
            int type = GameConfigs.Int(node.Value, "BonusType", -1);
            if (type >= 0 && type < Character.GalaxyBonus.Length) Character.GalaxyBonus[type] += GameConfigs.Int(node.Value, "BonusValue", 0);
            Character.GalaxyLevel = level;
            int[] b = Character.GalaxyBonus;
            info("Potential", Character.Potential, "GalaxyAtk", b[(int)PropBonusType.Attack], "GalaxyDef", b[(int)PropBonusType.Defense],
                "GalaxyHp", b[(int)PropBonusType.Hp], "GalaxySpeed", b[(int)PropBonusType.Speed], "GalaxyMagicDef", b[(int)PropBonusType.MagicDef],
                "GalaxyLevel", level);
            if (level % interval == 0) Send(CharacterStarLevelChanged.Build(++Character.StarLevel));
        }

        /// <summary>UpgradeHonorLevel: Formulas.CalcHonorLvUpgradeCost honor, up to Common.MaxHonorLevel.</summary>
        private void onUpgradeHonorLevel(object[] args)
        {
            if (Character == null) return;
            int cost = Formulas.CalcHonorLvUpgradeCost(Character.HonorLv);
            if (Character.HonorLv >= world.Configs.Value("Common", "MaxHonorLevel", 0) || Character.Honor < cost) return;
            Character.Honor -= cost;
            Character.HonorLv++;
            info("Honor", Character.Honor, "HonorLv", Character.HonorLv, "MaxCombatHeroNumber", maxCombatHeroNumber());
        }

        /// <summary>TakeHonorReward: the daily money of the honor level (Formulas.CalcHonorMoneyReward), once.</summary>
        private void onTakeHonorReward(object[] args)
        {
            if (Character == null || !Character.CanTakeHonorReward) return;
            Character.CanTakeHonorReward = false;
            Character.Money += Formulas.CalcHonorMoneyReward(Character.HonorLv);
            Send(TakeHonorReward.Build());
            info("Money", Character.Money, "CanTakeHonorReward", false);
        }

        #endregion

        #region Explore

        /// <summary>
        /// The explore times (full Common.MaxExploreTimes at first, one back every
        /// Common.ExploreTimesRecoverPeriod seconds below it) and the milliseconds to the next one.
        /// </summary>
        private object[] exploreFields()
        {
            int max = world.Configs.Value("Common", "MaxExploreTimes", 0), period = Math.Max(1, world.Configs.Value("Common", "ExploreTimesRecoverPeriod", 1));
            if (Character.ExploreTimes < 0) Character.ExploreTimes = max;
            int back = (int)((DateTime.Now - Character.ExploreRecoverStart).TotalSeconds / period);
            if (Character.ExploreTimes < max && back > 0)
            {
                Character.ExploreTimes = Math.Min(max, Character.ExploreTimes + back);
                Character.ExploreRecoverStart = Character.ExploreRecoverStart.AddSeconds(back * period);
            }
            float left = Character.ExploreTimes >= max ? 0f : (float)(Character.ExploreRecoverStart.AddSeconds(period) - DateTime.Now).TotalMilliseconds;
            return new object[] { "ExploreTimes", Character.ExploreTimes, "ExploreExp", Character.ExploreExp, "ExploreTimesRecoveringDuration", left };
        }

        /// <summary>RequestExploreInfo: the explore fields, then ExploreInfoEnd.</summary>
        private void onRequestExploreInfo(object[] args)
        {
            if (Character == null) return;
            info(exploreFields());
            Send(ExploreInfoEnd.Build());
            trace("ExploreInfoEnd");
        }

        /// <summary>
        /// StartExplore: one explore time for an ExploreEvents row drawn by Weight; its reward
        /// (RewardType x Amount) and the explore experience (Formulas.CalcExploreRewardExp with a
        /// critical multiple) are given. ExploreFailed when no times or no events are left.
        /// </summary>
        private void onStartExplore(object[] args)
        {
            if (Character == null) return;
            List<JsonElement> events = world.Configs.Rows("ExploreEvents").Where(r => GameConfigs.Int(r, "Weight", 0) > 0).ToList();
            exploreFields();
            if (Character.ExploreTimes <= 0 || events.Count == 0)
            {
                Send(ExploreFailed.Build());
                trace("ExploreFailed", "times " + Character.ExploreTimes + ", events " + events.Count);
                return;
            }
            int draw = random.Next(events.Sum(r => GameConfigs.Int(r, "Weight", 0)));
            JsonElement chosen = events.First(r => (draw -= GameConfigs.Int(r, "Weight", 0)) < 0);
            var props = new Dictionary<RewardType, int>();
            RewardType type = (RewardType)GameConfigs.Int(chosen, "RewardType", 0);
            if (type != RewardType.None) props[type] = GameConfigs.Int(chosen, "Amount", 0);
            int exp = Formulas.CalcExploreRewardExp(Character.ExploreExp, Formulas.CalcExploreCritcalMultiple());
            props[RewardType.Exp] = props.ContainsKey(RewardType.Exp) ? props[RewardType.Exp] + exp : exp;
            if (Character.ExploreTimes-- >= world.Configs.Value("Common", "MaxExploreTimes", 0)) Character.ExploreRecoverStart = DateTime.Now;
            Character.ExploreExp += Formulas.CalcPerExploreExp();
            info(exploreFields());
            Send(ExploreSucceed.Build(GameConfigs.Int(chosen, "ID", 0), props, new Dictionary<int, int>()));
            trace("ExploreSucceed", "event " + GameConfigs.Int(chosen, "ID", 0));
            give(props);
        }

        #endregion

        #region Expedition

        private object[] expeditionFields()
        {
            return new object[]
            {
                "MaxExpedition", Character.MaxExpedition, "MaxRewardedExpedition", Character.MaxRewardedExpedition, "CurrentExpeditionMap", Character.CurrentExpeditionMap,
                "CurrentExpeditionStep", Character.CurrentExpeditionStep, "MaxRewardedExpeditionStep", Character.MaxRewardedExpeditionStep,
                "OccupiedExpeditionSteps", Character.OccupiedExpeditionSteps.ToArray(), "CurrentExpedition", Character.CurrentExpedition
            };
        }

        /// <summary>
        /// ExpeditionStart: a running expedition goes on until its bonus is taken; then the next
        /// stage (MaxExpedition, up to Expedition.MaxStage) starts on the first step of the map of
        /// its ExpeditionEnemies row.
        /// </summary>
        private void onExpeditionStart(object[] args)
        {
            if (Character == null) return;
            if (Character.CurrentExpedition <= Character.MaxRewardedExpedition)
            {
                List<JsonElement> enemies = world.Configs.Rows("ExpeditionEnemies").ToList();
                int stage = Math.Min(Character.MaxExpedition, world.Configs.Value("Expedition", "MaxStage", 0));
                string map = enemies.Count == 0 ? null : GameConfigs.Str(enemies[stage % enemies.Count], "MapName");
                JsonElement? mapRow = world.Configs.Rows("MissionMaps").Where(r => GameConfigs.Str(r, "MapName") == map).Cast<JsonElement?>().FirstOrDefault();
                if (!mapRow.HasValue) return;
                Send(ResetExpeditionProgress.Build());
                Character.CurrentExpedition = stage;
                Character.CurrentExpeditionMap = map;
                Character.CurrentExpeditionStep = GameConfigs.Int(mapRow.Value, "FirstStep", 0);
                Character.MaxRewardedExpeditionStep = -1;
                Character.OccupiedExpeditionSteps = new List<int> { Character.CurrentExpeditionStep };
            }
            info(expeditionFields());
            Send(ExpeditionStart.Build());
            trace("ExpeditionStart", "stage " + Character.CurrentExpedition + " on " + Character.CurrentExpeditionMap);
        }

        /// <summary>
        /// ExpeditionMoveStep(step), an offline operation: the client has already paid the step's
        /// money (Expedition step or boss reward) and occupied it; the state follows.
        /// </summary>
        private void onExpeditionMoveStep(object[] args)
        {
            if (Character == null || Character.CurrentExpedition < 0) return;
            int step = (int)args[0];
            Character.CurrentExpeditionStep = step;
            if (step > 0 && step > Character.MaxRewardedExpeditionStep)
            {
                int reward = world.Configs.Value("Expedition", "StepRewardBase", 0) + Character.CurrentExpedition * world.Configs.Value("Expedition", "StepRewardTimes", 0);
                JsonElement? mapRow = world.Configs.Rows("MissionMaps").Where(r => GameConfigs.Str(r, "MapName") == Character.CurrentExpeditionMap).Cast<JsonElement?>().FirstOrDefault();
                if (mapRow.HasValue && GameConfigs.Int(mapRow.Value, "FinalStep", -1) == step) reward *= world.Configs.Value("Expedition", "BossRewardTimes", 1);
                Character.Money += reward;
                Character.MaxRewardedExpeditionStep = step;
            }
            if (!Character.OccupiedExpeditionSteps.Contains(step)) Character.OccupiedExpeditionSteps.Add(step);
        }

        /// <summary>
        /// RequestExpeditionBonus: once the map's final step is held, the stage's strength of faith
        /// (Expedition.ExpeditionRewardTimes x the step reward) is given and the next stage opens;
        /// before it, the bonus is none (ExpeditionBonus(0) ends the client's operation).
        /// </summary>
        private void onRequestExpeditionBonus(object[] args)
        {
            if (Character == null || Character.CurrentExpedition <= Character.MaxRewardedExpedition) return;
            JsonElement? mapRow = world.Configs.Rows("MissionMaps").Where(r => GameConfigs.Str(r, "MapName") == Character.CurrentExpeditionMap).Cast<JsonElement?>().FirstOrDefault();
            if (!mapRow.HasValue || !Character.OccupiedExpeditionSteps.Contains(GameConfigs.Int(mapRow.Value, "FinalStep", -1)))
            {
                Send(ExpeditionBonus.Build(0));
                return;
            }
            int faith = world.Configs.Value("Expedition", "ExpeditionRewardTimes", 1)
                * (world.Configs.Value("Expedition", "StepRewardBase", 0) + Character.CurrentExpedition * world.Configs.Value("Expedition", "StepRewardTimes", 0));
            Character.StrengthOfFaith += faith;
            Character.MaxRewardedExpedition = Character.CurrentExpedition;
            Character.MaxExpedition = Math.Max(Character.MaxExpedition, Character.CurrentExpedition + 1);
            Send(ExpeditionBonus.Build(faith));
            info(new object[] { "StrengthOfFaith", Character.StrengthOfFaith, "Money", Character.Money }.Concat(expeditionFields()).ToArray());
        }

        #endregion

        #region Dragon

        private int dragonCoolingSeconds()
        {
            return Math.Max(0, (int)Math.Ceiling((Character.DragonCoolingEnd - DateTime.Now).TotalSeconds));
        }

        /// <summary>A drawn DragonInfos row's Type and a drawn MonsterGroups group (-1: no rows).</summary>
        private void drawDragon()
        {
            List<JsonElement> dragons = world.Configs.Rows("DragonInfos").ToList();
            List<JsonElement> groups = world.Configs.Rows("MonsterGroups").ToList();
            Character.DragonType = dragons.Count == 0 ? -1 : GameConfigs.Int(dragons[random.Next(dragons.Count)], "Type", -1);
            Character.DragonMonsterGroup = groups.Count == 0 ? -1 : GameConfigs.Int(groups[random.Next(groups.Count)], "GroupID", -1);
        }

        /// <summary>
        /// DragonRequireData: the challenges used today (DragonCommon.DragonChallengeTimes a day),
        /// the seconds passed of the cooling (DragonCommon.DragonCoolTime; all of it when none),
        /// gems won, the dragon and its group.
        /// </summary>
        private void onDragonRequireData(object[] args)
        {
            if (Character == null) return;
            if (Character.DragonUsedTimes < 0)
            {
                Character.DragonUsedTimes = 0;
                drawDragon();
            }
            int seconds = dragonCoolingSeconds(), coolTime = world.Configs.Value("DragonCommon", "DragonCoolTime", 0);
            Send(DragonRecieveData.Build(seconds > 0, coolTime - seconds, Character.DragonUsedTimes, Character.DragonTotalGem, Character.DragonType, Character.DragonMonsterGroup));
            trace("DragonRecieveData", "type " + Character.DragonType + ", used " + Character.DragonUsedTimes + ", cooling " + seconds);
        }

        /// <summary>
        /// VerifyDragonCombatResult(result, attackerDeaths, round): a win (its forces noticed first) pays the dragon's
        /// DragonInfos.Gem and counts a challenge; a new dragon comes with the cooling
        /// (DragonCombatEnd) while challenges are left, else DragonGetReward.
        /// </summary>
        private void onVerifyDragonCombatResult(object[] args)
        {
            JsonElement? dragon = Character == null ? null : configRow("DragonInfos", "Type", Character.DragonType);
            if ((int)args[0] == (int)CombatResult.AttackerWin && dragon.HasValue)
                noticeMonsterForce(Character.DragonMonsterGroup, Character.Level, (float)dragon.Value.GetProperty("StarLevelFactor").GetDouble(), dragon);
            verify((int)args[0], DragonCombatVerifyResult.Build);
            if (Character == null || (int)args[0] != (int)CombatResult.AttackerWin || Character.DragonUsedTimes < 0) return;
            int type = Character.DragonType;
            int gem = world.Configs.Rows("DragonInfos").Where(r => GameConfigs.Int(r, "Type", -2) == type).Select(r => GameConfigs.Int(r, "Gem", 0)).FirstOrDefault();
            Character.Gem += gem;
            Character.DragonTotalGem += gem;
            Character.DragonUsedTimes++;
            if (Character.DragonUsedTimes < world.Configs.Value("DragonCommon", "DragonChallengeTimes", 0))
            {
                drawDragon();
                Character.DragonCoolingEnd = DateTime.Now.AddSeconds(world.Configs.Value("DragonCommon", "DragonCoolTime", 0));
                Send(DragonCombatEnd.Build(Character.DragonType, Character.DragonMonsterGroup));
            }
            else
            {
                Send(DragonGetReward.Build());
            }
            info("Gem", Character.Gem);
        }

        /// <summary>DragonRequireRefresh: another dragon for DragonCommon.DragonRefreshGemCost gems.</summary>
        private void onDragonRequireRefresh(object[] args)
        {
            if (Character == null) return;
            int cost = world.Configs.Value("DragonCommon", "DragonRefreshGemCost", 0);
            if (Character.Gem < cost) return;
            Character.Gem -= cost;
            drawDragon();
            Send(DragonRecieveRefresh.Build(Character.DragonType, Character.DragonMonsterGroup));
            info("Gem", Character.Gem);
        }

        /// <summary>DragonClearCoolingTime: ends the cooling for DragonCommon.DragonClearCoolTimeGemCost gems; the gems go
        /// first, as the panel redraws its gem count on DragonClearCoolingTime.</summary>
        private void onDragonClearCoolingTime(object[] args)
        {
            if (Character == null || dragonCoolingSeconds() == 0) return;
            int cost = world.Configs.Value("DragonCommon", "DragonClearCoolTimeGemCost", 0);
            if (Character.Gem < cost) return;
            Character.Gem -= cost;
            Character.DragonCoolingEnd = DateTime.MinValue;
            info("Gem", Character.Gem);
            Send(DragonClearCoolingTime.Build());
        }

        #endregion

        #region God trial

        /// <summary>The day's goddess: the first GodTrialCommon.MonsterGroups entry (0: none).</summary>
        private int godTrialGoddess()
        {
            foreach (JsonElement row in world.Configs.Rows("GodTrialCommon"))
            {
                JsonElement groups;
                if (row.TryGetProperty("MonsterGroups", out groups) && groups.ValueKind == JsonValueKind.Array && groups.GetArrayLength() > 0)
                    return GameConfigs.Int(groups[0], "GoddessId", 0);
            }
            return 0;
        }

        /// <summary>What the client holds of the adventure modules from the login on (GodTrialInfo has no request).</summary>
        private void pushAdventureInfo()
        {
            Send(GodTrialInfo.Build(Character.GodTrialTimes, Character.GodTrialTopDamage, godTrialGoddess(), Character.GodTrialTimes == 0));
            trace("GodTrialInfo", "times " + Character.GodTrialTimes);
        }

        /// <summary>
        /// VerifyGodTrialCombatResult(result, damage, deaths, round): a win's forces noticed; a fight within
        /// GodTrialCommon.GodTrialChallengeTimes costs its VitalityCost (the first of the day none) and pays experience and
        /// tears of goddess for the damage (Formulas.CalcGodTrialRewardExp, CalcGodTrialRewardTear, as the panel shows
        /// them); GodTrialCombatEnd(damage) follows.
        /// </summary>
        private void onVerifyGodTrialCombatResult(object[] args)
        {
            // The day's goddess's group at GodTrialCommon.MonsterLv, its star factor by Formulas.CalcMonsterStarLevelFactor.
            int level = world.Configs.Value("GodTrialCommon", "MonsterLv", 1), goddess = godTrialGoddess();
            if (Character != null && (int)args[0] == (int)CombatResult.AttackerWin)
                foreach (JsonElement g in world.Configs.Rows("GodTrialCommon").SelectMany(r => r.GetProperty("MonsterGroups").EnumerateArray()).Where(g => prop(g, "GoddessId") == goddess))
                    noticeMonsterForce(prop(g, "MonsterGroup"), level, Formulas.CalcMonsterStarLevelFactor(level), null);
            verify((int)args[0], GodTrialCombatVerifyResult.Build);
            int damage = (int)args[1];
            if (Character == null || Character.GodTrialTimes >= world.Configs.Value("GodTrialCommon", "GodTrialChallengeTimes", 0)) return;
            // The day's first fight is free, as GodTrialInfo tells the client (IsFirstGodTrialChallenge).
            if (Character.GodTrialTimes++ > 0) Character.Vitality -= Math.Min(Character.Vitality, world.Configs.Value("GodTrialCommon", "VitalityCost", 0));
            Character.GodTrialTopDamage = Math.Max(Character.GodTrialTopDamage, damage);
            Send(GodTrialCombatEnd.Build(damage));
            info("Vitality", Character.Vitality);
            give(new Dictionary<RewardType, int> { { RewardType.Exp, Formulas.CalcGodTrialRewardExp(damage) } });
            JsonElement? tear = configRow("Items", "Type", (int)ItemType.TearOfGoddess);
            if (tear.HasValue) setItem(prop(tear.Value, "Id"), Character.Count(prop(tear.Value, "Id")) + Formulas.CalcGodTrialRewardTear(damage));
        }

        #endregion

        #region Titan

        /// <summary>
        /// RequestTitanInfo: the titan fields, the character on the first step of Titan.MapName
        /// until the progress is reset, the progress the teleports taken (the targets held, as the
        /// client counts jumps: Character.JumpTitanStep); the map's teleporters (its EventSteps, the
        /// TitanEvents row of type Teleport, open: the stage shows them and jumps from them); the
        /// titan formation, what its own side has left (TitanConsumeInfo of the character and its
        /// pets) and the opponent met on the map, if any; then TitanInfoEnd.
        /// </summary>
        private void onRequestTitanInfo(object[] args)
        {
            if (Character == null) return;
            if (Character.CurrentTitanStep < 0) startTitan();
            Dictionary<int, int> teleports = titanTeleports();
            info("MaxTitanResetTimes", world.Configs.Value("Titan", "MaxResetTimesPerDay", 0), "TitanResetTimes", Character.TitanResetTimes,
                "CurrentTitanStep", Character.CurrentTitanStep, "OccupiedTitanSteps", Character.OccupiedTitanSteps.ToArray(),
                "TitanRewardTakenSteps", Character.TitanRewardTakenSteps.ToArray(), "IsFirstTitanCombat", Character.OccupiedTitanSteps.Count <= 1, "TitanProgress", Character.OccupiedTitanSteps.Count(teleports.ContainsValue),
                "Feat", Character.Feat);
            int teleport = world.Configs.Rows("TitanEvents").Where(r => GameConfigs.Int(r, "EventType", -1) == (int)MissionEventType.Teleport).Select(r => GameConfigs.Int(r, "ID", -1)).FirstOrDefault();
            Send(TitanEventsInfo.Build(teleports.Keys.ToDictionary(step => step, step => teleport)));
            Send(TitanEventStatusesInfo.Build(teleports.Keys.ToDictionary(step => step, step => MissionEventStatus.Opened)));
            Send(FormationForTitan.Build(formation("titan")));
            foreach (string uid in new[] { Character.UID }.Concat(Character.Pets.Select(p => p.UID))) Send(Message.TitanConsumeInfo.Build(uid, titanConsume(uid)));
            CharacterState opponent = Character.TitanOpponent == null ? null : byUID(Character.TitanOpponent);
            if (opponent != null) sendTitanOpponent(opponent);
            Send(TitanInfoEnd.Build());
            trace("TitanInfoEnd");
        }

        /// <summary>The MissionMaps row of Titan.MapName.</summary>
        private JsonElement? titanMap()
        {
            string map = world.Configs.Rows("Titan").Select(r => GameConfigs.Str(r, "MapName")).FirstOrDefault();
            return world.Configs.Rows("MissionMaps").Where(r => GameConfigs.Str(r, "MapName") == map).Cast<JsonElement?>().FirstOrDefault();
        }

        /// <summary>The titan map's teleporters: event step -> teleport target (its EventSteps).</summary>
        private Dictionary<int, int> titanTeleports()
        {
            JsonElement? mapRow = titanMap();
            return mapRow.HasValue ? mapRow.Value.GetProperty("EventSteps").EnumerateArray()
                .ToDictionary(e => GameConfigs.Int(e, "EventStep", -1), e => GameConfigs.Int(e, "TeleportTarget", -1)) : new Dictionary<int, int>();
        }

        private void startTitan()
        {
            JsonElement? mapRow = titanMap();
            Character.CurrentTitanStep = mapRow.HasValue ? GameConfigs.Int(mapRow.Value, "FirstStep", 0) : 0;
            Character.OccupiedTitanSteps = new List<int> { Character.CurrentTitanStep };
            Character.TitanOpponent = null;
            Character.TitanConsumes.Clear();
            Character.TitanRewards.Clear();
            Character.TitanRewardTakenSteps.Clear();
            Character.Formations.Remove("titan");
        }

        /// <summary>The HP and rage a titan fighter has left (untouched until its first fight).</summary>
        private Base.TitanConsumeInfo titanConsume(string uid)
        {
            Base.TitanConsumeInfo consume;
            return Character.TitanConsumes.TryGetValue(uid, out consume) ? consume : new Base.TitanConsumeInfo();
        }

        /// <summary>ResetTitanProgress: back to the first step, Titan.MaxResetTimesPerDay times.</summary>
        private void onResetTitanProgress(object[] args)
        {
            if (Character == null || Character.TitanResetTimes >= world.Configs.Value("Titan", "MaxResetTimesPerDay", 0)) return;
            Character.TitanResetTimes++;
            startTitan();
            Send(ResetTitanProgress.Build());
            onRequestTitanInfo(args);
        }

        /// <summary>
        /// TitanMoveStep(step), an offline operation: the step is held; reaching a beaten opponent's
        /// step pays its reward, as the client pays it (Character.takeTitanStepReward).
        /// </summary>
        private void onTitanStep(object[] args)
        {
            if (Character == null || Character.CurrentTitanStep < 0) return;
            Character.CurrentTitanStep = (int)args[0];
            if (Character.TitanRewards.Count == 0 || !Character.OccupiedTitanSteps.Contains(Character.CurrentTitanStep)) return;
            give(Character.TitanRewards, true);
            Character.TitanRewards.Clear();
            Character.TitanRewardTakenSteps.Add(Character.CurrentTitanStep);
        }

        /// <summary>
        /// TitanJumpStep(step), an offline operation: from a teleporter the hero lands on its target,
        /// which is held.
        /// </summary>
        private void onTitanJumpStep(object[] args)
        {
            int target;
            if (Character == null || Character.CurrentTitanStep < 0 || !titanTeleports().TryGetValue((int)args[0], out target)) return;
            Character.CurrentTitanStep = target;
            if (!Character.OccupiedTitanSteps.Contains(target)) Character.OccupiedTitanSteps.Add(target);
        }

        /// <summary>
        /// VerifyTitanCombatResult(step, result, attackerDeaths, defenderDeaths, round, consumes): the
        /// fighters' HP and rage left are kept (a fallen one leaves the formation); the opponent on
        /// the step is beaten by a win or by a draw (both sides fallen, as TitanCore counts it), the
        /// step is held and the reward of the n-th beaten opponent (Formulas.CalcTitanMoneyReward,
        /// CalcTitanFeatReward) is told before the verify result, to be paid on the step; a loss or
        /// leaving the fight beats no one.
        /// </summary>
        private void onVerifyTitanCombatResult(object[] args)
        {
            int step = (int)args[0], result = (int)args[1];
            if (Character != null && Character.CurrentTitanStep >= 0)
            {
                foreach (var consume in (Dictionary<string, Base.TitanConsumeInfo>)args[5])
                {
                    Character.TitanConsumes[consume.Key] = consume.Value;
                    // A fallen fighter leaves the titan formation, as the client takes it out (Character.UpdateTitanConsume).
                    if (!consume.Value.Alive) formation("titan").Remove(consume.Key);
                }
                if ((result == (int)CombatResult.AttackerWin || result == (int)CombatResult.DrawGame) && !Character.OccupiedTitanSteps.Contains(step))
                {
                    Character.OccupiedTitanSteps.Add(step);
                    Character.TitanOpponent = null;
                    // The first step and the teleporters' targets (held by a jump) hold no opponent.
                    int beaten = Character.OccupiedTitanSteps.Count - 1 - Character.OccupiedTitanSteps.Count(titanTeleports().ContainsValue);
                    Character.TitanRewards[RewardType.Money] = Formulas.CalcTitanMoneyReward(beaten);
                    if (Formulas.CalcTitanFeatReward(beaten) > 0) Character.TitanRewards[RewardType.Feat] = Formulas.CalcTitanFeatReward(beaten);
                    Send(TitanPropRewardsInfo.Build(Character.TitanRewards));
                }
            }
            verify(result, TitanCombatVerifyResult.Build);
        }

        /// <summary>
        /// RequestTitanOpponent: the opponent met on the map is another character of the World,
        /// fresh (a new copy per step), kept until beaten or reset; RequestTitanOpponentFailed when
        /// there is no other.
        /// </summary>
        private void onRequestTitanOpponent(object[] args)
        {
            if (Character == null) return;
            CharacterState opponent = Character.TitanOpponent == null ? null : byUID(Character.TitanOpponent);
            if (opponent == null)
            {
                opponent = pickOpponents(1, c => true).FirstOrDefault();
                if (opponent == null)
                {
                    Send(RequestTitanOpponentFailed.Build());
                    trace("RequestTitanOpponentFailed");
                    return;
                }
                Character.TitanOpponent = opponent.UID;
                Character.TitanConsumes.Remove(opponent.UID);
            }
            sendTitanOpponent(opponent);
        }

        /// <summary>
        /// The opponent as the client builds its combatant: its fields (as PVP sends them, with the
        /// critical damage and force), its role's skills at its levels, its PVP guard formation (alone in
        /// cell 2, as the PVP opponent; no pets, so no pet infos) and what it has left.
        /// </summary>
        private void sendTitanOpponent(CharacterState opponent)
        {
            Send(TitanOpponentInfo.Build(opponentFields(opponent).Concat(new object[] { "CriticalHitDamage", Formulas.CalcCharacterCriticalHitDamage() }).ToArray()));
            Dictionary<int, int> skills = world.Configs.Rows("CharacterSkills").Where(r => GameConfigs.Int(r, "Role", -1) == (int)opponent.Role)
                .SelectMany(r => new[] { "NormalSkills", "UniqueSkills", "PassiveSkills" }.SelectMany(key => r.GetProperty(key).EnumerateArray()))
                .Select(id => id.GetInt32()).Distinct().ToDictionary(id => id, opponent.SkillLevel);
            Send(TitanOpponentSkillsInfo.Build(opponent.UID, skills));
            Send(TitanOpponentFormationForPVPGuard.Build(new Dictionary<string, int> { { opponent.UID, 2 } }));
            Send(TitanOpponentConsumeInfo.Build(opponent.UID, titanConsume(opponent.UID)));
            trace("TitanOpponentInfo, TitanOpponentSkillsInfo, TitanOpponentFormationForPVPGuard, TitanOpponentConsumeInfo", opponent.Name);
        }

        /// <summary>ChangeTitanFormation({heroUID: cell}), an offline operation: kept and confirmed.</summary>
        private void onChangeTitanFormation(object[] args)
        {
            if (Character == null) return;
            changeFormation("titan", (Dictionary<string, int>)args[0]);
            Send(ChangeTitanFormationSucceeded.Build());
        }

        #endregion

        #region Elite missions, clean-up

        /// <summary>
        /// BuyEliteMissionChallengeTimes(stage): clears the stage's challenge record for
        /// Formulas.CalcCostForResetingEliteMission(resets so far) gems.
        /// </summary>
        private void onBuyEliteMissionChallengeTimes(object[] args)
        {
            if (Character == null) return;
            int stage = (int)args[0];
            int resets;
            Character.EliteResetTimes.TryGetValue(stage, out resets);
            int cost = Formulas.CalcCostForResetingEliteMission(resets);
            bool ok = Character.Gem >= cost;
            if (ok)
            {
                Character.Gem -= cost;
                Character.EliteResetTimes[stage] = resets + 1;
                Character.EliteChallengeRecords.Remove(stage);
            }
            info("Gem", Character.Gem);
            // The client clears the stage's record and counts the reset itself (Character.BuyEliteMissionChallengeTimesResult).
            Send(BuyEliteMissionChallengeTimesResult.Build(stage, ok));
        }

        /// <summary>
        /// VerifyEliteMissionCombatResult(stage, result, deaths, round): a win's forces noticed; a win within the stage's
        /// Common.ChallengeTimesPerEliteMission costs Common.VitalityCostPerEliteMission, counts a
        /// challenge, passes the stage (MaxEliteMission), meets its CompleteEliteMission goal (Goal1-3
        /// of its EliteMissions row are indexes of EliteMission.goalType, that one 9; goal i is bit i
        /// of EliteMissionGoalsCompleteInfo[stage]) and pays Formulas.CalcEliteMissionRewardExp
        /// (EliteMissionBonus, which the client adds itself).
        /// </summary>
        private void onVerifyEliteMissionCombatResult(object[] args)
        {
            int stage = (int)args[0], done = 0;
            // The stage's boss group (MissionEnemyGroups) at its EliteMissions level and star factor (else Formulas.CalcMonsterStarLevelFactor).
            JsonElement? elite = configRow("EliteMissions", "Stage", stage), enemies = configRow("MissionEnemyGroups", "MissionStage", stage);
            if (Character != null && (int)args[1] == (int)CombatResult.AttackerWin && elite.HasValue && enemies.HasValue)
            {
                float star = (float)elite.Value.GetProperty("StarLevelFactor").GetDouble();
                noticeMonsterForce(prop(enemies.Value, "BossGroup"), prop(elite.Value, "Level"), star > 0 ? star : Formulas.CalcMonsterStarLevelFactor(prop(elite.Value, "Level")), elite);
            }
            if (Character != null) Character.EliteChallengeRecords.TryGetValue(stage, out done);
            bool counted = Character != null && (int)args[1] == (int)CombatResult.AttackerWin && done < world.Configs.Value("Common", "ChallengeTimesPerEliteMission", 0);
            // The bonus comes first: the battlefield's reward panel opens on the verification with the bonus it holds.
            var props = new Dictionary<RewardType, int> { { RewardType.Exp, Formulas.CalcEliteMissionRewardExp(stage) } };
            if (counted)
            {
                Send(EliteMissionBonus.Build(props, new Dictionary<int, int>()));
                give(props, true);
            }
            verify((int)args[1], EliteMissionCombatVerifyResult.Build);
            if (!counted) return;
            Character.EliteChallengeRecords[stage] = done + 1;
            Character.Vitality -= Math.Min(Character.Vitality, world.Configs.Value("Common", "VitalityCostPerEliteMission", 0));
            Character.MaxEliteMission = Math.Max(Character.MaxEliteMission, stage + 1);
            JsonElement row = world.Configs.Rows("EliteMissions").FirstOrDefault(r => GameConfigs.Int(r, "Stage", -1) == stage);
            int[] goals = new[] { 1, 2, 3 }.Select(n => row.ValueKind == JsonValueKind.Object ? GameConfigs.Int(row, "Goal" + n, 0) : 0).Where(goal => goal > 0).ToArray();
            if (Character.EliteGoalsCompleteInfo.Length <= stage) Array.Resize(ref Character.EliteGoalsCompleteInfo, stage + 1);
            for (int i = 0; i < goals.Length; i++) if (goals[i] == 9) Character.EliteGoalsCompleteInfo[stage] |= 1 << i;
            info("Vitality", Character.Vitality, "MaxEliteMission", Character.MaxEliteMission, "EliteMissionGoalsCompleteInfo", Character.EliteGoalsCompleteInfo);
        }

        /// <summary>
        /// CleanUpMission(mission, times): a passed mission swept times times for
        /// Common.VitalityCostPerMission each; the step rewards (Formulas.CalcTotalMissionStepReward)
        /// and the mission's Drop items (one of each, as its final step gives them) are given per run.
        /// </summary>
        private void onCleanUpMission(object[] args)
        {
            if (Character == null) return;
            int mission = (int)args[0], times = (int)args[1];
            int cost = times * world.Configs.Value("Common", "VitalityCostPerMission", 0);
            if (mission >= Character.MaxMission || times <= 0 || times > world.Configs.Value("Common", "MaxMissionCleanUpTimes", 0) || Character.Vitality < cost) return;
            Character.Vitality -= cost;
            var props = new Dictionary<RewardType, int>
            {
                { RewardType.Exp, times * Formulas.CalcTotalMissionStepReward(RewardType.Exp, mission) },
                { RewardType.Money, times * Formulas.CalcTotalMissionStepReward(RewardType.Money, mission) }
            };
            Dictionary<int, int> items = world.Configs.Drops(mission).GroupBy(item => item).ToDictionary(g => g.Key, g => g.Count() * times);
            info("Vitality", Character.Vitality);
            Send(CleanUpMissionResult.Build(mission, props, items));
            trace("CleanUpMissionResult", mission + " x" + times);
            give(props);
            giveItems(items);
        }

        /// <summary>
        /// CleanUpEliteMission(stage, times): the same for a passed elite stage, within its
        /// Common.ChallengeTimesPerEliteMission, Formulas.CalcEliteMissionRewardExp per run.
        /// </summary>
        private void onCleanUpEliteMission(object[] args)
        {
            if (Character == null) return;
            int stage = (int)args[0], times = (int)args[1];
            int done;
            Character.EliteChallengeRecords.TryGetValue(stage, out done);
            int cost = times * world.Configs.Value("Common", "VitalityCostPerEliteMission", 0);
            if (stage >= Character.MaxEliteMission || times <= 0 || done + times > world.Configs.Value("Common", "ChallengeTimesPerEliteMission", 0) || Character.Vitality < cost) return;
            Character.Vitality -= cost;
            Character.EliteChallengeRecords[stage] = done + times;
            var props = new Dictionary<RewardType, int> { { RewardType.Exp, times * Formulas.CalcEliteMissionRewardExp(stage) } };
            info("Vitality", Character.Vitality);
            Send(CleanUpEliteMissionResult.Build(stage, times, props, new Dictionary<int, int>()));
            trace("CleanUpEliteMissionResult", stage + " x" + times);
            give(props, true);
        }

        #endregion
    }
}
