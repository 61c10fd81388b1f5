/*
 * Configuration record loaded under the name SkillOffsets as an array through the ConfigClass
 * attribute. Each entry pairs a model ID or role position with a combo animation file and offsets
 * for the source and the target.
 */
#region namespace
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat.Config
{
    [ConfigClass("SkillOffsets", typeof(SkillOffset[]))]
    public class SkillOffset
    {
        #region public properties
        /// <summary>
        /// 模型ID或者角色位置
        /// </summary>
        public string ModelOrRole { get; set; }
        /// <summary>
        /// 连击动画文件
        /// </summary>
        public string ComboAnimation { get; set; }
        /// <summary>
        /// 动画发起者动画偏移量
        /// </summary>
        public float SourceOffset { get; set; }
        /// <summary>
        /// 目标偏移量
        /// </summary>
        public float TargetOffset { get; set; }
        #endregion
    }
}
