/*
 * Compose recipe config row read as an ItemCompose array: an id and its list of ComposeItemInfo
 * entries, both auto-properties.
 */
using System.Collections.Generic;

using SolriVio.Base;


namespace SolriVio.Client.Config
{
    [ConfigClass("ItemComposes", typeof(ItemCompose[]))]
    public class ItemCompose
    {
        public int Id
        {
            get;
            set;
        }

        // 合成方程
        public List<ComposeItemInfo> ComposeItems
        {
            get;
            set;
        }
    }
}
