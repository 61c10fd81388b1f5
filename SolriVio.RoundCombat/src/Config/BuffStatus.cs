#region namespace
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat.Config
{
    /// <summary>
    /// Loaded from the "BuffStatus" config as an array of entries; each describes one status by
    /// name, alias, type and colour.
    /// </summary>
    [ConfigClass("BuffStatus", typeof(BuffStatus[]))]
    public class BuffStatus
    {
        #region public properties
        /// <summary>
        /// 状态名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 状态别名
        /// </summary>
        public string Alias { get; set; }
        /// <summary>
        /// 状态分类
        /// </summary>
        public int StatusType { get; set; }
        /// <summary>
        /// 禁止行动
        /// </summary>
        public bool ForbidAction { get; set; }
        /// <summary>
        /// 状态颜色
        /// </summary>
        public int ColorIndex { get; set; }
        #endregion
    }
}
