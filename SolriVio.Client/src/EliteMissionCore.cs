/*
 * Indexes elite-mission configs by stage, by section and by boss monster, and runs an
 * elite-mission combat from setup to online verification. Init must run once, after ConfigManager,
 * MissionCore, MonsterCore, ItemCore and ConfigCore can answer; it fills the lookup dictionaries
 * that most getters read. StartCombat builds and tunes the boss-group monsters, records the stage
 * and the monsters, and starts a CombatCore combat. VerifyCombatResult sends the finished summary
 * as an online operation. The verify command's event then returns a flag, which the private
 * handler uses to credit a win, reset the stage, dispose the combat and notify listeners.
 */
using System.Collections.Generic;
using SolriVio.RoundCombat;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client {
    /// <summary>
    /// Simple data holder with an experience value and a drops array; Drops stays null until
    /// something assigns it.
    /// </summary>
    public class EliteMissionRewardInfo {
        public int Exp;
        public int[] Drops;
    }

    public class EliteMissionCore {
        /// <summary>
        /// Created eagerly, and its constructor subscribes to the verify command, so the handler is
        /// attached as soon as this class is first used.
        /// </summary>
        private static readonly EliteMissionCore _instance = new EliteMissionCore ();
        public event System.Action<bool> OnEliteMissionCombatVerified;
        /// <summary>
        /// Copied from the common config at the end of Init, and 0 before that.
        /// </summary>
        private int challengeTimesPerEliteMission;

        /// <summary>
        /// Holds the stage of the combat in progress, and -1 when there is none. StartCombat sets
        /// it, and the verify handler resets it after the result comes back.
        /// </summary>
        private int combatStage;

        /// <summary>
        /// Keyed by stage. Init uses Dictionary.Add, so a duplicate stage in the config throws.
        /// </summary>
        private Dictionary<int, EliteMission> eliteMissionConfigs;
        /// <summary>
        /// Maps a section to its elite configs, in config order until
        /// GetEliteMissionConfigsBySection sorts the list in place.
        /// </summary>
        private Dictionary<int, List<EliteMission>> sectionToEliteMissionConfigs;
        /// <summary>
        /// Maps a stage to its boss group id. StartCombat uses this map only to check that the
        /// stage is known.
        /// </summary>
        private Dictionary<int, int> enemyGroups;
        /// <summary>
        /// Maps a stage to its goal names, with any parenthesised argument removed; for example
        /// "SeckillBoss(3)" is stored as "SeckillBoss".
        /// </summary>
        private Dictionary<int, List<string>> eliteMissionGoalAliases;
        /// <summary>
        /// Maps a stage to the round number taken from its first SeckillBoss goal; later
        /// SeckillBoss goals for the same stage are ignored.
        /// </summary>
        private Dictionary<int, int> eliteMissionBossRounds;
        /// <summary>
        /// Reverse index from a boss monster id to every elite stage where that monster is the
        /// boss.
        /// </summary>
        private Dictionary<int, List<int>> dropsSource;
        /// <summary>
        /// The monsters generated by the last StartCombat, kept so they can be disposed before
        /// verification.
        /// </summary>
        private List<Monster> combatMonsters;

        public static EliteMissionCore Instance {
            get {
                return _instance;
            }
        }

        public int ChallengeTimesPerEliteMission {
            get { return challengeTimesPerEliteMission; }
            private set { challengeTimesPerEliteMission = value; }
        }

        public int CombatStage {
            get { return combatStage; }
            private set { combatStage = value; }
        }

        public EliteMissionCore () {
            eliteMissionConfigs = new Dictionary<int, EliteMission> ();
            sectionToEliteMissionConfigs = new Dictionary<int, List<EliteMission>> ();
            enemyGroups = new Dictionary<int, int> ();
            eliteMissionGoalAliases = new Dictionary<int, List<string>>();
            eliteMissionBossRounds = new Dictionary<int, int>();
            dropsSource = new Dictionary<int, List<int>>();
            // -1 marks that no elite combat is in progress.
            CombatStage = -1;

            // A static event that is never unsubscribed here, so this instance handles every
            // elite-mission verify command.
            Command.EliteMissionCombatVerifyResult.OnExecute += handleOnVerifyEliteMissionCombatResult;
        }

        /// <summary>
        /// Builds every lookup map from the EliteMission config array. Calling it a second time
        /// throws, because Dictionary.Add rejects stages that were already stored.
        /// </summary>
        public void Init () {
            EliteMission[] eliteMissionConfigArray = ConfigManager.Instance.GetConfig<EliteMission[]> ();
            foreach(EliteMission eliteMissionConfig in eliteMissionConfigArray) {
                int stage = eliteMissionConfig.Stage;
                eliteMissionConfigs.Add (stage, eliteMissionConfig);
                int bossWavegroupID = MissionCore.Instance.GetBossGroup (eliteMissionConfig.Stage);
                enemyGroups.Add (eliteMissionConfig.Stage, bossWavegroupID);
                int section = MissionCore.Instance.GetMissionSection (eliteMissionConfig.Stage);
                // A section's list is created the first time one of its stages appears.
                if (!sectionToEliteMissionConfigs.ContainsKey (section)) {
                    sectionToEliteMissionConfigs.Add (section, new List<EliteMission> ());
                }
                sectionToEliteMissionConfigs [section].Add (eliteMissionConfig);
                List<string> goalAliases = new List<string>();
                foreach(string goalAlias in eliteMissionConfig.GoalAliases) {
                    // Splitting on '(' leaves the goal name in the first part. For example
                    // "SeckillBoss(3)" gives ["SeckillBoss", "3)"]; splitting the second part on
                    // ')' then leaves "3", so round 3 is stored. A SeckillBoss goal without a
                    // number in parentheses throws here.
                    string[] goalParts = goalAlias.Split('(');
                    goalAliases.Add(goalParts[0]);
                    if(goalParts[0] == "SeckillBoss") {
                        int round = System.Convert.ToInt32(goalParts[1].Split(')')[0]);
                        if(!eliteMissionBossRounds.ContainsKey(stage)) {
                            eliteMissionBossRounds.Add(stage, round);
                        }
                    }
                }
                eliteMissionGoalAliases.Add(stage, goalAliases);

                // This pass runs inside the outer loop and revisits every config stored so far.
                // The Contains check keeps each stage listed once per monster, so the final map
                // matches a single pass. A group with no boss gives -1 and is skipped.
                foreach(KeyValuePair<int, EliteMission> pair in eliteMissionConfigs) {
                    int eliteMissionStage = pair.Value.Stage;
                    int groupIndex = MissionCore.Instance.GetBossGroup(eliteMissionStage);
                    int monsterId = MonsterCore.Instance.GetBossMonsterIDForGroup(groupIndex);
                    if(monsterId != -1) {
                        if(!dropsSource.ContainsKey(monsterId)) {
                            dropsSource.Add(monsterId, new System.Collections.Generic.List<int>());
                        }

                        if(!dropsSource[monsterId].Contains(eliteMissionStage)) {
                            dropsSource[monsterId].Add(eliteMissionStage);
                        }
                    }
                }
            }

            // Read once after all configs are indexed.
            ChallengeTimesPerEliteMission = ConfigCore.Instance.CommonConfig.ChallengeTimesPerEliteMission;
        }

        /// <summary>
        /// Returns null for an unknown stage, and callers that dereference the result must check
        /// for it.
        /// </summary>
        public EliteMission GetEliteMissionConfig (int stage) {
            if (!eliteMissionConfigs.ContainsKey (stage)) {
                return null;
            }

            return eliteMissionConfigs [stage];
        }

        public int GetMonsterGroup (int stage) {
            return MissionCore.Instance.GetBossGroup (stage);
        }

        /// <summary>
        /// Returns null when the monster is the boss of no elite stage. Otherwise it returns the
        /// stored list itself, so changing that list changes the index.
        /// </summary>
        public List<int> GetEliteMissions(int monsterId) {
            if(!dropsSource.ContainsKey(monsterId)) {
                return null;
            }
            
            return dropsSource[monsterId];
        }

        /// <summary>
        /// Uses the elite config's own Drop list when it has one, and otherwise the normal
        /// mission's drops; the hero soul id is appended last. For example, an empty Drop list,
        /// mission drops {101, 102} and soul 900 give {101, 102, 900}. The stage must be a known
        /// elite stage, because config is dereferenced without a null check.
        /// </summary>
        public List<int> GetEliteMissionDropItems (int stage) {
            List<int> dropList = new List<int> ();
            EliteMission config = GetEliteMissionConfig(stage);
            if(config.Drop == null || config.Drop.Length == 0) {
                Mission mission = MissionCore.Instance.GetMissionInfoByStage (stage);
                dropList.AddRange(mission.Drop);
            } else {
                dropList.AddRange(config.Drop);
            }
			
            int soulID = GetDropSoulOfHeroID (stage);
            if (soulID != -1) {
                dropList.Add (soulID);
            } 
            return dropList;
        }

        /// <summary>
        /// Prefers the config's SoulOfHero when ItemCore classifies that item as a SoulOfHero.
        /// Otherwise it derives the soul from the stage's boss monster, returning -1 when the boss
        /// group has no boss. An unknown stage skips straight to the boss lookup.
        /// </summary>
        public int GetDropSoulOfHeroID (int stage) {
            EliteMission config = GetEliteMissionConfig (stage);
            if (config != null && ItemCore.Instance.GetItemType(config.SoulOfHero) == ItemType.SoulOfHero) {
                return config.SoulOfHero;
            }

            int bossGroupIndex = MissionCore.Instance.GetBossGroup (stage);
            int bossMonsterID = MonsterCore.Instance.GetBossMonsterIDForGroup (bossGroupIndex);

            if (bossMonsterID == -1) {
                return -1;
            }

            return ItemCore.Instance.GetSoulOfHeroItemID (bossMonsterID);
        }

        /// <summary>
        /// Returns one stage list per section, with sections in ascending order and stages
        /// ascending within each. For example, section 2 holding stages 12 and 11 and section 1
        /// holding stage 3 give [[3], [11, 12]].
        /// </summary>
        public List<List<int>> GetStageListOfAllSections() {
            List<List<int>> stageListOfAllSections = new System.Collections.Generic.List<List<int>>();

            List<int> sectionList = GetSectionList ();
            foreach (int section in sectionList) {
                List<EliteMission> eliteMissionList = GetEliteMissionConfigsBySection(section);
                List<int> stageListOfSection = new List<int> ();
                foreach (EliteMission eliteMission in eliteMissionList) {
                    stageListOfSection.Add (eliteMission.Stage);
                }
                stageListOfAllSections.Add (stageListOfSection);
            }

            return stageListOfAllSections;
        }

        // remember called ordered by stage
        public List<EliteMission> GetEliteMissionConfigsBySection (int section) {
            if (!sectionToEliteMissionConfigs.ContainsKey (section)) {
                return new List<EliteMission>();   
            }

            List<EliteMission> eliteMissions = sectionToEliteMissionConfigs [section];
            eliteMissions.Sort (delegate(EliteMission a, EliteMission b) {
                return a.Stage.CompareTo (b.Stage);
            });

            return eliteMissions;
        }

        /// <summary>
        /// Returns the stored list, or a new empty list for a stage with no goals indexed.
        /// </summary>
        public List<string> GetEliteMissionGoalAliases(int missionStage) {
            if (!eliteMissionGoalAliases.ContainsKey(missionStage)) {
                return new List<string>();
            }

            return eliteMissionGoalAliases[missionStage];
        }

        /// <summary>
        /// Returns 0 when the stage has no SeckillBoss goal.
        /// </summary>
        public int GetEliteBossRound(int mission) {
            if (!eliteMissionBossRounds.ContainsKey(mission)) {
                return 0;
            }
            return eliteMissionBossRounds[mission];
        }

        // rember ordered
        public List<int> GetSectionList () {
            // Copies the section keys into a new list, so sorting it leaves the dictionary
            // untouched.
            List<int> sectionList = new List<int> (sectionToEliteMissionConfigs.Keys);
            sectionList.Sort ();

            return sectionList;
        }

        /// <summary>
        /// Returns an empty string for an unknown stage.
        /// </summary>
        public string GetEliteMissionMapName (int stage) {
            if (!eliteMissionConfigs.ContainsKey (stage)) {
                return string.Empty;   
            }

            return eliteMissionConfigs [stage].MapName;
        }

        public string GetEliteMissionName (int stage) {
            return MissionCore.Instance.GetMissionNameByStage (stage);
        }

        public int GetEliteMissionSection (int stage) {
            return Client.MissionCore.Instance.GetMissionSection(stage);
        }

        // We only allow the mission combat won elite missions
        public int GetUnlockedEliteMission (int maxMissionStage, int maxEliteMissionStage) {
            // Takes the smaller of the formula's stage and the highest elite stage, then clamps
            // the result to at least 0. For example, a formula value of 7 with a maximum of 5
            // gives 5, and a formula value of -2 gives 0.
            int result = System.Math.Min (Formulas.CalcUnlockedEliteMissionStage (maxMissionStage), maxEliteMissionStage);

            if (result < 0) {
                result = 0;
            }

            return result;
        }

        public int GetBossMonsterID (int stage) {
            int groupIndex = GetMonsterGroup (stage);
            return MonsterCore.Instance.GetBossMonsterIDForGroup (groupIndex);
        }

        /// <summary>
        /// The level comes from the config, and is 0 for an unknown stage. The star factor is the
        /// config's value if it is positive, and otherwise comes from the level formula. Both
        /// values are passed twice, so each pair of arguments gets the same value.
        /// </summary>
        public List<Monster> GenerateEliteMissionMonsters (int stage) {
            int groupIndex = GetMonsterGroup (stage);
            int monsterLevel = getMonsterLevel (stage);
            float monsterStarLevelFactor = getMonsterStarLevelFactor (stage, monsterLevel);

            List<Monster> monsterList = MonsterCore.Instance.GenerateBossGroupMonsters (
                                            groupIndex, monsterLevel, monsterLevel, monsterStarLevelFactor, monsterStarLevelFactor);
            return monsterList;
        }

        /// <summary>
        /// An unknown stage returns silently and leaves CombatStage and the stored monsters
        /// unchanged.
        /// </summary>
        public void StartCombat (int stage) {
            if (!enemyGroups.ContainsKey (stage)) {
                return;   
            }

            List<Monster> monsterList = GenerateEliteMissionMonsters (stage);

            int bossInitialRage = getBossRageByMission(stage);
            int normalMonsterInitialRage = getMaxNormalRageByMission(stage);
            foreach (Monster monster in monsterList) {
                // Bosses have their attack and HP scaled by the stage factors, which default to
                // 1.0, and are given the stage's boss rage. Other monsters get a formula value
                // derived from the stage's maximum normal rage.
                if (monster.IsBoss) {
                    monster.AdjustAttack (getBossAttackAdjustFactor (stage));
                    monster.AdjustHp (getBossHpAdjustFactor (stage));
                    monster.AdjustInitialRage (bossInitialRage);
                } else {
                    monster.AdjustInitialRage (Formulas.CalcMonsterInitialRage (normalMonsterInitialRage));
                }
            }

            // The stage and monsters are recorded before the combat starts, because verification
            // later reads combatStage and disposes these monsters.
            CombatStage = stage;
            combatMonsters = monsterList;
            List<CombatActor> attackers = GameWorld.Instance.CurrentCharacter.GetCombatants (CombatSource.EliteMission);
            List<CombatActor> defenders = MonsterCore.Instance.GenerateCombatActors (monsterList);

            // The direct indexer cannot miss here, because Init fills enemyGroups and
            // eliteMissionConfigs with the same stages.
            EliteMission config = eliteMissionConfigs[stage];
            string combatMap = Base.Utils.RemoveSuffixNumbers (config.MapName);

            CombatCore.Instance.StartCombat (attackers, defenders, CombatSource.EliteMission, combatMap, true);
        }

        /// <summary>
        /// Does nothing unless a combat exists and has finished. The message carries the stage, the
        /// result as an int, the attacker death count and the last round.
        /// </summary>
        public void VerifyCombatResult () {
            ManualRoundCombat roundCombat = CombatCore.Instance.CurrentCombatOb;
            if (roundCombat == null) {
                return;
            }

            if (!roundCombat.IsFinished) {
                return;
            }

            disposeCombatMonsters ();
            byte[] message = Message.VerifyEliteMissionCombatResult.Build(
                combatStage, (int)roundCombat.CombatSummary.Result, roundCombat.CombatSummary.AttackerDeathCount, roundCombat.CombatSummary.LastRound);
            OperationCore.Instance.DoOnlineOperation (OperationType.VerifyEliteMissionCombat, message);
        }

        // called when mission combat result verified
        private void handleOnVerifyEliteMissionCombatResult (bool verifyResult) {
            // The pending online operation is completed first, whatever the flag says.
            OperationCore.Instance.CompleteOnlineOperation (OperationType.VerifyEliteMissionCombat);

            // The win is applied from the local summary once the server has verified it.
            if (verifyResult && CombatCore.Instance.CurrentCombatOb.CombatSummary.Result == CombatResult.AttackerWin) {
                GameWorld.Instance.CurrentCharacter.DoWhenEliteMissionCombatWon (combatStage);
            }
            // The stage is reset before the combat is disposed, so a listener never sees a stale
            // stage.
            combatStage = -1;

            // Needs CurrentCombatOb to still exist at this point, because the win check just above
            // read its summary.
            CombatCore.Instance.DisposeCurrentCombatOb ();

            // Listeners are told only after all cleanup, so they observe no combat in progress.
            if (OnEliteMissionCombatVerified != null) {
                OnEliteMissionCombatVerified (verifyResult);
            }
        }

        /// <summary>
        /// Returns 0 for an unknown stage.
        /// </summary>
        private int getMonsterLevel (int stage) {
            if (!eliteMissionConfigs.ContainsKey (stage)) {
                return 0;
            }

            return eliteMissionConfigs [stage].Level;
        }

        /// <summary>
        /// Falls back to 1.0 for an unknown stage or a factor of zero or less. For example, 0 gives
        /// 1.0 and 1.5 gives 1.5.
        /// </summary>
        private float getBossAttackAdjustFactor (int stage) {
            if (!eliteMissionConfigs.ContainsKey (stage)) {
                return 1.0f;
            }

            if (eliteMissionConfigs [stage].BossAttackAdjustFactor <= 0) {
                return 1.0f;
            }

            return eliteMissionConfigs [stage].BossAttackAdjustFactor;
        }

        /// <summary>
        /// Same fallback rule as the attack factor: 1.0 unless the config gives a positive value.
        /// </summary>
        private float getBossHpAdjustFactor (int stage) {
            if (!eliteMissionConfigs.ContainsKey (stage)) {
                return 1.0f;
            }

            if (eliteMissionConfigs [stage].BossHpAdjustFactor <= 0) {
                return 1.0f;
            }

            return eliteMissionConfigs [stage].BossHpAdjustFactor;

        }

        /// <summary>
        /// A configured factor of zero or less, or an unknown stage, falls through to the
        /// level-based formula.
        /// </summary>
        private float getMonsterStarLevelFactor (int stage, int monsterLevel) {
            float starLevelFactor = 0.0f;
            if (eliteMissionConfigs.ContainsKey (stage)) {
                starLevelFactor = eliteMissionConfigs[stage].StarLevelFactor;
            }

            if (starLevelFactor > 0) {
                return starLevelFactor;
            }

            return Formulas.CalcMonsterStarLevelFactor (monsterLevel);
        }

        private int getBossRageByMission(int mission) {
            return MissionCore.Instance.GetBossRageByMission(mission);
        }

        private int getMaxNormalRageByMission(int mission) {
            return MissionCore.Instance.GetMaxNormalRageByMission(mission);
        }

        /// <summary>
        /// Disposes each monster from the last StartCombat.
        /// </summary>
        private void disposeCombatMonsters () {
            foreach (Monster monster in combatMonsters) {
                monster.Dispose ();
            }
        }
    }
}
