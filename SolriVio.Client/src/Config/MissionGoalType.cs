/*
 * Describes one mission goal type from the MissionGoalTypes configuration array: its alias, a
 * description and a display priority. Each field is a plain get/set property with no validation.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass ("MissionGoalTypes", typeof(MissionGoalType[]))]
    public class MissionGoalType
    {
        private string alias;
        /// <summary> 目标类型 </summary>
        public string Alias { get { return this.alias; } set { this.alias = value; } }

        private string desc;
        /// <summary> 描述 </summary>
        public string Desc { get { return this.desc; } set { this.desc = value; } }
        
        private int priority;
        /// <summary> 优先度, 用于界面显示先后</summary>
        public int Priority { get { return this.priority; } set { this.priority = value; } }
    }
}
