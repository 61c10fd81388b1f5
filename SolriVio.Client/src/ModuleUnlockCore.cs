/*
 * Singleton that decides whether named modules are open for the current character, using module
 * unlock configs keyed by name. Each config should gate a module by exactly one of a positive
 * UnlockLevel or a positive UnlockTaskID. IsModuleUnlocked enforces that rule, then checks the
 * task through TaskCore or the level through the current character. The other methods list modules
 * by task, level or entry type, or read single config fields. Until Init runs the map is empty, so
 * every module counts as unlocked.
 */
using System.Collections.Generic;
using SolriVio.Client.Config;
using SolriVio.Base;

namespace SolriVio.Client
{
    public class ModuleUnlockCore
    {
        public static ModuleUnlockCore Instance { get { return instance; } }

        private static readonly ModuleUnlockCore instance = new ModuleUnlockCore();

        protected Dictionary<string, ModuleUnlock> unlockModuleConfigs;

        public ModuleUnlockCore()
        {
            unlockModuleConfigs = new Dictionary<string, ModuleUnlock>();
        }

        public void Init()
        {
            // Replaces the map, so a repeated Init starts fresh; a duplicate Name within one
            // config still makes Add throw.
            unlockModuleConfigs = new Dictionary<string, ModuleUnlock>();

            ModuleUnlock[] unlockModuleConfigArr = ConfigManager.Instance.GetConfig<Client.Config.ModuleUnlock[]>();
            foreach (ModuleUnlock unlockModule in unlockModuleConfigArr)
                unlockModuleConfigs.Add(unlockModule.Name, unlockModule);
        }

        public bool IsModuleUnlocked(string moduleName)
        {
            // A module with no config is never gated.
            if (!unlockModuleConfigs.ContainsKey(moduleName))
                return true;

            Character character = GameWorld.Instance.CurrentCharacter;
            int unlockLevel = unlockModuleConfigs[moduleName].UnlockLevel;
            int unlockTaskID = unlockModuleConfigs[moduleName].UnlockTaskID;

            // A module with both gates unset, or both set, counts as locked.
            if ((unlockLevel <= 0 && unlockTaskID <= 0) || (unlockLevel > 0 && unlockTaskID > 0))
                return false;

            // A gate task that is missing from the task configs keeps the module locked.
            if (unlockTaskID > 0 && TaskCore.Instance.GetTaskConfig(unlockTaskID) == null)
                return false;

            // After the check above exactly one gate is positive, so unlockLevel <= 0 here means
            // the module has a task gate.
            if (unlockLevel <= 0 && !TaskCore.Instance.AlreadyCompleteTask(unlockTaskID))
                return false;

            // Example: with UnlockLevel 10, a character at level 9 is locked out and one at level
            // 10 is let in. CurrentCharacter must be non-null on this path.
            if (unlockTaskID <= 0 && character.Level < unlockLevel)
                return false;

            return true;
        }

        public List<string> GetUnlockedModuleNamesForTaskID(int taskID)
        {
            List<string> moduleNames = new List<string>();

            foreach (ModuleUnlock unlockModule in unlockModuleConfigs.Values)
            {
                // This is an exact match, so taskID 0 returns every module that has no task gate.
                if (unlockModule.UnlockTaskID != taskID) continue;
                moduleNames.Add(unlockModule.Name);
            }

            return moduleNames;
        }

        public List<string> GetUnlockedModuleAliasesForLevel(int level)
        {
            List<string> ret = new List<string>();

            foreach (ModuleUnlock unlockModule in unlockModuleConfigs.Values)
            {
                // Skips rows with no level gate, so a level of 0 or below matches nothing.
                if (unlockModule.UnlockLevel <= 0) continue;
                if (level != unlockModule.UnlockLevel) continue;
                ret.Add(unlockModule.Alias);
            }
            return ret;
        }

        public string GetModuleAlias(string moduleName)
        {
            if (!unlockModuleConfigs.ContainsKey(moduleName))
                return string.Empty;
            return unlockModuleConfigs[moduleName].Alias;
        }

        public bool IsModuleExist(string moduleName)
        {
            return unlockModuleConfigs.ContainsKey(moduleName);
        }

        public int GetUnlockTaskIDByModuleName(string moduleName)
        {
            // Throws KeyNotFoundException for an unknown name; check IsModuleExist first.
            return unlockModuleConfigs[moduleName].UnlockTaskID;
        }

        public List<string> GetModuleNamesForEntryType(ModuleUnlockEntryType entryType)
        {
            List<string> moduleNames = new List<string>();

            foreach (ModuleUnlock unlock in unlockModuleConfigs.Values)
            {
                if (unlock.EntryType != (int)entryType) continue;
                moduleNames.Add(unlock.Name);
            }

            return moduleNames;
        }

        public ModuleUnlockEntryType GetModuleUnlockEntryType(string moduleName)
        {
            if (!unlockModuleConfigs.ContainsKey(moduleName))
                return ModuleUnlockEntryType.Button;
            return (ModuleUnlockEntryType)unlockModuleConfigs[moduleName].EntryType;
        }

        public int GetUnlockLevelByModuleName(string moduleName)
        {
            // Follows the same KeyNotFoundException rule as GetUnlockTaskIDByModuleName.
            return unlockModuleConfigs[moduleName].UnlockLevel;
        }

        public bool IsModuleLevelLock(string moduleName)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Only the level gate is considered: task-gated modules always report false, and
            // unknown names throw.
            int unlockLevel = unlockModuleConfigs[moduleName].UnlockLevel;
            if (unlockLevel <= 0) return false;
            if (character.Level >= unlockLevel) return false;

            return true;
        }
    }
}
