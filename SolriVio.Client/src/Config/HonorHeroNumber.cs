/*
 * Maps an honor level to the increase in the hero cap it grants, as elements of the
 * "HonorHeroNumbers" array config; both values are read-only outside the class.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 称号对应英雄数量
    /// </summary>
    [ConfigClass("HonorHeroNumbers", typeof(HonorHeroNumber[]))]
    public class HonorHeroNumber
    {
        /// <summary>
        /// 称号等级
        /// </summary>
        public int HonorLv
        {
            get;
            private set;
        }

        /// <summary>
        /// 对应英雄上限增量
        /// </summary>
        public int AdditiveHeroNumber
        {
            get;
            private set;
        }
    }
}
