using System;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 物品
    /// </summary>
    [ConfigClass("Items", typeof(Item[]))]
    public class Item
    {
        /// <summary>
        /// 物品id
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// 物品名字
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 物品描述
        /// </summary>
        public string Describe
        {
            get;
            set;
        }

        /// <summary>
        /// 物品功能描述
        /// </summary>
        public string Function
        {
            get;
            set;
        }

        /// <summary>
        /// 物品图标
        /// </summary>
        public string Icon
        {
            get;
            set;
        }

        /// <summary>
        /// 物品类型
        /// </summary>
        public int Type
        {
            // Stored as int and cast to ItemType by ItemCore, so a value with no matching enum
            // member still passes through the cast unchecked.
            get;
            set;
        }

        /// <summary>
        /// 物品数值计算类型, 0.直接数值，1.概率
        /// </summary>
        public int ValueType
        {
            get;
            set;
        }

        /// <summary>
        /// 物品品质, 0白色,1绿色,2蓝色,3紫色,4橙色,5红色
        /// </summary>
        public int Quality
        {
            // ItemCore treats an unknown item as quality 0, which matches white here.
            get;
            set;
        }

        /// <summary>
        /// 物品形状
        /// </summary>
        public int Shape
        {
            // Any value that is not defined in ShapeType is read back as square by
            // ItemCore.GetItemShape.
            get;
            set;
        }
    }
}
