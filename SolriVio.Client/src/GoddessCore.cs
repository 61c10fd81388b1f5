/*
 * Indexes goddess configs by ID and records, for each honor level, the goddess that opens at that
 * level. Init must be called before any getter, because the dictionaries are created there. For an
 * unknown ID, the getters return a fallback instead of throwing: null, an empty string, -1 or
 * default AttackType.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    /// <summary>
    /// the backdrop of Goddess
    /// </summary>
    public class GoddessCore
    {
        private static readonly GoddessCore _instance = new GoddessCore ();
        public static GoddessCore Instance { get { return _instance; } }

        private Dictionary<int, Config.Goddess> allGoddessConfigs;
        /// <summary>
        /// Maps each honor level to the first goddess ID, in config order, that unlocks at that
        /// level and has no completion value.
        /// </summary>
        private Dictionary<int, int> honorLvToGoddessID;

        private int maxGoddessLevel;
        public int MaxGoddessLevel { get { return this.maxGoddessLevel; } private set { this.maxGoddessLevel = value; } }

        /// <summary>
        /// Recreates both dictionaries, so calling Init again rebuilds them from config. Duplicate
        /// goddess IDs in config make Add throw.
        /// </summary>
        public void Init ()
        {
            allGoddessConfigs = new Dictionary<int, Config.Goddess> ();
            honorLvToGoddessID = new Dictionary<int, int> ();
           
            Config.Goddess[] goddess = ConfigManager.Instance.GetConfig<Config.Goddess[]> ();
            foreach (var config in goddess) {
                allGoddessConfigs.Add (config.ID, config);
                // For configs (ID 1, honor 3, complete 0), (ID 2, honor 3, complete 0) and (ID 3,
                // honor 5, complete 10), only honor 3 maps to ID 1. ID 2 finds the level already
                // taken, and ID 3 has a completion value.
                if (honorLvToGoddessID.ContainsKey (config.RequiredHonorLv) == false && config.RequiredHonorLv > 0 && config.CompleteValue <= 0)
                    honorLvToGoddessID.Add (config.RequiredHonorLv, config.ID);
            }

            MaxGoddessLevel = ConfigCore.Instance.CommonConfig.MaxGoddessLevel;
        }

        public List<int> GetAllGoddessIDs ()
        {
            // Returns a copy of the keys, so callers may change the list without touching the map.
            return new List<int> (allGoddessConfigs.Keys);
        }

        public Config.Goddess GetGoddessConfig (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false)
                return null;

            return allGoddessConfigs [goddessID];
        }

        public string GetGoddessModelName (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false)
                return string.Empty;

            return allGoddessConfigs [goddessID].Model;
        }

        public string GetGoddessName (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false) {
                return string.Empty;
            }
            return allGoddessConfigs [goddessID].Name;
        }

        public int GetGoddessRequiredHonorLv (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false) {
                return -1;
            }
            return allGoddessConfigs [goddessID].RequiredHonorLv;
        }

        public int GetGoddessAuraSkill (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false) {
                return -1;
            }
            return allGoddessConfigs [goddessID].AuraSkill;
        }

        public int GetGoddessUniqueSkill (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false) {
                return -1;
            }
            return allGoddessConfigs [goddessID].UniqueSkill;
        }

        public AttackType GetGoddessAttackType (int goddessID)
        {
            if (allGoddessConfigs.ContainsKey (goddessID) == false) {
                return default(AttackType);
            }
            // Stored as int in config and cast to AttackType without a range check.
            return (AttackType)allGoddessConfigs [goddessID].AttackType;
        }

        public int GetOpenedGoddess (int honorLv)
        {
            // Only exact honor levels match. A level between two unlock levels returns -1.
            if (honorLvToGoddessID.ContainsKey (honorLv) == false)
                return -1;

            return honorLvToGoddessID [honorLv];
        }
    }
}
