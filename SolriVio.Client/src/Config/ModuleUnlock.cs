/*
 * Config row that describes a module by name and alias, its entry type, and the level or task ID
 * that unlocks it.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("ModuleUnlocks", typeof(ModuleUnlock[]))]
    public class ModuleUnlock
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public int EntryType { get; set; }
        public int UnlockLevel { get; set; }
        public int UnlockTaskID { get; set; }
    }
}
