/*
 * Holds five integer combat stats as public fields, built either by copying another instance or
 * from explicit values; any field a constructor is not given stays 0.
 */
namespace SolriVio.Base
{
    //属性类
    public class AttributesInfo
    {
        //攻击力
        public int Atk = 0;

        //防御力
        public int Def = 0;

        //生命值最大值
        public int Hp = 0;

        //速度值
        public int Speed = 0;

        //魔法防御值
        public int MagicDef = 0;

        //复制另一个属性对象的值
        public AttributesInfo(AttributesInfo info)
        {
            // Copies field by field, so later edits to either object leave the other unchanged; a
            // null info throws NullReferenceException.
            this.Atk = info.Atk;
            this.Def = info.Def;
            this.Hp = info.Hp;
            this.Speed = info.Speed;
            this.MagicDef = info.MagicDef;
        }

        public AttributesInfo(int atk, int def, int hp)
        {
            this.Atk = atk;
            this.Def = def;
            this.Hp = hp;
        }

        public AttributesInfo(int atk, int def, int hp, int speed, int magicDef)
            : this(atk, def, hp)
        {
            this.Speed = speed;
            this.MagicDef = magicDef;
        }
    }
}
