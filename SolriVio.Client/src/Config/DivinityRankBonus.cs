/*
 * Describes one rank of the life temple as display data: the rank number, its icon name, its shown
 * name and a text description of its attribute bonus. The ConfigClass attribute ties the class to
 * the "DivinityRankBonus" config as an array of these records, and the private setters keep the
 * values from being changed outside the class.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 生命神殿等阶及其属性加成
    /// </summary>
    [ConfigClass("DivinityRankBonus", typeof(DivinityRankBonus[]))]
    public class DivinityRankBonus
    {
        /// <summary>
        /// 等阶
        /// </summary>
        public int Rank
        {
            get;
            private set;
        }

        /// <summary>
        /// 图标名称
        /// </summary>
        public string Icon
        {
            get;
            private set;
        }

        /// <summary>
        /// 等阶显示名称
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// 等阶加成属性描述
        /// </summary>
        public string Desc
        {
            get;
            private set;
        }
    }
}
