namespace SolriVio.Base
{
    /// <summary>
    /// 脸谱工具类
    /// </summary>
    public static class SurfaceHelper
    {
        /// <summary>
        /// 用于生成怪物的脸谱
        /// </summary>
        /// <param name="monsterIndex">怪物的ID</param>
        /// <returns>怪物的脸谱（会在CombatantInfo返回）</returns>
        public static uint BuildMonsterSurface(int monsterIndex)
        {
            // Layout: bits 29–30 hold the value 3 (the monster tag) and bits 20–28 hold the index.
            // Example: index 5 gives 0x60000000 | 0x00500000 = 0x60500000.
            uint s = 0;
            //(3<<29)即0x60000000，表示怪物脸谱
            s |= (3 << 29);
            //怪物的ID取低9位并移到第20位起的位置上
            //0x1FF是9位，一共有512个
            s |= (uint)((monsterIndex & 0x1FF) << 20);  
            return s;
        }

        /// <summary>
        /// 用于生成神灵的脸谱
        /// </summary>
        /// <param name="goddessID">神灵的ID</param>
        /// <returns>神灵的脸谱（会在CombatantInfo返回）</returns>
        public static uint BuildGoddessSurface(int goddessID)
        {
            // Bit 31 holds the deity tag and bits 0–28 hold the ID. Example: ID 7 gives
            // 0x80000007. Bits 29–30 are always 0, so this cannot collide with a monster portrait.
            uint s = 0;
            //1<<31表示神灵脸谱 0x80000000
            s |= (1u << 31);
            //低29位表示神灵ID
            s |= (uint)(goddessID& 0x1fffffff);

            return s;
        }
    }
}
