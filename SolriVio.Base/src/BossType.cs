/*
 * An unset BossType field defaults to None, the zero value.
 */
namespace SolriVio.Base
{
    //泰坦boss类型
    public enum BossType
    {
        None = 0,
        SaTan = 1
    }
}
