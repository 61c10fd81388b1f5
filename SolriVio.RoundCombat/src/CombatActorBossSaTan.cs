/*
 * Defines a boss actor that ignores a formula-supplied list of statuses, cannot cast a unique
 * skill and gains rage at every round end. Once the round index reaches a configured round, it
 * performs its special skill. The special skill ID is appended to the skill IDs gathered by the
 * base class. Its enter-battlefield message carries the IsBoss flag.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    public class CombatActorBossSaTan : CombatActor
    {
        private int mSatansSkill;
        public int SaTanSkill
        {
            get { return mSatansSkill; }
            private set { mSatansSkill = value; }
        }

        private int mRound;
        public int Round
        {
            get { return mRound; }
            private set { mRound = value; }
        }

        private bool isBoss;
        public bool IsBoss
        {
            get { return isBoss; }
            protected set { isBoss = value; }
        }

        public CombatActorBossSaTan(int skill, CampType campType, bool isBoss)
            :base(campType)
        {
            Base.Config.Common config = ConfigManager.Instance.GetConfig<Base.Config.Common>();
            CombatantType = CombatantType.BossSaTan;
            SaTanSkill = skill;
            // This is the round index from which the special skill fires; it is read from config
            // once, at construction.
            Round = config.SatanRound;
            IsBoss = isBoss;
        }

        public override void ApplyStatus(string statusName, Dictionary<string, object> statusInfo)
        {
            List<string> satanStatuses = Formulas.CalcSatanImmuneStatuses();
            // Immune statuses are dropped silently and never reach the base class.
            if (satanStatuses.Contains(statusName))
            {
                return;
            }
            base.ApplyStatus(statusName, statusInfo);
        }

        public override bool CanCastUniqueSkill()
        {
            return false;
        }

        protected override void sendEnterBattlefieldMessage()
        {
            byte[] msg = EnterBattlefield.Build(UID, Name, CampType, CombatantType, IsBoss, Surface, Hp, MaxHp, Rage,
                                                MaxRage, HallowPowerLv, StarLevel, FormationIndex, new float[] { Position.X, Position.Y });
            CombatOb.SendCombatMessageToClient(msg);
        }

        protected override void handleRoundEnded(int roundIndex)
        {
            Base.Config.Common config = ConfigManager.Instance.GetConfig<Base.Config.Common>();
            // Rage is added before the round check, so it accrues on every round end, including
            // the ones before Round.
            AddRage(config.SatanRoundRage);

            // With Round 3, indexes 1 and 2 return here, while 3 and every later index trigger the
            // skill, so it repeats each round from then on.
            if (roundIndex < Round)
            {
                return;
            }

            DoAction(SaTanSkill, null, true, null);
        }

        protected override List<int> collectSkillIDs()
        {
            List<int> list = base.collectSkillIDs();
            // Appended so that the special skill is collected alongside the regular ones.
            list.Add(SaTanSkill);
            return list;
        }
    }
}
