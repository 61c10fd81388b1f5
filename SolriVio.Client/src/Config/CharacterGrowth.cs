using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 角色成长系数
    /// </summary>
    [ConfigClass("CharacterGrowthFactors", typeof(CharacterGrowthFactor[]))]
    public class CharacterGrowthFactor
    {
        /// <summary>
        /// 角色
        /// </summary>
        private int role;
        /// <summary>
        /// 级别
        /// </summary>
        private int level;
        /// <summary>
        /// 生命
        /// </summary>
        private int _HPFactor;
        /// <summary>
        /// 攻击
        /// </summary>
        private int _attackFactor;
        /// <summary>
        /// 防御
        /// </summary>
        private int _defenseFactor;
        /// <summary>
        /// 速度
        /// </summary>
        private int _speedFactor;
        /// <summary>
        /// 魔防
        /// </summary>
        private int _magicDefFactor;
        /// <summary>
        /// 角色
        /// </summary>
        public int Role
        {
            get { return role; }
            set { role = value; }
        }
        /// <summary>
        /// 级别
        /// </summary>
        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        /// <summary>
        /// 生命
        /// </summary>
        public int HPFactor
        {
            get { return _HPFactor; }
            set {_HPFactor = value; }
        }
        /// <summary>
        /// 攻击
        /// </summary>
        public int AttackFactor
        {
            get { return _attackFactor; }
            set { _attackFactor = value; }
        }
        /// <summary>
        /// 防御
        /// </summary>
        public int DefenseFactor
        {
            get { return _defenseFactor; }
            set { _defenseFactor = value; }
        }
        /// <summary>
        /// 速度
        /// </summary>
        public int SpeedFactor
        {
            get { return _speedFactor; }
            set { _speedFactor = value; }
        }
        /// <summary>
        /// 魔防
        /// </summary>
        public int MagicDefFactor
        {
            get { return _magicDefFactor; }
            set { _magicDefFactor = value; }
        }

    }

    /// <summary>
    /// Loaded from the CharacterStarLevels table; each star level must appear once, since LevelCore
    /// adds the rows with Dictionary.Add.
    /// </summary>
    [ConfigClass("CharacterStarLevels", typeof(CharacterStarLevel[]))]
    public class CharacterStarLevel
    {
        /// <summary>
        /// 星级
        /// </summary>
        private int starLevel;

        /// <summary>
        /// 星级增幅系数
        /// </summary>
        private float starLevelFactor;

        public int StarLevel
        {
            get { return starLevel; }
            set { starLevel = value; }
        }

        /// <summary>
        /// 星级增幅系数
        /// </summary>
        public float StarLevelFactor
        {
            get { return starLevelFactor; }
            set { starLevelFactor = value; }
        }

    }
}
