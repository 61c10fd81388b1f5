/*
 * Extends the base slave attribute with the amount of money robbed; Refresh sets the shared fields
 * through the base class and then records that amount.
 */
namespace SolriVio.Client
{
    /// <summary>
    /// 偷取奴隶的属性
    /// </summary>
    public class RobSlaveAttribute : SolriVio.Base.SlaveAttribute
    {
        /// <summary>
        /// 被偷走的钱
        /// </summary>
        public int robbedMoney;
        public void Refresh(string uid, string name, int level, int force, uint surface, int money)
        {
            base.Refresh(uid, name, level, force, surface);
            robbedMoney = money;
        }
    }
}
