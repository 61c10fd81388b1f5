/*
 * Monster group configuration with up to five monster slots, each holding an ID and a position.
 * Two lazily built lists expose only the filled slots. Both lists filter on the same ID test, so
 * index i of MonsterPoses always belongs to index i of MonsterIDs.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 怪物组配置
    /// </summary>
    [ConfigClass("MonsterGroups", typeof(MonsterGroup[]))]
    public class MonsterGroup
    {
        /// <summary>
        /// 怪物组ID
        /// </summary>
        public int GroupID { get; set; }
        /// <summary>
        /// 怪物1
        /// </summary>
        public int MonsterID1 { get; set; }
        /// <summary>
        /// 怪物2
        /// </summary>
        public int MonsterID2 { get; set; }
        /// <summary>
        /// 怪物3
        /// </summary>
        public int MonsterID3 { get; set; }
        /// <summary>
        /// 怪物4
        /// </summary>
        public int MonsterID4 { get; set; }
        /// <summary>
        /// 怪物5
        /// </summary>
        public int MonsterID5 { get; set; }
        /// <summary>
        /// 怪物1小位置
        /// </summary>
        public int Pos1 { get; set; }
        /// <summary>
        /// 怪物2小位置
        /// </summary>
        public int Pos2 { get; set; }
        /// <summary>
        /// 怪物3小位置
        /// </summary>
        public int Pos3 { get; set; }
        /// <summary>
        /// 怪物4小位置
        /// </summary>
        public int Pos4 { get; set; }
        /// <summary>
        /// 怪物5小位置
        /// </summary>
        public int Pos5 { get; set; }

        /// <summary>
        /// Cache for MonsterIDs; it stays null until the getter first runs.
        /// </summary>
        private List<int> monsterIDs;
        /// <summary>
        /// 怪物ID列表
        /// </summary>
        public List<int> MonsterIDs
        {
            // Slots with an ID of zero or less are skipped, and slot order is kept. Because the
            // list is cached, setting MonsterID1 to MonsterID5 after the first read does not
            // change it.
            get
            {
                if (monsterIDs == null)
                {
                    monsterIDs = new List<int>();
                    if (MonsterID1 > 0)
                    {
                        monsterIDs.Add(MonsterID1);
                    }
                    if (MonsterID2 > 0)
                    {
                        monsterIDs.Add(MonsterID2);
                    }
                    if (MonsterID3 > 0)
                    {
                        monsterIDs.Add(MonsterID3);
                    }
                    if (MonsterID4 > 0)
                    {
                        monsterIDs.Add(MonsterID4);
                    }
                    if (MonsterID5 > 0)
                    {
                        monsterIDs.Add(MonsterID5);
                    }
                }
                return monsterIDs;
            }
        }

        /// <summary>
        /// Cache for MonsterPoses, built separately but with the same slot filter as monsterIDs.
        /// </summary>
        private List<int> monsterPoses;
        /// <summary>
        /// 怪物位置列表
        /// </summary>
        public List<int> MonsterPoses
        {
            // Filters by the monster ID, not by the position. A position is kept even when it is
            // zero, and dropped when its slot's ID is empty. Example: IDs 101, 0, 205 with
            // positions 1, 7, 3 give MonsterIDs [101, 205] and MonsterPoses [1, 3].
            get
            {
                if (monsterPoses == null)
                {
                    monsterPoses = new List<int>();
                    if (MonsterID1 > 0)
                    {
                        monsterPoses.Add(Pos1);
                    }
                    if (MonsterID2 > 0)
                    {
                        monsterPoses.Add(Pos2);
                    }
                    if (MonsterID3 > 0)
                    {
                        monsterPoses.Add(Pos3);
                    }
                    if (MonsterID4 > 0)
                    {
                        monsterPoses.Add(Pos4);
                    }
                    if (MonsterID5 > 0)
                    {
                        monsterPoses.Add(Pos5);
                    }
                }
                return monsterPoses;
            }
        }
    }

}
