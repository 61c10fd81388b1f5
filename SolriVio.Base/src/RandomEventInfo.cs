/*
 * Carries one random event's id, status and reward value; a new instance starts at Unfired, the
 * zero enum value.
 */
namespace SolriVio.Base
{
    //服务器到客户端的关于奇遇的包中相应字段由这个类定义
    public class RandomEventInfo
    {
        public int ID;//奇遇的ID，通过这个ID可以找到对应的地图点
        public MissionEventStatus Status;//奇遇的状态
        public int Reward;//奇遇给与的奖励值（如果金币或者银币的话）

        public RandomEventInfo()
        {
        }

        /// <summary>
        /// Moves the status one step along Unfired, Unopened, Opened, Finished; Finished has no
        /// case and stays as it is, so further calls have no effect.
        /// </summary>
        public void ForwardStatus()
        {
            switch (Status)
            {
                case MissionEventStatus.Unfired:
                    Status = MissionEventStatus.Unopened;
                    break;

                case MissionEventStatus.Unopened:
                    Status = MissionEventStatus.Opened;
                    break;

                case MissionEventStatus.Opened:
                    Status = MissionEventStatus.Finished;
                    break;
            }
        }
    }
}
