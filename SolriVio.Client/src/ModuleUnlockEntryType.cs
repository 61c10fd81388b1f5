/*
 * Kinds of entry for a module unlock. Button is 0, the default.
 */
namespace SolriVio.Client
{
    public enum ModuleUnlockEntryType
    {
        Button,
        Npc
    }
}
