/*
 * Pairs an honor level, stored as Id, with its display name, loaded as an element of the
 * "HonorNames" array config with setters private to the class.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 称号等级对应的名称
    /// </summary>
    [ConfigClass("HonorNames", typeof(HonorName[]))]
    public class HonorName
    {
        /// <summary>
        /// 称号等级 
        /// </summary>
        public int Id
        {
            get;
            private set;
        }

        /// <summary>
        /// 称号名称
        /// </summary>
        public string Name
        {
            get;
            private set;
        }
    }
}
