/*
 * Describes one hallow power config entry: an ID, a level, six item slots and a list of extra
 * attributes, bound by ConfigClass to an array type. Items gathers the six slots into one list, in
 * slot order, for callers that iterate over them.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("HallowPowerTemplates", typeof(HallowPowerTemplate[]))]
    public class HallowPowerTemplate
    {
        public class ExtraAdditionAttr
        {
            public int Attribute;
        }

        /// <summary>
        /// Cache for Items; it stays null until Items is first read.
        /// </summary>
        List<int> items;

        int m_ID;
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        int m_Lv;
        public int Lv
        {
            get { return m_Lv; }
            set { m_Lv = value; }
        }

        int m_Item1;
        public int Item1
        {
            get { return m_Item1; }
            set { m_Item1 = value; }
        }

        int m_Item2;
        public int Item2
        {
            get { return m_Item2; }
            set { m_Item2 = value; }
        }

        int m_Item3;
        public int Item3
        {
            get { return m_Item3; }
            set { m_Item3 = value; }
        }

        int m_Item4;
        public int Item4
        {
            get { return m_Item4; }
            set { m_Item4 = value; }
        }

        int m_Item5;
        public int Item5
        {
            get { return m_Item5; }
            set { m_Item5 = value; }
        }

        int m_Item6;
        public int Item6
        {
            get { return m_Item6; }
            set { m_Item6 = value; }
        }

        /// <summary>
        /// 六件圣灵字段的一个集合
        /// </summary>
        public List<int> Items
        {
            get
            {
                // The list is built once and reused, so setting Item1 to Item6 after the first
                // read does not change it, and edits to the returned list persist. For example, if
                // Item1=7 is read through Items and Item1 is then set to 9, Items[0] is still 7.
                if (items != null)
                    return items;
                items = new List<int>() { Item1, Item2, Item3, Item4, Item5, Item6 };
                return items;
            }
        }

        List<ExtraAdditionAttr> m_ExtraAdditionAttrs;
        public List<ExtraAdditionAttr> ExtraAdditionAttrs
        {
            // Null unless the config or a caller sets it.
            get { return m_ExtraAdditionAttrs; }
            set { m_ExtraAdditionAttrs = value; }
        }
    }
}
