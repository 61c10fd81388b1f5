/*
 * Value type holding an enemy's monster ID, which defaults to 0.
 */
namespace SolriVio.Client
{
    public struct EnemyInfo
    {
        public int MonsterID;
    }
}
