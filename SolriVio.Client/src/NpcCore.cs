/*
 * Loads NPC configs into a map keyed by ID through Init. It then returns an NPC's model or name by
 * ID, or null when the ID was not loaded, including before Init runs.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    /// <summary>
    /// NPC（海马等没有战斗的）的核心
    /// </summary>
    public class NpcCore
    {
        static readonly NpcCore _instance = new NpcCore();
        public static NpcCore Instance
        {
            get
            {
                return _instance;
            }
        }

        Dictionary<int, Npc> allNpcConfigs;

        public NpcCore()
        {
            allNpcConfigs = new Dictionary<int, Npc>();
        }

        public void Init()
        {
            Npc[] allNpcs = ConfigManager.Instance.GetConfig<Npc[]>();
            // Dictionary.Add throws on a repeated NPC ID, so IDs must be unique and Init must run
            // only once.
            foreach (Npc item in allNpcs)
            {
                allNpcConfigs.Add(item.ID, item);
            }
        }

        /// <summary>
        /// 获取NPC模型名称
        /// </summary>
        /// <param name="npcID">NPC ID</param>
        /// <returns>NPC模型名称</returns>
        public string GetNpcModelByID(int npcID)
        {
            if (!allNpcConfigs.ContainsKey(npcID))
                return null;
            return allNpcConfigs[npcID].Model;
        }

        public string GetNpcNameByID(int npcID)
        {
            if (!allNpcConfigs.ContainsKey(npcID))
                return null;
            return allNpcConfigs[npcID].Name;
        }
    }
}
