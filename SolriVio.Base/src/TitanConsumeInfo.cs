/*
 * Records the rage and HP a titan fight used and whether the fighter survived; a new instance
 * starts at zero cost and alive.
 */
namespace SolriVio.Base
{
/// <summary>
/// 泰坦之战消耗怒气和HP的信息
/// </summary>
    public class TitanConsumeInfo
    {
        public int Rage;//消耗怒气
        public int LostHp;//消耗HP
        public bool Alive;//结束后是否存活

        public TitanConsumeInfo()
        {
            this.Rage = 0;
            this.LostHp = 0;
            this.Alive = true;
        }
    }
}
