/*
 * Holds shared vitality settings as plain read/write properties: a presented amount, an array of
 * refresh times and a delay. The array stays null unless set.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 通用活力值配置
    /// </summary>
    [ConfigClass()]
    public class VitalityCommon
    {
        // 登陆奖励
        int m_PresentVitality;
        public int PresentVitality
        {
            get { return m_PresentVitality; }
            set { m_PresentVitality = value; }
        }

        // 刷新赠送时间
        int[] m_RefreshPresentedTime;
        public int[] RefreshPresentedTime
        {
            get { return m_RefreshPresentedTime; }
            set { m_RefreshPresentedTime = value; }
        }

        // 赠送间隔
        int m_PresentDelay;
        public int PresentDelay
        {
            get { return m_PresentDelay; }
            set { m_PresentDelay = value; }
        }
    }
}
