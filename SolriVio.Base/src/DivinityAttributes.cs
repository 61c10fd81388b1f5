/*
 * A value type grouping nine integer stats, combined through member-wise + and - operators.
 * Because it is a struct, assignment and argument passing copy all nine fields, and a default
 * instance has every stat at 0, which leaves any value unchanged under either operator.
 */
namespace SolriVio.Base
{
    /// <summary>
    /// 神性属性
    /// </summary>
    public struct DivinityAttributes
    {
        /// <summary>
        /// 攻击力
        /// </summary>
        public int Attack;
        /// <summary>
        /// 防御力
        /// </summary>
        public int Defense;
        /// <summary>
        /// 生命值
        /// </summary>
        public int Hp;
        /// <summary>
        /// 速度
        /// </summary>
        public int Speed;
        /// <summary>
        /// 暴击
        /// </summary>
        public int CriticalHit;
        /// <summary>
        /// 格挡
        /// </summary>
        public int Block;
        /// <summary>
        /// 闪避
        /// </summary>
        public int Dodge;
        /// <summary>
        /// 反击
        /// </summary>
        public int HitBack;
        /// <summary>
        /// 魔法防御
        /// </summary>
        public int MagicDef;

        /// <summary>
        /// Subtracts each field of d2 from the same field of d1, e.g. Attack 120 - 80 = 40; results
        /// can be negative, so a difference between two stat sets can hold losses as well as gains.
        /// </summary>
        public static DivinityAttributes operator -(DivinityAttributes d1, DivinityAttributes d2)
        {
            return new DivinityAttributes()
            {
                Attack = d1.Attack - d2.Attack,
                Defense = d1.Defense - d2.Defense,
                Hp = d1.Hp - d2.Hp,
                Speed=d1.Speed - d2.Speed,
                CriticalHit = d1.CriticalHit - d2.CriticalHit,
                Block=d1.Block - d2.Block,
                Dodge=d1.Dodge - d2.Dodge,
                HitBack=d1.HitBack - d2.HitBack,
                MagicDef = d1.MagicDef - d2.MagicDef,
            };
        }

        /// <summary>
        /// Adds field by field, e.g. Hp 500 + 250 = 750; in C#'s default unchecked context a sum
        /// past int.MaxValue wraps to a negative number instead of throwing.
        /// </summary>
        public static DivinityAttributes operator +(DivinityAttributes d1, DivinityAttributes d2)
        {
            return new DivinityAttributes()
            {
                Attack = d1.Attack + d2.Attack,
                Defense = d1.Defense + d2.Defense,
                Hp = d1.Hp + d2.Hp,
                Speed = d1.Speed + d2.Speed,
                CriticalHit = d1.CriticalHit + d2.CriticalHit,
                Block = d1.Block + d2.Block,
                Dodge = d1.Dodge + d2.Dodge,
                HitBack = d1.HitBack + d2.HitBack,
                MagicDef = d1.MagicDef + d2.MagicDef
            };
        }

    }
}
