/*
 * Describes one NPC config entry with a template ID, a display name and a model resource name,
 * bound by ConfigClass to the Npcs array type and looked up by ID in NpcCore.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// NPC配置定义
    /// </summary>
    [ConfigClass("Npcs", typeof(Npc[]))]
    public class Npc
    {


        //模板编号，对于玩家为0，其他接数字表，但不区分类型，例如1为黑暗圣殿boss，300000为小怪1，100000为1级盅灵1
        int m_ID;
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        //名称
        string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        //模型资源名称
        string m_Model;
        public string Model
        {
            get { return m_Model; }
            set { m_Model = value; }
        }
    }
}
