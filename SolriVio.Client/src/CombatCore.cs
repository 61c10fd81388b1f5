/*
 * Holds one shared instance that loads battlefield sizes, per-camp formation coordinates,
 * per-source round limits and the skill table from ConfigManager, then runs at most one
 * ManualRoundCombat at a time. Init must fill these lookups before StartCombat,
 * GetCombatantPosition or GetCombatMaxRound are used. StartCombat builds the combat from the named
 * battlefield's width and height, wires a finish handler and starts it. The slot stays taken until
 * DisposeCurrentCombatOb runs after the combat reports IsFinished.
 */
using System;
using System.Collections.Generic;
using SolriVio.Client.Config;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.Client
{
    public class CombatCore
    {
        /// <summary>
        /// 战场配置信息
        /// </summary>
        private Dictionary<string, Battlefield> allBattlefields;

        /// <summary>
        /// 阵型配置信息
        /// </summary>
        private Dictionary<CampType, Dictionary<int, PointF>> allFormationPositions;

        /// <summary>
        /// key: CombatSource value: 最大回合数
        /// </summary>
        private Dictionary<CombatSource, CombatMaxRound> allCombatMaxRounds;

        /// <summary>
        /// 当前战斗
        /// </summary>
        private ManualRoundCombat currentCombatOb;

        public RoundCombat.Config.Skill[] SkillsConfig;

        /// <summary>
        /// Raised only when a combat ends in CombatResult.DefenserWin and force comparison was
        /// requested. The attacker list's team force is passed first and the defender list's
        /// second.
        /// </summary>
        public event Action<TeamForce, TeamForce> OnCombatFailed;

        private static readonly CombatCore instance = new CombatCore();

        public static CombatCore Instance { get { return instance; } }

        public ManualRoundCombat CurrentCombatOb
        {
            get { return currentCombatOb; }
        }

        public CombatCore()
        {
            allBattlefields = new Dictionary<string, Battlefield>();
            allFormationPositions = new Dictionary<CampType, Dictionary<int, PointF>>();
            allCombatMaxRounds = new Dictionary<CombatSource, CombatMaxRound>();
        }

        public void Init()
        {
            // Dictionary.Add throws on a repeated name, so battlefield names must be unique and
            // Init should run only once per instance.
            Battlefield[] battlefields = ConfigManager.Instance.GetConfig<Battlefield[]>();
            foreach (Battlefield battlefield in battlefields)
            {
                allBattlefields.Add(battlefield.Name, battlefield);
            }

            FormationPosition[] formationPositions = ConfigManager.Instance.GetConfig<FormationPosition[]>();
            foreach (FormationPosition position in formationPositions)
            {
                // Entries are grouped by camp: the inner dictionary is created on a camp's first
                // entry. A repeated index within one camp makes Add throw.
                CampType camp = (CampType) position.CampType;
                if (!allFormationPositions.ContainsKey(camp))
                {
                    allFormationPositions.Add(camp, new Dictionary<int, PointF>());
                }
                Dictionary<int, PointF> positionsInfo = allFormationPositions[camp];
                PointF point = new PointF(position.PosX, position.PosY);
                positionsInfo.Add(position.Index, point);
            }

            CombatMaxRound[] combatMaxRounds = ConfigManager.Instance.GetConfig<CombatMaxRound[]>();
            foreach (CombatMaxRound combatMaxRound in combatMaxRounds)
            {
                CombatSource source = (CombatSource) combatMaxRound.CombatSource;
                // Only the first row for each source is kept; later rows for the same source are
                // skipped without error.
                if (!allCombatMaxRounds.ContainsKey(source))
                {
                    allCombatMaxRounds.Add(source, combatMaxRound);
                }
            }

            SkillsConfig = ConfigManager.Instance.GetConfig<RoundCombat.Config.Skill[]>();
        }

        public void DisposeCurrentCombatOb()
        {
            // Nothing is released while a combat is still running, so a caller must wait for
            // IsFinished before a new StartCombat can succeed.
            if (currentCombatOb == null)
            {
                return;
            }
            if (!currentCombatOb.IsFinished)
            {
                return;
            }

            currentCombatOb.Dispose();
            currentCombatOb = null;
        }

        public PointF GetCombatantPosition(CampType campType, int formationIndex)
        {
            // An unknown camp or index returns (0, 0) instead of throwing, so a missing config row
            // puts the combatant at that point.
            PointF point = new PointF(0, 0);
            if (!allFormationPositions.ContainsKey(campType))
            {
                return point;
            }
            Dictionary<int, PointF> positions = allFormationPositions[campType];
            if (!positions.ContainsKey(formationIndex))
            {
                return point;
            }
            return positions[formationIndex];
        }

        public void StartCombat(List<CombatActor> attackers, List<CombatActor> defenders, CombatSource combatSource,
                                string battlefieldName, bool shouldCompareForce = true, Action<CombatSummary> doWhenFinish = null)
        {
            // Returns silently while the previous combat has not been disposed. An unknown
            // battlefieldName makes the next line throw KeyNotFoundException.
            if (currentCombatOb != null)
            {
                return;
            }
            Battlefield battlefield = allBattlefields[battlefieldName];
            currentCombatOb = new ManualRoundCombat(attackers, defenders, combatSource, battlefield.Width, battlefield.Height);
            // The handler captures the attacker and defender lists, so team force is computed from
            // the lists as they are at finish time, after doWhenFinish has run.
            currentCombatOb.OnCombatFinished += (combatSummary) =>
                                                {
                                                    if (doWhenFinish != null)
                                                    {
                                                        doWhenFinish.Invoke(combatSummary);
                                                    }
                                                    //如果战败了，可以去比较我方和敌方战力
                                                    if (shouldCompareForce && combatSummary.Result == CombatResult.DefenserWin && OnCombatFailed != null)
                                                    {
                                                        TeamForce atkTeamForce = CombatActor.GetTeamForce(attackers);
                                                        TeamForce defTeamForce = CombatActor.GetTeamForce(defenders);
                                                        OnCombatFailed.Invoke(atkTeamForce, defTeamForce);
                                                    }
                                                };
            // Subscribing before this call means a finish raised from inside StartCombat still
            // reaches the handler.
            currentCombatOb.StartCombat();
        }

        public int GetCombatMaxRound(CombatSource combatSource)
        {
            if (!allCombatMaxRounds.ContainsKey(combatSource))
            {
                // Sources with no configured row get a limit of 100 rounds.
                return 100;
            }
            return allCombatMaxRounds[combatSource].MaxRound;
        }
    }
}
