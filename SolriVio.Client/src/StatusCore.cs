/*
 * Looks up buff status configs by name once Init has loaded the BuffStatus array. Each getter
 * returns a fallback for a name it doesn't know: an empty alias, no action block, or colour index
 * 1. ManualRoundCombat uses IsStatusForbidAction to decide whether a status clears a queued skill.
 */
using SolriVio.RoundCombat.Config;
using SolriVio.Base;
using System.Collections.Generic;

namespace SolriVio.Client {
    public class StatusCore {
        private static readonly StatusCore instance = new StatusCore ();
        private Dictionary<string, BuffStatus> statusConfigs;

        public static StatusCore Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// Private, so the static instance is the only one.
        /// </summary>
        private StatusCore () {
            statusConfigs = new Dictionary<string, BuffStatus> ();
        }

        /// <summary>
        /// Must run only once. A second call, or two statuses with the same name, throws from
        /// Dictionary.Add.
        /// </summary>
        public void Init () {
            BuffStatus[] statusArray = ConfigManager.Instance.GetConfig<BuffStatus[]> ();
            foreach (BuffStatus status in statusArray) {
                statusConfigs.Add (status.Name, status);
            }
        }

        public string GetStatusAlias (string statusName) {
            if (!statusConfigs.ContainsKey (statusName)) {
                return string.Empty;   
            }

            return statusConfigs [statusName].Alias;
        }

        /// <summary>
        /// Unknown names return false, so they never block an action.
        /// </summary>
        public bool IsStatusForbidAction (string statusName) {
            if (!statusConfigs.ContainsKey (statusName)) {
                return false;   
            }

            return statusConfigs [statusName].ForbidAction;
        }

        /// <summary>
        /// Unknown names get 1, not 0.
        /// </summary>
        public int GetColorIndex (string statusName) {
            if (!statusConfigs.ContainsKey (statusName)) {
                return 1;   
            }

            return statusConfigs [statusName].ColorIndex;
        }
    }
}
