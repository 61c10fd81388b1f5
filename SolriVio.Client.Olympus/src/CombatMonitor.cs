/*
 * Tracks whether the player is in combat. When a CombatStart command executes, it records the
 * round type and source and sets IsInCombat. It then either hands the start continuation to an
 * OnPreStartCombat subscriber or runs it at once. Running it adds the Battlefield overlay stage
 * and subscribes to that stage's PlayerCombatEnded event, which clears the flag, removes the
 * overlay and raises OnCombatEnded. Init must be called once before combat starts are observed.
 */
using System;
using SolriVio.Base;
using SolriVio.Client.Command;

namespace SolriVio.Client.Olympus {
    public class CombatMonitor {
        private static CombatMonitor instance = new CombatMonitor();
        public static CombatMonitor Instance {
            get {
                return instance;
            }
        }

        public RoundCombatType CombatType {
            get;
            private set;
        }

        public CombatSource CombatSource {
            get;
            private set;
        }

        public bool IsInCombat {
            get;
            private set;
        }

        public event Action<Action> OnPreStartCombat;
        public event Action<CombatSource, CombatResult> OnCombatEnded;

        public void Init() {
            CombatStart.OnExecute += new SolriVio.Client.Command.CombatStart.CombatStartHandler(handleCombatStart);
        }

        private void handleCombatStart(RoundCombatType combatType, SolriVio.Base.CombatSource combatSource) {
            IsInCombat = true;

            CombatType = combatType;
            CombatSource = combatSource;

            if (OnPreStartCombat != null) {
                // The subscriber receives startCombatImp and must call it itself; until it does,
                // IsInCombat is already true but no battlefield stage exists.
                OnPreStartCombat(startCombatImp);
            } else {
                startCombatImp();
            }
        }

        private void handlePlayerCombatEnded(CombatSource source, CombatResult result) {
            IsInCombat = false;

            GameStageManager.Instance.RemoveOverlayStage(StageTag.Battlefield);

            if (OnCombatEnded != null) {
                OnCombatEnded(source, result);
            }

        }

        private void startCombatImp() {
            var stage = GameStageManager.Instance.AddStageToOverlay(StageTag.Battlefield);
            // The end handler is attached to the component of the stage just created, so each new
            // battlefield stage gets its own subscription.
            stage.GetComponent<BattlefieldStage>().PlayerCombatEnded += new Action<CombatSource, CombatResult>(handlePlayerCombatEnded);
        }
    }
}
