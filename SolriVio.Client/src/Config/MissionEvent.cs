using System;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// Loaded from the MissionEvents config table as an array of these records.
    /// </summary>
    [ConfigClass("MissionEvents", typeof(MissionEvent[]))]
    public class MissionEvent
    {
        /// <summary>
        /// 事件ID
        /// </summary>
        private Int32 id;
        /// <summary>
        /// 事件类型
        /// </summary>
        private Int32 eventType;
        /// <summary>
        /// 打开前事件显示的 3D Model
        /// </summary>
        private String modelBefore;
        /// <summary>
        /// 与打开前的 3D Model 一起播放的 Combo Animation
        /// </summary>
        private String comboAnimBefore;
        /// <summary>
        /// 怪物组ID(当事件类型为Watch时对应可掉落装备的怪物组；当事件类型为Battle时对应战斗怪物组)
        /// </summary>
        private Int32 monsterGroup;
        /// <summary>
        /// 未打开事件时的默认台词
        /// </summary>
        private String unopenedDialog;
        /// <summary>
        /// 现实得到的物品时的台词
        /// </summary>
        private String gotItemDialog;
        /// <summary>
        /// 没有得到的物品时的台词
        /// </summary>
        private String noItemDialog;
        /// <summary>
        /// 事件ID
        /// </summary>
        public Int32 ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 事件类型
        /// </summary>
        public Int32 EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }
        /// <summary>
        /// 打开前事件显示的 3D Model
        /// </summary>
        public String ModelBefore
        {
            get { return modelBefore; }
            set { modelBefore = value; }
        }
        /// <summary>
        /// 与打开前的 3D Model 一起播放的 Combo Animation
        /// </summary>
        public String ComboAnimBefore
        {
            get { return comboAnimBefore; }
            set { comboAnimBefore = value; }
        }
        /// <summary>
        /// 怪物组ID(当事件类型为Watch时对应可掉落装备的怪物组；当事件类型为Battle时对应战斗怪物组)
        /// </summary>
        public Int32 MonsterGroup
        {
            get { return monsterGroup; }
            set { monsterGroup = value; }
        }
        /// <summary>
        /// 未打开事件时的默认台词
        /// </summary>
        public String UnopenedDialog
        {
            get { return unopenedDialog; }
            set { unopenedDialog = value; }
        }
        /// <summary>
        /// 现实得到的物品时的台词
        /// </summary>
        public String GotItemDialog
        {
            get { return gotItemDialog; }
            set { gotItemDialog = value; }
        }
        /// <summary>
        /// 没有得到的物品时的台词
        /// </summary>
        public String NoItemDialog
        {
            get { return noItemDialog; }
            set { noItemDialog = value; }
        }
    }
}
