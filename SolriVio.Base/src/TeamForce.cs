namespace SolriVio.Base
{
    //这个类是为了表示战力的具体组成
    public class TeamForce
    {
        //装备的战力
        public int EquipmentForce = 0;
        //技能的战力
        public int SkillForce = 0;
        //神灵系统的战力
        public int GoddessForce = 0;
        //圣灵系统的战力
        public int HallowPowerForce = 0;
        //神性的战力
        public int DivinityForce = 0;
        //荣耀的战力
        public int HonorForce = 0;
        //英雄图鉴给的战力
        public int StarLevelForce = 0;
        //总战力
        public int TotalForce = 0;

    }
}
