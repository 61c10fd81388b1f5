/*
 * Equipment upgrade kinds. None is 0, so it is the default value.
 */
namespace SolriVio.Client
{
    public enum EquipmentUpgradeType
    {
        None,
        UpgradeQuality,
        Strengthen
    }
}
