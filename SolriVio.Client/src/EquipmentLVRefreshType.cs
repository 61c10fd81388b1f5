/*
 * Equipment level refresh kinds. None is -1, so the default value is Normal.
 */
namespace SolriVio.Client
{
    public enum EquipmentLVRefreshType
    {
        Normal,
        Strengthen,
        OneKeyStrengthen,
        None = -1
    }
}
