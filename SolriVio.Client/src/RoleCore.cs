/*
 * Loads character role configs into four maps keyed by RoleType, one per setting, and serves each
 * setting by role. Init must run first and only once, since Add throws on a repeated role.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class RoleCore
    {
        static readonly RoleCore instance = new RoleCore();
        public static RoleCore Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Init fills all four maps from the same entry in sequence, and a repeated role throws at
        /// the first Add, so the maps hold the same set of roles.
        /// </summary>
        Dictionary<RoleType, FightingMode> role2FightingModes;
        Dictionary<RoleType, int> role2AbilityTemplates;
        Dictionary<RoleType, int> role2HallowPowerTemplates;
        Dictionary<RoleType, int> role2DivinityTemplates;

        public RoleCore()
        {
            role2FightingModes = new Dictionary<RoleType, FightingMode>();
            role2AbilityTemplates = new Dictionary<RoleType, int>();
            role2HallowPowerTemplates = new Dictionary<RoleType, int>();
            role2DivinityTemplates = new Dictionary<RoleType, int>();
        }

        public void Init()
        {
            CharacterRole[] characterRoles = ConfigManager.Instance.GetConfig<CharacterRole[]>();
            foreach (var item in characterRoles)
            {
                // The cast accepts any int, even one not named in RoleType, and uses it as a key
                // as is.
                RoleType role = (RoleType)item.Role;
                role2FightingModes.Add(role, item.FightingMode);
                role2AbilityTemplates.Add(role, item.AbilityTemplate);
                role2HallowPowerTemplates.Add(role, item.HallowPowerTemplate);
                role2DivinityTemplates.Add(role, item.DivinityTemplate);
            }
        }

        /// <summary>
        /// Unlike NpcCore and AbilityCore, these getters use the indexer, so a role missing from
        /// the config throws KeyNotFoundException instead of returning a default.
        /// </summary>
        public FightingMode GetFightingModeByRoleType(RoleType roleType)
        {
            return role2FightingModes[roleType];
        }

        public int GetAbilityTemplateByRoleType(RoleType roleType)
        {
            return role2AbilityTemplates[roleType];
        }

        public int GetHallowPowerTemplateByRoleType(RoleType roleType)
        {
            return role2HallowPowerTemplates[roleType];
        }

        public int GetDivinityTemplateByRoleType(RoleType roleType)
        {
            return role2DivinityTemplates[roleType];
        }
    }
}
